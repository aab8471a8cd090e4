using UnityEngine;

public static class TweenAnimations {

	/// <summary>
	/// Overshoots 1, then settles on it.
	/// </summary>
	public static AnimationCurve rebound = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.7f, 1.1f), new Keyframe(1f, 1f));
}

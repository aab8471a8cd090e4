using UnityEngine;

/// <summary>
/// Short names for the engine's log.
/// </summary>
public static class D {

	public static void L(object message) {
		Debug.Log(message);
	}

	public static void E(object message) {
		Debug.LogError(message);
	}
}

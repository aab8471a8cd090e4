using UnityEngine;

/// <summary>
/// The T of the current scene: registered by its Awake, gone with its scene.
/// </summary>
public class SceneSingleton<T> : MonoBehaviour where T : MonoBehaviour {

	private static T instance;

	public static T Instance {
		get { return instance; }
	}

	public static bool IsInstanced() {
		return instance != null;
	}

	protected virtual void Awake() {
		instance = this as T;
	}
}

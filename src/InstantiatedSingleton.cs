using UnityEngine;

/// <summary>
/// One T for the whole game: Instance makes it on a new GameObject when none exists; Awake
/// registers it and keeps it across scene loads.
/// </summary>
public class InstantiatedSingleton<T> : MonoBehaviour where T : MonoBehaviour {

	private static T instance;

	public static T Instance {
		get {
			if (instance == null) {
				new GameObject(typeof(T).Name).AddComponent<T>();
			}
			return instance;
		}
	}

	protected virtual void Awake() {
		instance = this as T;
		DontDestroyOnLoad(gameObject);
	}
}

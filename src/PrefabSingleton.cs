using UnityEngine;

/// <summary>
/// A singleton that a prefab would hold; with no prefabs it is made like an InstantiatedSingleton.
/// </summary>
public class PrefabSingleton<T> : InstantiatedSingleton<T> where T : MonoBehaviour {
}

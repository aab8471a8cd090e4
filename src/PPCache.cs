using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Cache in front of PlayerPrefs: reads once, writes through.
/// </summary>
public static class PPCache {

	private static Dictionary<string, int> ints = new Dictionary<string, int>();

	public static int GetInt(string key, int defaultValue = 0) {
		int value;
		if (!ints.TryGetValue(key, out value)) {
			value = PlayerPrefs.GetInt(key, defaultValue);
			ints[key] = value;
		}
		return value;
	}

	public static void SetInt(string key, int value) {
		ints[key] = value;
		PlayerPrefs.SetInt(key, value);
	}
}

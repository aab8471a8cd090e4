using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Security.Cryptography;
using System.Text;

public static class Utils {

	public static readonly string separator = Path.DirectorySeparatorChar.ToString();

	/// <summary>
	/// The MD5 of the text's UTF-8 bytes, as lower-case hex.
	/// </summary>
	public static string md5(string text) {
		byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
		StringBuilder sb = new StringBuilder();
		foreach (byte b in hash) {
			sb.Append(b.ToString("x2"));
		}
		return sb.ToString();
	}

	public static void WriteAllBytes(string path, byte[] bytes) {
		File.WriteAllBytes(path, bytes);
	}

	public static byte[] ReadAllBytes(string path) {
		return File.ReadAllBytes(path);
	}

	/// <summary>
	/// Seconds since 1970-01-01 UTC.
	/// </summary>
	public static long getTimestamp() {
		return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}

	/// <summary>
	/// Runs the action after that many seconds of game time, on the runner, else on the EventDispatcher.
	/// </summary>
	public static Coroutine CallDelayCoroutine(Action action, float seconds, MonoBehaviour runner = null) {
		return (runner != null ? runner : EventDispatcher.Instance).StartCoroutine(DelayRoutine(action, seconds));
	}

	private static IEnumerator DelayRoutine(Action action, float seconds) {
		yield return new WaitForSeconds(seconds);
		action();
	}

	/// <summary>
	/// Runs the action after that many frames, on the EventDispatcher.
	/// </summary>
	public static Coroutine CallWaitFrameCoroutine(Action action, int frames) {
		return EventDispatcher.Instance.StartCoroutine(WaitFrameRoutine(action, frames));
	}

	private static IEnumerator WaitFrameRoutine(Action action, int frames) {
		for (int i = 0; i < frames; i++) {
			yield return null;
		}
		action();
	}

	/// <summary>
	/// Downloads the image and hands its texture to the callback, or null on error.
	/// </summary>
	public static IEnumerator fetchImageFromUrl(string url, Action<Texture2D> callback) {
		WWW www = new WWW(url);
		yield return www;
		callback(string.IsNullOrEmpty(www.error) ? www.texture : null);
	}

	/// <summary>
	/// The first T on the transform or one of its parents.
	/// </summary>
	public static T GetComponentInParent<T>(Transform t) where T : Component {
		for (; t != null; t = t.parent) {
			T found = t.GetComponent<T>();
			if (found != null) {
				return found;
			}
		}
		return null;
	}
}

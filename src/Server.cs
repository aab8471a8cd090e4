using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What a request to the game server answered.
/// </summary>
public class ResponsePackage {
	public string token;
	public string text;
	public string error;
}

/// <summary>
/// Requests to the game server at Client.serverUrl, posted through WWW.
/// </summary>
public static class Server {

	private static HashSet<string> pending = new HashSet<string>();

	/// <summary>
	/// Sends the player's state; answers the request's token.
	/// </summary>
	public static string UpdateUser(Action<object, string, ResponsePackage> callback, Action<object, string, ResponsePackage> errorCallback) {
		WWWForm form = new WWWForm();
		form.AddField("userId", User.getUserId());
		form.AddField("money", User.getUserMoney());
		form.AddField("slotLevel", User.getSlotLevel());
		form.AddField("currentCar", User.getCurrentCar());
		return Post("user/update", form, callback, errorCallback);
	}

	/// <summary>
	/// The request calls nothing back any more.
	/// </summary>
	public static void InvalidateRequest(string token) {
		pending.Remove(token);
	}

	private static string Post(string path, WWWForm form, Action<object, string, ResponsePackage> callback, Action<object, string, ResponsePackage> errorCallback) {
		string token = Guid.NewGuid().ToString("N");
		pending.Add(token);
		EventDispatcher.Instance.StartCoroutine(send(new WWW(Client.serverUrl + path, form), token, callback, errorCallback));
		return token;
	}

	private static IEnumerator send(WWW www, string token, Action<object, string, ResponsePackage> callback, Action<object, string, ResponsePackage> errorCallback) {
		yield return www;
		if (!pending.Remove(token)) {
			yield break;
		}
		ResponsePackage package = new ResponsePackage();
		package.token = token;
		package.text = www.text;
		package.error = www.error;
		Action<object, string, ResponsePackage> answer = string.IsNullOrEmpty(www.error) ? callback : errorCallback;
		if (answer != null) {
			answer(www.text, www.text, package);
		}
	}
}

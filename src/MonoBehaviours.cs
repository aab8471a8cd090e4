/*
 * Raises the static OnCustomUpdate event from EventDispatcher's Update, giving code outside
 * MonoBehaviours a per-frame callback.
 */
using System;

using UnityEngine;

public class EventDispatcher : InstantiatedSingleton<EventDispatcher> {
	
	void Update() {
		EventDispatcherStatic.TriggerUpdate();
	}
}

public static class EventDispatcherStatic {
	public static event System.Action OnCustomUpdate;

	public static void TriggerUpdate() {
		if (OnCustomUpdate != null) {
			OnCustomUpdate();
		}
	}
}

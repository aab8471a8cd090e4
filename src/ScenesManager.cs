/*
 * Loads a scene by the text of its enum value, so the scenes must be named menu and race;
 * ActivatePreparedLevel only forwards to changingSceneTo.
 */
using UnityEngine;

/// <summary>
/// Loads the game's scenes.
/// </summary>
public class ScenesManager : InstantiatedSingleton<ScenesManager> {

	public enum Scene {
		menu,
		race
	}

	public void changingSceneTo(Scene scene) {
		D.L("Loading scene " + scene);
		Application.LoadLevel(scene.ToString());
	}

	public void ActivatePreparedLevel(Scene scene) {
		changingSceneTo(scene);
	}
}

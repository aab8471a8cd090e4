using UnityEngine;
using System;

/// <summary>
/// Race manager of an asynchronous multiplayer race: a replay, or a live race whose result is sent
/// to the game server.
/// </summary>
public class AsyncMPRaceManager : RaceManager {

	public enum asyncMode {
		replay,
		live
	}

	public asyncMode AsyncMode = asyncMode.live;

	/// <summary>
	/// The token of the request that sends the result.
	/// </summary>
	public string cancelToken;

	public event Action OnGameUpdateStarted;
	public event Action OnGameUpdateCompleted;

	public static AsyncMPRaceManager GetInstance() {
		return SceneSingleton<RaceManager>.Instance as AsyncMPRaceManager;
	}

	/// <summary>
	/// A live race sends its result; Started fires with the request, Completed on the answer.
	/// </summary>
	public override void EndRace(bool won) {
		base.EndRace(won);
		if (AsyncMode == asyncMode.live) {
			cancelToken = Server.UpdateUser(delegate(object r, string j, ResponsePackage ri) {
				GameUpdateCompleted();
			}, null);
			GameUpdateStarted();
		}
	}

	protected virtual void GameUpdateStarted() {
		if (OnGameUpdateStarted != null) {
			OnGameUpdateStarted();
		}
	}

	protected virtual void GameUpdateCompleted() {
		if (OnGameUpdateCompleted != null) {
			OnGameUpdateCompleted();
		}
	}

	public void GoToMenu() {
		ScenesManager.Instance.ActivatePreparedLevel(ScenesManager.Scene.menu);
	}

	public void GoToMultiplayerMenu() {
		GoToMenu();
	}
}

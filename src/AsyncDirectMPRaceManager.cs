/*
 * Head-to-head race manager: the user properties and racer lookup read the shared static
 * CurrentGame, which must be set before any of them is used.
 */
using UnityEngine;
using System;

/// <summary>
/// Race manager of a head-to-head direct game.
/// </summary>
public class AsyncDirectMPRaceManager : AsyncMPRaceManager {

	public static MDirectGame CurrentGame;

	public event Action OnDirectGameUpdateStarted;
	public event Action OnDirectGameUpdateCompleted;

	public MUser CurrentUser {
		get { return CurrentGame.CurrentUser; }
	}

	public MUser Opponent {
		get { return CurrentGame.Opponent; }
	}

	public RacePlayer GetRacePlayerByUserId(int userId) {
		return CurrentGame.RacePlayers.Find(p => p.UserId == userId);
	}

	/// <summary>
	/// Overriding both hooks means a live EndRace raises only these direct events, so the base
	/// class's own two events stay silent.
	/// </summary>
	protected override void GameUpdateStarted() {
		if (OnDirectGameUpdateStarted != null) {
			OnDirectGameUpdateStarted();
		}
	}

	protected override void GameUpdateCompleted() {
		if (OnDirectGameUpdateCompleted != null) {
			OnDirectGameUpdateCompleted();
		}
	}
}

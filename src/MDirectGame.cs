using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// A head-to-head game: its two users and their racers.
/// </summary>
public class MDirectGame {
	public MUser CurrentUser;
	public MUser Opponent;
	public List<RacePlayer> RacePlayers = new List<RacePlayer>();
}

public class MUser {
	public int ID;
	public string username;
	public int TournamentsPlayed;
	public int TournamentsWon;
	public string PhotoUrl = string.Empty;

	/// <summary>
	/// Hands the user's photo to the callback when it arrives, or null when it can't be had.
	/// </summary>
	public void AsyncGetUserProfileImage(Action<Texture2D> callback) {
		if (string.IsNullOrEmpty(PhotoUrl)) {
			callback(null);
			return;
		}
		EventDispatcher.Instance.StartCoroutine(Utils.fetchImageFromUrl(PhotoUrl, callback));
	}
}

/// <summary>
/// A user's racer: the car, its overvolt skills and its texture.
/// </summary>
public class RacePlayer {
	public int UserId;
	public GameObject Car;
	public OvervoltCar Overvolt = new OvervoltCar();
	public Texture CustomTexture;
	public string TextureUrl = string.Empty;

	public GameObject GetCarGO() {
		return Car;
	}
}

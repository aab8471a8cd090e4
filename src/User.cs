/*
 * The player's saved state, read and written by key through PPCache, which caches ints in memory
 * and writes through to PlayerPrefs. The login id, email and customization strings go straight to
 * PlayerPrefs. Flags are stored as 1 or 0, and only 1 reads as true. Defaults come from other
 * classes: the first shop car for the current car, and SlotManager for the slot level.
 */
using UnityEngine;
using System;

/// <summary>
/// The player's saved state. getUserId is 0 until the game server has registered the player.
/// </summary>
public static class User {

	private const string ppUserId = "userId";
	private const string ppPremium = "premium";
	private const string ppCurrentCar = "currentCar";
	private const string ppMoney = "money";
	private const string ppSlotLevel = "slotLevel";
	private const string ppPlatformLogin = "platformLogin";
	private const string ppLoginId = "loginId";
	private const string ppLoginType = "loginType";
	private const string ppEmail = "email";
	private const string ppCarCustomization = "carCustomization";

	public static int getUserId() {
		return PPCache.GetInt(ppUserId, 0);
	}

	public static bool isPremium() {
		return PPCache.GetInt(ppPremium, 0) == 1;
	}

	public static int getCurrentCar() {
		return PPCache.GetInt(ppCurrentCar, ShopManager.Cars[0].id);
	}

	public static int getUserMoney() {
		return PPCache.GetInt(ppMoney, 0);
	}

	/// <summary>
	/// Adds to the stored balance, so adding 500 to 1200 stores 1700.
	/// </summary>
	public static void addUserMoney(int money) {
		PPCache.SetInt(ppMoney, getUserMoney() + money);
	}

	public static int getSlotLevel() {
		return PPCache.GetInt(ppSlotLevel, SlotManager.defaultSlotLevel);
	}

	public static void setSlotLevel(int level) {
		PPCache.SetInt(ppSlotLevel, level);
	}

	public static bool isPlatformLogged() {
		return PPCache.GetInt(ppPlatformLogin, 0) == 1;
	}

	public static void setPlatformLogin(bool logged) {
		PPCache.SetInt(ppPlatformLogin, logged ? 1 : 0);
	}

	public static void setLoginId(string loginId) {
		PlayerPrefs.SetString(ppLoginId, loginId);
	}

	public static void setLoginType(MUserAccount.AccountType type) {
		PPCache.SetInt(ppLoginType, (int) type);
	}

	public static void setEmail(string email) {
		PlayerPrefs.SetString(ppEmail, email);
	}

	/// <summary>
	/// The key of the cloud customization the player chose for the car, or empty.
	/// </summary>
	public static string getCarCustomization(int carId) {
		// The key is the prefix followed by the car id, so car 3 reads carCustomization3.
		return PlayerPrefs.GetString(ppCarCustomization + carId, string.Empty);
	}

	/// <summary>
	/// Login fetches the user info from the cloud instance that Client.debug chose, and both
	/// callbacks pass straight through.
	/// </summary>
	public static void Login(Action callback, Action errorCallback) {
		Cloud.Instance.getUserInfo(callback, errorCallback);
	}
}

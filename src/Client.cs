using System;

/// <summary>
/// Build-wide settings of the game client.
/// </summary>
public static class Client {

	/// <summary>
	/// Debug builds keep the cloud on this device (CloudFake) and the analytics session open on pause.
	/// </summary>
	public static bool debug = false;

	/// <summary>
	/// The game server's address, from the setting GAME_SERVER_URL.
	/// </summary>
	public static string serverUrl = Environment.GetEnvironmentVariable("GAME_SERVER_URL");

	/// <summary>
	/// True until the first launch has been counted.
	/// </summary>
	public static bool firstRun {
		get { return PPCache.GetInt("launchCounter", 0) == 0; }
	}
}

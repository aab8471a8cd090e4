/// <summary>
/// Declares the power-up kinds as a nested enum, and beside it three multiplayer difficulty levels.
/// </summary>
public class IPowerUp {

	public enum powerUpType {
		turbo,
		shield,
		missile,
		oil
	}
}

public enum MultiplayerDifficulty {
	Easy,
	Medium,
	Hard
}

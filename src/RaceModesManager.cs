/// <summary>
/// The mode of the race being played, set by whoever loads a race.
/// </summary>
public static class RaceModesManager {

	public enum RaceModes {
		SinglePlayer,
		AsyncTournament,
		AsyncDirect
	}

	public static RaceModes mode = RaceModes.SinglePlayer;
}

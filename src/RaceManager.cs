using UnityEngine;

/// <summary>
/// Runs a race of the current world and level, and ends it at the finish line.
/// </summary>
public class RaceManager : SceneSingleton<RaceManager> {

	public static int world = 1;
	public static int level = 1;

	/// <summary>
	/// Losses in a row; kept across scene loads.
	/// </summary>
	private static int loseCount;

	public GameObject endedPanel;

	public bool PlayerWonThisGame;

	public int LoseCount {
		get { return loseCount; }
		set { loseCount = value; }
	}

	/// <summary>
	/// Called at the finish line: sets the result, counts a loss and shows the end panel.
	/// </summary>
	public virtual void EndRace(bool won) {
		D.L("Race ended: " + (won ? "won" : "lost"));
		PlayerWonThisGame = won;
		if (!won) {
			LoseCount++;
		}
		endedPanel.SetActive(true);
	}

	public void ResetGame() {
		ScenesManager.Instance.ActivatePreparedLevel(ScenesManager.Scene.race);
	}

	public void GoToNextRace() {
		level++;
		ScenesManager.Instance.ActivatePreparedLevel(ScenesManager.Scene.race);
	}

	public void GoToLevelList() {
		ScenesManager.Instance.ActivatePreparedLevel(ScenesManager.Scene.menu);
	}

	/// <summary>
	/// Shows the loading screen before a scene change.
	/// </summary>
	public void StartLoading() {
		WaitPanel.Instance.ShowModal("label.loading", false);
	}
}

/*
 * Checks EndedPanelManager as driven by RaceManager.EndRace in single-player, tournament and
 * direct modes. Race sets the static mode, world and level, builds an inactive EndedPanel with
 * hidden win and lose labels and panels, and hands it to a race manager of the chosen type. The
 * tests then advance game time through Loop, sometimes against a local GameServer. They read which
 * parts are active and in place, the time scale, SuggestionPanel and WaitPanel, and the loaded
 * level name.
 */
using UnityEngine;
using Xunit;

/// <summary>The end-of-race panel in each race mode, from the race manager ending the race.</summary>
public class EndedPanelTests : Game
{
    private RaceManager race;
    private EndedPanelManager panel;

    /// <summary>
    /// world and level default to 1 and 3, a position that the suggestion theory shows opening on a
    /// first loss.
    /// </summary>
    private void Race<T>(RaceModesManager.RaceModes mode, int world = 1, int level = 3) where T : RaceManager
    {
        RaceModesManager.mode = mode;
        RaceManager.world = world;
        RaceManager.level = level;
        GameObject scene = Child(null, "scene");
        race = Child(scene, "race").AddComponent<T>();
        GameObject end = Child(scene, "EndedPanel");
        // EndRace is expected to bring the panel up, and its parts start hidden so each test can
        // see which ones get turned on.
        end.SetActive(false);
        panel = end.AddComponent<EndedPanelManager>();
        Child(end, "background").AddComponent<UIWidget>();
        foreach (string part in new[] { "winLabel", "loseLabel", "winPanel", "losePanel" }) Child(end, part).SetActive(false);
        panel.winLabel = end.transform.Find("winLabel").gameObject;
        panel.loseLabel = end.transform.Find("loseLabel").gameObject;
        panel.winPanel = end.transform.Find("winPanel").gameObject;
        panel.losePanel = end.transform.Find("losePanel").gameObject;
        race.endedPanel = end;
    }

    /// <summary>
    /// A part counts as shown when it is active and has slid to the panel's origin.
    /// </summary>
    private bool In(GameObject shown) => shown.activeSelf && shown.transform.localPosition == Vector3.zero;

    [Fact]
    public void SinglePlayerLossShowsLosePanelThenTheSuggestionWhoseConfirmLoadsTheShop()
    {
        Client.serverUrl = GameServer.Start();
        Race<RaceManager>(RaceModesManager.RaceModes.SinglePlayer);
        race.EndRace(false);
        // Ending slows time to a tenth, and it is back to 1 by the time the suggestion opens.
        Assert.Equal(0.1f, Time.timeScale);
        Loop.Frame();
        // Restart and level-list presses made right after ending load no level.
        panel.RestartRace();
        panel.GoToLevelList();
        Loop.Run(1.2f);
        Assert.True(panel.loseLabel.activeSelf);
        Assert.Equal(string.Empty, Application.loadedLevelName);
        Assert.True(Loop.RunUntil(() => SuggestionPanel.Instance.IsShown, 10f));
        Assert.Equal(1f, Time.timeScale);
        Assert.True(In(panel.losePanel));
        Assert.False(panel.winPanel.activeSelf);
        // Waits until the user sync with GameServer has been logged and the music is back at full
        // volume.
        Loop.RunUntil(() => Output.ToString().Contains("User Synced!!!") && SoundManager.Instance.music.volume == 1f, 10f);
        Assert.Contains("User Synced!!!", Output.ToString());

        SuggestionPanel.Instance.Confirm();
        // Confirming picks the suggested car for world 1 and targets menu panel 3 aligned to the
        // bottom. A wait panel shows first, and the menu loads between 1.1 and 1.3 seconds later.
        Assert.Equal(ShopManager.GetCarToSuggest(1).id, PanelShopManager.startCarId);
        Assert.Equal(3, TransitionMenu.panel);
        Assert.Equal(TransitionMenu.align.bottom, TransitionMenu.panelAlign);
        Loop.Run(1.1f);
        Assert.True(WaitPanel.Instance.IsShown);
        Assert.Equal(string.Empty, Application.loadedLevelName);
        Loop.Run(0.2f);
        Assert.Equal("menu", Application.loadedLevelName);
    }

    [Fact]
    public void DeclinedSuggestionUnlocksTheButtonsAndResetsTheLossCount()
    {
        Race<RaceManager>(RaceModesManager.RaceModes.SinglePlayer);
        race.EndRace(false);
        Loop.RunUntil(() => SuggestionPanel.Instance.IsShown, 10f);
        // While the suggestion is open, the level-list button loads nothing.
        panel.GoToLevelList();
        Loop.Frame();
        Assert.Equal(string.Empty, Application.loadedLevelName);
        SuggestionPanel.Instance.Decline();
        Assert.Equal(0, race.LoseCount);
        // The button becomes active again on the fifth frame after the decline, not on the fourth.
        Loop.Frames(4);
        Assert.False(LevelListButton.activeBtn);
        Loop.Frame();
        Assert.True(LevelListButton.activeBtn);
        panel.GoToLevelList();
        Loop.Frame();
        Assert.Equal("menu", Application.loadedLevelName);
    }

    [Fact]
    public void SinglePlayerWinShowsTheWinPanelWithLiveButtons()
    {
        Race<RaceManager>(RaceModesManager.RaceModes.SinglePlayer);
        race.EndRace(true);
        Loop.RunUntil(() => In(panel.winPanel), 10f);
        Assert.False(panel.losePanel.activeSelf);
        panel.RestartRace();
        Loop.Frame();
        Assert.Equal("race", Application.loadedLevelName);
    }

    [Theory]
    [InlineData(1, 3, 1, 0, true)]
    [InlineData(1, 2, 1, 0, false)]
    [InlineData(2, 1, 3, 1, true)]
    [InlineData(1, 4, 2, 1, false)]
    [InlineData(3, 1, 8, 3, true)]
    [InlineData(1, 3, 10, 4, true)]
    [InlineData(1, 3, 11, 5, false)]
    public void SuggestionOpensWhenLossesMatchTheTimesShown(int world, int level, int losses, int shown, bool opens)
    {
        // Shows the panel shown times and then declines it. LoseCount is set one below losses
        // before this loss ends the race. For example, world 1 level 3 opens at loss 1 with 0
        // shown and at loss 10 with 4 shown, but not at loss 11 with 5 shown.
        for (int i = 0; i < shown; i++) SuggestionPanel.Instance.Show(SuggestionPanel.SuggestionType.SHOP, null, null);
        SuggestionPanel.Instance.Decline();
        Race<RaceManager>(RaceModesManager.RaceModes.SinglePlayer, world, level);
        race.LoseCount = losses - 1;
        race.EndRace(false);
        // Six seconds lets the lose panel arrive and any suggestion open.
        Loop.Run(6f);
        Assert.True(In(panel.losePanel));
        Assert.Equal(opens, SuggestionPanel.Instance.IsShown);
    }

    [Fact]
    public void TournamentPanelWaitsForTheGameServersAnswer()
    {
        Client.serverUrl = GameServer.Start();
        Race<AsyncMPRaceManager>(RaceModesManager.RaceModes.AsyncTournament);
        race.EndRace(true);
        // Tournament mode shows the wait panel at once and keeps normal time. The result label
        // stays hidden until the server's answer removes the wait panel.
        Assert.True(WaitPanel.Instance.IsShown);
        Assert.Equal(1f, Time.timeScale);
        Loop.Run(1f);
        Assert.False(panel.winLabel.activeSelf);
        Assert.True(Loop.RunUntil(() => !WaitPanel.Instance.IsShown, 10f));
        Loop.Run(3f);
        Assert.True(In(panel.winPanel));
    }

    [Fact]
    public void CancellingTheWaitDropsTheRequestAndLoadsTheMenu()
    {
        Client.serverUrl = GameServer.Start();
        Race<AsyncDirectMPRaceManager>(RaceModesManager.RaceModes.AsyncDirect);
        race.EndRace(false);
        // Cancelling loads the menu on the next frame, and the answer that arrives later shows
        // neither label nor panel.
        WaitPanel.Instance.ClickCancel();
        Loop.Frame();
        Assert.Equal("menu", Application.loadedLevelName);
        Loop.RunUntil(() => !Loop.RequestsPending, 10f);
        Loop.Run(3f);
        Assert.False(panel.loseLabel.activeSelf);
        Assert.False(panel.losePanel.activeSelf);
    }

    [Fact]
    public void ReplayShowsOnlyTheLabelThenGoesToTheMenu()
    {
        Race<AsyncDirectMPRaceManager>(RaceModesManager.RaceModes.AsyncDirect);
        ((AsyncMPRaceManager)race).AsyncMode = AsyncMPRaceManager.asyncMode.replay;
        race.EndRace(true);
        Loop.Run(0.5f);
        Assert.True(panel.winLabel.activeSelf);
        Loop.RunUntil(() => Application.loadedLevelName == "menu", 10f);
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.False(panel.winPanel.activeSelf);
    }
}

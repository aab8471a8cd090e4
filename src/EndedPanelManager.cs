/*
 * Shows the end-of-race result. On enable it dims the background and, in single-player or async
 * replay, starts a coroutine that drops a win or lose label in and then either returns to the menu
 * (replay) or slides in the matching panel. In non-replay async modes it waits for the manager's
 * game-update events subscribed in Awake: UpdateStarted shows a cancellable loading modal,
 * UpdateCompleted closes it and runs the same coroutine. _activeButtons blocks the restart and
 * level-list buttons until the panel, and possibly a shop suggestion after repeated losses, has
 * settled. OnDisable parks everything offscreen for the next use.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;

public class EndedPanelManager : FinderBaseClass {
    
    public GameObject winPanel;
    public GameObject losePanel;

    public GameObject winLabel;
    public GameObject loseLabel;
    public AsyncMPRaceManager asyncManager;

    /// <summary>
    /// Offscreen point above the view; labels and panels tween from here to zero and are reset here
    /// on disable.
    /// </summary>
    Vector3 startPosition = new Vector3(0, 1000f, 0);
    private bool win;
    /// <summary>
    /// True means restart and level-list clicks are accepted; NextRace and GoToMultiplayerMenu do
    /// not check it.
    /// </summary>
    private bool _activeButtons = true;

    void Awake()
    {
        // Each async manager type exposes its own started/completed events; in both branches
        // asyncManager ends up as the scene's race manager.
        if(RaceModesManager.mode == RaceModesManager.RaceModes.AsyncTournament)
        {      
            asyncManager = (AsyncMPRaceManager)SceneSingleton<RaceManager>.Instance;
            asyncManager.OnGameUpdateStarted += UpdateStarted;
            asyncManager.OnGameUpdateCompleted += UpdateCompleted;         
        }
        else if(RaceModesManager.mode == RaceModesManager.RaceModes.AsyncDirect)
        {            
            AsyncDirectMPRaceManager m = (AsyncDirectMPRaceManager)SceneSingleton<RaceManager>.Instance;
            m.OnDirectGameUpdateStarted += UpdateStarted;
            m.OnDirectGameUpdateCompleted += UpdateCompleted;       
            asyncManager = m;
        }
    }

    void OnEnable()
    {
        win = SceneSingleton<RaceManager>.Instance.PlayerWonThisGame;
        PrefabSingleton<SoundManager>.Instance.FadeMusicVolTo(0.1f);
        winLabel.SetActive(false);
        loseLabel.SetActive(false);
        // Cleared here and set again only in the non-single-player branch.
        asyncManager = null;
        TweenAlpha background = TweenAlpha.Begin(getGO("background"), 1f, 0.3f);
        background.from = 0f;

        if(RaceModesManager.mode == RaceModesManager.RaceModes.SinglePlayer)
        {
            _activeButtons = false;
            // Slow motion for the single-player finish; WaitForSeconds uses scaled time, so at 0.1
            // scale each 0.1 s half of the delay takes about 1 s of real time before timescale is
            // restored.
            Time.timeScale = 0.1f;
            StartCoroutine(delayedActivatePanel(win, 0.2f));
        }
        else
        {
            asyncManager = (AsyncMPRaceManager)SceneSingleton<RaceManager>.Instance;
            // Only replay starts the result sequence at once; other async modes wait for
            // UpdateCompleted.
            if(asyncManager.AsyncMode == AsyncMPRaceManager.asyncMode.replay)
            {
                StartCoroutine(delayedActivatePanel(win, 0.2f));
                WaitPanel.Instance.CloseModal();
            }
        }

    }

    private void UpdateStarted()
    {
        // Restores normal time so the loading wait is not slowed.
        Time.timeScale = 1f;
        // Cancel invalidates the manager's pending request through its cancelToken and leaves for
        // the menu; a new handler is added with += on each call.
        WaitPanel.Instance.onClickCancel += () => {
            AsyncMPRaceManager m = (AsyncMPRaceManager) SceneSingleton<RaceManager>.Instance;
            Server.InvalidateRequest(m.cancelToken);
            m.GoToMenu();
        };
        WaitPanel.Instance.ShowModal("label.loading", false);

    }

    private void UpdateCompleted()
    {
        WaitPanel.Instance.CloseModal();
        StartCoroutine(delayedActivatePanel(win, 0.2f));
    }
    

    /// <summary>
    /// Sequence: feedback sound, label drops in from above, timescale restored, label held about 1
    /// s and pushed off below, then either a return to the menu for replay or the result panel,
    /// button state and a user sync scheduled 1 s later.
    /// </summary>
    IEnumerator delayedActivatePanel(bool win, float delay)
    {
        GameObject goL = win ? winLabel : loseLabel;

        SoundManager.playFX(win ? soundFX.fx_positive_sound : soundFX.fx_negative_sound);
        yield return new WaitForSeconds(delay/2);

        winLabel.SetActive(win);
        loseLabel.SetActive(!win);

        SoundManager.playFX(soundFX.fx_woosh);
        TweenPosition tpL = TweenPosition.Begin(goL, 0.5f, Vector3.zero);
        tpL.from = startPosition;
        tpL.animationCurve = TweenAnimations.rebound;

        yield return new WaitForSeconds(delay / 2);

        Time.timeScale = 1f;

        yield return new WaitForSeconds(1f);

        TweenPosition tpL2 = TweenPosition.Begin(goL, 0.5f, new Vector3(0f, -1000f, 0f));
        tpL2.from = Vector3.zero;

        // Replay games skip the result panel and go back to the menu behind a loading modal.
        if(RaceModesManager.mode != RaceModesManager.RaceModes.SinglePlayer 
            && ((AsyncMPRaceManager)SceneSingleton<RaceManager>.Instance).AsyncMode == AsyncMPRaceManager.asyncMode.replay)
        {
            WaitPanel.Instance.ShowModal("label.loading", false);
            AsyncMPRaceManager m = (AsyncMPRaceManager)SceneSingleton<RaceManager>.Instance;
            m.GoToMenu();
            yield break;
        }

        losePanel.SetActive(!win);
        winPanel.SetActive(win);

        GameObject go = win ? winPanel : losePanel;
        TweenPosition tp = TweenPosition.Begin(go, 0.5f, Vector3.zero);
        tp.from = startPosition;
        tp.animationCurve = TweenAnimations.rebound;
        SoundManager.playFX(soundFX.fx_woosh);

        // On a single-player loss the buttons stay locked until the panel tween finishes, and stay
        // locked if a suggestion is shown; its decline callback unlocks them.
        if(!win)
        {
            if(RaceModesManager.mode == RaceModesManager.RaceModes.SinglePlayer)
            {
                tp.AddOnFinished(new EventDelegate(() =>
                {
                    _activeButtons = !_CheckSuggestionTips();
                }));
            }
            else
            {
                _activeButtons = true;
            }
            // Music lowered to 0.1 in OnEnable is brought back up here, only after a loss.
            Utils.CallDelayCoroutine(() =>
            {
                PrefabSingleton<SoundManager>.Instance.FadeMusicVolTo(1f);
            }, 1f, this);
        }
        else
        {
            _activeButtons = true;
        }

        // The catch covers scheduling the delayed sync; the sync itself runs later, outside this
        // try.
        try
        {
            Utils.CallDelayCoroutine(() => {
                Server.UpdateUser((object r, string j, ResponsePackage ri) => {
                    D.L("User Synced!!!");
                }, null);
            }, 1f, this);
        }
        catch (Exception exc)
        {
            Debug.Log(exc.ToString());
        }
    }

    /// <summary>
    /// Returns every label and panel to inactive at the offscreen start so the next OnEnable tweens
    /// in from the same place.
    /// </summary>
    void OnDisable()
    {
        winLabel.SetActive(false);
        winLabel.transform.localPosition = startPosition;
        loseLabel.SetActive(false);
        loseLabel.transform.localPosition = startPosition;
        winPanel.SetActive(false);
        winPanel.transform.localPosition = startPosition;
        losePanel.SetActive(false);
        losePanel.transform.localPosition = startPosition;
    }


    public void RestartRace()
    {
        if(!_activeButtons) return;
        SceneSingleton<RaceManager>.Instance.ResetGame();
    }

    public void NextRace()
    {
        SceneSingleton<RaceManager>.Instance.GoToNextRace();
    }

    public void GoToLevelList()
    {
        if(!_activeButtons) return;
        SceneSingleton<RaceManager>.Instance.GoToLevelList();
    }

    private void GoToMenu()
    {
        ScenesManager.Instance.ActivatePreparedLevel(ScenesManager.Scene.menu);
    }

    public void GoToMultiplayerMenu() {
        asyncManager.GoToMultiplayerMenu();
    }

    /// <summary>
    /// Suggests the shop only from world 1 level 3 on or in any later world, when the lose count
    /// hits the threshold for how often the suggestion was already shown: 1, 3, 5, 8, 10 losses for
    /// show counts 0 to 4. E.g. shown once before, the third loss triggers it; after five shows it
    /// never does.
    /// </summary>
    private bool _CheckSuggestionTips()
    {
        if((((RaceManager.world == 1 && RaceManager.level >= 3) || RaceManager.world > 1)
            && SceneSingleton<RaceManager>.Instance.LoseCount == 1 && SuggestionPanel.GetShowCount() == 0)
            || (SuggestionPanel.GetShowCount() == 1 
            && ((RaceManager.world == 1 && RaceManager.level >= 3) || RaceManager.world > 1)
            && SceneSingleton<RaceManager>.Instance.LoseCount == 3)
            || (SuggestionPanel.GetShowCount() == 2
            && ((RaceManager.world == 1 && RaceManager.level >= 3) || RaceManager.world > 1)
            && SceneSingleton<RaceManager>.Instance.LoseCount == 5)
            || (SuggestionPanel.GetShowCount() == 3
            && ((RaceManager.world == 1 && RaceManager.level >= 3) || RaceManager.world > 1)
            && SceneSingleton<RaceManager>.Instance.LoseCount == 8)
            || (SuggestionPanel.GetShowCount() == 4
            && ((RaceManager.world == 1 && RaceManager.level >= 3) || RaceManager.world > 1)
            && SceneSingleton<RaceManager>.Instance.LoseCount == 10)
            )
        {
            // Returning true keeps the buttons locked until the suggestion's decline callback
            // unlocks them.
            _ShowSuggestPanel();
            return true;
        }

        return false;
    }

    private void _ShowSuggestPanel()
    {
        // Confirm action: preselects the suggested car for the current world in the shop panel and
        // switches to the menu, first starting the loading screen if a race scene is active.
        EventDelegate confirmGalery = new EventDelegate(() =>
        {
            PanelShopManager.startCarId = ShopManager.GetCarToSuggest(RaceManager.world).id;
            TransitionMenu.setPanel(3, TransitionMenu.align.bottom);
            if (SceneSingleton<RaceManager>.IsInstanced())
            {
                Utils.CallDelayCoroutine(() =>
                {
                    SceneSingleton<RaceManager>.Instance.StartLoading();
                }, 1f);

                Utils.CallDelayCoroutine(() =>
                {
                    ScenesManager.Instance.changingSceneTo(ScenesManager.Scene.menu);
                }, 1.2f);
            }
            else
            {
                ScenesManager.Instance.changingSceneTo(ScenesManager.Scene.menu);
            }

        });


        // Level-list buttons are off while the suggestion is pending; declining turns them back on
        // five frames later, unlocks this panel's buttons and resets the lose count so thresholds
        // count from zero again.
        LevelListButton.activeBtn = false;
        Utils.CallDelayCoroutine(() =>
        {
            SuggestionPanel.Instance.Show(SuggestionPanel.SuggestionType.SHOP, () =>
            {
                confirmGalery.Execute();
            }, () =>
            {
                Utils.CallWaitFrameCoroutine(() =>
                {
                    LevelListButton.activeBtn = true;
                }, 5);
                _activeButtons = true;
                SceneSingleton<RaceManager>.Instance.LoseCount = 0;
            });
        }, 1f);
    }

    public void ShowGiftBag()
    {
    }
}

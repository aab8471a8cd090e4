/*
 * Drives the analytics singletons and checks the bridge calls they print into the captured output.
 * Calls keeps only the output lines that start with a given prefix, so each test can assert the
 * exact text and order of the calls: session start, first-launch versus later event names, step
 * and firstAction counters, shopping totals, pause and quit handling, and the Distimo start-up and
 * purchase calls.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

/// <summary>Flurry events and Distimo, as the Java calls the bridge prints.</summary>
public class AnalyticsTests : Game
{
    /// <summary>
    /// Each line's end is trimmed so a trailing \r cannot break exact matches; an empty prefix
    /// keeps every line.
    /// </summary>
    private string[] Calls(string sdk) => Output.ToString().Split('\n').Where(l => l.StartsWith(sdk)).Select(l => l.TrimEnd()).ToArray();

    [Fact]
    public void FirstLaunchIsPrefixedAndTheNextIsCountedWithoutPrefix()
    {
        FlurryEvents.Instance.RacePage(1, 2);
        string[] first = Calls("FlurryAgent");
        // The first launch prints two calls before the session start, where the restart below
        // prints three, and its events carry the firstRun_ prefix with launchCounter=1.
        Assert.Equal("FlurryAgent.onStartSession(UnityPlayer.currentActivity, YOUR_FLURRY_API_KEY)", first[2]);
        Assert.Matches(@"^FlurryAgent\.logEvent\(firstRun_appLaunch, \{launchCounter=1, userId=t\d+, premium=False\}\)$", first[3]);
        Assert.Matches(@"^FlurryAgent\.logEvent\(firstRun_appTime, \{launchCounter=1, userId=t\d+, premium=False\}, True\)$", first[4]);
        Assert.Matches(@"^FlurryAgent\.logEvent\(firstRun_racePageView, \{world=1, level=2, world-level=1-2, launchCounter=1, userId=t\d+, premium=False, step=1, firstAction=True\}\)$", first[5]);
        PlayerPrefs.SetInt("userId", 42);
        // With userId 42 saved, the restarted run is launch 2: event names lose the prefix and the
        // saved id replaces the generated t-number.
        Restart();
        // Clearing the captured text leaves only the restarted run's calls for the exact
        // comparison.
        Output.GetStringBuilder().Clear();
        FlurryEvents.Instance.LogRecallReceived(3);
        Assert.Equal(new[] {
            "FlurryAgent.setVersionName(1.3.1)",
            "FlurryAgent.setUserId(42)",
            "FlurryAgent.setContinueSessionMillis(10000)",
            "FlurryAgent.onStartSession(UnityPlayer.currentActivity, YOUR_FLURRY_API_KEY)",
            "FlurryAgent.logEvent(appLaunch, {launchCounter=2, userId=42, premium=False})",
            "FlurryAgent.logEvent(appTime, {launchCounter=2, userId=42, premium=False}, True)",
            "FlurryAgent.logEvent(3RecallPushReceived)" }, Calls("FlurryAgent"));
    }

    [Fact]
    public void StepsCountPageViewsAndRaceEventsAndOnlyTheFirstAskingEventIsTheFirstAction()
    {
        FlurryEvents.Instance.MoneyGained(5).AdvClick("top", "menu").RacePage(1, 2).spRaceStart(1, 2);
        // Skip(2) drops the launch and app-time events, leaving the four chained events in order.
        string[] events = Calls("FlurryAgent.logEvent").Skip(2).ToArray();
        // Money gained takes neither counter; the ad click is the first action, the race page is
        // then step 1 without firstAction, and the race start is step 2.
        Assert.DoesNotMatch("step|firstAction", events[0]);
        Assert.Matches(@"premium=False, firstAction=True\}\)$", events[1]);
        Assert.Matches(@"premium=False, step=1\}\)$", events[2]);
        Assert.Matches(@"spRaceStart, \{.*car=1, .*premium=False, step=2\}\)$", events[3]);
    }

    [Fact]
    public void ABoughtCarCarriesItsShopCurrencyAndPriceAndTheShoppingTimeCountsIt()
    {
        FlurryEvents.Instance.ShoppingTimeStart().CarBought(4).ShoppingTimeStop();
        string[] calls = Calls("FlurryAgent");
        Assert.StartsWith("FlurryAgent.logEvent(firstRun_carBought, {car=4, currency=cash, value=3, ", calls[^2]);
        Assert.StartsWith("FlurryAgent.endTimedEvent(firstRun_shoppingTime, {money=0, carBought=1, overvolts=0, powerupBought=0, powerupSold=0, carInteraction=0, ", calls[^1]);
    }

    [Theory]
    [InlineData(false, 1)]
    [InlineData(true, 0)]
    public void APauseEndsTheSessionAndAResumeStartsItAgainButNotInDebug(bool debug, int ends)
    {
        Client.debug = debug;
        Flurry flurry = Flurry.Instance;
        // With debug off, the pause ends the session once and the resume starts a second one (2
        // starts); with debug on there is no end and no extra start (1 start).
        flurry.gameObject.SendMessage("OnApplicationPause", true);
        Assert.Equal(ends, Calls("FlurryAgent.onEndSession(UnityPlayer.currentActivity)").Length);
        flurry.gameObject.SendMessage("OnApplicationPause", false);
        Assert.Equal(1 + ends, Calls("FlurryAgent.onStartSession(").Length);
    }

    [Fact]
    public void AQuitEndsTheAppTimeThenTheSession()
    {
        _ = Flurry.Instance;
        Application.Quit();
        Assert.Equal(new[] { "FlurryAgent.endTimedEvent(firstRun_appTime)", "FlurryAgent.onEndSession(UnityPlayer.currentActivity)" }, Calls("FlurryAgent").TakeLast(2));
    }

    [Theory]
    [InlineData(0, false)]
    [InlineData(42, true)]
    public void DistimoStartsOnTheUiThreadWithItsKeyAndForwardsAPositiveUserId(int userId, bool forwarded)
    {
        PlayerPrefs.SetInt("userId", userId);
        GameObject go = Child(null, "Distimo");
        go.SetActive(false);
        go.AddComponent<DistimoIP>();
        go.SetActive(true);
        // Every output line is kept here, so the run-on-UI-thread call must be the first thing
        // printed and the SDK start the second.
        string[] calls = Calls("");
        Assert.Equal("UnityPlayer.currentActivity.runOnUiThread(Runnable)", calls[0]);
        Assert.Equal("DistimoSDK.onCreate(UnityPlayer.currentActivity, YOUR_DISTIMO_APP_KEY)", calls[1]);
        Assert.Equal(forwarded, calls.Contains("DistimoSDK.setUserID(42)"));
    }

    [Fact]
    public void DistimoLogsPurchasesWithTheirArguments()
    {
        // The in-app purchase's middle argument does not appear in the printed call.
        DistimoIP.Instance.logExternalPurchase("coins", "EUR", 0.99, 2).logInAppPurchase("car4", "3 €", "order1");
        Assert.Equal(new[] { "DistimoSDK.onExternalPurchase(coins, EUR, 0.99, 2)", "DistimoSDK.onInAppPurchase(car4, order1)" }, Calls("DistimoSDK").TakeLast(2));
    }
}

/*
 * Builds analytics events for the Flurry SDK from game actions. Each public method fills a string
 * dictionary with its own keys, passes it through getParams to add the launch count, user id,
 * premium flag and, if asked, a step number and first-action flag, then logs it under a name
 * prefixed by firstRunToken. Some pairs start and end a timed event by the same name (appTime,
 * shoppingTime, shoppingCarInteraction, racingTime). The shopping counters are shared between the
 * car, power-up and shopping-time methods. Methods return the single instance so calls can be
 * chained.
 */
using UnityEngine;
using System.Collections.Generic;

public class FlurryEvents
{
	/// <summary>
	/// Used both as the stored preference key and as the parameter name added to every event by
	/// getParams.
	/// </summary>
	private const string ppLaunchCounter = "launchCounter";
	
	public enum whyBuy { lowCredits, premiumWorld, premiumMultiplayer};
	/// <summary>
	/// Enum names go straight into page-view event names, so renaming a member changes the logged
	/// event name.
	/// </summary>
	public enum Pages {achievement, cameraEditor, purchase, customization, multiplayer, world, level, options, shop, facebookFriends, ranking, stats, splash, credits, race};
	public enum WebCalls { carCustomization, achievement }
	
	
	// Singleton
	
	private static FlurryEvents instance;
	
	/// <summary>
	/// Runs once per process, on the first read of Instance, so the stored launch counter goes up
	/// once per run.
	/// </summary>
	private FlurryEvents()
	{
		// Fixed for the instance's lifetime, so every event of a first run gets a distinct name
		// and timed start/end names always match.
		firstRunToken = Client.firstRun ? "firstRun_" : string.Empty;
		
		firstUserAction = true;
		
		// The count is read, incremented and written back; with nothing stored the first launch
		// reports 1.
		launchCounter = PPCache.GetInt(ppLaunchCounter, 0);
		launchCounter++;
		PPCache.SetInt(ppLaunchCounter, launchCounter);
		
		// Without a positive user id a "t"-prefixed timestamp is used; it stays fixed for this
		// instance even if the user logs in later.
		if(User.getUserId()>0)
		{
			userId = User.getUserId().ToString();
		}
		else
		{
			userId = "t" + Utils.getTimestamp();
		}
	}
	
	/// <summary>
	/// Lazily creates the instance on first access; nothing resets it afterwards.
	/// </summary>
	public static FlurryEvents Instance
	{
		get
		{
			if(instance == null)
			{
				instance = new FlurryEvents();
			}
			
			return instance;
		}
	}
	
	
	//Vari


	#region misc

	private bool askedToBuy = false;
	/// <summary>
	/// Set for the process in the constructor.
	/// </summary>
	private string firstRunToken = string.Empty;
	/// <summary>
	/// Set true by the constructor and cleared by the first getParams call that checks for it.
	/// </summary>
	private bool firstUserAction = false;
	private int carBoughts = 0;
	private int powerupSolds = 0;
	private int powerupBoughts = 0;
	private int carInteractions = 0;
	private int overvolts = 0;
	private int launchCounter = 0;
	private string userId = string.Empty;
	/// <summary>
	/// Shared sequence for all calls that pass countSteps, so page views and race events are
	/// numbered in one series.
	/// </summary>
	private int step = 0;

	/// <summary>
	/// Appends the common keys to the caller's dictionary, or to a new one when p is null, and
	/// returns the same object. It uses Add, so a caller dictionary that already holds
	/// launchCounter, userId, premium, step or firstAction throws.
	/// </summary>
	Dictionary<string, string> getParams(Dictionary<string, string> p = null, bool countSteps = false, bool checkForFirstAction = false)
	{
		if(p == null)
			p = new Dictionary<string, string>();

		p.Add(ppLaunchCounter, launchCounter.ToString());
		p.Add("userId", userId);
		p.Add("premium",User.isPremium().ToString());

		if (countSteps)
		{
			// Pre-increment: the first counted event reports step 1. For example, a splash page
			// view then spRaceStart report steps 1 and 2.
			p.Add("step", (++step).ToString());
		}
		
		// Only the first event that asks gets firstAction=True. Events that don't ask leave the
		// flag set.
		if(checkForFirstAction && firstUserAction)
		{
			firstUserAction = false;
			p.Add("firstAction",true.ToString());
		}

		return p;
	}
	#endregion

	#region basic events
	public FlurryEvents AppLaunch()
	{
		Flurry.Instance.LogEvent(firstRunToken + "appLaunch", getParams());
		// The true argument starts a timed event, which AppClosing ends by the same prefixed name.
		Flurry.Instance.LogEvent(firstRunToken + "appTime", getParams(), true);
		return this;
	}

	public FlurryEvents AppClosing()
	{
		Flurry.Instance.EndTimedEvent(firstRunToken + "appTime");
		return this;
	}

	public FlurryEvents MoneyGained(int money)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "money", money.ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "moneyGained", getParams(p));
		return this;
	}
	
	public FlurryEvents MoneySpent(int money)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "money", money.ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "moneySpent", getParams(p));
		return this;
	}
	
	public FlurryEvents Achievement(string key)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "achievement", key } };
		Flurry.Instance.LogEvent(firstRunToken + "achievementUnlocked", getParams(p));
		return this;
	}
	#endregion

	#region pageviews

	/// <summary>
	/// Builds the name from the enum, e.g. "creditsPageView", or "firstRun_creditsPageView" on a
	/// first run. Page views always count a step and check for the first action.
	/// </summary>
	private FlurryEvents PageView(Pages what, Dictionary<string, string> p)
	{
		Flurry.Instance.LogEvent(firstRunToken + what + "PageView", getParams(p, true, true));
		return this;
	}

	public FlurryEvents CreditsPage()
	{
		return PageView(Pages.credits, null);
	}
	public FlurryEvents OptionsPage()
	{
		return PageView(Pages.options, null);
	}
	public FlurryEvents CustomizationPage()
	{
		return PageView(Pages.customization, null);
	}
	public FlurryEvents SplashPage()
	{
		return PageView(Pages.splash, null);
	}
	public FlurryEvents MultiplayerPage()
	{
		return PageView(Pages.multiplayer, null);
	}
	public FlurryEvents WorldsPage()
	{
		return PageView(Pages.world, null);
	}
	public FlurryEvents LevelsPage(int world)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "world", world.ToString() } };
		return PageView(Pages.level, p);
	}
	public FlurryEvents RacePage(int world, int level)
	{
		// world-level joins both numbers, e.g. world 2 level 5 gives "2-5".
		Dictionary<string, string> p = new Dictionary<string, string>() { { "world", world.ToString() }, { "level", level.ToString() }, { "world-level", world + "-" + level } };
		return PageView(Pages.race, p); 
	}
	public FlurryEvents RankingPage()
	{
		return PageView(Pages.ranking, null);
	}
	public FlurryEvents StatsPage()
	{
		return PageView(Pages.stats, null);
	}
	public FlurryEvents FacebookFriendsPage()
	{
		return PageView(Pages.facebookFriends, null);
	}
	public FlurryEvents AchievementsPage()
	{
		return PageView(Pages.achievement, null);
	}
	public FlurryEvents CameraEditorPage(int car, bool qrcode)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "car", car.ToString() }, { "qrcode", qrcode.ToString() } };
		return PageView(Pages.cameraEditor, p);
	}
	
	public FlurryEvents PurchasePage()
	{
		// Reports whether askToBuy was called without a later askToBuyRejected.
		Dictionary<string, string> p = new Dictionary<string, string>() { { "askedToBuy", askedToBuy.ToString() } };
		return PageView(Pages.purchase, p); 
	}
	public FlurryEvents ShopPage(bool fromMultiplayer)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "multiplayer", fromMultiplayer.ToString() } };
		return PageView(Pages.shop, p);
	}
	/// <summary>
	/// Not routed through PageView, so it takes no step number and no first-action flag.
	/// </summary>
	public FlurryEvents ReplayView(bool winner)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "winner", winner.ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "mpRaceReplay", getParams(p));
		return this;
	}
	#endregion
	#region ads
	
	public FlurryEvents AdvClick(string bannerType, string where)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { { "banner", bannerType}, {"where", where }};
		// Checks for the first action but does not count a step.
		Flurry.Instance.LogEvent(firstRunToken + "advClick", getParams(p, false, true));
		return this;
	}
	#endregion
	#region web
	public FlurryEvents Web(WebCalls c, string url)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { { "what", c.ToString()}, {"url", url }};
		Flurry.Instance.LogEvent(firstRunToken + "webClick", getParams(p));
		return this;
	}
	#endregion
	#region payments
	public FlurryEvents Payments(string itemId, string money, string platform)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { { "item", itemId}, {"money", money }, {"platform", platform}, {"askedToBuy", askedToBuy.ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "payment", getParams(p));
		return this;
	}

	#endregion
	#region cars
	
	public FlurryEvents CarBought(int carId)
	{	
		carBoughts++;
		// Car index is looked up twice to read the currency type and price. The id must resolve to
		// a valid index in ShopManager.Cars.
		Dictionary<string, string> p = new Dictionary<string, string>() { { "car", carId.ToString() }, { "currency", ShopManager.Cars[ShopManager.GetCarIndexFromId(carId)].typeBuy.ToString()}, { "value", ShopManager.Cars[ShopManager.GetCarIndexFromId(carId)].price.ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "carBought", getParams(p));
		return this;
	}
	
	public FlurryEvents CarOverVolted(int carId, OvervoltCar.SkillType skillType)
	{
		// Counter read by ShoppingTimeStop; ShoppingTimeStart does not reset it, so the reported
		// value counts from instance creation.
		overvolts++;
		Dictionary<string, string> p = new Dictionary<string, string>() { { "skill", skillType.ToString() }, { "car", carId.ToString()}};
		Flurry.Instance.LogEvent(firstRunToken + "carOverVolted", getParams(p, false, true));
		return this;
	}
	
	public FlurryEvents Invites(int friends)
	{
		// A count of zero or less logs nothing.
		if(friends > 0)
		{
			Dictionary<string, string> p = new Dictionary<string, string>() { { "friends", friends.ToString()} };
			Flurry.Instance.LogEvent(firstRunToken + "fbInviteRequests", getParams(p));
		}
		return this;
	}
	
	public FlurryEvents PowerUpSlotLevelBought(int level, int money)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "level", level.ToString() }, { "money", money.ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "powerupSlotLevelBought", getParams(p, false, true));
		return this;		
	}
	
	public FlurryEvents PowerUpSold(IPowerUp.powerUpType type)
	{
		powerupSolds++;
		Dictionary<string, string> p = new Dictionary<string, string>() { { "type", type.ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "powerupSold", getParams(p, false, true));
		return this;
	}
	
	public FlurryEvents PowerUpBought(IPowerUp.powerUpType type)
	{		
		powerupBoughts++;
		Dictionary<string, string> p = new Dictionary<string, string>() { { "type", type.ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "powerupBought", getParams(p, false, true));
		return this;
	}
	
	public FlurryEvents PowerUpUse(IPowerUp.powerUpType type)
	{		
		Dictionary<string, string> p = new Dictionary<string, string>() { { "type", type.ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "powerupUsed", getParams(p, false, true));
		return this;
	}
	
	
	public FlurryEvents CarCustomizations(int carId, bool shared)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "car", carId.ToString()}, {"shared", shared.ToString()}};
		Flurry.Instance.LogEvent(firstRunToken + "carCustomization", getParams(p));
		return this;
	}
	
	public FlurryEvents EquippedCar(int carId)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "car", carId.ToString()}};
		Flurry.Instance.LogEvent(firstRunToken + "equippedCar", getParams(p));
		return this;
	}
	#endregion
	#region singleplayer
	/// <summary>
	/// The current car comes from User at call time, not from a parameter.
	/// </summary>
	public FlurryEvents spRaceStart(int world, int level)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { { "world", world.ToString()}, {"level", level.ToString() }, {"world-level", world + "-" + level}, {"car", User.getCurrentCar().ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "spRaceStart", getParams(p, true, true));
		return this;
	}
	
	public FlurryEvents spRaceDone(bool win, int world, int level)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { { "world", world.ToString()}, {"level", level.ToString() }, {"world-level", world + "-" + level}, {"car", User.getCurrentCar().ToString()}, {"win", win.ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "spRaceDone", getParams(p, true, true));
		return this;
	}
	
	public FlurryEvents spRaceRestart(int world, int level)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { { "world", world.ToString()}, {"level", level.ToString() }, {"world-level", world + "-" + level}, {"car", User.getCurrentCar().ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "spRaceRestart", getParams(p, true, true));
		return this;
	}
	
	public FlurryEvents spRaceResume(int world, int level)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { { "world", world.ToString()}, {"level", level.ToString() }, {"world-level", world + "-" + level}, {"car", User.getCurrentCar().ToString()} };
		Flurry.Instance.LogEvent(firstRunToken + "spRaceResume", getParams(p, true, true));
		return this;
	}
	#endregion
	#region multiplayer
	public FlurryEvents mpRaceStart(bool withFriend, int world, int trackId, MultiplayerDifficulty diff)
	{
		// Friend races are always reported as Easy, whatever difficulty was passed.
		if (withFriend)
			diff = MultiplayerDifficulty.Easy;
		Dictionary<string, string> p = new Dictionary<string, string>()  { {"difficulty", diff.ToString()}, {"friend", withFriend.ToString()}, {"car", User.getCurrentCar().ToString()}, {"world", world.ToString()}, {"level", trackId.ToString()}, {"world-level", world + "-" + trackId} };
		Flurry.Instance.LogEvent(firstRunToken + "mpRaceStart", getParams(p, true, true));
		return this;
	}
	
	public FlurryEvents mpRaceDone(bool withFriend, int world, int trackId)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { {"friend", withFriend.ToString()}, {"car", User.getCurrentCar().ToString()}, {"world", world.ToString()}, {"level", trackId.ToString()}, {"world-level", world + "-" + trackId} };
		Flurry.Instance.LogEvent(firstRunToken + "mpRaceDone", getParams(p, true, true));
		return this;
	}
	
	public FlurryEvents mpAbortRace(bool inGame, int world, int trackId)
	{
		Dictionary<string, string> p = new Dictionary<string, string>()  { {"inGame", inGame.ToString()}, {"car", User.getCurrentCar().ToString()}, {"world", world.ToString()}, {"level", trackId.ToString()}, {"world-level", world + "-" + trackId} };
		// Unlike other multiplayer events, no step number or first-action flag.
		Flurry.Instance.LogEvent(firstRunToken + "mpAbortedGame", getParams(p));
		return this;
	}
	
	/// <summary>
	/// Logs nothing; only returns the instance.
	/// </summary>
	public FlurryEvents MultiPlayerTourney(bool withFriend)
	{
		return this;
	}
	
	public FlurryEvents MultiPlayerTourneyDone(bool withFriend)
	{
		return this;
	}
	#endregion

	#region shopping time
	/// <summary>
	/// Resets the per-session counters except overvolts, then starts the timed shoppingTime event
	/// with the current balance.
	/// </summary>
	public FlurryEvents ShoppingTimeStart()
	{
		carBoughts = 0;
		powerupBoughts = 0;
		carInteractions = 0;
		powerupSolds = 0;
		Dictionary<string, string> p = new Dictionary<string, string>() { { "money", User.getUserMoney().ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "shoppingTime", getParams(p), true);
		return this;
	}
	
	public FlurryEvents ShoppingTimeStop()
	{
		// Sends the end balance and the counters gathered since ShoppingTimeStart as parameters of
		// the timed event's end.
		Dictionary<string, string> p = new Dictionary<string, string>() { { "money", User.getUserMoney().ToString() }, { "carBought", carBoughts.ToString() }, { "overvolts",overvolts.ToString()}, { "powerupBought", powerupBoughts.ToString() }, { "powerupSold",  powerupSolds.ToString()}, { "carInteraction", carInteractions.ToString() } };
		Flurry.Instance.EndTimedEvent(firstRunToken + "shoppingTime", getParams(p));
		return this;
	}
	
	/// <summary>
	/// Counts the interaction for ShoppingTimeStop and starts a timed event that
	/// ShoppingCarInteractionStop ends.
	/// </summary>
	public FlurryEvents ShoppingCarInteractionStart(int carId)
	{
		carInteractions++;
		Dictionary<string, string> p = new Dictionary<string, string>() { { "car", carId.ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "shoppingCarInteraction", getParams(p), true);
		return this;
	}
	
	public FlurryEvents ShoppingCarInteractionStop()
	{
		Flurry.Instance.EndTimedEvent(firstRunToken + "shoppingCarInteraction", getParams());
		return this;
	}
	#endregion

	#region racing time
	
	public FlurryEvents RacingTimeStart(int world, int level)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "startWorld", world.ToString( )}, { "startLevel", level.ToString()}, { "world-level", world + "-" + level }};
		Flurry.Instance.LogEvent(firstRunToken + "racingTime", getParams(p), true);
		return this;
	}

	public FlurryEvents RacingTimeStop(int world, int level)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "endWorld", world.ToString( )}, { "endLevel", level.ToString()}, { "world-level", world + "-" + level } };
		Flurry.Instance.EndTimedEvent(firstRunToken + "racingTime", getParams(p));
		return this;
	}
	
	#endregion

	#region rateRequest
	/// <summary>
	/// The three vote methods log one event name and differ only by the button value.
	/// </summary>
	public FlurryEvents votePopupYes(int appLaunched, int popupShowed)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "appLaunched", appLaunched.ToString() }, {"popupShowed", popupShowed.ToString()}, {"button", "voteNow"} };
		Flurry.Instance.LogEvent(firstRunToken + "votePopup", getParams(p));
		return this;
	}
	
	public FlurryEvents votePopupLate(int appLaunched, int popupShowed)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "appLaunched", appLaunched.ToString() }, {"popupShowed", popupShowed.ToString()}, {"button", "voteLater"} };
		Flurry.Instance.LogEvent(firstRunToken + "votePopup", getParams(p));
		return this;
	}
	
	public FlurryEvents votePopupNotAsk(int appLaunched, int popupShowed)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "appLaunched", appLaunched.ToString() }, {"popupShowed", popupShowed.ToString()}, {"button", "dontAskAgain"} };
		Flurry.Instance.LogEvent(firstRunToken + "votePopup", getParams(p));
		return this;
	}
	#endregion

	#region logins
	public FlurryEvents FacebookLogin()
	{
		return Login("Facebook");
	}
	
	public FlurryEvents LiveLogin()
	{
		return Login("Live");
	}
	
	/// <summary>
	/// Shared by FacebookLogin and LiveLogin, which pass a fixed type string.
	/// </summary>
	public FlurryEvents Login(string type)
	{
		Dictionary<string, string> p = new Dictionary<string, string>() { { "type", type}	 };
		Flurry.Instance.LogEvent(firstRunToken + "login", getParams(p));
		return this;
	}

	#endregion
	
	/// <summary>
	/// The flag stays true, and is reported by PurchasePage and Payments, until askToBuyRejected
	/// clears it.
	/// </summary>
	public FlurryEvents askToBuy(whyBuy why)
	{
		askedToBuy = true;
		Dictionary<string, string> p = new Dictionary<string, string>() { { "why", why.ToString() } };
		Flurry.Instance.LogEvent(firstRunToken + "askToBuy", getParams(p));
		return this;
	}
	
	public FlurryEvents askToBuyRejected()
	{
		askedToBuy = false;
		return this;
	}

	
	public FlurryEvents LogRecallReceived(int recallType)
	{
		// Logged without the first-run prefix and without getParams, so no common keys are
		// attached; recall type 2 gives "2RecallPushReceived".
		Flurry.Instance.LogEvent(recallType + "RecallPushReceived");
		return this;
	}

}

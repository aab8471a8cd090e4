/*
 * Runs the race scene's per-frame scripts under Loop. Race builds an inactive scene with a car
 * capped at speed 40, plus a RaceManager unless told otherwise. Each test adds a vehicle script,
 * activates the scene, sets car state such as speed, steering angle or drift, and measures the
 * result after some frames or seconds. Tilt, the angle between an object's up and world up,
 * measures leaning and banking. The last tests cover removal by race mode, the custom update
 * event, trigger messages and a logged ending.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The race scene's scripts, frame by frame.</summary>
public class RaceSceneTests : Game
{
    private GameObject scene;

    /// <summary>
    /// The scene stays inactive so that components added afterwards run their start-up only when
    /// the test activates it.
    /// </summary>
    private Car Race(bool withRaceManager = true)
    {
        scene = Child(null, "scene");
        scene.SetActive(false);
        if (withRaceManager) Child(scene, "RaceManager").AddComponent<RaceManager>();
        Car car = Child(scene, "car").AddComponent<Car>();
        car.maxSpeed = 40f;
        return car;
    }

    /// <summary>
    /// Wires the body and both wheels under the car; Harley tilts totalBody and turns the wheels.
    /// </summary>
    private Harley AddHarley(Car car)
    {
        Harley h = car.gameObject.AddComponent<Harley>();
        h.car = car;
        h.totalBody = Child(car.gameObject, "body").transform;
        h.wheelA = Child(h.totalBody.gameObject, "wheelA").transform;
        h.wheelB = Child(h.totalBody.gameObject, "wheelB").transform;
        return h;
    }

    private static float Tilt(Transform t) => Vector3.Angle(t.up, Vector3.up);

    [Fact]
    public void HarleyTiltsBackAtSpeedThenEasesUprightWhenSteering()
    {
        Car car = Race();
        Harley h = AddHarley(car);
        scene.SetActive(true);
        // 95% of max speed is 38, which tilts the body; the next test shows that 90%, or 36, does
        // not.
        car.currentSpeed = 0.95f * car.maxSpeed;
        Loop.Frames(10);
        float tilted = Tilt(h.totalBody);
        // The tilt stays within maxPinna, allowing a 2-degree margin.
        Assert.True(tilted > 10f && tilted <= h.maxPinna + 2f, "tilt " + tilted);
        Assert.NotEqual(Quaternion.identity.eulerAngles, h.wheelA.localRotation.eulerAngles);
        // Any nonzero steering angle here eases the body back to upright within 30 frames.
        car.CurrentAngle = 5f;
        Loop.Frames(30);
        Assert.True(Tilt(h.totalBody) < 1f);
    }

    [Fact]
    public void HarleyAtNinetyPercentOrBelowStaysUpright()
    {
        Car car = Race();
        Harley h = AddHarley(car);
        scene.SetActive(true);
        car.currentSpeed = 0.9f * car.maxSpeed;
        Loop.Frames(10);
        Assert.Equal(0f, Tilt(h.totalBody), 3);
    }

    [Fact]
    public void OutsideARaceHarleyAndPoliceCarStop()
    {
        // Without a RaceManager in the scene, Harley removes itself and PoliceCar disables itself
        // in the first frame.
        Car car = Race(false);
        AddHarley(car);
        PoliceCar police = car.gameObject.AddComponent<PoliceCar>();
        police.lights = new[] { car.gameObject.AddComponent<Light>() };
        scene.SetActive(true);
        Loop.Frame();
        Assert.Null(car.GetComponent<Harley>());
        Assert.False(police.enabled);
    }

    [Fact]
    public void PoliceCarLightsOneAtATimeAndMovesOnAfterTheRatio()
    {
        Car car = Race();
        PoliceCar police = car.gameObject.AddComponent<PoliceCar>();
        // Lights change every half second: one is lit after the first frame and is still lit at
        // 0.3 s, and by 0.6 s another light has replaced it.
        police.lightsUpdateRatio = 0.5f;
        police.lights = new[] { Child(car.gameObject, "a").AddComponent<Light>(), Child(car.gameObject, "b").AddComponent<Light>() };
        scene.SetActive(true);
        Loop.Frame();
        int lit = System.Array.FindIndex(police.lights, l => l.enabled);
        Assert.Single(police.lights, l => l.enabled);
        Loop.Run(0.3f);
        Assert.True(police.lights[lit].enabled);
        Loop.Run(0.3f);
        Assert.False(police.lights[lit].enabled);
        Assert.Single(police.lights, l => l.enabled);
    }

    [Fact]
    public void HotroadSmokeTakesTheEndColorAtMaxSpeed()
    {
        Car car = Race();
        Hotroad hot = Child(car.gameObject, "hotroad").AddComponent<Hotroad>();
        hot.graphic = Child(hot.gameObject, "graphic").transform;
        ParticleSystem[] smoke = Enumerable.Range(1, 3).Select(i => Child(hot.graphic.gameObject, "smokeEffect" + i).AddComponent<ParticleSystem>()).ToArray();
        // Smoke color follows the speed fraction from StartColor to EndColor: half speed gives 0.5
        // and full speed gives 1 on the checked channels of all three systems.
        hot.StartColor = Color.black;
        hot.EndColor = Color.white;
        scene.SetActive(true);
        car.currentSpeed = car.maxSpeed / 2f;
        Loop.Frame();
        Assert.Equal(0.5f, smoke[0].startColor.r, 3);
        car.currentSpeed = car.maxSpeed;
        Loop.Frame();
        Assert.Equal(1f, smoke[1].startColor.g, 3);
        Assert.Equal(1f, smoke[2].startColor.r, 3);
    }

    [Fact]
    public void HoverCraftBobsAndBanksWithDriftThenEasesBack()
    {
        Car car = Race();
        HoverCraft hover = car.gameObject.AddComponent<HoverCraft>();
        hover.car = car;
        hover.graphics = Child(car.gameObject, "graphics").transform;
        scene.SetActive(true);
        float top = 0f;
        // Over 90 frames the graphics bob within floatingDelta and reach at least 90% of it.
        for (int i = 0; i < 90; i++) {
            Loop.Frame();
            top = Mathf.Max(top, hover.graphics.localPosition.y);
            Assert.True(Mathf.Abs(hover.graphics.localPosition.y) <= hover.floatingDelta + 1e-4f);
        }
        Assert.True(top > hover.floatingDelta * 0.9f);
        // A drift angle of 5 banks the graphics by between 30 and 61 degrees within 10 frames, and
        // clearing it eases them back within 30.
        car.LastDriftAngle = 5f;
        Loop.Frames(10);
        float banked = Tilt(hover.graphics);
        Assert.True(banked > 30f && banked < 61f, "bank " + banked);
        car.LastDriftAngle = 0f;
        Loop.Frames(30);
        Assert.True(Tilt(hover.graphics) < 1f);
    }

    [Fact]
    public void UfoSpinsSpeedDegreesASecond()
    {
        // The Ufo sits outside any scene and needs no car or race manager.
        Ufo ufo = Child(null, "ufo").AddComponent<Ufo>();
        ufo.graphic = Child(ufo.gameObject, "graphic").transform;
        ufo.speed = 30f;
        Loop.Frames(30);
        // At speed 30 the assertion expects 30 degrees, so 30 frames make one second of game time.
        Assert.Equal(30f, ufo.graphic.localRotation.eulerAngles.y, 1);
    }

    [Fact]
    public void CarTriggersTellTheCarWhatTouchesWhichSide()
    {
        Car car = Race();
        var front = Child(car.gameObject, "front").AddComponent<CarExternalObjectCollider>();
        var rear = Child(car.gameObject, "rear").AddComponent<CarExternalObjectCollider>();
        // frontCollider marks the front trigger; the rear one keeps the default and reports to the
        // rear contacts.
        front.car = rear.car = car;
        front.frontCollider = true;
        Collider crate = Child(scene, "crate").AddComponent<Collider>();
        scene.SetActive(true);
        // SendMessage calls the trigger handlers directly, with no physics step.
        front.SendMessage("OnTriggerEnter", crate);
        rear.SendMessage("OnTriggerEnter", crate);
        Assert.Equal(new[] { crate.gameObject }, car.frontContacts);
        Assert.Equal(new[] { crate.gameObject }, car.rearContacts);
        front.SendMessage("OnTriggerExit", crate);
        Assert.Empty(car.frontContacts);
        // Contact with the front is also written to the log.
        Assert.Contains("crate touches the front", Output.ToString());
    }

    [Theory]
    [InlineData(RaceModesManager.RaceModes.SinglePlayer, AsyncMPRaceManager.asyncMode.live, true, false)]
    [InlineData(RaceModesManager.RaceModes.AsyncTournament, AsyncMPRaceManager.asyncMode.live, false, false)]
    [InlineData(RaceModesManager.RaceModes.AsyncTournament, AsyncMPRaceManager.asyncMode.replay, false, true)]
    [InlineData(RaceModesManager.RaceModes.AsyncDirect, AsyncMPRaceManager.asyncMode.replay, false, true)]
    public void DestroyIfModeRemovesItsObjectInTheModesItNames(RaceModesManager.RaceModes mode, AsyncMPRaceManager.asyncMode asyncMode, bool singleGone, bool replayGone)
    {
        // In these cases DestroyIfSingleMode removes its object in single player, and
        // DestroyIfAsyncMode removes its object in replay mode, tournament or direct, but not in a
        // live tournament.
        RaceModesManager.mode = mode;
        scene = Child(null, "scene");
        scene.SetActive(false);
        if (mode == RaceModesManager.RaceModes.SinglePlayer) {
            Child(scene, "race").AddComponent<RaceManager>();
        } else {
            Child(scene, "race").AddComponent<AsyncMPRaceManager>().AsyncMode = asyncMode;
        }
        GameObject single = Child(scene, "single");
        single.AddComponent<DestroyIfSingleMode>();
        GameObject replayOnly = Child(scene, "replay");
        replayOnly.AddComponent<DestroyIfAsyncMode>();
        scene.SetActive(true);
        Loop.Frame();
        // Unity's overloaded equality makes a destroyed object compare equal to null.
        Assert.Equal(singleGone, single == null);
        Assert.Equal(replayGone, replayOnly == null);
    }

    [Fact]
    public void EventDispatcherFiresOnCustomUpdateOnceAFrame()
    {
        Child(null, "dispatcher").AddComponent<EventDispatcher>();
        int fired = 0;
        System.Action count = () => fired++;
        EventDispatcherStatic.OnCustomUpdate += count;
        Loop.Frames(3);
        // The handler is removed from the static event before the count is checked.
        EventDispatcherStatic.OnCustomUpdate -= count;
        Assert.Equal(3, fired);
    }

    [Fact]
    public void EndingPanelLogsEnding()
    {
        // Called directly on a new component; the log is the only thing checked.
        Child(null, "ending").AddComponent<EndingPanelManager>().onEndingRace();
        Assert.Contains("ENDING", Output.ToString());
    }
}

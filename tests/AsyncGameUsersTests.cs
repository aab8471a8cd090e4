/*
 * Checks the AsyncGameUsers head-to-head screen. Build assembles an inactive scene with a race
 * manager, two racers' cars and a two-player UI layout, attaches the component, then activates the
 * scene and runs one frame. The tests read the labels, sprites and the car copies that the
 * component creates under the screen, and drive time through Loop. Before checking a downloaded
 * texture they wait until no requests are pending.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The head-to-head screen before a direct game.</summary>
public class AsyncGameUsersTests : Game
{
    private GameObject scene, screen;
    /// <summary>
    /// custom is 4 wide and stock is 2 wide, so a mesh's texture width alone tells which one it
    /// wears; the assertions expect a texture loaded from Png to be 1 wide.
    /// </summary>
    private readonly Texture custom = new Texture2D(4, 4), stock = new Texture2D(2, 2);

    /// <summary>
    /// Builds a racer's car under the scene: a body mesh wearing stock, one race-specific arrow, a
    /// wheel renderer and an exhaust emitter. The first test checks that the screen's copy of the
    /// car disables or hides each of these.
    /// </summary>
    private GameObject RacerCar(string name)
    {
        GameObject car = Child(scene, name);
        car.AddComponent<Car>();
        RaceSpecificAssets rsa = car.AddComponent<RaceSpecificAssets>();
        MeshRenderer body = Child(car, "body").AddComponent<MeshRenderer>();
        body.material.mainTexture = stock;
        rsa.customizableMesh = new[] { body };
        rsa.raceSpecificAssets = new[] { Child(car, "arrow") };
        Child(car, "wheel").AddComponent<Renderer>();
        Child(car, "exhaust").AddComponent<ParticleEmitter>();
        return car;
    }

    /// <summary>
    /// directGame decides whether CurrentGame is set, and directRace picks the direct race manager
    /// over the plain async one; the last test shows that lacking either one builds nothing.
    /// </summary>
    private void Build(bool directGame, Texture texture2, string url2, bool directRace = true)
    {
        RaceModesManager.mode = RaceModesManager.RaceModes.AsyncDirect;
        scene = Child(null, "scene");
        // The scene stays inactive while it is built, so the component's start-up runs only once
        // every child below exists, when the scene is activated at the end.
        scene.SetActive(false);
        GameObject manager = Child(scene, "RaceManager");
        if (directRace) manager.AddComponent<AsyncDirectMPRaceManager>(); else manager.AddComponent<AsyncMPRaceManager>();
        var mine = new RacePlayer { UserId = 7, Car = RacerCar("carA"), CustomTexture = custom };
        // The first test expects this value to show as a bolt fill of 2/3 for player 1.
        mine.Overvolt.FillOvervoltFromString("101");
        var game = new MDirectGame {
            CurrentUser = new MUser { ID = 7, username = "me", TournamentsPlayed = 5, TournamentsWon = 2 },
            Opponent = new MUser { ID = 9, username = "you", TournamentsPlayed = 3, TournamentsWon = 1, PhotoUrl = url2 }
        };
        game.RacePlayers.Add(mine);
        game.RacePlayers.Add(new RacePlayer { UserId = 9, Car = RacerCar("carB"), CustomTexture = texture2, TextureUrl = url2 });
        if (directGame) AsyncDirectMPRaceManager.CurrentGame = game;
        screen = Child(scene, "Users");
        for (int i = 1; i <= 2; i++) {
            GameObject p = Child(screen, "player" + i);
            // Each player starts 800 units off to one side at height 62. The first test expects
            // both at (0,62,0) after the entry animation, and the last test expects player1 still
            // at -800 when nothing was built.
            p.transform.localPosition = new Vector3(i == 1 ? -800f : 800f, 62f, 0f);
            Child(Child(p, "UserPhoto"), "Texture").AddComponent<UITexture>();
            foreach (string l in new[] { "Name", "Games", "WonGames" }) Child(p, l).AddComponent<UILabel>();
            GameObject bolt = Child(p, "Bolt");
            bolt.AddComponent<UISprite>();
            Child(bolt, "_fg").AddComponent<UISprite>();
            // bg starts flattened on y and is expected back at scale one once the animation ends.
            Child(p, "bg").transform.localScale = new Vector3(1f, 0f, 1f);
            Transform c = Child(screen, "car" + i).transform;
            // The anchors set each copy's position and final rotation: car1 sits at (100,-50)
            // turned 90 degrees on y, and car2 at (200,-50) turned 180 degrees.
            c.localPosition = new Vector3(100f * i, -50f, 0f);
            c.localRotation = Quaternion.Euler(10f, 90f * i, 0f);
        }
        Child(screen, "VS");
        screen.AddComponent<AsyncGameUsers>();
        scene.SetActive(true);
        // One frame runs the component's start-up, so its results can be read at once.
        Loop.Frame();
    }

    private string Png()
    {
        // The file goes under DataPath, which is deleted on dispose. Its file URI is returned so
        // it can be fetched like a photo or texture URL.
        string path = Path.Combine(DataPath, "car.png");
        Directory.CreateDirectory(DataPath);
        File.WriteAllBytes(path, Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
        return new Uri(path).AbsoluteUri;
    }

    private Transform At(string path) => screen.transform.Find(path);
    private T W<T>(string path) where T : Component => At(path).GetComponent<T>();

    [Fact]
    public void ShowsBothUsersAndTheirCarsThenAnimatesThemIn()
    {
        Build(true, null, Png());
        // The labels come from the MUser records: the name, tournaments played and tournaments
        // won.
        Assert.Equal(new[] { "me", "5", "2", "you", "3", "1" }, new[] { "1/Name", "1/Games", "1/WonGames", "2/Name", "2/Games", "2/WonGames" }.Select(p => W<UILabel>("player" + p).text));
        Assert.Equal(2f / 3f, W<UISprite>("player1/Bolt/_fg").fillAmount, 3);
        for (int i = 1; i <= 2; i++) {
            Transform m = At("carModel" + i);
            Assert.False(m.GetComponent<Car>().enabled);
            Assert.False(m.Find("arrow").gameObject.activeSelf);
            Assert.False(m.Find("exhaust").GetComponent<ParticleEmitter>().enabled);
            // A copy's two renderers, body and wheel, are both moved to layer 10.
            Assert.Equal(new[] { 10, 10 }, m.GetComponentsInChildren<Renderer>().Select(r => r.gameObject.layer));
            Assert.Equal(At("car" + i).localPosition, m.localPosition);
            // A copy starts with only the anchor's 10-degree x tilt and without its y turn; the
            // test below expects the full anchor rotation after the animation.
            Assert.True(Quaternion.Angle(Quaternion.Euler(10f, 0f, 0f), m.localRotation) < 0.01f);
        }
        // At 1.9 seconds player 2's bolt is still transparent. By 3.2 seconds the bolts, players,
        // backgrounds, copies and VS have all reached their final values.
        Loop.Run(1.9f);
        Assert.Equal(0f, W<UISprite>("player2/Bolt").alpha);
        Loop.Run(1.3f);
        for (int i = 1; i <= 2; i++) {
            Assert.Equal(new Vector3(0f, 62f, 0f), At("player" + i).localPosition);
            Assert.Equal(Vector3.one, At("player" + i + "/bg").localScale);
            Assert.Equal(new Vector3(30f, 30f, 30f), At("carModel" + i).localScale);
            Assert.True(Quaternion.Angle(At("car" + i).localRotation, At("carModel" + i).localRotation) < 0.01f);
            Assert.Equal(1f, W<UISprite>("player" + i + "/Bolt").alpha);
        }
        Assert.Equal(Vector3.one, At("VS").localScale);
        // The photo download is asynchronous, so the test waits for the requests to finish and
        // then runs one more frame to apply the texture.
        Assert.True(Loop.RunUntil(() => !Loop.RequestsPending, 5f));
        Loop.Frame();
        Assert.Equal(1, W<UITexture>("player2/UserPhoto/Texture").mainTexture.width);
    }

    [Theory]
    [InlineData("custom")]
    [InlineData("url")]
    [InlineData("default")]
    public void EachCarCopyWearsItsRacersTexture(string source)
    {
        // The custom case passes the 4-wide texture, url passes a PNG URI with no texture, and
        // default passes neither. Racer 2's body copy is therefore expected to be 4, 1 or 2 wide.
        Build(true, source == "custom" ? custom : null, source == "url" ? Png() : string.Empty);
        Assert.True(Loop.RunUntil(() => !Loop.RequestsPending, 5f));
        Loop.Frame();
        Assert.Equal(source == "custom" ? 4 : source == "url" ? 1 : 2, W<MeshRenderer>("carModel2/body").material.mainTexture.width);
        // The original car B still wears stock, so the texture change reaches only the copy's
        // material.
        Assert.Same(stock, scene.transform.Find("carB/body").GetComponent<MeshRenderer>().material.mainTexture);
    }

    [Theory]
    [InlineData(false, true)]
    [InlineData(true, false)]
    public void WithoutADirectGameOrRaceNothingIsBuilt(bool directGame, bool directRace)
    {
        // The two cases are a direct race manager without CurrentGame, and CurrentGame set with a
        // plain async race manager.
        Build(directGame, null, string.Empty, directRace);
        Loop.Run(3f);
        // Three seconds covers the whole animation of the first test, so an unmoved player1 means
        // no animation started.
        Assert.Null(At("carModel1"));
        Assert.Equal(string.Empty, W<UILabel>("player1/Name").text);
        Assert.Equal(new Vector3(-800f, 62f, 0f), At("player1").localPosition);
    }
}

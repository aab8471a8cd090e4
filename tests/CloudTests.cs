/*
 * Exercises the Cloud store of car customizations through both backends, which Open chooses with
 * Client.debug. The fake backend answers later in game time, while the Google backend answers
 * before the call returns. Tests upload thumbnail and texture files named by prefab and key,
 * refresh the listing, and then read it back through getCars, downloads, deletes, renames and
 * metadata. The last test checks that RaceSpecificAssets puts a chosen customization's texture on
 * a car and can restore the car's own texture.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>The cloud store of car customizations, with each backend, and the texture on the car.</summary>
public class CloudTests : Game
{
    /// <summary>
    /// Builds a 33-byte image with a fixed header and the two arguments at offsets 19 and 23, so
    /// two images compare equal exactly when their arguments match.
    /// </summary>
    private static byte[] Png(byte w, byte h)
    {
        byte[] b = new byte[33];
        new byte[] { 137, 80, 78, 71, 13, 10, 26, 10, 0, 0, 0, 13, 73, 72, 68, 82 }.CopyTo(b, 0);
        b[19] = w; b[23] = h;
        return b;
    }

    private static Cloud Open(bool fake)
    {
        // Client.debug picks the backend that Cloud.Instance creates; the Google path signs in
        // first.
        Client.debug = fake;
        if (!fake) PlayGamesPlatform.Instance.Authenticate(null, false);
        return Cloud.Instance;
    }

    /// <summary>
    /// The keys for prefab 7 are sorted, so the asserts don't depend on listing order.
    /// </summary>
    private static string[] Keys(Cloud cloud) => cloud.getCars(7).Keys.Cast<string>().OrderBy(k => k).ToArray();

    private static void Until(Func<bool> done) => Assert.True(Loop.RunUntil(done, 5));

    [Theory, InlineData(true), InlineData(false)]
    public void TwoUploadedCustomizationsAreListedDownloadedAndDeletedOnce(bool fake)
    {
        Cloud cloud = Open(fake);
        int uploaded = 0;
        foreach (string name in new[] { "7_100", "7_200" }) {
            cloud.uploadFile(name + Cloud.thumbSuffix, Png(4, 4), (id, at) => uploaded++);
            cloud.uploadFile(name + Cloud.textureSuffix, Png(64, (byte)(name == "7_100" ? 32 : 48)), (id, at) => uploaded++);
        }
        // Key 7_300 gets only a thumbnail and is absent from the listing below, while the keys
        // that have both files are listed.
        cloud.uploadFile("7_300" + Cloud.thumbSuffix, Png(4, 4), (id, at) => uploaded++);
        // The Google callbacks have already run, but the fake backend has run none yet. The time
        // check after Until shows that the fake backend took at least one second of game time.
        Assert.Equal(fake ? 0 : 5, uploaded);
        Until(() => uploaded == 5);
        Assert.True(fake == Time.time >= 1f);
        cloud.refreshCars();
        Assert.Equal(new[] { "7_100", "7_200" }, Keys(cloud));

        CloudCar car = (CloudCar)cloud.getCars(7)["7_200"];
        byte[] got = null;
        cloud.downloadFile(car.textureId, car.textureLocation, b => got = b);
        Until(() => got != null);
        Assert.Equal(Png(64, 48), got);

        string result = null;
        // Deleting the thumbnail alone drops 7_200 from the listing, and a second delete of the
        // same file ends in the error callback.
        Action delete = () => cloud.deleteFile(car.thumbId, car.key + Cloud.thumbSuffix, () => result = "deleted", () => result = "error");
        delete();
        Until(() => result != null);
        Assert.Equal("deleted", result);
        cloud.refreshCars();
        Assert.Equal(new[] { "7_100" }, Keys(cloud));
        result = null;
        delete();
        Until(() => result != null);
        Assert.Equal("error", result);
    }

    [Theory, InlineData(true), InlineData(false)]
    public void FakeLoginAsksWithAModalAndKeepsTheAnswer(bool ok)
    {
        bool? answer = null;
        // The fake backend asks through ModalPanel and calls back only when the player answers.
        Open(true).checkLogin(b => answer = b);
        Assert.True(ModalPanel.Instance.IsShown);
        Assert.Null(answer);
        if (ok) ModalPanel.Instance.ClickOk(); else ModalPanel.Instance.ClickCancel();
        Assert.Equal(ok, answer);
        answer = null;
        Cloud.Instance.checkLogin(b => answer = b);
        // An accepted answer is kept and returned at once on the next check. A declined one is not
        // kept, so the modal opens again and the callback waits.
        Assert.Equal(ok ? true : null, answer);
        Assert.Equal(!ok, ModalPanel.Instance.IsShown);
    }

    [Fact]
    public void AFailedGoogleFolderLookupFailsItsCallerAndTheNextLookupRunsAgain()
    {
        // Listing before sign-in fails. After signing in, a second lookup runs again instead of
        // repeating that failure, and it succeeds.
        Client.debug = false;
        int failed = 0, listed = 0;
        Cloud.Instance.getFiles(() => listed++, () => failed++);
        PlayGamesPlatform.Instance.Authenticate(null, false);
        Cloud.Instance.getFiles(() => listed++, () => failed++);
        Assert.Equal((1, 1), (failed, listed));
    }

    [Fact]
    public void GoogleListingDeletesDelFilesKeepsARepeatedTitleOnceAndMetaShowsShareAndRename()
    {
        CloudGoogle cloud = (CloudGoogle)Open(false);
        var ids = new List<string>();
        var links = new List<string>();
        // The texture title is uploaded twice, so ids[1] and ids[2] share a title; the listing
        // keeps ids[1].
        foreach (string name in new[] { "7_1" + Cloud.thumbSuffix, "7_1" + Cloud.textureSuffix, "7_1" + Cloud.textureSuffix, "7_2" + Cloud.thumbSuffix }) {
            cloud.uploadFile(name, Png(4, 4), (id, at) => { ids.Add(id); links.Add(at); });
        }
        cloud.shareFile(ids[0], null, null);
        // Renaming to a .del title marks the file. The next refreshCars deletes it, after which
        // getFileMeta on its id calls the error callback.
        cloud.renameFile(ids[3], "7_2" + Cloud.thumbSuffix + ".del", null);
        var meta = new List<Dictionary<string, string>>();
        cloud.getFileMeta(ids[0], meta.Add);
        cloud.getFileMeta(ids[3], meta.Add);
        Assert.Equal("True", meta[0]["shared"]);
        Assert.Equal("7_2" + Cloud.thumbSuffix + ".del", meta[1]["title"]);

        cloud.refreshCars();
        CloudCar car = (CloudCar)cloud.getCars(7)["7_1"];
        Assert.Equal(ids[1], car.textureId);
        Assert.Equal(links[1], car.textureLocation);
        // textureLocation is the upload callback's link as given, with no export-download
        // parameter.
        Assert.DoesNotContain("&export=download", car.textureLocation);
        bool gone = false;
        cloud.getFileMeta(ids[3], null, () => gone = true);
        Assert.True(gone);
    }

    [Theory, InlineData("7_100", true), InlineData("7_200", false)]
    public void ACarShowsItsChosenListedCustomizationOnceDownloadedThenItsOwnTextureBack(string chosen, bool listed)
    {
        // Writes customizations straight into the fake backend's Cloud folder under DataPath.
        // 7_200 has no texture, so choosing it leaves the car with its own texture.
        string dir = Path.Combine(DataPath, "Cloud");
        Directory.CreateDirectory(dir);
        File.WriteAllBytes(Path.Combine(dir, "7_100" + Cloud.thumbSuffix), Png(4, 4));
        File.WriteAllBytes(Path.Combine(dir, "7_100" + Cloud.textureSuffix), Png(64, 32));
        File.WriteAllBytes(Path.Combine(dir, "7_200" + Cloud.thumbSuffix), Png(4, 4));
        // The chosen key for a prefab is read from PlayerPrefs under carCustomization followed by
        // the prefab id.
        PlayerPrefs.SetString("carCustomization7", chosen);
        Open(true).refreshCars();

        GameObject scene = Child(null, "menu");
        scene.SetActive(false);
        GameObject go = Child(scene, "car");
        go.AddComponent<Car>().PrefabId = 7;
        MeshRenderer mesh = Child(go, "body").AddComponent<MeshRenderer>();
        Texture own = new Texture2D(16, 16);
        mesh.materials = new[] { new Material(), new Material { mainTexture = own } };
        RaceSpecificAssets assets = go.AddComponent<RaceSpecificAssets>();
        assets.customizableMesh = new[] { mesh };
        // Index 1 selects the second material, so the first one is left alone.
        assets.customizableMeshIndex = 1;
        assets.raceSpecificAssets = new[] { Child(go, "shadow"), Child(go, "trail"), Child(go, "bolt") };
        scene.SetActive(true);
        Loop.Frame();
        // Outside a race, every race-specific asset is hidden in the first frame.
        Assert.All(assets.raceSpecificAssets, g => Assert.False(g.activeSelf));
        Texture shown = mesh.materials[1].mainTexture;
        Assert.Equal(listed, shown != own);
        // The texture already on the material receives the download and becomes 64 by 32 once it
        // completes.
        if (listed) Until(() => shown.width == 64 && shown.height == 32);

        // setDefaultTexture puts the car's own texture object back at index 1.
        assets.setDefaultTexture();
        Assert.Same(own, mesh.materials[1].mainTexture);
    }
}

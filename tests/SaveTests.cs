/*
 * Checks what a save holds after a restart. Some tests play, quit or pause, then start a new
 * Session on the same dataPath. Others write old or altered data straight through Storage.save
 * into a fresh folder and read it back with Storage.load. Storage works with two files, one named
 * after the device identifier and a version.dat beside it, and the helpers here build those paths.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class SaveTests {
    static string saveFile(string dir) {
        return Path.Combine(dir, SystemInfo.deviceUniqueIdentifier + ".dat");
    }

    static string versionFile(string dir) {
        return Path.Combine(dir, "version.dat");
    }

    /// <summary>
    /// Takes a fresh Session's dataPath without starting it and creates the folder, so Storage can
    /// write there before any game runs.
    /// </summary>
    static string newDir() {
        string dir = new Session().dataPath;
        Directory.CreateDirectory(dir);
        return dir;
    }

    [Fact]
    public void progressAndChoicesSurviveARestart() {
        var s = new Session();
        s.start();
        // Two cascades of twelve, each ended by Catch, clear both routines of level 1.
        string played = s.run("click Challenge", "click Play", "wait 0.5") + s.cascade(12)
            + s.run("click Catch", "wait 3", "click Play", "wait 0.5", "click Play", "wait 0.5") + s.cascade(12)
            + s.run("click Catch", "wait 3");
        Assert.Contains("You completed level 1", played);
        s.run("click Back", "click Back", "click Practice", "click More", "click NextItem", "click NextItem",
            "slide Height 2.5", "toggle Balance", "click Back", "click Costume", "click NextHat", "click NextJuggler",
            "click Done", "click Settings", "toggle Sound", "click Back");
        // Quitting rather than pausing still leaves everything chosen above for the next Session
        // to load.
        SceneRunner.quit();

        var again = new Session(s.dataPath);
        again.start();
        Assert.Equal(1, Object.FindObjectOfType<GameManager>().characterOptionsClown[1].getValue());
        Assert.Contains("Sound [ ]", again.run("click Settings"));
        Assert.Contains("[PrevShirt]", again.run("click Back", "click Costume"));
        string practice = again.run("click Done", "click Practice");
        Assert.Contains("\"3\"", practice);
        Assert.Contains("Height = 2.5", practice);
        Assert.Contains("Balance [x]", practice);
        Assert.Contains("[Flats]", again.run("toggle Balance", "click Play", "wait 0.5"));
        // Level 1 was saved as done, so Challenge offers the next one.
        Assert.Contains("Next challenge", again.run("click Back", "click Back", "click Challenge", "wait 0.5"));
    }

    [Fact]
    public void oldSavesMigrate() {
        string dir = newDir();
        var v1 = new GameManager.GameData_v1 { id = SystemInfo.deviceUniqueIdentifier, nO = 3, tO = 2, b = true, l = 2, maxS = 7, n = 5 };
        v1.cO[1] = 2;
        Storage.save(v1, saveFile(dir), versionFile(dir));
        var data = Storage.load(saveFile(dir), versionFile(dir));
        // The loaded data has s false and gpgs true though the v1 object set neither, and its
        // cO[1] comes back as c0[1].
        Assert.Equal((3, 2, true, false, 2, 7, 2, true), (data.nO, data.tO, data.b, data.s, data.l, data.maxS, data.c0[1], data.gpgs));

        // A v2 save carrying another device's id still loads its options and gpgs.
        var v2 = new GameManager.GameData_v2 { id = "another device", nO = 4, l = 2, gpgs = false, n = Version.BUILD_ID };
        v2.cO[0] = 1;
        Storage.save(v2, saveFile(dir), versionFile(dir));
        data = Storage.load(saveFile(dir), versionFile(dir));
        Assert.Equal((4, 1, false), (data.nO, data.c0[0], data.gpgs));
        // a save from another device: its progress and purchase are not taken
        Assert.False(Storage.isConsistent(data));
        Assert.Equal(1, data.l);
        Assert.True(GameManager.a_s);

        // through the game: a migrated v2 save of this device
        v2.id = SystemInfo.deviceUniqueIdentifier;
        // With this device's id the v2 save is taken in full: gpgs false shows as SignIn off, and
        // its level brings Next challenge.
        v2.n = 5;
        Storage.save(v2, saveFile(dir), versionFile(dir));
        var s = new Session(dir);
        s.start();
        Assert.Contains("SignIn [ ]", s.run("click Settings"));
        Assert.Contains("Next challenge", s.run("click Back", "click Challenge", "wait 0.5"));
    }

    [Fact]
    public void aChangedSaveIsRefused() {
        string dir = newDir();
        var data = new Version.GameData_v3 { id = SystemInfo.deviceUniqueIdentifier, l = 2, s = false, n = Version.BUILD_ID };
        Storage.save(data, saveFile(dir), versionFile(dir));
        Assert.NotNull(Storage.load(saveFile(dir), versionFile(dir)));
        byte[] bytes = File.ReadAllBytes(saveFile(dir));
        // Flipping one bit near the end of the save file makes Storage.load return null.
        bytes[bytes.Length - 2] ^= 1;
        File.WriteAllBytes(saveFile(dir), bytes);
        Assert.Null(Storage.load(saveFile(dir), versionFile(dir)));

        // With the save refused the game starts as new: ads offered, sound on and level 1.
        var s = new Session(dir);
        string menu = s.start();
        Assert.Contains("[RemoveAds]", menu);
        Assert.Contains("Sound [x]", s.run("click Settings"));
        Assert.Contains("Level 1 - routine 1/2", s.run("click Back", "click Challenge", "wait 0.5"));
    }

    [Fact]
    public void aPurchasedSaveKeepsTheFullGameAfterAPause() {
        var s = new Session();
        s.start();
        // Clearing a_s marks the game as bought; the pause saves that, so the next start shows no
        // RemoveAds button and opens the Editor.
        GameManager.a_s = false;
        s.run("pause");

        var again = new Session(s.dataPath);
        Assert.DoesNotContain("[RemoveAds]", again.start());
        Assert.Contains("Level 1 - routine 1/2", again.run("click Challenge", "wait 0.5"));
        Assert.Contains("[AddConfig]", again.run("click Back", "click Editor"));
    }
}

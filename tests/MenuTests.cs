/*
 * Plays the menus through a Session: each run takes text commands such as click, wait, key,
 * toggle, select and tilt, and returns the screen text. In that text buttons show as [Name],
 * labels in quotes and toggles as Name [x] or [ ], and sound and log lines carry prefixes. Each
 * test makes its own Session and starts from the main menu that start() shows. A test that checks
 * what is kept pauses, then starts a new Session on the same dataPath. GameManager.a_s and
 * Calibration are read or set directly beside the commands.
 */
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests {
    /// <summary>
    /// Matches whole lines only, so a line that merely contains the text, or ends in a '\r', is not
    /// counted.
    /// </summary>
    static int count(string output, string line) {
        return output.Split('\n').Count(l => l == line);
    }

    [Fact]
    public void patternDemoThrowsTwentyTimesAHandThenIsDone() {
        var s = new Session();
        s.start();
        // the placeholder starts nothing
        s.run("click Patterns");
        Assert.Equal("[Back]", s.run("click Start"));
        Assert.DoesNotContain("sound:", s.run("wait 2", "click Back"));
        s.run("click Patterns", "select Pattern 1", "click Start");
        // Ten seconds into Pattern 1 the demo shows its cross label but no Replay button yet, so
        // it is still running.
        string played = s.run("wait 10");
        Assert.Contains("\"left: cross\"", played);
        Assert.DoesNotContain("[Replay]", played);
        played += "\n" + s.run("wait 8");
        // After eighteen seconds in all, the pattern name, Start and Replay follow one another,
        // which shows the demo has ended.
        Assert.Contains("Pattern = Cascade\n[Start]\n[Replay]", played);
        // 20 throws a hand
        Assert.Equal(40, count(played, "sound: Throw"));
    }

    [Fact]
    public void costumeButtonsCycleEveryOptionOfEveryJuggler() {
        var s = new Session();
        s.start();
        var game = Object.FindObjectOfType<GameManager>();
        s.run("click Costume");
        var jugglers = new[] { game.characterOptionsClown, game.characterOptionsMale, game.characterOptionsFemale };
        // Gives the number of values of each option, in the order of the juggler's option array:
        // the clown has three options, the male and female two each.
        var sizes = new[] { new[] { 3, 3, 4 }, new[] { 4, 3 }, new[] { 4, 4 } };
        for (int j = 0; j < 3; j++) {
            for (int i = 0; i < jugglers[j].Length; i++) {
                var option = jugglers[j][i];
                // Starting from value 0, the v-th Next gives v % size, so the last click wraps to
                // 0; for size 3 that is 1, 2, 0, and a later Prev gives 2.
                for (int v = 1; v <= sizes[j][i]; v++) {
                    Assert.DoesNotContain("on screen", s.run("click Next" + option.name));
                    Assert.Equal(v % sizes[j][i], option.getValue());
                }
                s.run("click Prev" + option.name);
                Assert.Equal(sizes[j][i] - 1, option.getValue());
                s.run("click Next" + option.name);
            }
            // NextJuggler shows the first option of the following juggler; the modulo sends the
            // female juggler back to the clown, so the clown is current after the loop.
            string next = s.run("click NextJuggler");
            Assert.Contains("[Prev" + jugglers[(j + 1) % 3][0].name + "]", next);
        }
        // the dress (second top) hides the bottoms; the blouse shows them again
        Assert.Contains("[NextBottom]", s.run("click PrevJuggler"));
        Assert.DoesNotContain("[NextBottom]", s.run("click NextDress", "click NextDress"));
        Assert.Contains("[NextBottom]", s.run("click PrevDress", "click PrevDress"));
        Assert.Contains("[PrevShirt]", s.run("click PrevJuggler"));
        // the face screen and back
        Assert.Equal("[Close]", s.run("click Face"));
        Assert.Contains("[Face]", s.run("click Close"));
    }

    [Fact]
    public void signInToggleIsKeptForTheNextStart() {
        var s = new Session();
        Assert.Contains("log: Social: signed in Local Player", s.start());
        Assert.Contains("SignIn [x]", s.run("click Settings"));
        Assert.Contains("SignIn [ ]", s.run("toggle SignIn"));
        // Only the pause comes between the toggle and the second Session, so the SignIn choice
        // must be saved by then, while Sound stays on.
        s.run("pause");
        var again = new Session(s.dataPath);
        Assert.DoesNotContain("signed in", again.start());
        Assert.Contains("Sound [x]\nSignIn [ ]", again.run("click Settings"));
    }

    [Fact]
    public void soundOffMutesEverySource() {
        var s = new Session();
        s.start();
        // sources made before the toggle (items, crowd) and after it stay quiet
        Assert.Contains("sound: Throw", s.run("click Practice", "click Play", "key J", "wait 3", "click Back"));
        s.run("click Settings", "toggle Sound", "click Back");
        string quiet = s.run("click Practice", "click Play") + s.cascade(4) + s.run("wait 4", "click Back");
        quiet += s.run("click Challenge", "click Play") + s.cascade(4) + s.run("wait 5", "click Restart", "wait 3", "click Back");
        quiet += s.run("click Patterns", "select Pattern 1", "click Start", "wait 3", "click Back");
        // A line with catches proves a game was really played, so the missing sound lines come
        // from the mute and not from an idle screen.
        Assert.Contains("catches: ", quiet);
        Assert.DoesNotContain("sound:", quiet);
        s.run("click Settings", "toggle Sound", "click Back");
        Assert.Contains("sound: Throw", s.run("click Patterns", "select Pattern 1", "click Start", "wait 3"));
    }

    [Fact]
    public void calibrationStoresTheTiltZero() {
        var s = new Session();
        s.start();
        s.run("click Settings");
        Assert.Equal("[Store]\n[Back]", s.run("click Calibrate"));
        s.run("tilt 0.3", "wait 0.1");
        // the last ten readings are averaged: five zeros still pull it down
        s.run("click Store");
        Assert.True(Calibration.getValue() < 0.3f);
        // After a further second all ten readings are 0.3, so the stored zero equals the tilt to
        // four decimals.
        s.run("wait 1", "click Store");
        Assert.Equal(0.3f, Calibration.getValue(), 4);
        Assert.Contains("SignIn [x]", s.run("click Back"));
        s.run("pause");
        // The stored value outlives the pause and is loaded again when a new Session starts on the
        // same folder.
        new Session(s.dataPath).start();
        Assert.Equal(0.3f, Calibration.getValue(), 4);
    }

    [Fact]
    public void shareSendsItsIntentAndRateOpensTheStorePage() {
        var s = new Session();
        s.start();
        string shared = s.run("click Share");
        Assert.Contains("setAction(ACTION_SEND)", shared);
        // The store link is taken from the putExtra call in the log; Rate must then log opening
        // exactly that link and nothing else.
        string url = Regex.Match(shared, @"putExtra\(EXTRA_TEXT, (\S+)\)").Groups[1].Value;
        Assert.Contains("details?id=", url);
        Assert.Contains("currentActivity.startActivity(android.content.Intent.createChooser(", shared);
        Assert.Equal("log: OpenURL: " + url, s.run("click Rate"));
    }

    [Fact]
    public void lockedItemIsBoughtWithCreditsAndRefusedWithTooFew() {
        var s = new Session();
        s.start();
        s.run("click Costume");
        // GoldNose costs 50 credits, and the question offers Yes and No; No closes it without
        // buying.
        Assert.Contains("\"Unlock GoldNose for 50 credits?\"\n[Yes]\n[No]", s.run("click GoldNose"));
        Assert.DoesNotContain("[Yes]", s.run("click No"));
        s.run("click GoldNose");
        Assert.Contains("\"Congratulations!\"\n\"You unlocked GoldNose\"\n[Okay]", s.run("click Yes"));
        Assert.Contains("[GoldNose]\n\"unlocked\"", s.run("click Okay"));
        Assert.Equal("", s.run("click GoldNose"));
        // 100 credits less the 50 paid
        Assert.Contains("\"Unsufficient credits\"\n\"100 credits is required to unlock Crown.\"", s.run("click Crown"));
        Assert.DoesNotContain("[Okay]", s.run("click Okay"));
    }

    [Fact]
    public void backLeavesTheGameButNotAThrowAndSendsTheMenuToTheBackground() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click Play", "key J", "wait 0.2");
        // an item in the air keeps the game on
        Assert.Equal("", s.run("click Back", "key Escape"));
        Assert.Contains("[Restart]", s.run("wait 3"));
        Assert.Contains("[Practice]", s.run("click Back"));
        // Escape on the main menu does not quit; it sends the task to the background through the
        // Android activity.
        Assert.Equal("log: Android: com.unity3d.player.UnityPlayer.currentActivity.moveTaskToBack(True)", s.run("key Escape"));
    }

    [Fact]
    public void backWalksEveryScreenToTheMenu() {
        var s = new Session();
        s.start();
        // Clearing a_s opens the Editor, which stays shut behind the purchase otherwise, so that
        // walk can be taken.
        GameManager.a_s = false;
        string menu = "[Challenge]";
        string[][] walks = {
            new[] { "click Settings", "key Escape" },
            new[] { "click Settings", "click Back" },
            new[] { "click Settings", "click Calibrate", "key Escape", "click Back" },
            new[] { "click Costume", "key Escape" },
            new[] { "click Costume", "click Face", "key Escape", "click Done" },
            new[] { "click Patterns", "click Back" },
            new[] { "click Patterns", "select Pattern 1", "click Start", "wait 2", "key Escape" },
            new[] { "click Practice", "key Escape" },
            new[] { "click Challenge", "click Back" },
            new[] { "click Challenge", "click Play", "wait 1", "key Escape" },
            new[] { "click Editor", "click Back" },
            new[] { "click Editor", "click AddThrow", "key Escape", "key Escape" },
        };
        foreach (var walk in walks) {
            // Every step but the last must keep the menu off screen, and the text of the last must
            // start with the menu's Challenge button; each walk so begins where the one before
            // ended.
            string before = s.run(walk.Take(walk.Length - 1).ToArray());
            Assert.DoesNotContain(menu, before);
            Assert.StartsWith(menu, s.run(walk.Last()));
        }
    }
}

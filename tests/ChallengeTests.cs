using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ChallengeTests {
    // Plays routine 1's "catch 10" (or any catch-10 routine) to the end: cascade, then Catch.
    static string win(Session s) {
        s.run("click Play", "wait 0.5");
        s.cascade(14);
        return s.run("click Catch", "wait 3");
    }

    // A dropped attempt with six throws of a cascade.
    static string fail(Session s, string start = "click Play") {
        s.run(start, "wait 0.5");
        s.cascade(6);
        return s.run("wait 3");
    }

    // Plays level 1 through; the screen then shows the endless challenge's first routine.
    static string toEndless(Session s) {
        s.run("click Challenge", "wait 0.2");
        win(s);
        s.run("click Play", "wait 0.3");
        Assert.Contains("You completed level 1", win(s));
        return s.run("click Play", "wait 0.3");
    }

    [Fact]
    public void challengeRunsRoutinesToTheNextLevel() {
        var s = new Session();
        s.start();
        string screen = s.run("click Challenge", "wait 0.2");
        Assert.Contains("\"Level 1 - routine 1/2\"", screen);
        Assert.Contains("\"Catch 10 with three balls\"", screen);
        Assert.DoesNotContain("[Help]", screen);    // level 1 has no help in its popup
        // A spectator's applause fades over the volume curve's second, a step each given delay.
        var applause = Object.FindObjectOfType<AudioFade>();
        applause.fade(0.05f);
        s.run("wait 0.5");
        Assert.True(applause.isFading);
        s.run("wait 1");
        Assert.False(applause.isFading);

        screen = win(s);
        Assert.Contains("\"Well done!\"", screen);
        Assert.Contains("Press play for routine 2/2", screen);
        Assert.Contains("sound: Applause", screen);  // the crowd celebrates

        screen = s.run("click Play", "wait 0.3");
        Assert.Contains("\"Level 1 - routine 2/2\"", screen);
        Assert.Contains("\"x 4\"", screen);

        screen = fail(s);
        Assert.Contains("\"Try again\"", screen);
        Assert.Contains("\"Cascade: 6/10\"", screen);
        Assert.Contains("\"x 3\"", screen);
        Assert.Contains("sound: Applause", screen);  // the crowd applauds the attempt

        Assert.Contains("[Start]", s.run("click Tips", "wait 0.3"));
        screen = s.run("click Back", "wait 0.3");
        Assert.Contains("\"Cascade: 6/10\"", screen);
        Assert.Contains("[Restart]", screen);

        s.run("click Restart", "wait 0.5");
        s.cascade(14);
        screen = s.run("click Catch", "wait 3");
        Assert.Contains("\"Congratulations!\"", screen);
        Assert.Contains("Cascade: 14/10", screen);
        Assert.Contains("You completed level 1: Three balls are yours!", screen);

        screen = s.run("click Play", "wait 0.3");
        Assert.Contains("\"Next challenge\"", screen);
        Assert.Contains("[Help]", screen);
    }

    [Fact]
    public void endlessChallengeGivesRandomRoutinesAndStreaks() {
        var s = new Session();
        s.start();
        // the routine last played (index 1 of level 1) is not drawn again: the shower comes first
        string screen = toEndless(s);
        Assert.Contains("\"Juggle a shower of 10\"", screen);

        screen = fail(s);
        Assert.Contains("Current streak: 0 (0)", screen);
        Assert.DoesNotContain("\"x ", screen);      // no lives before a streak

        s.run("click Quit");
        screen = s.run("click Challenge", "wait 0.3");
        Assert.Contains("\"Next challenge\"", screen);
        Assert.Contains("\"Catch 10 with three balls, maybe on the ball\"", screen);

        // the help comes back to the endless challenge, not to a level
        Assert.Contains("[Start]", s.run("click Help", "wait 0.3"));
        screen = s.run("click Back", "wait 0.3");
        Assert.Contains("\"Next challenge\"", screen);
        Assert.DoesNotContain("\"x ", screen);

        screen = win(s);
        Assert.Contains("\"Well done!\"", screen);
        Assert.Contains("Press play for routine 2\nNew longest streak: 1", screen);

        screen = s.run("click Play", "wait 0.3");
        Assert.Contains("\"Juggle a shower of 10\"", screen);
        Assert.Contains("\"x 4\"", screen);
    }

    [Fact]
    public void streakCountsWinsInARowAndEndsOnExit() {
        var s = new Session();
        s.start();
        toEndless(s);
        fail(s);
        s.run("click Quit", "click Challenge", "wait 0.3");   // to the catch-10 routine
        Assert.Contains("New longest streak: 1", win(s));
        s.run("click Play", "wait 0.3");

        string screen = fail(s);
        Assert.Contains("Current streak: 1 (1)", screen);
        Assert.Contains("\"x 3\"", screen);          // a life lost with a streak

        Assert.DoesNotContain("\"x ", s.run("click Quit"));   // the menu shows no lives
        s.run("click Challenge", "wait 0.3");
        screen = fail(s);
        Assert.Contains("Current streak: 0 (1)", screen);
        Assert.DoesNotContain("\"x ", screen);      // the streak ended with the exit

        s.run("click Restart", "wait 0.5");
        s.cascade(14);
        screen = s.run("click Catch", "wait 3");
        Assert.Contains("Press play for routine 2\nLongest streak: 1", screen);
    }

    [Fact]
    public void livesFallFromRoutineTwoAndAnAdGivesFourMore() {
        var s = new Session();
        s.start();
        s.run("click Challenge", "wait 0.2");
        var lives = Object.FindObjectOfType<GameManager>().livesUI.GetComponent<Text>();

        string screen = fail(s);                      // routine 1 costs no life
        Assert.Contains("\"Total catches: 5\"", screen);
        Assert.Contains("[Restart]", screen);
        Assert.Equal("x 4", lives.text);

        s.run("click Restart", "wait 0.5");
        s.cascade(14);
        s.run("click Catch", "wait 3", "click Play", "wait 0.3");

        screen = s.run("click Play", "wait 0.5", "key J", "wait 4");
        Assert.Contains("Oops! Not a single catch.", screen);
        Assert.Equal("x 4", lives.text);              // no catch, no life lost

        for (int left = 3; left >= 0; left--) {
            screen = fail(s, "click Restart");
            Assert.Contains("\"x " + left + "\"", screen);
        }
        Assert.Contains("Watch an ad for 4 more lives.", screen);
        Assert.Contains("[WatchAd]", screen);
        Assert.DoesNotContain("[Restart]", screen);

        screen = s.run("click WatchAd", "wait 0.5");
        Assert.Contains("log: Ads: showing video (finished)", screen);
        Assert.Contains("\"x 4\"", screen);
        Assert.Contains("\"Level 1 - routine 2/2\"", screen);

        fail(s);
        for (int i = 0; i < 3; i++) fail(s, "click Restart");
        Assert.Equal("x 0", lives.text);
        // quitting with no lives left starts the level again
        s.run("click Quit");
        Assert.Contains("\"Level 1 - routine 1/2\"", s.run("click Challenge", "wait 0.3"));
    }

    [Fact]
    public void routineCriteriaAndResults() {
        var s = new Session();
        s.start();
        s.run("click Challenge", "wait 0.2");
        fail(s);                                      // a run of six cascade throws
        var go = new GameObject("Goals");
        var goal = go.AddComponent<AchievementHandler>();

        goal.tricks = new TrickHandler.TrickType[0]; // no tricks: the total counts
        goal.minimumCatches = 10;
        Assert.False(goal.checkCriteria(9));
        Assert.Equal("Total catches: 9", goal.getResult(9));
        Assert.True(goal.checkCriteria(10));
        Assert.True(goal.isDone());

        goal.tricks = new[] { TrickHandler.TrickType.Cascade, TrickHandler.TrickType.Fountain };
        goal.minimumCatches = 5;
        Assert.False(goal.checkCriteria(100));        // every listed trick must reach it
        Assert.Equal("Cascade: 6/5\nFountain: 0/5", goal.getResult(5));

        goal.tricks = new[] { TrickHandler.TrickType.None };  // any trick
        Assert.True(goal.checkCriteria(0));
        Assert.Contains("Cascade: 6/5", goal.getResult(5));
        goal.minimumCatches = 7;
        Assert.False(goal.checkCriteria(100));
        Assert.DoesNotContain("Total", goal.getResult(5));
    }
}

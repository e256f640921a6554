using System.Text.RegularExpressions;
using Xunit;

public class PracticeTests {
    [Fact]
    public void practiceJugglesUntilADropAndReportsTheScore() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "click NextItem", "slide Height 2.5", "click Play", "wait 0.5");
        string screen = s.cascade(16, wait: 0.4) + s.run("wait 4");
        var catches = Regex.Match(screen, "\"Catches: (\\d+)\"");
        Assert.True(catches.Success && int.Parse(catches.Groups[1].Value) >= 10, screen);
        Assert.Contains("[Restart]", screen);
        Assert.Contains("score " + catches.Groups[1].Value + " reported", screen);
    }

    [Fact]
    public void scoreIsReportedOnlyAtFullSpeedWithThreeItemsOrMore() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "slide Speed 0.5", "click Play", "wait 0.5");
        string slow = s.cascade(8, wait: 0.66) + s.run("wait 6");
        Assert.Matches("\"Catches: [1-9]", slow);
        Assert.DoesNotContain("reported", slow);
        // Restart with another number starts a new game with it; the throw buttons throw as J and D do.
        s.run("slide Speed 1", "click Less", "click Restart", "wait 0.5");
        string two = s.run("click LeftCross", "wait 0.33", "click RightCross", "wait 0.2");
        Assert.Contains("\"Cascade Skip\"", two);
        two += s.run("wait 3");
        Assert.Contains("\"Catches: 2\"", two);
        Assert.DoesNotContain("reported", two);
    }

    [Fact]
    public void anEmptyHandThrowsNothingAndRestartWaitsForTheEnd() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click Less", "click Play", "wait 0.5");
        Assert.DoesNotContain("sound: Throw", s.run("key D", "wait 0.5"));
        Assert.Contains("sound: Throw", s.run("key J", "wait 0.2"));
        Assert.Contains("no Restart on screen", s.run("click Restart"));
        // Catch with the one item up ends the game once it is caught.
        Assert.Contains("\"Catches: 1\"", s.run("click Catch", "wait 2"));
        // Q (catch all) before the first throw leaves the game going.
        s.run("click Restart", "wait 0.5", "key Q");
        Assert.Contains("sound: Throw", s.run("key J", "wait 0.2"));
    }

    [Fact]
    public void balancingOnTheBallEndsWhenTheJugglerFalls() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "toggle Balance", "click Play", "wait 0.5");
        string screen = s.cascade(4) + s.run("hold W", "wait 3", "release W");
        Assert.Contains("sound: Oh", screen);
        Assert.Contains("sound: Fall", screen);
        Assert.Matches("\"Catches: [1-9]", screen);
        Assert.Contains("[Restart]", screen);
    }

    [Fact]
    public void tiltingBackInTimeKeepsTheBalance() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "toggle Balance", "click Play", "wait 0.5");
        // W leans the ball one way, I the other: W, twice as long I, W again bring it back upright.
        string screen = s.run("hold W", "wait 0.18", "release W", "hold I", "wait 0.36", "release I",
            "hold W", "wait 0.18", "release W", "wait 1");
        Assert.DoesNotContain("sound: Oh", screen);
        Assert.True(GameManager.getJuggler().isJuggling());
        screen = s.run("hold I", "wait 2", "release I");
        Assert.Contains("sound: Oh", screen);
        Assert.Contains("[Restart]", screen);
        // Without the ball W tilts nothing.
        s.run("toggle Balance", "click Restart", "wait 0.5");
        Assert.DoesNotContain("sound: Oh", s.run("hold W", "wait 2", "release W"));
        Assert.True(GameManager.getJuggler().isJuggling());
    }
}

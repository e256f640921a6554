using Xunit;
using static TrickHandler.TrickType;

public class TrickTests {
    static int throws(TrickHandler.TrickType type) {
        return GameManager.trickHandler.getThrows(type);
    }

    /// <summary>Throws all three balls high (J D J) so that both hands are empty.</summary>
    static string allUp(Session s) {
        return s.run("key J", "wait 0.15", "key D", "wait 0.15", "key J", "wait 0.15");
    }

    [Fact]
    public void tricksAreNamedOnTheSpot() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "slide Height 3", "click Play", "wait 0.5");
        string screen = allUp(s) + s.run("key Space", "wait 0.3");
        Assert.Contains("\"Cascade\"", screen);
        Assert.Contains("\"Clap\"", screen);
        s.run("wait 3", "click Restart", "wait 0.5");
        Assert.Contains("\"Pirouette\"", allUp(s) + s.run("click Spin", "wait 0.2"));
        s.run("wait 3", "click Restart", "wait 0.5");
        Assert.Contains("\"Double Pirouette\"", allUp(s) + s.run("drag 640 600 640 200", "wait 0.2"));
        // A shower: the juggler's left hand throws high across, its right hand passes low.
        s.run("wait 3", "slide Height 2.5", "click Restart", "wait 0.5");
        Assert.Contains("\"Shower\"", s.run("key J", "wait 0.25", "key S", "wait 0.2"));
    }

    [Fact]
    public void clubsAreBalancedAndThrownFlat() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "click NextItem", "click NextItem", "click Play", "wait 0.5");
        // Once the game is over the balance button no longer balances a club, and Back leaves.
        s.run("key J", "wait 0.3", "click Catch", "wait 3", "click BalanceLeft", "wait 0.5");
        Assert.Equal(0, throws(Balance));
        Assert.Contains("[Practice]", s.run("click Back"));
        s.run("click Practice", "click Play", "wait 0.5");
        // The right hand's club goes on the chin: two clubs are juggled, an even number.
        Assert.Contains("\"Balance\"", s.run("key E", "wait 0.5"));
        s.run("click Flats");
        string screen = s.cascade(4);
        Assert.Contains("\"Flats\"", screen);
        Assert.Contains("\"Cascade Skip\"", screen);
        Assert.Equal(1, throws(Balance));
        Assert.True(throws(Flats) >= 3, "flats " + throws(Flats));
        // A flat run ends with the first round throw.
        int flats = throws(Flats);
        s.run("click Flats", "key J", "wait 0.33", "key D", "wait 0.33", "click Flats", "key J", "wait 0.33");
        Assert.Equal(flats, throws(Flats));
        // Tilting drops the chin's club and ends the game; a swipe to the side balances too.
        // Each hand's own flat throw counts, the first one after the toggle too.
        s.run("wait 3", "click Flats", "click Restart", "wait 0.5", "key J", "wait 0.26", "click Flats", "key D", "wait 0.33", "key J", "wait 0.33");
        Assert.Equal(2, throws(Flats));
        s.run("wait 3", "click Restart", "wait 0.5", "key E", "wait 0.5");
        Assert.Contains("[Restart]", s.run("hold W", "wait 2", "release W"));
        s.run("click Restart", "wait 0.5", "tap 640 400", "key D", "wait 0.1");
        Assert.Contains("\"Balance\"", s.run("drag 800 400 500 400", "wait 0.2"));
        Assert.Equal(1, throws(Balance));
    }

    [Fact]
    public void aWrongThrowBreaksTheRunAndEitherHandMayLead() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "click Play", "wait 0.5", "key Space", "key E", "wait 0.2");
        // Clap with items in hand and balance with balls do nothing.
        Assert.Equal(0, throws(Clap) + throws(Balance));
        s.run("key J", "wait 0.33", "key D", "wait 0.33", "key J", "wait 0.33", "key D", "wait 0.33", "key J", "wait 0.33");
        s.run("key A", "wait 0.33", "key J", "wait 0.33", "key D", "wait 0.33", "key J", "wait 0.33");
        Assert.Equal(5, throws(Cascade));
        Assert.Equal(0, throws(CascadeSkip));
        // A tap before the first throw moves a ball to the juggler's right hand, which then leads a shower.
        s.run("wait 3", "click Restart", "wait 0.5", "tap 640 400");
        Assert.Contains("\"Shower\"", s.run("key D", "wait 0.25", "key K", "wait 0.2"));
        Assert.Equal(2, throws(Shower));
    }

    [Fact]
    public void aSyncedFountainThrowsBothHandsWithinATenthOfASecond() {
        var s = new Session();
        s.start();
        s.run("click Practice", "slide Height 2", "click Play", "wait 0.5");
        Assert.Contains("\"Fountain Synced\"", s.run("key L", "key A", "wait 0.2"));
        Assert.Equal(2, throws(FountainSynced));
        Assert.Equal(2, throws(Fountain));
        Assert.Equal(0, throws(FountainSkip));
        s.run("wait 3", "click Restart", "wait 0.5", "key L", "wait 0.2", "key A", "wait 0.2");
        Assert.Equal(1, throws(FountainSynced));
        Assert.Equal(2, throws(Fountain));
    }

    [Fact]
    public void clapsAndPirouettesAreCounted() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "slide Height 3", "click Play", "wait 0.5");
        allUp(s);
        s.run("key Space", "wait 0.3", "tap 640 400", "wait 0.3");
        Assert.Equal(2, throws(Clap));
        s.run("wait 4", "click Restart", "wait 0.5");
        allUp(s);
        s.run("click Spin", "wait 0.05", "click Spin", "wait 0.5");
        Assert.Equal(1, throws(Pirouette));
        // A swipe is one spin, however long the mouse stays down after it.
        s.run("wait 4", "click Restart", "wait 0.5");
        allUp(s);
        UnityEngine.Input.setMouse(true, new UnityEngine.Vector3(640, 600, 0));
        s.run("wait 0.02");
        UnityEngine.Input.setMouse(true, new UnityEngine.Vector3(640, 200, 0));
        s.run("wait 1");
        UnityEngine.Input.setMouse(false, new UnityEngine.Vector3(640, 200, 0));
        s.run("wait 0.02");
        Assert.Equal(1, throws(DoublePirouette));
    }

    [Fact]
    public void aShowerIsSustained() {
        var s = new Session();
        s.start();
        s.run("click Practice", "click More", "slide Height 2.5", "click Play", "wait 0.5");
        // The low pass from the juggler's right hand, thrown 0.2 s before the left hand's next
        // high cross, is caught by the left hand once that throw has emptied it.
        string screen = "";
        for (int i = 0; i < 6; i++)
            screen += s.run("key J", "wait 0.5", "key S", "wait 0.2");
        Assert.DoesNotContain("Catches:", screen);
        Assert.True(throws(Shower) >= 10, "shower " + throws(Shower));
    }
}

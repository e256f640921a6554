/*
 * Runs the Remove Ads purchase and the social sign-in through a Session.
 * UnityPurchasing.setPaidForTests chooses whether a purchase is paid or declined.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class StoreTests {
    [Fact]
    public void unpaidPurchaseShowsPurchaseFailed() {
        var s = new Session();
        s.start();
        string failed = s.run("click RemoveAds", "wait 0.1");
        Assert.Contains("\"Purchase Failed\"", failed);
        Assert.Contains("PaymentDeclined", failed);
        Assert.Contains("[RemoveAds]", s.run("click OK"));
        // the editor is behind the purchase
        failed = s.run("click Editor", "wait 0.1");
        Assert.Contains("\"Purchase Failed\"", failed);
        Assert.DoesNotContain("[AddConfig]", failed);
        Assert.True(GameManager.a_s);
    }

    [Fact]
    public void paidPurchaseRemovesAdsForGood() {
        var s = new Session();
        s.start();
        try {
            // Paying is switched back off in finally, so a failed assertion cannot leave later
            // purchases paid.
            UnityPurchasing.setPaidForTests(true);
            string paid = s.run("click RemoveAds", "wait 0.1");
            Assert.DoesNotContain("Purchase Failed", paid);
            Assert.DoesNotContain("[RemoveAds]", paid);
            Assert.False(GameManager.a_s);
        } finally {
            UnityPurchasing.setPaidForTests(false);
        }
        Assert.Contains("[AddConfig]", s.run("click Editor"));
        // The paid state is saved on quit as well as on pause.
        SceneRunner.quit();
        Assert.DoesNotContain("[RemoveAds]", new Session(s.dataPath).start());
    }

    [Fact]
    public void signInReportsAndShowsScores() {
        var s = new Session();
        Assert.Contains("Social: signed in", s.start());
        // A practice round with More reports score 2 to LEADERBOARD_ID_1, and the achievement then
        // shows as complete.
        string dropped = s.run("click Practice", "click More", "click Play", "wait 0.3") + s.cascade(3) + s.run("wait 3");
        Assert.Contains("Social: score 2 reported to LEADERBOARD_ID_1", dropped);
        Assert.Contains("leaderboards: LEADERBOARD_ID_1=2", s.run("click Back", "click Leaderboard"));
        Assert.Contains("achievements: ACHIEVEMENT_ID_1=100%", s.run("click Achievements"));
        // slowed down practice is not reported
        dropped = s.run("click Practice", "slide Speed 0.5", "click Play", "wait 0.3") + s.cascade(3) + s.run("wait 6");
        Assert.Contains("Catches", dropped);
        Assert.DoesNotContain("reported", dropped);

        // With SignIn off the next start does not sign in, but opening Leaderboard still signs in
        // on demand.
        s.run("click Back", "click Settings", "toggle SignIn");
        SceneRunner.quit();
        var again = new Session(s.dataPath);
        Assert.DoesNotContain("signed in", again.start());
        Assert.Contains("Social: signed in", again.run("click Leaderboard"));
    }
}

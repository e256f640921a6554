/*
 * Starts a new Session and checks that the main menu shows its buttons and English labels.
 */
using Xunit;

public class StartTests {
    [Fact]
    public void startShowsTheEnglishMenu() {
        string screen = new Session().start();
        Assert.Contains("[Practice]", screen);
        Assert.Contains("\"Challenge\"", screen);
        Assert.Contains("\"Show patterns\"", screen);
        Assert.Contains("\"Costume\"", screen);
    }
}

using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class EditorTests {
    // The editor is for the full game only: bought before the first command.
    static Session paid(string dataPath = null) {
        var s = new Session(dataPath);
        s.start();
        GameManager.a_s = false;
        return s;
    }

    static LineRenderer previewLine() {
        return SceneRunner.roots().SelectMany(r => r.GetComponentsInChildren<LineRenderer>(true)).Single();
    }

    static int catches(string screen) {
        return int.Parse(Regex.Match(screen, "\"Catches: (\\d+)\"").Groups[1].Value);
    }

    [Fact]
    public void aThrowMadeInTheEditorIsJuggledInPractice() {
        var s = paid();
        string menu = s.run("click Editor");
        Assert.Contains("Configs = Custom", menu);
        Assert.Contains("Top = HighCross", menu);
        Assert.Contains("Throws = HighCross", menu);

        // add a throw: move the throw pose, then a fixed height for the catch
        Assert.Contains("[ToCatch]", s.run("click AddThrow", "drag 640 400 660 420"));
        string catchStep = s.run("click ToCatch", "toggle Dynamic", "slide ThrowHeight 2.2", "wait 0.1");
        Assert.Contains("ThrowHeight = 2.2", catchStep);
        // the preview goes from the throwing hand up to that height and down in the other hand
        LineRenderer line = previewLine();
        Assert.True(line.gameObject.activeInHierarchy);
        var points = Enumerable.Range(0, line.positionCount).Select(line.GetPosition).ToArray();
        Assert.InRange(points.Max(p => p.y), 2.15f, 2.25f);
        Assert.InRange(points[points.Length - 1].x, .2f, .3f);

        Assert.Contains("Throws = New Throw 0", s.run("click ToIdle", "click ToHold", "click Save"));
        Assert.Contains("Throws = Lob", s.run("click RenameThrow", "type ThrowName Lob"));
        Assert.Contains("Configs = New Config 0", s.run("click AddConfig"));
        Assert.Contains("Center = Lob", s.run("select Center 6"));
        Assert.Contains("Configs = Cascade Lob", s.run("click RenameConfig", "type ConfigName Cascade Lob"));

        // practice with that config: every catch is counted on the spot
        Assert.Contains("Config = Cascade Lob", s.run("click Back", "click Practice", "click More", "select Config 2"));
        s.run("click Play", "wait 0.5");
        string played = s.cascade(16) + s.run("wait 3");
        Assert.Contains("\"10\"", played);
        Assert.True(catches(played) >= 12, played);
    }

    [Fact]
    public void throwsAndConfigsAreSavedAndLoaded() {
        string[] add = { "click AddThrow", "click ToCatch", "click ToIdle", "click ToHold", "click Save" };
        var s = paid();
        s.run("click Editor", "click EditThrow", "click ToCatch", "slide ThrowHeight 3", "click ToIdle", "click ToHold", "click Save");
        s.run(add);
        s.run(add);
        s.run("click RenameThrow", "type ThrowName Pop");
        s.run(add);
        s.run("select Throws 3", "click RemoveThrow");    // the first added, before Pop
        s.run("click AddConfig", "select Top 6", "select Bottom 1", "click RenameConfig", "type ConfigName Mine",
            "click AddConfig", "pause", "resume", "click RemoveConfig", "pause");    // configs are saved in the background
        Assert.True(File.Exists(Path.Combine(s.dataPath, "throw4.dat")));
        Assert.False(File.Exists(Path.Combine(s.dataPath, "throw5.dat")));
        Assert.False(File.Exists(Path.Combine(s.dataPath, "config2.dat")));

        var again = paid(s.dataPath);
        string config = again.run("click Editor", "select Configs 1");
        Assert.Contains("Configs = Mine", config);
        Assert.Contains("Top = Pop", config);
        Assert.Contains("Center = Cross (default)", config);
        Assert.Contains("Bottom = Cross (default)", config);
        // the edited throw keeps its height
        Assert.Contains("ThrowHeight = 3", again.run("select Throws 0", "click EditThrow", "click ToCatch"));
        again.run("click Back", "click Back");
        // a throw added after the restart gets an id of its own
        again.run(add);
        // of two throws with one name, a config keeps the one chosen
        again.run("select Configs 0", "select Top 8", "select Configs 1", "select Configs 0");
        Assert.Contains("Top = Nod", again.run("click RenameThrow", "type ThrowName Nod"));
        Assert.Contains("Center = Nod", again.run("select Configs 1", "select Center 8", "pause"));

        var third = paid(s.dataPath);
        config = third.run("click Editor", "select Configs 1");
        Assert.Contains("Top = Pop", config);
        Assert.Contains("Center = Nod", config);
        Assert.Contains("Throws = New Throw 2", third.run("select Throws 4"));    // the one after Pop is still there
        Assert.Contains("Config = Mine", third.run("click Back", "click Practice", "select Config 2"));
    }

    [Fact]
    public void theEditorRefusesWhatItCannotDo() {
        // not bought: the store is asked and declines
        var unpaid = new Session();
        unpaid.start();
        string store = unpaid.run("click Editor", "wait 0.1");
        Assert.Contains("log: Store: purchase of full_game declined (unpaid)", store);
        Assert.Contains("\"Purchase Failed\"", store);
        Assert.DoesNotContain("Configs =", store);

        var s = paid();
        s.run("click Editor");
        // the last config and the three stored throws stay
        Assert.Contains("no RemoveConfig on screen", s.run("click RemoveConfig"));
        Assert.Contains("no RemoveThrow on screen", s.run("click RemoveThrow"));
        Assert.Contains("Configs = Custom", s.run("click AddConfig", "click RemoveConfig"));
        Assert.Contains("no RemoveConfig on screen", s.run("click RemoveConfig"));

        // Back at the throw pose drops a new throw, and undoes a move of a stored one, saved or not
        s.run("click AddThrow", "click Back");
        Assert.Contains("Throws = QuickPass", s.run("select Throws 9"));
        s.run("select Throws 0", "click EditThrow", "click ToCatch", "wait 0.1");
        Vector3 start = previewLine().GetPosition(0);
        s.run("click Back", "drag 640 400 700 450", "click ToCatch", "wait 0.1");
        Assert.NotEqual(start, previewLine().GetPosition(0));
        s.run("click Back", "click Back", "click EditThrow", "click ToCatch", "wait 0.1");
        Assert.Equal(start, previewLine().GetPosition(0));
        s.run("click Back", "click Back");
        // a renamed throw keeps its new name after a restart
        s.run("click RenameThrow", "type ThrowName High");
        s = paid(s.dataPath);
        Assert.Contains("Throws = High\n", s.run("click Editor"));

        // at most 20 throws
        for (int i = 0; i < 17; i++) {
            s.run("click AddThrow", "click ToCatch", "click ToIdle", "click ToHold", "click Save");
        }
        Assert.DoesNotContain("[ToCatch]", s.run("click AddThrow"));
        Assert.Contains("Throws = New Throw 16", s.run("look"));

        // a removed throw leaves the slots that hold the throws after it, and its own slot goes to the default
        s.run("select Bottom 19", "select Throws 2");
        Assert.Contains("Bottom = New Throw 13", s.run("click RemoveThrow"));
        s.run("select Top 21", "select Throws 18");
        Assert.Contains("Top = Same (default)", s.run("click RemoveThrow"));
        // a removed stored throw stays removed after a restart
        Assert.Contains("Throws = New Throw 0", paid(s.dataPath).run("click Editor", "select Throws 2"));
    }
}

// The host: plays the Unity player's part on a console. It loads MainScene, runs frames of 1/60 s,
// feeds the commands read from standard input and prints what a player would see.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;
using UnityEngine.UI;

public class Program {
    private List<string> lastScreen = new List<string>();

    /// <summary>
    /// Takes the data directory from the first argument, defaulting to "data". It prints the
    /// opening screen, then runs one command per input line until standard input ends.
    /// </summary>
    public static void Main(string[] args) {
        var program = new Program(args.Length > 0 ? args[0] : "data");
        foreach (string line in program.start()) {
            Console.WriteLine(line);
        }
        string command;
        while ((command = Console.ReadLine()) != null) {
            foreach (string line in program.execute(command)) {
                Console.WriteLine(line);
            }
        }
        SceneRunner.quit();
    }

    /// <summary>
    /// Creates the directory if it is missing. persistentDataPath gets its absolute form, so a
    /// relative path resolves once against the working directory.
    /// </summary>
    public Program(string dataPath) {
        Directory.CreateDirectory(dataPath);
        Application.persistentDataPath = Path.GetFullPath(dataPath);
    }

    public List<string> start() {
        SceneRunner.load(MainScene.build);
        SceneRunner.frame();
        return output(false);
    }

    public List<string> execute(string command) {
        // The second word names the control or key. When it is missing it is empty, so "click"
        // alone answers "no  on screen".
        string[] words = command.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (words.Length == 0) {
            return new List<string>();
        }
        string name = words.Length > 1 ? words[1] : "";
        var result = new List<string>();
        try {
            switch (words[0]) {
                case "click": {
                    var button = find<Button>(name);
                    // find skips inactive objects, so hidden buttons count as absent, and so do
                    // non-interactable ones. onClick is invoked directly.
                    if (button == null || !button.interactable) return notOnScreen(name);
                    button.onClick.Invoke();
                    break;
                }
                case "toggle": {
                    var toggle = find<Toggle>(name);
                    if (toggle == null) return notOnScreen(name);
                    toggle.isOn = !toggle.isOn;
                    break;
                }
                case "slide": {
                    var slider = find<Slider>(name);
                    if (slider == null || !slider.interactable) return notOnScreen(name);
                    slider.value = number(words, 2);
                    break;
                }
                case "select": {
                    var dropdown = find<Dropdown>(name);
                    if (dropdown == null) return notOnScreen(name);
                    // The cast truncates, so "select Configs 2.7" picks option 2.
                    dropdown.value = (int)number(words, 2);
                    break;
                }
                case "type": {
                    var input = find<InputField>(name);
                    if (input == null) return notOnScreen(name);
                    // The text is rebuilt from the third word on, so runs of spaces collapse to
                    // one. onEndEdit is raised explicitly to end the edit.
                    input.text = string.Join(" ", words, 2, words.Length - 2);
                    input.onEndEdit.Invoke(input.text);
                    break;
                }
                case "key":
                    // The key is down for exactly one frame and up from the closing frame on.
                    Input.setKey(key(name), true);
                    SceneRunner.frame();
                    Input.setKey(key(name), false);
                    break;
                case "hold":
                    // hold and release only change the key state, which lasts across later
                    // commands.
                    Input.setKey(key(name), true);
                    break;
                case "release":
                    Input.setKey(key(name), false);
                    break;
                case "tap":
                    Input.setMouse(true, new Vector3(number(words, 1), number(words, 2), 0));
                    SceneRunner.frame();
                    Input.setMouse(false, new Vector3(number(words, 1), number(words, 2), 0));
                    break;
                case "drag": {
                    Vector3 from = new Vector3(number(words, 1), number(words, 2), 0);
                    Vector3 to = new Vector3(number(words, 3), number(words, 4), 0);
                    // The pointer moves in eleven steps at i/10: from (0,0) to (100,50) it visits
                    // (0,0), (10,5) … (100,50). It is released at the end point before the closing
                    // frame.
                    for (int i = 0; i <= 10; i++) {
                        Input.setMouse(true, Vector3.Lerp(from, to, i / 10f));
                        SceneRunner.frame();
                    }
                    Input.setMouse(false, to);
                    break;
                }
                case "tilt":
                    Input.setAcceleration(new Vector3(number(words, 1), 0, 0));
                    break;
                case "wait":
                    // The loop runs one frame short, and the closing frame makes it up. wait 0.5
                    // gives 30, so 29 frames here plus 1 = 30 frames = 0.5 s. wait 0 still runs
                    // one frame.
                    for (int i = (int)Math.Round(number(words, 1) * 60); i > 1; i--) {
                        SceneRunner.frame();
                    }
                    break;
                case "pause":
                    SceneRunner.pause(true);
                    break;
                case "resume":
                    SceneRunner.pause(false);
                    break;
                case "look":
                    SceneRunner.frame();
                    // look always prints the whole screen, even when it has not changed, and skips
                    // the closing frames.
                    return output(true);
                default:
                    // An unknown command returns before any frame runs.
                    result.Add("unknown command: " + words[0]);
                    return result;
            }
        } catch (Exception e) {
            // As Unity's event system does, an exception in a handler is logged and the game goes on.
            Debug.LogException(e);
        }
        // A control's answer is shown once the screen has settled (popups take a few frames to appear).
        int frames = "click toggle slide select type".Contains(words[0]) ? 5 : 1;
        // Only these five known commands match the substring test. Exceptions land here too,
        // including a bad number or key name thrown from float.Parse or Enum.Parse.
        for (int i = 0; i < frames; i++) {
            SceneRunner.frame();
        }
        return output(false);
    }

    private static float number(string[] words, int index) {
        // The invariant culture makes "1.5" one and a half under any locale. An absent word gives
        // 0.
        return words.Length > index ? float.Parse(words[index], CultureInfo.InvariantCulture) : 0f;
    }

    private static KeyCode key(string name) {
        // "3" becomes Alpha3. Matching ignores case, and an unknown name throws.
        if (name.Length == 1 && char.IsDigit(name[0])) {
            name = "Alpha" + name;
        }
        return (KeyCode)Enum.Parse(typeof(KeyCode), name, true);
    }

    private static List<string> notOnScreen(string name) {
        return new List<string> { "no " + name + " on screen" };
    }

    private static T find<T>(string name) where T : Component {
        // The search goes depth-first through active objects only. With duplicate names, the first
        // match wins.
        foreach (GameObject root in SceneRunner.roots()) {
            foreach (T control in root.GetComponentsInChildren<T>(false)) {
                if (control.gameObject.name == name) {
                    return control;
                }
            }
        }
        return null;
    }

    private List<string> output(bool always) {
        var screen = new List<string>();
        foreach (GameObject root in SceneRunner.roots()) {
            if (root.activeSelf) {
                describe(root.transform, screen);
            }
        }
        var result = new List<string>();
        // The screen prints when forced or when its text changed. lastScreen is replaced in both
        // cases.
        if (always || !string.Join("\n", screen).Equals(string.Join("\n", lastScreen))) {
            result.AddRange(screen);
        }
        lastScreen = screen;
        foreach (string sound in SceneRunner.sounds) {
            result.Add("sound: " + sound);
        }
        foreach (string log in SceneRunner.log) {
            result.Add("log: " + log);
        }
        // Clearing after reporting means no sound or log line is reported twice.
        SceneRunner.sounds.Clear();
        SceneRunner.log.Clear();
        return result;
    }

    /// <summary>
    /// A slider prints with up to two decimals, 0.333 as "0.33" and 80 as "80". A control's Text,
    /// such as a button's Label, follows as its own quoted line. Dropdowns and input fields stop
    /// without listing their children.
    /// </summary>
    private static void describe(Transform t, List<string> screen) {
        GameObject o = t.gameObject;
        if (o.GetComponent<Button>() != null) {
            screen.Add("[" + o.name + "]");
        } else if (o.GetComponent<Toggle>() != null) {
            screen.Add(o.name + " [" + (o.GetComponent<Toggle>().isOn ? "x" : " ") + "]");
        } else if (o.GetComponent<Slider>() != null) {
            screen.Add(o.name + " = " + o.GetComponent<Slider>().value.ToString("0.##", CultureInfo.InvariantCulture));
        } else if (o.GetComponent<Dropdown>() != null) {
            var dropdown = o.GetComponent<Dropdown>();
            int value = dropdown.value;
            // A value past the last option prints as empty.
            screen.Add(o.name + " = " + (value < dropdown.options.Count ? dropdown.options[value].text : ""));
            return;
        } else if (o.GetComponent<InputField>() != null) {
            screen.Add(o.name + " Input: " + o.GetComponent<InputField>().text);
            return;
        }
        var text = o.GetComponent<Text>();
        if (text != null && !string.IsNullOrEmpty(text.text)) {
            screen.Add("\"" + text.text + "\"");
        }
        var mesh = o.GetComponent<TextMesh>();
        if (mesh != null && !string.IsNullOrEmpty(mesh.text)) {
            screen.Add("\"" + mesh.text + "\"");
        }
        for (int i = 0; i < t.childCount; i++) {
            if (t.GetChild(i).gameObject.activeSelf) {
                describe(t.GetChild(i), screen);
            }
        }
    }
}

using System;
using System.Collections.Generic;
using System.IO;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One run of the game through the host console, with its own data folder.
/// </summary>
public class Session {
    public readonly string dataPath;
    readonly Program program;

    public Session(string dataPath = null) {
        this.dataPath = dataPath ?? Path.Combine(Path.GetTempPath(), "juggle-" + Guid.NewGuid().ToString("N"));
        program = new Program(this.dataPath);
    }

    public string start() {
        return string.Join("\n", program.start());
    }

    public string run(params string[] commands) {
        var output = new List<string>();
        foreach (string command in commands) {
            output.AddRange(program.execute(command));
        }
        return string.Join("\n", output);
    }

    /// <summary>
    /// Throws from alternating hands, the juggler's left (J) first, waiting after each (20 frames by default).
    /// </summary>
    public string cascade(int throws, string left = "J", string right = "D", double wait = 0.33) {
        var output = new List<string>();
        for (int i = 0; i < throws; i++) {
            output.Add(run("key " + (i % 2 == 0 ? left : right), "wait " + wait.ToString(System.Globalization.CultureInfo.InvariantCulture)));
        }
        return string.Join("\n", output);
    }
}

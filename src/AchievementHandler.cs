/*
 * Tracks per-run achievement goals and reports platform achievements through Unity's Social API.
 * Each component holds one goal set in the Inspector: checkCriteria tests it against the shared
 * TrickHandler and latches completed, and getResult formats the progress text. The static
 * reportAchievements sends trick, score and pattern achievements at the end of a run. The static
 * methods read the trickHandler field, which is set in Awake, so at least one instance must have
 * woken before they are called.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;
using System.Text;

public class AchievementHandler : MonoBehaviour {
    /// <summary>
    /// Static and shared by every instance; each Awake overwrites it with the same scene lookup.
    /// </summary>
    private static TrickHandler trickHandler;
    public TrickHandler.TrickType[] tricks;
    public int minimumCatches;
    public int numberOfObjects;
    public float height;
    public bool balance;
    public bool randomBalance;
    [TextArea(3, 10)]
    public string description;
    private bool completed;

    public JugglerObject.Type type = JugglerObject.Type.UNDEFINED;

    private void Awake() {
        trickHandler = FindObjectOfType<TrickHandler>();
    }

    /// <summary>
    /// Returns the achievement id for a trick, picking a variant by item count where one exists,
    /// for example Cascade with 7 items gets its 7-item id and with 4 items its default id. Trick
    /// types without a case give null, which reportAchievement ignores.
    /// </summary>
    private static string getAchievement(TrickHandler.TrickType type, int nbrItems) {
        switch (type) {
            case TrickHandler.TrickType.Box: return nbrItems == 4 ? "CgkI9N6By8YEEAIQIA" : "CgkI9N6By8YEEAIQEw";
            case TrickHandler.TrickType.Cascade: return nbrItems == 9 ? "CgkI9N6By8YEEAIQKA" : nbrItems == 7 ? "CgkI9N6By8YEEAIQJw" : nbrItems == 5 ? "CgkI9N6By8YEEAIQJg" : "CgkI9N6By8YEEAIQEQ";
            case TrickHandler.TrickType.CascadeSkip: return nbrItems == 6 ? "CgkI9N6By8YEEAIQKw" : "CgkI9N6By8YEEAIQHQ";
            case TrickHandler.TrickType.Clap: return "CgkI9N6By8YEEAIQFg";
            case TrickHandler.TrickType.Pirouette: return "CgkI9N6By8YEEAIQTA";
            case TrickHandler.TrickType.DoublePirouette: return "CgkI9N6By8YEEAIQTQ";
            case TrickHandler.TrickType.Balance: return "CgkI9N6By8YEEAIQSw";
            case TrickHandler.TrickType.Flats: return "CgkI9N6By8YEEAIQFw";
            case TrickHandler.TrickType.Fountain: return nbrItems == 8 ? "CgkI9N6By8YEEAIQKg" : nbrItems == 6 ? "CgkI9N6By8YEEAIQKQ" : "CgkI9N6By8YEEAIQGA";
            case TrickHandler.TrickType.FountainSkip: return nbrItems == 7 ? "CgkI9N6By8YEEAIQLA" : "CgkI9N6By8YEEAIQHg";
            case TrickHandler.TrickType.FountainSynced: return nbrItems == 8 ? "CgkI9N6By8YEEAIQQQ" : nbrItems == 6 ? "CgkI9N6By8YEEAIQQA" : "CgkI9N6By8YEEAIQGQ";
            case TrickHandler.TrickType.HalfBox: return nbrItems == 3 ? "CgkI9N6By8YEEAIQFA" : "CgkI9N6By8YEEAIQRQ";
            case TrickHandler.TrickType.Infinity: return nbrItems == 5 ? "CgkI9N6By8YEEAIQRA" : "CgkI9N6By8YEEAIQGw";
            case TrickHandler.TrickType.MagicBox: return "CgkI9N6By8YEEAIQFQ";
            case TrickHandler.TrickType.Shower: return nbrItems == 5 ? "CgkI9N6By8YEEAIQJQ" : nbrItems == 4 ? "CgkI9N6By8YEEAIQJA" : "CgkI9N6By8YEEAIQIQ";
            case TrickHandler.TrickType.Slice: return "CgkI9N6By8YEEAIQGg";
            case TrickHandler.TrickType.Snake: return nbrItems == 5 ? "CgkI9N6By8YEEAIQIw" : nbrItems == 4 ? "CgkI9N6By8YEEAIQIg" : "CgkI9N6By8YEEAIQEg";
            case TrickHandler.TrickType.SprungCascade: return "CgkI9N6By8YEEAIQHw";
            case TrickHandler.TrickType.T_423: return "CgkI9N6By8YEEAIQHA";
            case TrickHandler.TrickType.T_552: return "CgkI9N6By8YEEAIQQg";
            case TrickHandler.TrickType.T_55550: return "CgkI9N6By8YEEAIQQw";
            case TrickHandler.TrickType.T_4413: return "CgkI9N6By8YEEAIQRg";
            case TrickHandler.TrickType.T_44133: return "CgkI9N6By8YEEAIQRw";
            case TrickHandler.TrickType.T_555144: return "CgkI9N6By8YEEAIQSA";
            case TrickHandler.TrickType.OneHand: return nbrItems == 3 ? "CgkI9N6By8YEEAIQSQ" : "CgkI9N6By8YEEAIQSg";
            default: return null;
        }
    }

    public bool isDone() {
        return completed;
    }

    public void setDone(bool completed) {
        this.completed = completed;
    }

	private static readonly string TOTAL_CATCHES = "Total catches: ";

    /// <summary>
    /// Ascending thresholds paired index by index with scoreAchievements, so both arrays must keep
    /// the same length and order.
    /// </summary>
    static readonly int[] scores = {25, 50, 100, 150, 250, 500, 750, 1000};
    static readonly string[] scoreAchievements = {"CgkI9N6By8YEEAIQLQ", "CgkI9N6By8YEEAIQLg", "CgkI9N6By8YEEAIQLw", "CgkI9N6By8YEEAIQMA", "CgkI9N6By8YEEAIQMQ", "CgkI9N6By8YEEAIQMg", "CgkI9N6By8YEEAIQMw", "CgkI9N6By8YEEAIQNA"};

    static readonly string[] patternAchievements = { "CgkI9N6By8YEEAIQNQ", "CgkI9N6By8YEEAIQNg", "CgkI9N6By8YEEAIQNw", "CgkI9N6By8YEEAIQOA", "CgkI9N6By8YEEAIQOQ", "CgkI9N6By8YEEAIQOg", "CgkI9N6By8YEEAIQOw" };

        /// <summary>
        /// Holds only ids whose report succeeded, so a failed report is tried again on the next
        /// call within the same session.
        /// </summary>
        private static List<string> reportedAchievements = new List<string>();

    /// <summary>
    /// Calls back once for every trick type with a positive consecutive-throw count and skips None,
    /// so tricks never performed are left out.
    /// </summary>
    private static void forEachTrick(System.Action<TrickHandler.TrickType, int> callback) {
        foreach (TrickHandler.TrickType type in trickHandler.consequtiveThrows.Keys) {
            int trickCatches = trickHandler.consequtiveThrows[type];
            if (type == TrickHandler.TrickType.None || trickCatches <= 0) continue;
            callback.Invoke(type, trickCatches);
        }
    }

    public static void reportAchievement(string name) {
        if (name == null || reportedAchievements.Contains(name)) return;
        // The id is added to the cache only inside the success callback, so nothing is cached
        // before the platform answers.
        Social.ReportProgress(name, 100, success => {
            if (success) reportedAchievements.Add(name);
        });
    }

    /// <summary>
    /// Reports trick achievements for tricks that reached minCatches, then score tiers, then
    /// pattern counts.
    /// </summary>
    public static void reportAchievements(int catches, int nbrItems, int minCatches) {
        forEachTrick((type, trickCatches) => {
            if (trickCatches < minCatches) return;
            reportAchievement(getAchievement(type, nbrItems));
        });

        // Score
        for (int i = 0; i < scores.Length; ++i) {
            // Stops at the first threshold not reached, so with 180 catches the ids for 25, 50,
            // 100 and 150 are reported.
            if (catches >= scores[i])
                reportAchievement(scoreAchievements[i]);
            else break;
        }

        // Pattern achievements; skip the first 2
        int nbrPatterns = Mathf.Min(trickHandler.countTricksPassed(minCatches) - 2, patternAchievements.Length);
        // With five tricks passed, three pattern ids are reported; with two or fewer, nbrPatterns
        // is zero or negative and nothing is sent.
        for (int i = 0; i < nbrPatterns; ++i) {
            reportAchievement(patternAchievements[i]);
        }
    }

    /// <summary>
    /// Reused across calls to avoid allocations, so the returned string must be taken before the
    /// next call.
    /// </summary>
    private StringBuilder sb = new StringBuilder(30);
    public string getResult(int catches) {
        bool wroteLine = false;
        sb.Length = 0;

        // Lists each named trick as "name: throws/minimum". If every entry is None, it lists every
        // trick actually thrown instead. If nothing gets written, it falls back to the total.
        if (tricks.Length > 0) {
            bool allTrick = true;
            for (int i = 0; i < tricks.Length; ++i) {
                TrickHandler.TrickType type = tricks[i];
                if (type == TrickHandler.TrickType.None) continue;
                // Puts the newline before every line except the first, so the text has no trailing
                // break.
                if (wroteLine) sb.Append('\n');
                wroteLine = true;
                allTrick = false;
                sb.Append(TrickHandler.getTrick(tricks[i])).Append(": ").Append(trickHandler.getThrows(type)).Append('/').Append(minimumCatches);
            }
            if (allTrick) {
                forEachTrick((type, trickCatches) => {
                    if (wroteLine) sb.Append('\n');
                    wroteLine = true;
                    sb.Append(TrickHandler.getTrick(type)).Append(": ").Append(trickCatches).Append('/').Append(minimumCatches);
                });
            }
        }
        // For example, tricks holding only None with no throws recorded gives "Total catches: 12".
        if (tricks.Length == 0 || !wroteLine)
            sb.Append(TOTAL_CATCHES).Append(catches);
        return sb.ToString();
    }

    public bool checkCriteria(int catches) {
        if (tricks.Length > 0) {
            // The number of tricks passed at minimumCatches must be at least the array length,
            // including None entries, before each named trick is checked on its own.
            if (tricks.Length > trickHandler.countTricksPassed(minimumCatches)) return false;
            for (int i = 0; i < tricks.Length; ++i) {
                TrickHandler.TrickType type = tricks[i];
                if (type == TrickHandler.TrickType.None) continue;
                if (minimumCatches > trickHandler.getThrows(type)) {
                    return false;
                }
            }
        } else if (minimumCatches > catches) return false;
        // Sets completed to true only; setDone is the only way to clear it.
        completed = true;
        return true;
    }
}

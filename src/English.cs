/// <summary>
/// Maps each Strings key to its English UI text. Format placeholders and leading line breaks are
/// left for the caller to use.
/// </summary>
public class English : Language
{
	public override string translate(Strings s)
	{
		switch (s)
		{
			case Strings.CHALLENGE: return "Challenge";
			case Strings.PRACTICE: return "Practice";
			case Strings.COSTUME: return "Costume";
			case Strings.SHOW_PATTERN: return "Show patterns";
			case Strings.REMOVE_ADS: return "Remove ads";
			case Strings.NEXT_CHALLENGE: return "Next challenge";
			// level, routine, number of routines
			case Strings.LEVEL_HEADLINE: return "Level {0} - routine {1}/{2}";
			case Strings.WELL_DONE: return "Well done!";
			// followed by the next routine's number
			case Strings.PRESS_BUTTON: return "Press play for routine ";
			case Strings.CONGRATULATIONS: return "Congratulations!";
			// level, followed by the level's description
			case Strings.COMPLETED_LEVEL: return "You completed level {0}: ";
			case Strings.PLAY_AGAIN: return "Try again";
			// This and most texts below it begin with a line break, so appended to another message
			// each starts a new line. CATCHES does not.
			case Strings.SO_CLOSE: return "\nSo close! Catch every item to finish.";
			case Strings.WATCH_AD: return "\nWatch an ad for 4 more lives.";
			case Strings.CATCHES: return "Catches: ";
			case Strings.NEW_LONGEST_STREAK: return "\nNew longest streak: ";
			case Strings.LONGEST_STREAK: return "\nLongest streak: ";
			case Strings.CURRENT_STREAK: return "\nCurrent streak: ";
			case Strings.OOPS: return "\nOops! Not a single catch.";
			case Strings.SETTINGS: return "Settings";
			case Strings.CALIBRATE: return "Calibrate";
			// A key without a case yields an empty string, so a missing translation shows nothing
			// instead of failing.
			default: return string.Empty;
		}
	}
}

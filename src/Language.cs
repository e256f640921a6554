/*
 * Abstract base for translations keyed by Strings, with a static table holding one instance per
 * supported language.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class Language
{
    public enum Strings
    {
        CHALLENGE, PRACTICE, COSTUME, SHOW_PATTERN, REMOVE_ADS, NEXT_CHALLENGE, LEVEL_HEADLINE, WELL_DONE, PRESS_BUTTON, CONGRATULATIONS, COMPLETED_LEVEL, PLAY_AGAIN, SO_CLOSE, WATCH_AD, CATCHES, NEW_LONGEST_STREAK, LONGEST_STREAK, CURRENT_STREAK, OOPS, SETTINGS, CALIBRATE
    }

    public enum Languages
    {
        ENGLISH, RUSSIAN
    }
    static Dictionary<Languages, Language> languages;

    public abstract string translate(Strings s);

    /// <summary>
    /// Must run before getLanguage; repeated calls keep the existing table.
    /// </summary>
    public static void init()
    {
        if (languages == null)
        {
            languages = new Dictionary<Languages, Language>();
            languages[Languages.ENGLISH] = new English();
            languages[Languages.RUSSIAN] = new Russian();
        }
    }

    public static Language getLanguage(Languages l)
    {
        // Falls back to English for a language with no entry.
        Language lang = languages[Languages.ENGLISH];
        if (languages.ContainsKey(l))
            lang = languages[l];
        return lang;
    }
}

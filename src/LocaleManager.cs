/*
 * A lazily created singleton with localisation helpers: it substitutes macros in strings, and it
 * looks up a language's display name and picture path, falling back to the language in settings
 * when none is passed.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class LocaleManager
{
    private static LocaleManager _instance;

    public static LocaleManager instance
    {
        get
        {
            if (_instance == null)
                _instance = new LocaleManager();
            return _instance;
        }
    }

    public string ReplaceMacrosItem(string input, IList<string> macros = null)
    {
        if (input == null)
        {
            Debug.LogWarning("Input text is null");
            return string.Empty;
        }
        var text = input;
        var replacements = new List<string>();

        if (macros != null)
        {
            replacements.AddRange(macros.ToList());
        }

        // Macros are read as placeholder-then-value pairs, so {"%n", "5"} turns "x%n" into "x5".
        // An odd last element has no partner and is ignored. Pairs apply in order, so a later
        // placeholder can match text inserted by an earlier value.
        for (var i = 0; i + 1 < replacements.Count; i += 2)
        {
            // Empty placeholders are skipped because string.Replace rejects an empty search
            // string.
            if (string.IsNullOrEmpty(replacements[i]) || !text.Contains(replacements[i]))
            {
                continue;
            }
            var chunk = replacements[i];
            var replacement = replacements[i + 1];
            text = text.Replace(chunk, replacement);
        }

        return text;
    }

    public string GetLanguage(string language = null)
    {
        LocaleLibrary.LanguageNamesLocale lan = Localization.Instance.locale.language;

        if (string.IsNullOrEmpty(language))
        {
            language = SettingsManager.GetLanguage();
        }

        // Any code outside the seven listed, including an unexpected value from settings, shows
        // the English name.
        switch (language)
        {
            case "en": return lan.en;
            case "ru": return lan.ru;
            case "br": return lan.br;
            case "fr": return lan.fr;
            case "de": return lan.de;
            case "es": return lan.es;
            case "it": return lan.it;

            default: return lan.en;
        }
    }

    public string GetLanguagePic(string language = null)
    {
        if (string.IsNullOrEmpty(language))
        {
            language = SettingsManager.GetLanguage();
        }
        // The code is used unchecked, so unlike GetLanguage there is no fallback to English.
        return "Languages/" + language;
    }
}

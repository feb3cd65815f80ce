/*
 * Holds the active locale data and a string-to-string localization asset. Localization keeps the
 * LocaleLibrary handed in by LibraryData.Init. LocalizationLibrary is a ScriptableObject that
 * publishes itself as Instance when its Init runs.
 */
using System;
using UnityEngine;

public class Localization
{
    public static readonly Localization Instance = new Localization();

    public LocaleLibrary locale;
    
    public void Init(LocaleLibrary lib)
    {
        locale = lib;
    }

    public void Clear()
    {
        
    }
}

[Serializable]
public class LocalizationLibrary : ScriptableObject
{
    public const string DEFAULT_LANGUAGE = "en";

    [SerializeField]
    public int version;
    [SerializeField]
    public LocalizationDict.StringStringDict dict = new LocalizationDict.StringStringDict();
    
    public static LocalizationLibrary Instance { get; private set; }

    /// <summary>
    /// The most recent asset to call Init becomes Instance; Clear sets it to null, whichever asset
    /// calls it.
    /// </summary>
    public void Init()
    {
        Instance = this;
    }

    public void Clear()
    {
        Instance = null;
    }

    public static string GetSystemLanguage()
    {
        // Russian, Belarusian and Ukrainian device settings all map to "ru"; every other language
        // falls back to "en".
        switch(Application.systemLanguage)
        {
            case SystemLanguage.Russian: 
            case SystemLanguage.Belarusian: 
            case SystemLanguage.Ukrainian:
                return "ru";
            default:
                return DEFAULT_LANGUAGE;
        }
    }
}

namespace LocalizationDict
{
    [Serializable]
    public class StringStringDict : SerializeDictionary<string, string, StringStringPair>
    {
        /// <summary>
        /// Wraps the two strings in a pair and hands it to the base Set that takes a pair.
        /// </summary>
        public void Set(string key, string value)
        {
            Set(new StringStringPair(key, value));
        }
    }

    [Serializable]
    public class StringStringPair : SerializeKeyAndValue<string, string>
    {
        public StringStringPair(string key, string value) : base(key, value)
        {
        }
    }
}

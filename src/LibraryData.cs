/*
 * Receives the whole serialized game catalog in one object, with one private field per section
 * plus a version string, and hands it out. Init passes each section to its library or settings
 * singleton and logs the version, and the static Clear empties those same singletons. The order in
 * Init matters where one library reads another: special generators are loaded before levels, which
 * resolve generator ids through SpecialGeneratorLibrary.
 */
using System;
using UnityEngine;

[Serializable]
public class LibraryData
{
    /// <summary>
    /// The field names are the keys the serializer matches against the incoming data, so renaming
    /// one drops that section.
    /// </summary>
    [SerializeField] private LevelLibItem[]             level;
    [SerializeField] private BrickLibItem[]             gem;
    [SerializeField] private CellElementLibItem[]       element;
    [SerializeField] private SpecialGeneratorLibItem[]  generator;
    [SerializeField] private BoostLibItem[]             boost;
    [SerializeField] private ColorLibItem[]             color;
    [SerializeField] private CurrencyLibItem[]          currency;
    [SerializeField] private BankLibItem[]              bank;
    /// <summary>
    /// control and locale arrive as whole library objects rather than item arrays, and are passed
    /// on as they are.
    /// </summary>
    [SerializeField] private ControlLibrary             control;
    [SerializeField] private DecorLibItem[]             decor;
    [SerializeField] private LocaleLibrary              locale;
    [SerializeField] private LuckLibItem[]              luck;
    [SerializeField] private HouseLibItem[]             house;
    [SerializeField] private DecorCategoryLibItem[]     decorCategory;
    [SerializeField] private DecorStyleLibItem[]        decorStyle;
    [SerializeField] private BoardTextLibItem[]        boardText;
    [SerializeField] private HintTextLibItem[]          hintText;
    [SerializeField] private TutorialLibItem[]          tutor;
    [SerializeField] private NotificationLibItem[]      notificationMobile;
    [SerializeField] private DialogueLibItem[]          dialogue;
    [SerializeField] private string version;

    public void Init()
    {
        BankLibrary.Instance.Init(bank);
        SpecialGeneratorLibrary.Instance.Init(generator);
        LevelLibrary.Instance.Init(level);
        BrickLibrary.Instance.Init(gem);
        CellElementLibrary.Instance.Init(element);
        BoostLibrary.Instance.Init(boost);
        ColorLibrary.Instance.Init(color);
        DecorLibrary.Instance.Init(decor);
        CurrencyLibrary.Instance.Init(currency);
        SettingsLibrary.Instance.Init(control);
        Localization.Instance.Init(locale);
        LuckLibrary.Instance.Init(luck);
        HouseLibrary.Instance.Init(house);
        DecorCategoryLibrary.Instance.Init(decorCategory);
        DecorStyleLibrary.Instance.Init(decorStyle);
        // BrickData.Init takes no argument and runs after BrickLibrary.Init has received the gem
        // section.
        BrickData.Init();
        BoardTextLibrary.Instance.Init(boardText);
        HintTextLibrary.Instance.Init(hintText);
        TutorialLibrary.Instance.Init(tutor);
        NotificationLibrary.Instance.Init(notificationMobile);
        DialogueLibrary.Instance.Init(dialogue);

        Debug.Log("LIBRARY " + version + " INITIALIZED");
    }

    /// <summary>
    /// Returns the same locale object that Init passed to Localization.
    /// </summary>
    public LocaleLibrary GetLocale()
    {
        return locale; 
    }

    /// <summary>
    /// Static, and resets only the singletons, so the loaded fields of any LibraryData instance
    /// stay as they were.
    /// </summary>
    public static void Clear()
    {
        SpecialGeneratorLibrary.Instance.Clear();
        LevelLibrary.Instance.Clear();
        BrickLibrary.Instance.Clear();
        CellElementLibrary.Instance.Clear();
        BoostLibrary.Instance.Clear();
        ColorLibrary.Instance.Clear();
        DecorLibrary.Instance.Clear();
        CurrencyLibrary.Instance.Clear();
        BankLibrary.Instance.Clear();
        SettingsLibrary.Instance.Clear();
        Localization.Instance.Clear();
        LuckLibrary.Instance.Clear();
        HouseLibrary.Instance.Clear();
        DecorCategoryLibrary.Instance.Clear();
        DecorStyleLibrary.Instance.Clear();
        BoardTextLibrary.Instance.Clear();
        HintTextLibrary.Instance.Clear();
        TutorialLibrary.Instance.Clear();
        NotificationLibrary.Instance.Clear();
        DialogueLibrary.Instance.Clear();
    }
}

/*
 * Holds game tuning values loaded as data. SettingsLibrary is a single shared instance. Init takes
 * the client and locale references out of a ControlLibrary and parses its two comma-separated bot
 * parameter strings into float arrays. Clear zeroes those arrays but keeps their lengths.
 * ControlLibrary is a serializable value type that wraps ControlLocale and ControlClient, a flat
 * class of numeric, text and array settings grouped into nested serializable structs. Init needs a
 * ControlLibrary whose client is set, because it reads the parameter strings from it.
 */
using System;
using System.Globalization;

public class SettingsLibrary
{
    /// <summary>
    /// Created once, when the type is first used; every caller shares this object, so Init and
    /// Clear change state that all of them see.
    /// </summary>
    public static readonly SettingsLibrary Instance = new SettingsLibrary();

    /// <summary>
    /// Fixed starting values. Neither Init nor Clear writes these fields, so they keep these
    /// numbers unless something else assigns them.
    /// </summary>
    public float mlWhale = -0.07019518f;
    public float mlLocust = 0.055713605f;
    public float mlCaterpillar = -0.021485973f;
    public float mlTimebomb = 0.00266551f;
    public float mlCat = -0.008244392f;
    public float mlTimeRestricted = 0.23309031f;
    public float mlBotByCondition = -0.052612383f;
    public float mlColor = -0.05080518f;
    public float mlConditions = -0.0020372337f;

    public float mlBot = 0.9094558f;
    public float mlAdd = 0.46737128f;

    /// <summary>
    /// Both arrays stay null until Init runs; after that each holds one entry per comma-separated
    /// item of its source string in client.
    /// </summary>
    public float[] mlParams;
    public float[] mlParamsSimple;

    /// <summary>
    /// ControlClient and ControlLocale are classes, so these hold the same objects as the
    /// ControlLibrary passed to Init, not copies; a change made through either reference is visible
    /// through both.
    /// </summary>
    public ControlLibrary.ControlClient client;
    public ControlLibrary.ControlLocale locale;

    public void Init(ControlLibrary lib)
    {
        // This is logged before any dereference: a null client makes the Split below throw
        // NullReferenceException, and this line shows which reference was missing.
        UnityEngine.Debug.LogFormat("SettingsLibrary -> Init. lib.client=null:{0} lib.locale=null:{1}", lib.client == null, lib.locale == null);

        client = lib.client;
        locale = lib.locale;

        // Parsing uses the invariant culture, so the decimal separator is always '.', whatever the
        // device locale. Example: "0.5,-1.25" gives {0.5f, -1.25f}, while "0,5" splits into two
        // entries, 0 and 5. An empty string or a trailing comma yields an empty entry, and
        // float.Parse throws FormatException; this array is then allocated but only partly filled,
        // and mlParams has not been rebuilt yet.
        string[] mlParamsSimpleParts = client.botMLParamsSimple.Split(',');
        mlParamsSimple = new float[mlParamsSimpleParts.Length];
        for (int i = 0; i < mlParamsSimpleParts.Length; i++)
        {
            mlParamsSimple[i] = float.Parse(mlParamsSimpleParts[i], CultureInfo.InvariantCulture);
        }
        string[] mlParamsParts = client.botMLParams.Split(',');
        mlParams = new float[mlParamsParts.Length];
        for (int i = 0; i < mlParamsParts.Length; i++)
        {
            mlParams[i] = float.Parse(mlParamsParts[i], CultureInfo.InvariantCulture);
        }
    }

    /// <summary>
    /// Zeroes the parsed parameters but keeps the arrays and their lengths, so code that indexes by
    /// position still finds the same number of entries. client, locale and the fixed fields above
    /// are left as they are, and an array that was never built stays null.
    /// </summary>
    public void Clear()
    {
        UnityEngine.Debug.Log("SettingsLibrary -> Clear");

        if (mlParams != null)
        {
            // A new array of the same length has every element set to 0f. The old array is
            // replaced, not changed, so anyone still holding a reference to it sees the old
            // values.
            mlParams = new float[mlParams.Length];
        }
        if (mlParamsSimple != null)
        {
            mlParamsSimple = new float[mlParamsSimple.Length];
        }
    }
}

/// <summary>
/// Because this is a struct, copying a ControlLibrary copies only its two references; both copies
/// share the same ControlClient and ControlLocale objects.
/// </summary>
[System.Serializable]
public struct ControlLibrary
{
    public ControlClient client;
    public ControlLocale locale;

    [System.Serializable]
    public class ControlLocale
    {
        public string[] available;
    }

    [System.Serializable]
    public class ControlClient
    {
        public float brickFallMaxVelocity;
        public float brickFallAcceleration;
        public int dartsNum;
        public int reshufflesBeforeDeadLock;
        public int convertionTimeToScore;
        public int convertionTurnsToScore;
        public int fiveMatchScore;
        public int fourMatchScore;
        public int typeTLMatchScore;
        public int squareMatchScore;
        public int levelSunsetDelay;
        public int botSearchWidth;
        public int minStartLife;
        public int maxStartLife;
        public int quadHintWeight;
        public int flyNegativeLuckIgnoreChance;

        public int botTimeCompensation ;
        /// <summary>
        /// SettingsLibrary.Init parses these two strings as comma-separated floats with '.' as the
        /// decimal separator; neither may be null or contain an empty item.
        /// </summary>
        public string botMLParamsSimple;
        public string botMLParams;

        public bool juiceEnabled;

        public HealthSettings health;
        public WishSettings wish;

        public int hintDelay;
        public DropData[] dropOnStart;

        public int dayDuration;
        public int levelDropCrystalCurrency;
        public int  levelDropPawCurrency;
        public float decorInfluenceRadius;
        public float petBubbleActiveTime;
        public float petPhraseDelay;

        public int questCountForReward;
        public int questCountForRewardBegin;
        public DropData[] questsReward;

        /// <summary>
        /// Each PriceData carries an id and a count. The Price class reads id 1 as the soft amount
        /// and id 2 as the hard amount and ignores other ids.
        /// </summary>
        public PriceData[] levelProgressPrice;

        public int fbWallpostFhotoNumber;

        public int retentionNotificationsCount;
        public int InteractionHardPerDay;
        public int InteractionDropCooldown;
        public int LivesWindowAskInvitationsPerDay;
        public int AskInvitationsPerDay;
        public bool forceRenameEnable;

        public RateSettings rate;

        public string app_version;

        public string sharedMaterialsUrl;

        public bool updateDropEnabled;
        public DropData[] updateDrop;
        public DropData[] updateQuestDropCompatibility;
        public float petSilentDelay;

        public SpecialOfferSettings specialOffer;
        public FailSpecialOfferSettings failSpecialOffer;
        public BirdSpecialOfferSettings birdSpecialOffer;

        public int notificationLine;

        public bool tutorialEnabled;
        public int lastLevel;
        public IntroOnStart introOnStart;
        public int lastQuest;

        public int[] hamsterRoadBlinkIdle;

        public int fbViralityActivateLevel;

        public DropData[] fbLoginRewardDrop;

        /// <summary>
        /// These differ from AskInvitationsPerDay and LivesWindowAskInvitationsPerDay only in the
        /// case of the first letter, so they are separate fields and each takes its own value.
        /// </summary>
        public int askInvitationsPerDay;
        public int livesWindowAskInvitationsPerDay;

        public string fbShareImage;

        public bool showNewYear;

        public int levelForDayNightCircle;

        public int keepAlive;

        public float housePostTouchScrollTimeout;
        public float housePostTouchFadeTime;

        public float goalPanelDelay;

        public ActionSettings action;
        public BattleSettings battle;

        public TopSettings top;

        public InstadesignSettings instadesign;
        public LevelRewardSettings levelRewardSettings;

        public TaskSetSettings taskSetSettings;

        public HouseEditorOutlineSettings houseEditorOutline;

        public int decorRotationStep;

        public int tutorialCompensationLevel;

        /// <summary>
        /// The nested settings types are structs, so copying one into a local, such as var b =
        /// client.battle, gives an independent copy. Changing b leaves client unchanged, but arrays
        /// inside it are still shared.
        /// </summary>
        [Serializable]
        public struct ActionSettings
        {
            public FirstPaymentSettings firstPayment;

            [Serializable]
            public struct FirstPaymentSettings
            {
                public int cooldown;
                public int duration;
            }
        }

        [Serializable]
        public struct BattleSettings
        {
            public int interval;
            public int duration;
            public int cooldown;
            public int dropCount;
            public string user1FakePhoto;
            public string user2FakePhoto;
        }

        [Serializable]
        public struct BirdSpecialOfferSettings
        {
            public int activeTime;
            public int inactiveTime;
            public DropData[] birdReward;
            public int[] birdTapCount;
            public int presentCooldown;
        }

        [Serializable]
        public struct FailSpecialOfferSettings
        {
            public int duration;
            public int cooldownFail;
            public int cooldownSuccess;
            public int streak;
        }

        [Serializable]
        public struct HealthSettings
        {
            public PriceData[] pointPrice;
            public int respawnTime;
            public int max;
            public int respawnCount;
        }

        [Serializable]
        public struct HouseEditorOutlineSettings
        {
            public float lineThikness;
            public float fillAmount;
            public string lineColor0;
            public string lineColor1;
            public bool cornerOutlines;
            public float alphaCutoff;
        }

        [Serializable]
        public struct InstadesignSettings
        {
            public float previewScale;
            public int playerLikesUpdateDelay;
            public int playerLikesCount;
            public int errorRefreshDelay;
            public int previewQuality;
            public int pictureQuality;
            public int likesNotificationInterval;
            public int likesNotificationDuration;
        }

        [Serializable]
        public struct IntroOnStart
        {
            public bool enabled;
            public bool buttonEnabled;
        }

        [Serializable]
        public struct LevelRewardSettings
        {
            public int[] levelStarsCount;
            public int additionalStartsCount;
            public int softCount;
        }

        [Serializable]
        public struct RateSettings
        {
            public bool isFake;
            public int level;
            public int closeInterval;
            public int lowRatingInterval;
        }

        [Serializable]
        public struct SpecialOfferSettings
        {
            public int duration;
            public int cooldownFail;
            public int cooldownSuccess;
            public int gapShowing;
            public int[] birdInterval;
            public DropData[] birdReward;
            public int[] birdTapCount;
        }

        [Serializable]
        public struct TaskSetSettings
        {
            public int taskSetRecoverySeconds;
            public int taskSetHardRecoveryPrice;
        }

        [Serializable]
        public struct TopSettings
        {
            public int generate;
            public int dailyTopItems;
            public int weeklyTopItems;
            public int monthlyTopItems;
            public int newTopItems;
            public int newTopDelay;
        }

        [Serializable]
        public struct WishSettings
        {
            public int playDelay;
            public int eatDelay;
            public int sleepDelay;
        }
    }
}

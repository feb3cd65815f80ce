/*
 * Declares the contracts and data shapes of a grid game built from cells and bricks, with no
 * method bodies anywhere. Listener interfaces carry board effects, field changes, input lifecycle
 * and analytics out to whatever implements them, and they share types such as CellData, BrickData
 * and ColorLibItem so one effect can be passed between them. Serializable structs hold level
 * rules, the layout of a map and a tree of localized strings, which Unity fills by field name. The
 * last part declares enums, delegates and interfaces for the Google Play Games and GMS bindings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// Every member returns void, so an effect cannot report back through its return value; the only
/// way back is the Action callbacks on a few methods. Several methods take cells and their timings
/// as two separate lists, and nothing in the signatures ties their lengths together.
/// </summary>
public interface IEffectsListener {
	void OnBoostShuffle();
	/// <summary>
	/// The dictionary maps each brick to its old cell, so a brick can appear at most once. The
	/// callback takes an untyped object array, so the caller and the implementation must agree on
	/// its contents.
	/// </summary>
	void OnShuffle( List<CellData> cells, Dictionary<BrickData, CellData> oldCellsByBricks, Action<object[]> onShuffleComplete );
	void OnShuffleComplete();
	void OnShovel();
	void OnCutChains( List<PincerEffectData> pincersData );
	void OnSwatter( List<CellData> cells, List<int> delays );
	void OnLineHit( bool isVertical, CellData epicenter, int duration, int lineHitType );
	void OnLargeCrossHit( CellData epicenter );
	/// <summary>
	/// The default null for onComplete is fixed at each call site, so a caller that omits it gets
	/// no completion call.
	/// </summary>
	void OnColorBombHit( List<CellData> cells, List<int> delays, CellData epicenter, ColorLibItem color, Action<object[]> onComplete = null );
	/// <summary>
	/// Both epicenter and onComplete may be left out here, unlike OnColorBombHit, where the
	/// epicenter and color are required.
	/// </summary>
	void OnSuperColorBombHit( List<CellData> cells, List<int> delays, CellData epicenter = null, Action<object[]> onComplete = null );
	void OnPie( CellData epicenter, int horDirection, int verDirection, int maxDistance );
	void OnBoomerang( CellData epicenter, List<CellData> bounceCells, List<int> bounceTimes );
	/// <summary>
	/// The id is passed again to OnRotationComplete, which is what lets an implementation match a
	/// completion to its rotation when several are running.
	/// </summary>
	void OnRotation( CellData epicenter, List<int> indexes, List<CellData> targetCells, int id );
	void OnRotationComplete( int id );
	void OnFreeSwap( CellData fromCell, CellData toCell );
	void OnMacheteTransform( CellData cell );
	void OnRocket( bool isVertical, bool isReversed, CellData epicenter, CellData upToCell );
	void OnBuffShow( CellData cell, BoostLibItem boost );
	void OnBuffEnd();
	void OnSlingShot( CellData cell );
	void OnHitEverything( CellData epicenter );
	void SetScoreRedirection( List<CellData> cells, CellData mainCell );
	void OnFan( List<CellData> affectedCells );
	void OnSpecialCombo( CellData targetCell );
	void OnLocustReset();
	void OnBombStateChange( bool hasReadyBomb );
	void OnSprawlLine( List<CellData> affectedCells, List<int> timings );
	void OnFeedWhale( WhaleCED targetWhale, List<CellData> matchCells, int whaleFeedDelay );
	/// <summary>
	/// The id works the same way with OnDistillationEnd, so an end can be matched to its start.
	/// </summary>
	void OnDistillation( CellData cell, ColorLibItem color, int duration, int id );
	void OnDistillationEnd( int id );
	void OnRewind();
	void OnSwissknifeHit( List<CellData> cells, List<int> delays, CellData epicenter, ColorLibItem color );
	void OnDarts( List<CellData> cells, List<int> delays );
	void OnLanternHit( CellData epicenterCell );
	void OnCircleBoom( CellData epicenterCell, int radius );
	void OnLineHitCellBlast( CellData cell);
	void onSuperCellHit( CellData cell);
	void onSuperBombHit( CellData cell);
	void OnSuperColorBomb( CellData cell);
	void OnSuperLineHit( bool isVertical, CellData epicenter, int duration, int lineHitType );
	/// <summary>
	/// The Action takes no arguments and may be null, so an implementation must check it before
	/// invoking it.
	/// </summary>
	void OnSpecialBrickCreate( CellData sourceCell, CellData targetCell, Action onFlyDone = null );
}
/// <summary>
/// Analytics sink. Levels and houses are identified by int and tutorial steps by string, so those
/// two id spaces cannot be mixed by a caller.
/// </summary>
public interface IExternalLogger {
	void Init();
	void LogGameInit();
	void LogGameStartDone( float loadTime );
	void LogGameStart( int sessionId, float loadTime );
	void LogHouseEnd( int id );
	void LogLevelFail( int id );
	void LogLevelStart( int id );
	/// <summary>
	/// The order is passed together with the level id, and the player's currency is given as a
	/// PlayerData.Currency value.
	/// </summary>
	void LogLevelWin( int id, int order, PlayerData.Currency playerCurrency );
	void LogTutorStep( string id, int order );
	void LogAllTutorsCompleted();
	void LogBankOpen();
	void LogBankItemClick( BankLibItem item );
	void LogActionOpen();
	void LogActionItemClick( BankLibItem item );
	void LogBillingPurchase( ExternalLogTransaction transaction );
	/// <summary>
	/// saveAsEarned defaults to true and source to null, so a bare call with only the currency and
	/// amount takes both defaults.
	/// </summary>
	void LogCurrencyAcquired( CurrencyLibItem currency, int amount, bool saveAsEarned = true, string source = null );
	void LogBoostPurchased( BoostLibItem boost );
	void LogDecorPurchased( DecorLibItem decor );
}



/// <summary>
/// No values are given, so NotDetermined is 0, Denied is 1 and Authorized is 2, and a default value
/// reads as NotDetermined.
/// </summary>
public enum OSNotificationPermission {
    NotDetermined,
    Denied,
    Authorized
}

public enum ObjectFlipMode {
    Left,
    Right
}

public enum ObjectOrientation {
    Vertical,
    Horizontal
}

public enum ObjectPositionMode {
    VeryClose,
    Close,
    Middle,
    Far
}

/// <summary>
/// The values are implicit, running from Top = 0 to Default = 9. Inserting a member shifts every
/// later value for any code that stores or compares the integer.
/// </summary>
public enum ObjectSide {
    Top,
    UpperRight,
    Right,
    LowerRight,
    Bottom,
    LowerLeft,
    Left,
    UpperLeft,
    Center,
    Default
}

/// <summary>
/// success is 0, so an unset PurchaseResult reads as success rather than failure.
/// </summary>
public enum PurchaseResult {
    success,
    cancel,
    failure
}

/// <summary>
/// The profile values come back as plain strings and Friends as an untyped object list, so callers
/// must cast each friend entry themselves.
/// </summary>
public interface IFacebookManager {

    string UserId { get; }

    string Username { get; }

    string Gender { get; }

    string Birthday { get; }

    string Location { get; }

    List<object> Friends { get; }

    void Initialize( Action onInitDone );

    bool IsLoggedIn { get; }

    bool HavePublishActions { get; }

    void SimpleInvite( Action successCallback = null, Action failCallback = null );

    void ReportPurchase( decimal localizedPrice, string isoCode );

    void GetPlayerInfo( Action callback );

    void GetFriends();

    void GetInvitableFriends();

    /// <summary>
    /// Only msg, link and source are required; the three callbacks default to null independently,
    /// so a caller can listen for failure alone.
    /// </summary>
    void Feed( string msg, string link, string source, Action onSuccess = null, Action onFail = null, Action onLoginSuccess = null );

    void LogInWithPublishPermissions( Action onSuccess = null, Action onFail = null );

    /// <summary>
    /// This is the only member here that reports its outcome by return value instead of a callback.
    /// </summary>
    bool Buy( string storeId, int bankId );

    void Logout();

}

public interface IFeedbacker {
  	void FeedbackOn();
  	void FeedbackOff();
  	void FeedbackImpulse();
}

/// <summary>
/// Bricks are reported one at a time on add, remove and blow, while a whole match arrives as one
/// BaseMatchData. OnStable and OnTempStable are separate notifications.
/// </summary>
public interface IFieldDataListener {

    void OnFieldBrickAdded( BrickData brick );

    void OnFieldBrickRemoved( BrickData brick );

    void OnBrickBlow( BrickData brick );

    void OnMatchBlow( BaseMatchData matchData );

    void OnTimeBombBoom( BrickData brick );

    void OnStable();
    void OnTempStable();
    void OnSwap();
    void OnFeedBelka( CellData fromCell, CellData middleBody, float conditionTime );

}
public interface IFishListener {

    void OnEatenByCat( CatCED cat );

}
public interface IFlyListener {
    void OnReadyToFly( CellData targetCell, int duration );
    void OnFly( CellData targetCell, int duration );
    void OnLand();

}

public interface IHideableUI {

    void Show();

    void Hide();

}

/// <summary>
/// The interface has no way to query its state, so a caller must track for itself whether Start,
/// Pause or Finish was the last call.
/// </summary>
public interface IInputLogic {

    void Start();

    void Finish();

    void Pause();

    void Resume();

    void NotifyUserIsActive();

    /// <summary>
    /// The elapsed time arrives as an int, so a fractional part must be dropped or rounded by the
    /// caller before it gets here.
    /// </summary>
    void Update(int timePassed);

    /// <summary>
    /// The property is write-only, so an implementation must keep the value itself.
    /// </summary>
    bool ContinueAfterFail { set; }

}
/// <summary>
/// Declared internal, so only code in the same assembly can implement or call it. OnHit carries the
/// current fill level, while OnFilled carries none.
/// </summary>
internal interface IJugListener {

    void OnHit( int fillLevel );

    void OnFilled();

}

public interface ILocustListener {

    void OnClimb();

    void OnWin();

    void ToggleAlmostWin(bool value);

}

public interface IPathfinder {

    List<CellData> GetPath(CellData from, CellData to);

}
/// <summary>
/// An implementation must also provide every member of IBrickViewState, because this interface
/// extends it.
/// </summary>
public interface ISpecialBrickViewState : IBrickViewState {

	void LoadTransformFromSimple( BrickData brick, BrickView view );

	void AddTransformEffect( BrickView view );

}

public interface ISpiderListener {

  void OnLegDestroyed( int index );

}
public interface ITransformableBrick {
  void TransformByMachete();
}
public interface ITransformableBrickListener {
    void OnBrickStateTransformedToLine();
    void OnBrickStateTransformedToBomb();
    void OnBrickStateTransformedToColorBomb();
    void OnBrickStateTransformedToBoomerang();
    void OnBrickStateTransformedToPie();
    void OnTransformAnimation( CellData cell );
}
public interface ITreasureListener {
	void OnTreasureRelease( List<int> delays );
}

/// <summary>
/// As a struct, its default value has score 0 and needsTurnIncrement false, with field and
/// conditions at their own defaults.
/// </summary>
public struct LevelSaveData {
	/// <summary>
	/// Данные об очках.
	/// </summary>
	public int score;

	/// <summary>
	/// Данные о поле.
	/// </summary>
	public FieldSaveData field;

	/// <summary>
	/// Данные об условиях.
	/// </summary>
	public ConditionSaveData conditions;

	/// <summary>
	/// Требуется ли учитывать ход.
	/// </summary>
	public bool needsTurnIncrement;
}
/// <summary>
/// Both values are 0 in a default instance.
/// </summary>
[Serializable]
public struct LevelRuleStruct {
	public int targeting;
	public int luck;
}

[Serializable]
public partial struct LocaleLibrary {

	/// <summary>
	/// Unity's serializer matches stored data to these nested structs by field name, so renaming
	/// any field here leaves its stored text unloaded.
	/// </summary>
	[Serializable]
	public struct CommonLocale {

		public string introSkipText;

		public TimeLocale time;


		[Serializable]
		public struct TimeLocale {

			public string shortMonth;

			public string shortDay;

			public string shortHour;

			public string shortMinute;

			public string shortSecond;


			/// <summary>
			/// These four relative-time labels sit beside the short unit labels above, and each is
			/// stored as its own string.
			/// </summary>
			public string today;

			public string yesterday;

			public string week;

			public string month;

		}

	}
	[Serializable]
	public struct HouseEditorLocale {

		/// <summary>
		/// A nested struct inside HouseEditorLocale, so the path to these strings is
		/// houseEditor.decorRemoveConfirm.
		/// </summary>
		public DecorRemoveConfirmLocale decorRemoveConfirm;

		[Serializable]
		public struct DecorRemoveConfirmLocale {

			public string title;

			public string message;

		}

	}

	[Serializable]
	public struct LanguageNamesLocale {

		public string en;

		public string ru;

		public string de;

		public string es;

		public string fr;

		public string it;

		public string br;

	}

	[Serializable]
	public partial struct TutorialLocale {

		[Serializable]
		public struct BoostBuyLocale {

			public string free;

		}

		[Serializable]
		public struct HelpWindowLocale {

			public string taskText;

			public string shareText;

			public string playText;

			public string designText;

		}


		/// <summary>
		/// This reuses UILocale.LevelLocale, so the tutorial's level texts have the same shape as
		/// the main UI's level texts.
		/// </summary>
		public UILocale.LevelLocale level;

		public string tapMessage;

		public HelpWindowLocale helpWindow;

		public BoostBuyLocale boostBuy;

		public string text1;

		public string text2;

		public string text3;

		public string text4;

		public string text5;

		public string text6;

		public string text7;

		public string text8;

		public string text9;

		public string text10;

		public string text11;

		public string text12;

		public string text13;

		public string text14;

		public string text15;

		public string text16;

		public string text17;

		public string text18;

		public string text19;

		public string text28;

		public string text29;

	}

	[Serializable]
	public struct UILocale {

		[Serializable]
		public struct ActionLocale {

			public string panel;

			public string purchase;

		}

		[Serializable]
		public struct AlertsLocale {

			[Serializable]
			public struct DecorConditionsLocale {

				public string title;

				public string descriptionLike;

				public string descriptionHouse;

				public string button;

			}


			[Serializable]
			public struct DropLocale {

				public string title;

				public string description;

				public string take;

			}


			[Serializable]
			public struct InternetProblemsLocale {

				public string title;

				public string houseEndDescription;

				public string purchaseDescription;

				public string supportDescription;

				public string onLoadDescription;

			}


			[Serializable]
			public struct LevelsLocale {

				public string title;

				public string description;

				public string button;

			}


			[Serializable]
			public struct LivesLocale {

				public string title;

				public string description;

				public string buy;

			}


			[Serializable]
			public struct SoftLocale {

				public string title;

				public string description;

				public string button;

			}


			[Serializable]
			public struct SoonLocale {

				public string title;

				public string description;

			}


			/// <summary>
			/// These captions sit directly on AlertsLocale rather than in each alert's struct, so
			/// every alert reads the same ok and cancel text.
			/// </summary>
			public string ok;

			public string cancel;


			public DropLocale drop;

			public SoftLocale soft;

			public SoonLocale soon;

			public InternetProblemsLocale internetProblems;

			public LivesLocale lives;

			public LevelsLocale levels;

			public DecorConditionsLocale decorConditions;

		}

		[Serializable]
		public struct BankLocale {

			public string title;

			public string popular;

			public string profit;

		}

		[Serializable]
		public struct DesignLocale {

			[Serializable]
			public struct AllStarsLocale {

				public string title;

				public string description;

				public string result;

			}


			[Serializable]
			public struct BattleLocale {

				public string guessBest;

				public string bestDesign;

				public string yourChoice;

				public string reward;


				public string slider;

				public string fake1Name;

				public string fake2Name;

				public string fake1DesignName;

				public string fake2DesignName;

			}


			[Serializable]
			public struct FinishLocale {

				public string title;

				public string button;

				public string alertTitle;

				public string alertText;

				public string declineButtonText;

				public string takingPhotosText;

			}


			[Serializable]
			public struct FinishRewardLocale {

				public string title;

				public string text;

				public string button;

			}


			[Serializable]
			public struct LikesLocale {

				public string title;

				public string playerName;

				public string designName;

				public string time;

				public string total;

			}


			[Serializable]
			public struct PlanLocale {

				public string title;

				public string subTitle;

				public string starGoal;

			}


			[Serializable]
			public struct StartLocale {

				public string title;

				public string description;

				public string button;

			}


			[Serializable]
			public struct TasksPanelLocale {

				public string title;

				public string wins;

				public string buttonPlay;

				public string buttonReset;


				public string reset;

				public string newTask;

				public string bonus;

			}


			public PlanLocale plan;

			public TasksPanelLocale tasks;

			public LikesLocale likes;

			public StartLocale start;

			public FinishLocale finish;

			public FinishRewardLocale finishReward;

			public AllStarsLocale allStars;

			public BattleLocale battle;

		}

		[Serializable]
		public struct InstaDesignLocale {

			public string rank;

			public string likes;

			public string works;

			public string tabProfile;

			public string tabNew;

			public string tabPopular;

			public string tabFriends;

			public string timeFilter;

			public string popularFilter;

			public string friendsTitle;

			public string autorizeTitle;

			public string autorizeButton;

			public string fbWallpost;

			public string local;

			public string global;

			public string likesMessage;

		}

		[Serializable]
		public struct LevelLocale {

			[Serializable]
			public struct FailLocale {

				public string title;

			}


			/// <summary>
			/// This StartLocale is a different type from DesignLocale.StartLocale; code outside
			/// must qualify it through LevelLocale to get this one.
			/// </summary>
			[Serializable]
			public struct StartLocale {

				public string title;

				public string hintTitle;

				public string hintDescription;

			}


			[Serializable]
			public struct WinLocale {

				public string title;

			}


			public string turns;

			public string conditions;

			public string reward;

			public string bonus;

			public StartLocale start;

			public FailLocale fail;

			public WinLocale win;

		}

		[Serializable]
		public struct LoadingLocale {

			public string loading;

			public string description;

		}

		[Serializable]
		public struct SettingsLocale {

			[Serializable]
			public struct LoginLocale {

				public string title;

				public string button;

			}


			[Serializable]
			public struct PlayerRenameLocale {

				public string title;

				public string description;

			}


			[Serializable]
			public struct SupportLocale {

				public string title;

				public string button;

			}


			public string title;

			public string sound;

			public string music;

			public string on;

			public string off;

			public string playerName;

			public string language;

			public string exit;


			public SupportLocale support;

			public LoginLocale login;

			public PlayerRenameLocale playerRename;

		}


		public AlertsLocale alerts;

		public ActionLocale action;

		public DesignLocale design;

		public InstaDesignLocale instadesign;

		public HouseEditorLocale houseEditor;

		public LoadingLocale load;


		public LevelLocale level;

		public SettingsLocale settings;

		public BankLocale bank;

	}

	[Serializable]
	public struct ClientLocale {

		public string defaultName;

	}
	public CommonLocale common;

	public LanguageNamesLocale language;

	public UILocale UI;

	public TutorialLocale tutorial;

	public ClientLocale client;

}

/// <summary>
/// Each entry carries its own x and y instead of being placed by array index. Nothing here enforces
/// ordering or stops two entries from sharing a position.
/// </summary>
[Serializable]
public struct Map {

	[Serializable]
	public struct Cell {
		public int x;
		public int y;
	}
	[Serializable]
	public struct Element {
		[Serializable]
		public struct ElementProps 
		{
		    /// <summary>
		    /// These names are matched against the data exactly, including the capitalized
		    /// DirectFrom, DirectTo, Exit, Order and RoadId.
		    /// </summary>
		    public int level;
            public int color;
            public int id;
			public int conditionCount;
			public int count;
			public int delay;
			public int period;
			public int generatesRunes;
			public string predefinedColors;
			public int portalID;
		    public string DirectFrom;
		    public string DirectTo;
			public int Exit;
			public int Order;
          public int RoadId;
		}
		public int x;
		public int y;
		public ElementProps value;
	}
	[Serializable]
	public struct Gem {
		[Serializable]
		public struct GemProps 
		{
			public int color;
			public int id;
			public int count;
		}
		public int x;
		public int y;
		public GemProps value;
	}
	public Cell[] cell;

	public Element[] element;

	public Gem[] gem;
}

/// <summary>
/// Both fields are plain ints, so what a type value means has to be decided by the code that reads
/// it.
/// </summary>
[Serializable]
public struct Restriction {
	public int type;
	public int count;
}

namespace Com.Google.Android.Gms.Games.Stats
{
	/// <summary>
	/// Every type is written with global::, so the names resolve from the root namespace and not
	/// relative to the enclosing Com.Google namespaces.
	/// </summary>
	public interface Stats {
		global::Com.Google.Android.Gms.Common.Api.PendingResult<Stats_LoadPlayerStatsResultObject> loadPlayerStats(global::Com.Google.Android.Gms.Common.Api.GoogleApiClient arg_GoogleApiClient_1, bool arg_bool_2);

	}
	public interface Stats_LoadPlayerStatsResult : global::Com.Google.Android.Gms.Common.Api.Result
	{
		PlayerStats getPlayerStats();

	}
}
namespace Com.Google.Android.Gms.Common.Api
{
	public interface Result {
		global::Com.Google.Android.Gms.Common.Api.Status getStatus();

	}
	/// <summary>
	/// The constraint means the callback can be used only with result types that implement Result,
	/// so getStatus is always available on what it receives.
	/// </summary>
	public interface ResultCallback<R>
		 where R : Result
	{
		void onResult(R arg_Result_1);

	}
}
namespace DTDEditor {
	using UnityEngine;

	[System.Serializable]
	public enum DTDEditorWindow {
		Choise,
		Analytics,
		Notifications
	}

	[System.Serializable]
	public enum DTDPlatform {
		Android,
		iOS,
		MacOS,
		Windows,
		WebGL,
		WinStore
	}

}

namespace GooglePlayGames
{
	namespace BasicApi
	{
		/// <summary>
		/// Given explicit values, so ReadCacheOrNetwork is also the default value of the enum.
		/// </summary>
		public enum DataSource
		{
			ReadCacheOrNetwork = 0,
			ReadNetworkOnly = 1
		}

		/**
     * Window gravity used for positioning popups (e.g. achievement popups) and the gamepad UI.
     */

		public enum Gravity
		{
			/// <summary>
			/// The values are explicit and are the ones passed through SetGravityForPopups below,
			/// so they must not be renumbered.
			/// </summary>
			TOP = 48, BOTTOM = 80, LEFT = 3, RIGHT = 5, CENTER_HORIZONTAL = 1
		}

		/// <summary>
		/// Invitation received delegate. The first argument is the invitation received.
		/// The second argument is true if the intent handler thinks the invitation should be automatically
		/// accepted (this is typically the case if the inivitation arrived via an input device that we can't
		/// display invitation confirmation UI for, such as Wear). Implementors of this delegate that
		/// only have one action to take in response to an invitation (e.g. "accept") can ignore the second
		/// parameter, as it will be passed by the lower-level SDK layers as "true" only in cases where
		/// the invitation confirmation popup is not appropriate. But implementors of this delegate that can
		/// take more than one action in response to an invitation (such as "decline" or "see details") should read
		/// the boolean flag in order to determine if they should automatically accept the invitation (based on how
		/// the invitation was received, or whatever other criteria), or if they have to show their own flow for
		/// carrying out the invitation-related actions.
		/// </summary>
		public delegate void InvitationReceivedDelegate (
			GooglePlayGames.BasicApi.Multiplayer.Invitation invitation, bool shouldAutoAccept);
		/// <summary>
		/// Leaderboard access mode. <see cref="Social"/> means that that leaderboard data will be loaded only from the player's social
		/// circle, while <see cref="Public"/> means that the leaderboard data will be loaded from everyone in the game.
		/// </summary>
		public enum LeaderboardCollection
		{
			/// <summary>
			/// Numbering starts at 1, so default(LeaderboardCollection) is 0, which is not a named
			/// member. The same holds for LeaderboardStart and LeaderboardTimeSpan.
			/// </summary>
			Public = 1,
			Social = 2
		}


		/// <summary>Specifies how to position the leaderboard upon loading.</summary>
		public enum LeaderboardStart
		{
			TopScores = 1,
			PlayerCentered = 2
		}


		/// <summary>Describes a time span in which a score was submitted.</summary>
		public enum LeaderboardTimeSpan
		{
			Daily = 1,
			Weekly = 2,
			AllTime = 3
		}


		/// <summary>
		/// Unknown is -1, and the implicit members continue from it, so File is 0 and Stream is 1.
		/// </summary>
		public enum VideoCaptureMode {
			Unknown = -1,
			File, 
			Stream
		}

		/// <summary>
		/// Shown is fixed at 1, so Started, Stopped and Dismissed become 2, 3 and 4, and no member
		/// has the value 0.
		/// </summary>
		public enum VideoCaptureOverlayState {
			Unknown = -1,
			Shown = 1,
			Started,
			Stopped,
			Dismissed
		}

		/// <summary>
		/// Counting on from Unknown = -1 gives SD 0, HD 1, XHD 2 and FullHD 3.
		/// </summary>
		public enum VideoQualityLevel {
			Unknown = -1,
			SD, 
			HD, 
			XHD, 
			FullHD
		}
	}

	namespace BasicApi
	{
		namespace Events
		{
			public enum EventVisibility
			{
				/// <summary>
				/// Starting at 1 leaves 0 unnamed, as with the leaderboard enums.
				/// </summary>
				Hidden = 1,
				Revealed = 2
			}


			/// <summary>Provides access to the Game Event API.</summary>
			public interface IEventsClient
			{
				/// <summary>
				/// Results come back only through the callback, with a ResponseStatus beside the
				/// data, so callers check the status before using the list.
				/// </summary>
				void FetchAllEvents (DataSource source, Action<ResponseStatus, List<IEvent>> callback);

				void FetchEvent (DataSource source, string eventId, Action<ResponseStatus, IEvent> callback);

				/// <summary>
				/// The step count is a uint, so a negative increment cannot be expressed.
				/// </summary>
				void IncrementEvent (string eventId, uint stepsToIncrement);
			}
		}
	}

	namespace BasicApi
	{       
		namespace Multiplayer
		{
			/// <summary>Delegate that is used when retrieving Match data. The first argument is the match.</summary>
			public delegate void MatchDelegate (TurnBasedMatch match, bool shouldAutoLaunch);
		}
	}

	namespace BasicApi
	{
		namespace Nearby
		{
			public interface IDiscoveryListener {
				void OnEndpointFound (EndpointDetails discoveredEndpoint);

				/// <summary>
				/// Only the endpoint id arrives on loss, so an implementation that needs the
				/// details must keep its own map from id to the EndpointDetails it received
				/// earlier.
				/// </summary>
				void OnEndpointLost (string lostEndpointId);
			}

			public interface IMessageListener
			{
				/// <summary>
				/// The reliability flag comes with each message, so one listener gets both kinds
				/// and must branch on it if it treats them differently.
				/// </summary>
				void OnMessageReceived (string remoteEndpointId, byte[] data, bool isReliableMessage);

				void OnRemoteEndpointDisconnected (string remoteEndpointId);
			}
		}
	}
}

namespace GooglePlayGames
{
	// BasicApi
	using CommonStatusCodes = global::GooglePlayGames.BasicApi.CommonStatusCodes;
	using PlayerStats = global::GooglePlayGames.BasicApi.PlayerStats;
	using Gravity = global::GooglePlayGames.BasicApi.Gravity;
	using PlatformConfiguration = global::GooglePlayGames.Native.PInvoke.PlatformConfiguration;
	using PlayGamesClientConfiguration = global::GooglePlayGames.BasicApi.PlayGamesClientConfiguration;

	interface IClientImpl
	{
		PlatformConfiguration CreatePlatformConfiguration (PlayGamesClientConfiguration clientConfig);

		TokenClient CreateTokenClient (bool reset);

		/// <summary>
		/// The API client is a raw IntPtr, so the caller must keep the native object alive until
		/// the callback has run.
		/// </summary>
		void GetPlayerStats (IntPtr apiClientPtr, Action<CommonStatusCodes, PlayerStats> callback);
		void SetGravityForPopups(IntPtr apiClient, Gravity gravity);
	}
}

namespace GooglePlayGames
{
	/// <summary>
	/// Progress is a double, and the outcome comes back as a bool through the callback rather than
	/// as a return value.
	/// </summary>
	internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}

/*
 * Collects gameplay statistics as typed entries in one list per kind, ready to be serialized
 * together. Each public Add method builds one entry and passes it to the generic Add, which stamps
 * it with the current time and session, appends it and raises OnChanged. AddRange merges another
 * table's lists into this one and raises OnChanged once. IsEmpty reports whether every list is
 * empty.
 */
using System;
using System.Collections.Generic;
using _GarmeRel.Scripts.Player.Instadesign.Battles;

/// <summary>
/// Statistics collected during play and sent in one RequestStat. Every entry carries its kind,
/// time and session; each list keeps one entry type so the table survives a JSON round trip.
/// </summary>
[Serializable]
public class LogTable
{
	/// <summary>
	/// Base entry and the shared stamp fields. The enums are written through ToString, so entries
	/// hold names such as click_shop_button or complete, not numbers.
	/// </summary>
	[Serializable]
	public class ActionLogTable
	{
		public enum ActionLogTableType
		{
			click_likes_button,
			click_play_level_button,
			click_shop_button,
			click_settings_button,
			click_quest_button,
			click_insta_button,
			click_bank_button
		}

		public enum ActionLogTableStatus
		{
			start,
			complete,
			fail
		}

		public int time;
		public int session;

		/// <summary>
		/// Stamps the entry with the current time and session.
		/// </summary>
		public void Stamp()
		{
			time = PFExtension.GetTimestamp();
			// With no Main instance, for example before it exists, the session is recorded as 0
			// instead of failing.
			session = Main.Instance != null ? Main.Instance.session.counter : 0;
		}
	}

	[Serializable]
	public class AuthorizeLog : ActionLogTable
	{
		public string uid;
		public string version;
		public string platform;
	}

	[Serializable]
	public class LevelLog : ActionLogTable
	{
		public string status;
		public int level;
		public int duration;
		public int soft;
		public int hard;
		public int turns;
		public int boosts;
		public int boostsHard;
		public int[] conditions;
		public int[] percentages;
	}

	[Serializable]
	public class BoostLog : ActionLogTable
	{
		public int level;
		public int order;
		public int boost;
		public int turns;
		public int hard;
		public int soft;
		public int[] conditions;
		public int[] percentages;
	}

	[Serializable]
	public class DecorLog : ActionLogTable
	{
		public int decor;
		public int soft;
		public int hard;
	}

	[Serializable]
	public class ButtonLog : ActionLogTable
	{
		public string button;
		public bool photo;
		public int camera;
	}

	[Serializable]
	public class InstagramLog : ActionLogTable
	{
		public int pictures;
		public int likes;
		public int users;
		public int houses;
		public int duration;
	}

	[Serializable]
	public class BattleLog : ActionLogTable
	{
		public int selected;
		public int winner;
		public int hard;
		public int leftLikes;
		public int rightLikes;
	}

	/// <summary>
	/// These five lists hold bare base entries, which carry only their stamp.
	/// </summary>
	public List<ActionLogTable> sessions = new List<ActionLogTable>();
	public List<AuthorizeLog> authorize = new List<AuthorizeLog>();
	public List<BattleLog> battles = new List<BattleLog>();

	public List<LevelLog> level = new List<LevelLog>();
	public List<ActionLogTable> virality = new List<ActionLogTable>();
	public List<ActionLogTable> tutorial = new List<ActionLogTable>();
	public List<BoostLog> boostBuy = new List<BoostLog>();
	public List<BoostLog> boostSpend = new List<BoostLog>();
	public List<DecorLog> decor = new List<DecorLog>();
	public List<ButtonLog> button = new List<ButtonLog>();
	public List<InstagramLog> instagram = new List<InstagramLog>();
	public List<ActionLogTable> skipTimer = new List<ActionLogTable>();
	public List<ActionLogTable> completeHome = new List<ActionLogTable>();

	/// <summary>
	/// Raised after every added entry, so the owner can keep the table saved.
	/// </summary>
	[NonSerialized]
	public Action OnChanged;

	public bool IsEmpty
	{
		get
		{
			// True only when all thirteen lists have no entry; a list added to the table must also
			// be counted here.
			return sessions.Count + authorize.Count + battles.Count + level.Count + virality.Count + tutorial.Count
			       + boostBuy.Count + boostSpend.Count + decor.Count + button.Count + instagram.Count
			       + skipTimer.Count + completeHome.Count == 0;
		}
	}

	/// <summary>
	/// Appends the entries of another table, e.g. one whose sending failed.
	/// </summary>
	public void AddRange(LogTable other)
	{
		// The same entry objects are appended, so they keep their original time and session.
		sessions.AddRange(other.sessions);
		authorize.AddRange(other.authorize);
		battles.AddRange(other.battles);
		level.AddRange(other.level);
		virality.AddRange(other.virality);
		tutorial.AddRange(other.tutorial);
		boostBuy.AddRange(other.boostBuy);
		boostSpend.AddRange(other.boostSpend);
		decor.AddRange(other.decor);
		button.AddRange(other.button);
		instagram.AddRange(other.instagram);
		skipTimer.AddRange(other.skipTimer);
		completeHome.AddRange(other.completeHome);
		// Raised once for the whole merge, not once per entry.
		Changed();
	}

	public void AddAuthorize()
	{
		Add(authorize, new AuthorizeLog
		{
			uid = Garmerel.Native.Crossplatform.SharedPrefs.UniqueId,
			version = Garmerel.Native.Crossplatform.DeviceInfo.BundleVersion,
			platform = Garmerel.Native.Crossplatform.DeviceInfo.Platform
		});
	}

	public void AddButtonClick(ActionLogTable.ActionLogTableType buttonType)
	{
		// Leaves photo false and camera 0, while a camera click leaves button null; both kinds
		// share the button list and are told apart by those fields.
		Add(button, new ButtonLog { button = buttonType.ToString() });
	}

	/// <summary>
	/// photo: the photo camera button (true) or the view camera button; camera: the camera index.
	/// </summary>
	public void AddCameraButtonClick(bool photo, int camera)
	{
		// camera is stored as given, without any range check.
		Add(button, new ButtonLog { photo = photo, camera = camera });
	}

	public void AddLevel(ActionLogTable.ActionLogTableStatus status, int levelId, int duration, int soft, int hard, int turns,
		int boughtBoosts, int boostsHard, int[] conditions, int[] percentages)
	{
		// status is stored as its enum name and boughtBoosts goes into boosts. The conditions and
		// percentages arrays are kept by reference, so later changes by the caller show up in the
		// entry.
		Add(level, new LevelLog
		{
			status = status.ToString(),
			level = levelId,
			duration = duration,
			soft = soft,
			hard = hard,
			turns = turns,
			boosts = boughtBoosts,
			boostsHard = boostsHard,
			conditions = conditions,
			percentages = percentages
		});
	}

	public void AddBoostBuy(int levelId, int order, int boostId, int turns, int hard, int soft, int[] conditions, int[] percentages)
	{
		Add(boostBuy, new BoostLog
		{
			level = levelId,
			order = order,
			boost = boostId,
			turns = turns,
			hard = hard,
			soft = soft,
			conditions = conditions,
			percentages = percentages
		});
	}

	public void AddBoostSpend(int levelId, int order, int boostId, int hard, int soft, int[] conditions, int[] percentages)
	{
		// turns is not set here, so spend entries always carry 0 for it.
		Add(boostSpend, new BoostLog
		{
			level = levelId,
			order = order,
			boost = boostId,
			hard = hard,
			soft = soft,
			conditions = conditions,
			percentages = percentages
		});
	}

	public void AddDecor(DecorLibItem item)
	{
		// The item's price is parsed through Price, and its soft and hard parts are stored
		// separately.
		Price price = new Price(item.price);
		Add(decor, new DecorLog { decor = item.id, soft = price.GetSoft(), hard = price.GetHard() });
	}

	public void AddInstagram(int pictures, int likes, int users, int houses, int durationMs)
	{
		// duration is expected in milliseconds.
		Add(instagram, new InstagramLog { pictures = pictures, likes = likes, users = users, houses = houses, duration = durationMs });
	}

	public void AddBattleResult(BattleData battle, BattleResultData result)
	{
		// The index of the selected player and the winning player's index come straight from the
		// battle data.
		Add(battles, new BattleLog
		{
			selected = battle.SelectedIndex,
			winner = result.WinPlayerIndex,
			hard = result.HardDropCount,
			leftLikes = result.LeftUserLikes,
			rightLikes = result.RightUserLikes
		});
	}

	private void Add<T>(List<T> list, T entry) where T : ActionLogTable
	{
		// Stamping happens before the append, so an entry is never in a list without a time.
		// Changed runs after it, so a listener that saves the table sees the new entry.
		entry.Stamp();
		list.Add(entry);
		Changed();
	}

	private void Changed()
	{
		// With no subscriber, adding an entry only changes the lists.
		if (OnChanged != null)
		{
			OnChanged();
		}
	}
}

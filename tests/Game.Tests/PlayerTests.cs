/*
 * Each test gets a fully loaded game wired to its own LocalGameServer and temp folder. The
 * constructor runs the same requests the game makes at start and waits after each one, so every
 * test begins with a synced player. Tests act through PlayerModel and the Player controllers, then
 * wait with Pump until the client, and often the server's record read through ServerPlayer, show
 * the result. Other acts as further players by calling the same server over plain HttpClient, to
 * publish designs and give likes. Dispose resets the engine, stops the server and deletes the
 * folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Player.Instadesign;
using _GarmeRel.Scripts.Player.Instadesign.Battles;
using _GarmeRel.Scripts.Server.Requests;
using Client;
using GameServer;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

// Player, server, design battles, likes, bank and lives, run headless against the game-server
// stand-in: the loading steps that make the player (register, canvas, library, player, sync).
[Collection("Engine")]
public class PlayerTests : IDisposable
{
	/// <summary>
	/// One folder per test instance holds the persistent data path and the prefs file; Dispose
	/// removes it.
	/// </summary>
	private readonly string _dir = Path.Combine(Path.GetTempPath(), "player-tests-" + Guid.NewGuid().ToString("N"));
	/// <summary>
	/// Each instance starts its own server. Start returns the base URL the game and Other both
	/// call.
	/// </summary>
	private readonly LocalGameServer _server = new LocalGameServer();
	/// <summary>
	/// Used by Other's calls and to download stored photos from Main.staticUrl.
	/// </summary>
	private readonly HttpClient _http = new HttpClient();
	private readonly PlayerModel _model;

	/// <summary>
	/// The order matters. An id is registered first. The canvas reply then gives the API and static
	/// URLs and the host id. The library is created before its settings are changed. The model
	/// exists before CoreSync fills it, and the loaded flag is set only after the controllers are
	/// prepared. The shared done flag is reset before each request, and each Pump waits for that
	/// request's callback.
	/// </summary>
	public PlayerTests()
	{
		EngineLoop.Reset();
		EngineLoop.PersistentDataPath = Path.Combine(_dir, "persistent");
		EngineLoop.PlayerPrefsFile = Path.Combine(_dir, "prefs.json");
		EngineLoop.StreamingAssetsPath = StreamingAssets();
		EngineLoop.LogToConsole = false;
		Main.initialUrl = _server.Start();
		// Cleared so no URL or host id left by an earlier test is used; the canvas reply fills
		// them again.
		Main.apiUrl = null;
		Main.staticUrl = null;
		Main.lastKnownHostId = null;
		Main.isLoadingDone = false;

		Main main = new GameObject("Main").AddComponent<Main>();
		main.globalInputController = new GlobalInputController();
		main.globalInputController.Init();
		SharedPrefs.Init();
		bool done = false;
		SharedPrefs.GenerateUniqueId(string.Empty, () => done = true);
		Pump(() => done);
		done = false;
		RequestCanvas.Send(canvas =>
		{
			Main.apiUrl = canvas.data.swf.flashvars._game.game.apiUrl;
			Main.staticUrl = canvas.data.swf.flashvars._game.game.staticUrl;
			Main.lastKnownHostId = canvas.data.swf.flashvars._game.game.pid;
			done = true;
		});
		Pump(() => done);
		done = false;
		// done takes the reported result, so a failed library creation never ends the wait and
		// Pump fails with "timed out".
		LibraryManager.Instance.CreateLibrary(ok => done = ok);
		Pump(() => done);
		// Battles, tops and likes are asked for at once, not after their delays.
		SettingsLibrary.Instance.client.battle.interval = 0;
		SettingsLibrary.Instance.client.top.newTopDelay = 0;
		SettingsLibrary.Instance.client.instadesign.playerLikesUpdateDelay = 0;

		_model = main.player = new PlayerModel();
		main.newPlayer = new Player(_model);
		main.StartPlayerUpdateCoroutine();
		done = false;
		ServerSyncHelper.CoreSync(sync =>
		{
			_model.syncData = sync;
			_model.UpdateFromSyncData();
			done = true;
		});
		Pump(() => done);
		Player.Instance.PrepareControllers();
		_model.OnGameLoaded();
		Main.isLoadingDone = true;
		// This final wait ends only when the server's record carries the model's name, so the
		// first sync has reached the server before any test starts.
		Pump(() => ServerPlayer.name == _model.Name);
	}

	public void Dispose()
	{
		EngineLoop.Reset();
		_server.Stop();
		_http.Dispose();
		DeleteFolder(_dir);
	}

	/// <summary>
	/// Looks up the server's record for this device's UniqueId on each read, so it always shows
	/// current server state.
	/// </summary>
	private GameState.PlayerRecord ServerPlayer
	{
		get { return _server.State.FindPlayer(SharedPrefs.UniqueId); }
	}

	// ---- play through the player ----

	[Fact]
	public void Coins_ChangeSpendSaveAndSync()
	{
		int hard = _model.Hard;
		var seen = new List<int>();
		_model.onChangeHard += seen.Add;

		// Traced with a starting hard of 5: +10 gives 15, -4 gives 11, and -(5 + 7) would give -1,
		// so that change is refused and raises no event. seen is [15, 11].
		Assert.True(_model.ChangeHard(10));
		Pump(() => ServerPlayer.hard == hard + 10);
		_model.DecrementHard(4);
		Assert.False(_model.ChangeHard(-(hard + 7)));

		Assert.Equal(new[] { hard + 10, hard + 6 }, seen);
		// A PlayerModel built afresh reads the saved value, so the spend was persisted locally.
		Assert.Equal(hard + 6, new PlayerModel().Hard);
		Pump(() => ServerPlayer.hard == hard + 6);
	}

	[Fact]
	public void Decor_BuyAndSellForSoft()
	{
		DecorLibItem item = DecorLibrary.Instance.GetItem(1);
		int price = item.GetSoftPrice();
		// Soft is set to exactly price + 3, so the purchase leaves 3.
		_model.ChangeSoftForDebug(price + 3, false);

		PlayerData.House.Decor decor = _model.PurchaseNewHouseDecorItem(item, 1f, 2f, 100);
		Assert.Equal(3, _model.Soft);
		Assert.Contains(decor, _model.GetHouse().decorList);
		Pump(() => ServerPlayer.soft == 3);

		_model.SellHouseDecorItem(decor, item);
		// Selling returns the full price, both locally and, after the wait, on the server.
		Assert.Equal(price + 3, _model.Soft);
		Assert.Empty(_model.GetHouse().decorList);
		Pump(() => ServerPlayer.soft == price + 3);
	}

	[Fact]
	public void Level_ProgressAndReward()
	{
		int soft = _model.Soft;
		int first = _model.GetLevelIdToPlay();

		_model.SaveCompletedLevel(LevelLibrary.Instance.GetItem(first), 2);

		// The reward is the settings' softCount plus the 2 passed to SaveCompletedLevel.
		Assert.Equal(soft + SettingsLibrary.Instance.client.levelRewardSettings.softCount + 2, _model.Soft);
		Assert.NotEqual(first, _model.GetLevelIdToPlay());
		// The next level to play is the one whose order is one higher.
		Assert.Equal(LevelLibrary.Instance.GetItem(first).order + 1, LevelLibrary.Instance.GetItem(_model.GetLevelIdToPlay()).order);
		Pump(() => ServerPlayer.soft == _model.Soft);
	}

	[Fact]
	public void Lives_LostRefilledOverTimeAndForHard()
	{
		var lives = Player.Instance.Lives;
		var health = SettingsLibrary.Instance.client.health;
		int changes = 0;
		lives.onLivesChange += () => changes++;
		Assert.Equal(health.max, lives.GetCount());

		_model.ChangeLives(-1);
		Assert.Equal(health.max - 1, lives.GetCount());
		// The two-second margin allows for time passing between the loss and the check.
		Assert.InRange(lives.GetTimeToNextAutoIncrement(), health.respawnTime - 2, health.respawnTime);
		// Moving the last refill time back by one whole interval makes a refill due, and a single
		// frame applies it.
		_model.currentData.lives.lastAutoIncrementTime -= health.respawnTime;
		EngineLoop.RunFrame();
		Assert.True(_model.HasEnoughLives);
		Assert.Equal(health.max, lives.GetCount());

		// Spends every life, one ChangeLives call each.
		while (_model.HasEnoughLives)
		{
			_model.ChangeLives(-1);
		}
		int hard = _model.Hard;
		// The cost is the hard price of one life times the lives missing.
		int cost = new Price(health.pointPrice).GetHard() * _model.LivesCountToFull;
		_model.DecrementHard(cost);
		_model.RestoreLives();
		Assert.Equal(health.max, lives.GetCount());
		Assert.Equal(hard - cost, _model.Hard);
		// Events counted: 1 loss, 1 timed refill, health.max losses to empty, and 1 restore,
		// giving health.max + 3.
		Assert.Equal(health.max + 3, changes);
	}

	[Fact]
	public void Lives_NotificationsScheduledInTheBackgroundAndCancelledOnReturn()
	{
		_model.ChangeLives(-2);

		// Pausing schedules notifications. For two missing lives the ids 1000 and 1001 are
		// expected, plus as many retention notifications, with ids of 3000 or more, as the
		// settings name.
		EngineLoop.ApplicationPause(true);
		var ids = LocalNotification.ScheduledNotifications.Select(n => n.id).ToList();
		Assert.Equal(new[] { 1000, 1001 }, ids.Where(id => id < 3000));
		Assert.Equal(SettingsLibrary.Instance.client.retentionNotificationsCount, ids.Count(id => id >= 3000));
		Assert.Equal("A life is back", LocalNotification.ScheduledNotifications[0].title);

		// Resuming is expected to cancel every scheduled notification.
		EngineLoop.ApplicationPause(false);
		Assert.Empty(LocalNotification.ScheduledNotifications);
	}

	[Fact]
	public void Instadesign_FeedsShowOthersDesigns()
	{
		string locale = SettingsManager.GetLanguage();
		Other anna = new Other(this, "Anna", locale);
		// Boris gets a locale that differs from the player's, so only Anna's work may appear in
		// the local feed.
		Other boris = new Other(this, "Boris", locale + "x");
		anna.Publish(1, "Sunny", 2);
		boris.Publish(1, "Dark", 1);
		// Boris likes Anna's photo 1, so Sunny is the only work in the daily popular list and its
		// likes read [0, 1].
		boris.Like(anna, 1, 1);
		var controller = Player.Instance.Instadesign;

		controller.UpdateTopNew();
		Pump(() => controller.InstadesignTopNew.global.Count == 2 && controller.InstadesignTopNew.local.Count == 1
			&& controller.InstadesignTopPopular.dayly.Count == 1);

		// The global feed is newest first, so Dark, published after Sunny, comes first.
		Assert.Equal(new[] { "Dark", "Sunny" }, controller.InstadesignTopNew.global.Select(w => w.WorkName));
		Assert.Equal(new[] { "Sunny" }, controller.InstadesignTopNew.local.Select(w => w.WorkName));
		UserWork sunny = controller.InstadesignTopPopular.dayly[0];
		Assert.Equal("Anna", sunny.UserName);
		Assert.Equal(new[] { 0, 1 }, sunny.UserWorkPhotos.Select(p => p.Likes));
		// Other.Publish sends photo i as the bytes {1, i}, so photo 0 must come back as {1, 0}.
		Assert.Equal(new byte[] { 1, 0 }, _http.GetByteArrayAsync(Main.staticUrl + sunny.UserWorkPhotos[0].Photo).Result);
	}

	[Fact]
	public void Instadesign_LikeAPhotoAndTheLikesHistory()
	{
		Other anna = new Other(this, "Anna", "en");
		anna.Publish(1, "Sunny", 1);
		// PublishOwn also waits for the global feed to be filled, which the First lookup of Anna's
		// work below relies on.
		PublishOwn(1, "Mine");
		UserWork work = Player.Instance.Instadesign.InstadesignTopNew.global.First(w => w.UserName == "Anna");
		UserWorkPhoto photo = work.UserWorkPhotos[0];
		var likes = Player.Instance.Likes;
		RequestInstadesignLikeResponse response = null;

		likes.LikeUserWork(photo, r => response = r);
		Pump(() => response != null);
		Assert.True(response.status);
		Assert.Equal(1, photo.Likes);
		Assert.False(CanLike(photo));

		int totals = 0;
		likes.OnPlayerTotalLikesCountChanged += count => totals = count;
		// Anna likes the player's own photo 0 in house 1. The history then holds that one like,
		// whose HouseIndex names the player's "Mine" design.
		anna.Like(_model.id, 1, 0);
		Pump(() => totals == 1);
		var like = likes.PlayerSortedLikesHistory.Single();
		Assert.Equal("Anna", like.UserName);
		Assert.Equal("Mine", Player.Instance.Instadesign.GetHouseName(like.HouseIndex));
	}

	[Fact]
	public void Instadesign_PublishADesign()
	{
		// The stored photo must come back byte for byte; the preview is only required to be
		// non-empty.
		var photos = new List<byte[]> { new byte[] { 0xFF, 0xD8, 7 } };
		RequestInstadesignCreateResponse response = null;

		Player.Instance.Instadesign.CreateInstadesign(1, "My cottage", photos, new[] { new Texture2D(4, 4) }, r => response = r, () => { });
		Pump(() => response != null && Player.Instance.Instadesign.PlayerInstadesignData.works.Count == 1);

		Assert.True(response.status);
		UserWork work = Player.Instance.Instadesign.PlayerInstadesignData.works[0];
		Assert.Equal("My cottage", work.WorkName);
		Assert.Equal(photos[0], _http.GetByteArrayAsync(Main.staticUrl + work.UserWorkPhotos[0].Photo).Result);
		Assert.NotEmpty(_http.GetByteArrayAsync(Main.staticUrl + work.UserWorkPhotos[0].Preview).Result);
	}

	[Fact]
	public void Battle_GetChooseResultAndReward()
	{
		BattleData battle = StartBattle(out Other liked);
		var battles = Player.Instance.Battles;
		// likedIndex is the side Anna sits on, the only player Clara liked.
		int likedIndex = battle.User1.Name == liked.Name ? 0 : 1;
		int hard = _model.Hard;
		BattleData ended = null;
		battles.OnBattleEnded += b => ended = b;
		BattleResultData result = null;

		battles.ChooseBattlePlayer(likedIndex, r => result = r);
		Pump(() => result != null);

		Assert.Equal(likedIndex, result.WinPlayerIndex);
		// The winner is expected to have 2 likes, having had one like from Clara before the pick.
		Assert.Equal(2, likedIndex == 0 ? result.LeftUserLikes : result.RightUserLikes);
		int drop = SettingsLibrary.Instance.client.battle.dropCount;
		Assert.Equal(drop, result.HardDropCount);
		Assert.Equal(hard + drop, _model.Hard);
		Assert.True(_model.needShowBattleWin);
		Assert.Same(battle, ended);
		Assert.Null(battles.GetCurrentBattle());
	}

	[Fact]
	public void Bank_PurchaseAnswersUnpaidAndAReceiptWithoutTheStoreKeyCreditsNothing()
	{
		IAPManager.Instance.InitializePurchasing();
		Pump(() => IAPManager.Instance.IsInitialized());
		BankWindow window = OpenBankWindow();
		int hard = _model.Hard;
		var results = new List<PurchaseResult>();
		IAPManager.Instance.OnPurchaseProcessed += (id, r) => results.Add(r);
		// The cheapest order comes first; the receipt below names this item's store id.
		BankLibItem first = BankLibrary.Instance.Items.OrderBy(i => i.order).First();

		// Clicking slot 0's private _buyBtn starts a purchase, and its only result is failure.
		Click(window.GetComponentsInChildren<BankItem>()[0], "_buyBtn");
		Pump(() => results.Count == 1);
		Assert.Equal(PurchaseResult.failure, results[0]);

		// The receipt is JSON nested twice. The inner purchase JSON is escaped inside the payload
		// string, and the payload is JSON-escaped again by JsonConvert.ToString to become the
		// receipt's Payload value.
		string payload = "{\"json\":\"{\\\"productId\\\":\\\"" + first.StoreIdentifier + "\\\",\\\"packageName\\\":\\\"" + Application.identifier
			+ "\\\",\\\"purchaseToken\\\":\\\"t\\\"}\",\"signature\":\"" + Convert.ToBase64String(new byte[128]) + "\"}";
		string receipt = "{\"Store\":\"GooglePlay\",\"TransactionID\":\"1\",\"Payload\":" + Newtonsoft.Json.JsonConvert.ToString(payload) + "}";
		// BillingStandIn is expected to report Complete, yet the asserts that follow show no
		// second result, no hard credited and no billing entry on the server.
		Assert.Equal(PurchaseProcessingResult.Complete, BillingStandIn.DeliverPurchase(first.StoreIdentifier, receipt));
		RunFrames(10);

		Assert.Single(results);
		Assert.Equal(hard, _model.Hard);
		Assert.Empty(_server.State.Billing);
		// The server is expected to record the active scene's name as the place of the purchase
		// attempt.
		Pump(() => ServerPlayer.billingPlace == SceneManagerActiveName());
	}

	[Fact]
	public void Bank_FirstPaymentOfferCreditsItsCoinsOnce()
	{
		RegisterWindow<ActionWindow>("ActionWindow");
		new ActionController().TryStartAction();
		CreateWindowsUI(Main.Instance).ShowActionWindow();
		BankLibItem offer = BankLibrary.Instance.GetFirstPaymentActionItem();
		int hard = _model.Hard;

		// A paid purchase as the store would report it; the billing stand-in never does.
		IAPManager.Instance.OnPurchaseProcessed(offer.StoreIdentifier, PurchaseResult.success);

		Assert.Equal(hard + offer.amount, _model.Hard);
	}

	[Fact]
	public void Lives_NoLivesAlertWithTooFewCoinsOpensTheBankOnceTheAlertHasGone()
	{
		RegisterBankWindow();
		RegisterWindow<AlertWindow>("AlertWindow");
		_model.ChangeLives(-SettingsLibrary.Instance.client.health.max);
		// ChangeHard(1 - Hard) leaves exactly 1 hard; for example 25 becomes 1.
		_model.ChangeHard(1 - _model.Hard);
		var gui = new GameObject("BuildSceneGUI");
		// The GUI stays inactive while its private fields are filled; TryStartLevel is then called
		// by reflection because it is private.
		gui.SetActive(false);
		UI.BuildSceneGUI buildGui = gui.AddComponent<UI.BuildSceneGUI>();
		SetField(buildGui, "_playerModel", _model);
		SetField(buildGui, "_sceneController", new SceneController());
		WindowsManager manager = CreateWindowsUI(Main.Instance);

		typeof(UI.BuildSceneGUI).GetMethod("TryStartLevel", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(buildGui, null);
		RunFrames(2);
		// The alert's private _okBtn is pressed. Two frames later the alert must be gone and the
		// bank must be the only open window.
		Field<Button>(UnityEngine.Object.FindObjectOfType<AlertWindow>(), "_okBtn").onClick.Invoke();
		RunFrames(2);

		Assert.Equal(0, Player.Instance.Lives.GetCount());
		Assert.Null(UnityEngine.Object.FindObjectOfType<AlertWindow>());
		Assert.True(UnityEngine.Object.FindObjectOfType<BankWindow>().gameObject.activeSelf);
		Assert.Equal(1, manager.GetOpenWindowsCount());
	}

	// ---- rules ----

	[Fact]
	public void Request_ArrayAndEmptyRepliesAndAFailedTransport()
	{
		// none stays null until the callback runs, so the wait also proves a reply came: ids of -1
		// are expected to give an empty array, not null.
		RequestInstadesignLikesCountResponseItem[] none = null;
		RequestInstadesignLikesCount.Send(_model.id, -1, -1, r => none = r);
		// library starts as a real object, so Assert.Null shows the callback received null.
		LibraryData library = new LibraryData();
		bool libraryDone = false;
		RequestLib.Send(l => { library = l; libraryDone = true; });
		Pump(() => none != null && libraryDone);
		Assert.Empty(none);
		Assert.Null(library);

		// With the server stopped, the sync's failure callback must run instead of the success
		// one.
		_server.Stop();
		bool failed = false;
		RequestSync.Send(null, r => { }, () => failed = true);
		Pump(() => failed);
	}

	[Fact]
	public void Battle_WrongPickEarnsNothing()
	{
		BattleData battle = StartBattle(out Other liked);
		int hard = _model.Hard;
		// wrong is the side opposite Anna, so the expected winner index is 1 - wrong.
		int wrong = battle.User1.Name == liked.Name ? 1 : 0;
		BattleResultData result = null;

		Player.Instance.Battles.ChooseBattlePlayer(wrong, r => result = r);
		Pump(() => result != null);

		Assert.Equal(1 - wrong, result.WinPlayerIndex);
		Assert.Equal(hard, _model.Hard);
		Assert.False(_model.needShowBattleWin);
	}

	[Fact]
	public void Battle_TutorialIsMadeOnTheDeviceAndAlwaysWon()
	{
		var battles = Player.Instance.Battles;
		int hard = _model.Hard;
		battles.SetTutorialBattle();
		BattleData battle = battles.GetCurrentBattle();
		Assert.Equal(Localization.Instance.locale.UI.design.battle.fake1Name, battle.User1.Name);

		BattleResultData result = null;
		// No Pump follows: the tutorial battle is resolved on the device, and result is read right
		// after the call returns.
		battles.ChooseBattlePlayer(1, r => result = r);

		Assert.Equal(1, result.WinPlayerIndex);
		// The right player wins with between 1 and 14 likes, and the usual battle drop is paid.
		Assert.InRange(result.RightUserLikes, 1, 14);
		Assert.Equal(hard + SettingsLibrary.Instance.client.battle.dropCount, _model.Hard);
		Assert.Null(battles.GetCurrentBattle());
	}

	[Fact]
	public void Likes_OwnPhotoAndASecondLikeAreRefused()
	{
		PublishOwn(1, "Mine");
		UserWorkPhoto own = Player.Instance.Instadesign.PlayerInstadesignData.works[0].UserWorkPhotos[0];
		Assert.False(CanLike(own));

		RequestInstadesignLikeResponse response = null;
		Player.Instance.Likes.LikeUserWork(own, r => response = r);
		Pump(() => response != null);
		// The server refuses a like on the player's own photo, and its count stays 0.
		Assert.False(response.status);
		Assert.Equal(0, own.Likes);
	}

	[Fact]
	public void Lives_RefillKeepsThePartOfAnIntervalAlreadyRunAndStaysWithinLimits()
	{
		var lives = Player.Instance.Lives;
		var health = SettingsLibrary.Instance.client.health;
		_model.ChangeLives(-3);
		// Traced with a respawnTime of 1800: moving back 2700 s (integer maths) refills one life
		// on the next frame and leaves about 900 s to the next one.
		_model.currentData.lives.lastAutoIncrementTime -= health.respawnTime * 3 / 2;
		EngineLoop.RunFrame();

		Assert.Equal(health.max - 2, lives.GetCount());
		Assert.InRange(lives.GetTimeToNextAutoIncrement(), health.respawnTime / 2 - 2, health.respawnTime / 2);

		// Changes far beyond the range are clamped: to 0, then to health.max, where no refill is
		// pending and the time left is 0.
		_model.ChangeLives(-health.max * 2);
		Assert.Equal(0, lives.GetCount());
		_model.ChangeLives(health.max * 2);
		Assert.Equal(health.max, lives.GetCount());
		Assert.Equal(0, lives.GetTimeToNextAutoIncrement());
	}

	[Fact]
	public void Time_TimerTextAndNotificationsMissTheNight()
	{
		Assert.Equal("01:05", PFExtension.SecondsToTime(65, false, false, true, true));
		// 90005 s is 1 day, 1 hour, 0 minutes and 5 seconds.
		Assert.Equal("1:01:00:05", PFExtension.SecondsToTime(90005, true, true, true, true));

		// Tomorrow at 03:00 local time. MissNightTime is expected to move the interval so it ends
		// at 10 o'clock local time.
		DateTime night = DateTime.Today.AddDays(1).AddHours(3);
		int interval = (int)(night.ToUniversalTime() - DateTime.UtcNow).TotalSeconds;
		PFExtension.MissNightTime(ref interval);
		Assert.Equal(10, DateTime.Now.AddSeconds(interval).Hour);
	}

	// ---- helpers ----

	private BattleData StartBattle(out Other liked)
	{
		// Anna and Boris each publish one photo and only Clara's like goes to Anna's photo 0, so
		// Anna is the liked one. The wait below relies on the battle interval set to 0 in the
		// constructor.
		Other anna = new Other(this, "Anna", "en");
		Other boris = new Other(this, "Boris", "en");
		Other clara = new Other(this, "Clara", "en");
		anna.Publish(1, "Sunny", 1);
		boris.Publish(1, "Dark", 1);
		clara.Like(anna, 1, 0);
		liked = anna;
		var battles = Player.Instance.Battles;
		Pump(() => battles.GetCurrentBattle() != null);
		return battles.GetCurrentBattle();
	}

	private void PublishOwn(int house, string title)
	{
		bool done = false;
		// One one-byte photo and no textures. The wait ends once the player's own work is listed
		// and the global feed has at least one work.
		Player.Instance.Instadesign.CreateInstadesign(house, title, new List<byte[]> { new byte[] { 5 } }, new Texture2D[0], r => done = true, () => { });
		Pump(() => done && Player.Instance.Instadesign.PlayerInstadesignData.works.Count == 1
			&& Player.Instance.Instadesign.InstadesignTopNew.global.Count > 0);
	}

	private static bool CanLike(UserWorkPhoto photo)
	{
		// If the callback has not run by the time CheckCanLikeUserPhoto returns, this gives the
		// initial true.
		bool canLike = true;
		Player.Instance.Likes.CheckCanLikeUserPhoto(photo, can => canLike = can);
		return canLike;
	}

	private static string SceneManagerActiveName()
	{
		return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
	}

	/// <summary>
	/// The bank as the game opens it (WindowsManager.ShowBankWindow), from a prefab with two item slots.
	/// </summary>
	private static BankWindow OpenBankWindow()
	{
		RegisterBankWindow();
		CreateWindowsUI(Main.Instance).ShowBankWindow();
		// One frame lets the window set itself up before it is looked up.
		EngineLoop.RunFrame();
		return UnityEngine.Object.FindObjectOfType<BankWindow>();
	}

	/// <summary>
	/// The bank prefab, with two item slots.
	/// </summary>
	private static void RegisterBankWindow()
	{
		RegisterWindow<BankWindow>("BankWindow", window =>
		{
			GameObject grid = Child(window.gameObject, "grid");
			SetField(window, "_itemsGrid", grid);
			for (int i = 0; i < 2; i++)
			{
				FillFields(Child(grid, "item" + i).AddComponent<BankItem>());
			}
		});
	}

	private static void Click(Component owner, string buttonField)
	{
		// The private field holds a BaseButton; the click goes to the Button on the same object,
		// followed by one frame.
		Field<BaseButton>(owner, buttonField).GetComponent<Button>().onClick.Invoke();
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// Runs frames until the condition holds, giving the server stand-in real time to answer.
	/// </summary>
	private static void Pump(Func<bool> condition)
	{
		// WaitFor comes from the TestSupport static import; a false result fails the test with
		// "timed out".
		Assert.True(WaitFor(condition), "timed out");
	}

	/// <summary>
	/// Another player, talking to the server stand-in over plain HTTP.
	/// </summary>
	private sealed class Other
	{
		private readonly PlayerTests _tests;
		private readonly string _platformId;
		private readonly string _locale;
		public readonly string Name;

		public Other(PlayerTests tests, string name, string locale)
		{
			_tests = tests;
			_locale = locale;
			Name = name;
			// The register reply's platformId identifies this player in every later call and in
			// the server's state.
			_platformId = (string)Newtonsoft.Json.Linq.JObject.Parse(Call("register", null))["platformId"];
			// The sync posts a game JSON holding the name, so the server's record carries it.
			Call("sync", new FormUrlEncodedContent(new Dictionary<string, string> { { "game", "{\"name\":\"" + name + "\"}" } }));
		}

		public int Id
		{
			// Read from the server state on each access, so the id exists only after register.
			get { return _tests._server.State.FindPlayer(_platformId).id; }
		}

		public void Publish(int house, string title, int photoCount)
		{
			var form = new MultipartFormDataContent();
			form.Add(new StringContent(house.ToString()), "level");
			form.Add(new StringContent(title), "title");
			for (int i = 0; i < photoCount; i++)
			{
				// Photo i is sent as the bytes {1, i} under the field "photo" + i; tests compare
				// against these bytes.
				form.Add(new ByteArrayContent(new byte[] { 1, (byte)i }), "photo" + i, "photo" + i + ".jpg");
			}
			Call("instadesign.create", form);
		}

		public void Like(Other author, int house, int index)
		{
			Like(author.Id, house, index);
		}

		public void Like(int userId, int house, int index)
		{
			Call("instadesign.like", new FormUrlEncodedContent(new Dictionary<string, string>
			{
				{ "userId", userId.ToString() }, { "level", house.ToString() }, { "index", index.ToString() }
			}));
		}

		private string Call(string method, HttpContent content)
		{
			// authvars carry the platform id, locale and library version as JSON, escaped for the
			// query string.
			string authvars = Uri.EscapeDataString("{\"platformId\":\"" + _platformId + "\",\"locale\":\"" + _locale + "\",\"libver\":\"16\"}");
			string url = Main.initialUrl + "-and/" + method + "?authvars=" + authvars;
			// GET when there is no content, otherwise POST. .Result blocks until the reply
			// arrives, and EnsureSuccessStatusCode throws on any status outside 2xx.
			HttpResponseMessage reply = content == null ? _tests._http.GetAsync(url).Result : _tests._http.PostAsync(url, content).Result;
			reply.EnsureSuccessStatusCode();
			return reply.Content.ReadAsStringAsync().Result;
		}
	}
}

/*
 * Drives the game's app shell through a simulated engine loop and checks the results. It covers
 * scene switching behind the loader scene, the window stack and the back key, settings saved to
 * player prefs and reflected in audio, and error reports and statistics reaching an in-process
 * game server. It also covers debug console commands acting on the player and on a running level.
 * Each test starts from a reset engine, with prefs and persistent data redirected into a fresh
 * temp folder and a new local server as Main's start URL, and Dispose undoes all three. Time
 * advances only through RunFrame, RunUntil and WaitFor. Private state is read and written through
 * the Field and SetField reflection helpers, and scenes and windows come from the private builders
 * at the bottom.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Tutorial;
using Garmerel.Log;
using Garmerel.Log.Node;
using Garmerel.Native.Crossplatform;
using GameServer;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

// App shell: scenes, windows, settings, audio, error reports and statistics, debug console.
[Collection("Engine")]
public class ShellTests : IDisposable
{
	/// <summary>
	/// The folder name carries a new GUID. xUnit builds a new instance per test, so each test
	/// writes prefs and persistent data where no earlier test's files can be found.
	/// </summary>
	private readonly string _dir = Path.Combine(Path.GetTempPath(), "shell-tests-" + Guid.NewGuid().ToString("N"));
	private LocalGameServer _server;
	private Main _main;

	public ShellTests()
	{
		// The reset comes before the path and logging settings, so those settings apply to this
		// test's run.
		EngineLoop.Reset();
		EngineLoop.PersistentDataPath = Path.Combine(_dir, "persistent");
		EngineLoop.PlayerPrefsFile = Path.Combine(_dir, "prefs.json");
		EngineLoop.LogToConsole = false;
		_server = new LocalGameServer();
		// Start returns the address the local server listens on. Making it Main.initialUrl lets
		// the report, statistics, registration and probe tests read what arrived from
		// _server.State. apiUrl and lastKnownHostId are static, so they are cleared here rather
		// than carried over from an earlier test.
		Main.initialUrl = _server.Start();
		Main.apiUrl = null;
		Main.lastKnownHostId = null;

		// Main gets its collaborators by hand instead of from a scene. The input controller is
		// initialized before any test presses a key, and newPlayer is built over the same
		// PlayerModel that tests read back through _main.player.
		_main = new GameObject("Main").AddComponent<Main>();
		_main.sceneController = new SceneController();
		_main.globalInputController = new GlobalInputController();
		_main.globalInputController.Init();
		_main.player = new PlayerModel();
		_main.newPlayer = new Player(_main.player);
	}

	public void Dispose()
	{
		// Tear-down mirrors set-up: the engine state is reset, the server stopped and the temp
		// folder with its prefs and persistent data deleted, so nothing survives into the next
		// test.
		EngineLoop.Reset();
		_server.Stop();
		DeleteFolder(_dir);
	}

	// ---- the shell ----

	// A window of the old scene goes with it and leaves the windows manager's stack.
	[Fact]
	public void SceneSwitch_LoadsInstadesignBehindTheLoaderAndHidesIt()
	{
		RegisterLoaderScene();
		EngineLoop.RegisterScene(SceneController.INSTADESIGN_SCENE_NAME, scene => new GameObject("InstadesignRoot"));
		SceneController controller = _main.sceneController;
		WindowsManager manager = CreateWindowsUI(_main);
		RegisterWindow<AlertWindow>("AlertWindow");
		manager.ShowAlertWindow("title", "text", ok => { });

		// The switch sets isLoadingNow at once. The flag only clears after the loader scene has
		// been played through start, idle, loaded and end, and the params list is then handed on
		// unchanged to paramsList.
		controller.LoadInstadesignScene(new List<object> { 7 });
		Assert.True(controller.isLoadingNow);
		PlayLoaderAnimation();

		Assert.False(controller.isLoadingNow);
		Assert.Equal(SceneController.INSTADESIGN_SCENE_NAME, SceneManager.GetActiveScene().name);
		Assert.False(SceneManager.GetSceneByName(SceneController.LOADER_SCENE_NAME).isLoaded);
		Assert.Equal(new List<object> { 7 }, controller.paramsList);
		Assert.Null(UnityEngine.Object.FindObjectOfType<AlertWindow>());
		Assert.False(manager.OpenedWindowsExist);
	}

	[Fact]
	public void SceneSwitch_AskedWhileTheOldLoaderUnloadsWaitsForItAndCompletes()
	{
		RegisterLoaderScene();
		EngineLoop.RegisterScene(SceneController.INSTADESIGN_SCENE_NAME, scene => new GameObject("InstadesignRoot"));
		SceneController controller = _main.sceneController;
		// The variable is declared before it is assigned so that the lambda can refer to itself
		// and unsubscribe. It then runs only on the first change of the loading flag.
		Action<bool> again = null;
		again = loading =>
		{
			controller.OnIsLoadingChanged -= again;
			controller.LoadInstadesignScene(new List<object> { 8 });
		};

		// The handler is attached after the first request, so it asks for a second switch while
		// the first loader is still running. The second PlayLoaderAnimation plays the loader of
		// that second request, and paramsList ends as { 8 }.
		controller.LoadInstadesignScene(new List<object> { 7 });
		controller.OnIsLoadingChanged += again;
		PlayLoaderAnimation();
		PlayLoaderAnimation();

		Assert.False(controller.isLoadingNow);
		Assert.Equal(new List<object> { 8 }, controller.paramsList);
	}

	[Fact]
	public void Windows_OpenStackCloseAndBackKeyClosesTheTop()
	{
		WindowsManager manager = CreateWindowsUI(_main);
		RegisterWindow<AlertWindow>("AlertWindow");
		var results = new List<string>();

		manager.ShowAlertWindow("first", "a", ok => results.Add("first " + ok));
		manager.ShowAlertWindow("second", "b", ok => results.Add("second " + ok));
		// Two frames let both windows finish opening. The second alert covers the first, which
		// stays on the stack at index 0 but is deactivated.
		EngineLoop.RunFrame();
		EngineLoop.RunFrame();
		var opened = Field<List<BaseWindow>>(manager, "_openedWindows");
		AlertWindow first = (AlertWindow)opened[0];
		Assert.Equal(2, manager.GetOpenWindowsCount());
		Assert.False(first.gameObject.activeSelf);

		// Back closes only the top window and reports it as not confirmed, so the second callback
		// gets False. The first window, now on top, becomes active again.
		PressBack();
		Assert.Equal(new[] { "second False" }, results);
		Assert.Equal(1, manager.GetOpenWindowsCount());
		Assert.True(first.gameObject.activeSelf);

		// OK on the remaining window reports True. After one more frame no window is on the stack
		// and no AlertWindow object is left in the scene.
		Field<Button>(first, "_okBtn").onClick.Invoke();
		EngineLoop.RunFrame();
		Assert.Equal(new[] { "second False", "first True" }, results);
		Assert.False(manager.OpenedWindowsExist);
		Assert.Null(UnityEngine.Object.FindObjectOfType<AlertWindow>());
	}

	[Fact]
	public void Settings_SwitchesPersistAndReachAudioAndTheLanguageChoiceGoesOut()
	{
		AudioManager audio = CreateAudioManager();
		WindowsManager manager = CreateWindowsUI(_main);
		RegisterWindow<MainSettingsWindow>("MainSettingsWindow");
		RegisterLocaleSettingsWindow();
		// Starting states are read rather than assumed, so the checks hold whatever default
		// SettingsManager starts with.
		bool musicWasOn = SettingsManager.IsMusicEnable();
		bool soundWasOn = SettingsManager.IsSoundEnable();
		string chosen = null;

		MainSettingsWindow window = manager.ShowSettingsWindow();
		window.OnLocaleSelected += code => chosen = code;
		EngineLoop.RunFrame();
		// Each switch is toggled through the Button inside its SwitchController, the same path a
		// tap takes.
		Field<Button>(Field<SwitchController>(window, "_musicSwitch"), "_button").onClick.Invoke();
		Field<Button>(Field<SwitchController>(window, "_soundSwitch"), "_button").onClick.Invoke();

		Assert.Equal(!musicWasOn, SettingsManager.IsMusicEnable());
		// The Settings pref string holds entries like "MusicEnabled 1". With music on at the
		// start, the toggle must leave "MusicEnabled 0" in it.
		Assert.Contains("MusicEnabled " + (musicWasOn ? "0" : "1"), PlayerPrefs.GetString("Settings"));
		Assert.Contains("SoundEnabled " + (soundWasOn ? "0" : "1"), PlayerPrefs.GetString("Settings"));
		// The music source ends up muted exactly when music was on at the start and is therefore
		// now off.
		Assert.Equal(musicWasOn, Field<AudioSource>(audio, "_musicSource").mute);

		Field<BaseButton>(window, "_languageBtn").AddListener(() => { });
		Click(Field<BaseButton>(window, "_languageBtn"));
		// The language button opens the locale window. Choosing "ru" there must come back out
		// through the settings window's OnLocaleSelected event.
		LocaleSettingsWindow localeWindow = UnityEngine.Object.FindObjectOfType<LocaleSettingsWindow>();
		localeWindow.SetSelectedLocale("ru");
		Assert.Equal("ru", chosen);
	}

	[Fact]
	public void Settings_RenameIsValidatedAndSaved()
	{
		CreateAudioManager();
		WindowsManager manager = CreateWindowsUI(_main);
		RegisterWindow<PlayerRenameWindow>("PlayerRenameWindow");
		_main.player.SaveName("Old");
		int closed = 0;

		manager.ShowPlayerRenameWindow(() => closed++);
		EngineLoop.RunFrame();
		InputField input = Field<InputField>(UnityEngine.Object.FindObjectOfType<PlayerRenameWindow>(), "_inputField");
		// A name of only spaces is refused and "Old" stays. The window still closes, which the
		// closed count of 2 at the end shows.
		input.text = "   ";
		input.onEndEdit.Invoke(input.text);
		Assert.Equal("Old", _main.player.Name);

		manager.ShowPlayerRenameWindow(() => closed++);
		EngineLoop.RunFrame();
		input = Field<InputField>(UnityEngine.Object.FindObjectsOfType<PlayerRenameWindow>().Last(), "_inputField");
		// Surrounding spaces are trimmed. "  Alice  " is stored as "Alice", both on the model and
		// in the prefs entry under PlayerModel.PREFS_KEY.
		input.text = "  Alice  ";
		input.onEndEdit.Invoke(input.text);

		Assert.Equal("Alice", _main.player.Name);
		Assert.Contains("Alice", PlayerPrefs.GetString(PlayerModel.PREFS_KEY));
		Assert.Equal(2, closed);
	}

	[Fact]
	public void Audio_MusicFollowsTheSceneAndSoundsFollowTheSetting()
	{
		AudioManager audio = CreateAudioManager();
		AudioClip music = RegisterClip("Level/level_music");
		AudioClip sound = RegisterClip("UI/confirm");
		// The level scene is empty. Loading it is what has to make the audio manager pick up the
		// clip registered under Level/level_music.
		EngineLoop.RegisterScene(SceneController.LEVEL_SCENE_NAME, scene => { });
		// Both settings are forced on, so the music and sound checks do not depend on the prefs
		// defaults.
		if (!SettingsManager.IsSoundEnable()) SettingsManager.SetSound(true);
		if (!SettingsManager.IsMusicEnable()) SettingsManager.SetMusic(true);

		AsyncOperation load = SceneManager.LoadSceneAsync(SceneController.LEVEL_SCENE_NAME, LoadSceneMode.Additive);
		EngineLoop.RunUntil(() => load.isDone);
		// With true as the second argument, the clip is expected on _specialSoundSource. The ten
		// frames give the manager time to react.
		audio.PlaySound("UI/confirm", true);
		RunFrames(10);

		AudioSource musicSource = Field<AudioSource>(audio, "_musicSource");
		Assert.Same(music, musicSource.clip);
		Assert.True(musicSource.isPlaying);
		Assert.Same(sound, Field<AudioSource>(audio, "_specialSoundSource").clip);

		// The clip is cleared first, so a null after the call shows that nothing was assigned
		// while sound was off.
		Field<AudioSource>(audio, "_specialSoundSource").clip = null;
		SettingsManager.SetSound(false);
		audio.PlaySound("UI/confirm", true);
		RunFrames(10);
		Assert.Null(Field<AudioSource>(audio, "_specialSoundSource").clip);
		SettingsManager.SetSound(true);
	}

	[Fact]
	public void ErrorReport_IsStoredAndSentToTheServerOnTheNextStart()
	{
		// A release build: each line enters the report once.
		EngineLoop.IsDebugBuild = false;
		DebugLogger logger = new GameObject("DebugLogger").AddComponent<DebugLogger>();
		logger.Load();
		Debug.Log("entered level 3");
		Debug.LogError("boom in level 3");
		// The debug flag is set back as soon as logging is done, before any assertion can fail and
		// leave it off.
		EngineLoop.IsDebugBuild = true;
		string report = PlayerPrefs.GetString("error.log");
		Assert.Contains("boom in level 3", report);
		Assert.Single(System.Text.RegularExpressions.Regex.Matches(report, "entered level 3"));
		// The first logger is destroyed so the second one stands for a new app start. Its Load
		// must find the report stored under error.log, send it, and remove the key.
		UnityEngine.Object.DestroyImmediate(logger.gameObject);

		DebugLogger nextStart = new GameObject("DebugLogger").AddComponent<DebugLogger>();
		nextStart.Load();
		// WaitFor polls until the server holds a log and the prefs key is gone. Both conditions
		// must be met, because the key alone could vanish without a send.
		Assert.True(WaitFor(() => _server.State.Logs.Count > 0 && !PlayerPrefs.HasKey("error.log")));

		Assert.Contains("boom in level 3", _server.State.Logs[0].ToString());
	}

	[Fact]
	public void Statistics_AreSavedToAFileAndSentToTheServer()
	{
		// Init and one recorded click write the table to stat.log under the persistent data path,
		// which set-up pointed into the temp folder.
		LogManager.Instance.Init();
		LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_bank_button);
		string file = Path.Combine(Application.persistentDataPath, "stat.log");
		Assert.Contains("click_bank_button", File.ReadAllText(file));

		// A second Init followed by SetTableFromFile stands for a restart that reloads the saved
		// click. An authorize entry is then added, so a single send carries both.
		LogManager.Instance.Init();
		LogManager.Instance.SetTableFromFile();
		LogManager.Instance.Table.AddAuthorize();
		LogManager.Instance.TrySend();
		Assert.True(WaitFor(() => _server.State.Stats.Count > 0));
		// The file is rewritten when the server's answer is back, which can take more than a frame.
		WaitFor(() => !File.ReadAllText(file).Contains("click_bank_button"));

		Assert.Contains("click_bank_button", _server.State.Stats[0]);
		Assert.Contains("authorize", _server.State.Stats[0]);
		// Once the answer is back the in-memory table is empty and the file no longer holds the
		// click.
		Assert.True(LogManager.Instance.Table.IsEmpty);
		Assert.DoesNotContain("click_bank_button", File.ReadAllText(file));
	}

	[Fact]
	public void DebugConsole_MoneyCommandsFillAndClear()
	{
		HUDDelegate hud = HUDDelegate.Instance;
		hud.OpenHUD();

		// Pressing MoneyNode makes the fill, decrease and clear nodes visible. Fill sets both
		// currencies to 10,000,000, decrease takes 20 hard to give 9,999,980, and clear sets both
		// to 0.
		hud.Press(hud.VisibleNodes.OfType<MoneyNode>().Single());
		hud.Press(hud.VisibleNodes.OfType<FillMoneyNode>().Single());
		Assert.Equal(10000000, _main.player.Soft);
		Assert.Equal(10000000, _main.player.Hard);
		hud.Press(hud.VisibleNodes.OfType<DecHardMoneyNode>().Single());
		Assert.Equal(10000000 - 20, _main.player.Hard);
		hud.Press(hud.VisibleNodes.OfType<ClearMoneyNode>().Single());
		Assert.Equal(0, _main.player.Soft);
		Assert.Equal(0, _main.player.Hard);
	}

	[Fact]
	public void DebugConsole_LevelCommandsReachTheRunningLevel()
	{
		LevelData level = StartLevel(9);
		WindowsManager manager = CreateWindowsUI(_main);
		RegisterWindow<LevelCompleteWindow>("LevelCompleteWindow");
		LogManager.Instance.Init();
		HUDDelegate hud = HUDDelegate.Instance;
		// Brick colors are snapshotted per cell, with 0 for a cell with no fixed brick or colour.
		// A shuffle then shows up as a change in this array.
		int[] colors = level.field.cells.Select(c => c.fixedBrick?.color?.id ?? 0).ToArray();

		hud.OpenHUD();
		hud.Press(hud.VisibleNodes.OfType<ShuffleNode>().Single());
		Assert.NotEqual(colors, level.field.cells.Select(c => c.fixedBrick?.color?.id ?? 0).ToArray());
		// Pressing a command closes the HUD, so each following command reopens it first.
		Assert.False(hud.IsOpen);

		hud.OpenHUD();
		hud.Press(hud.VisibleNodes.OfType<RemoveTurnsNode>().Single());
		// RemoveTurns leaves one turn and FailTurns leaves none. FailLocust sets the failed
		// restriction type to 0.
		Assert.Equal(1, level.LeftTurnCount);
		hud.OpenHUD();
		hud.Press(hud.VisibleNodes.OfType<FailTurnsNode>().Single());
		Assert.Equal(0, level.LeftTurnCount);
		hud.OpenHUD();
		hud.Press(hud.VisibleNodes.OfType<FailLocustNode>().Single());
		Assert.Equal(0, level.FailedRestrictionType);

		hud.OpenHUD();
		hud.Press(hud.VisibleNodes.OfType<WinNode>().Single());
		// A win must lead to an opened window within 200 frames. It also records 9 as the player's
		// last won level.
		Assert.True(EngineLoop.RunUntil(() => manager.OpenedWindowsExist, 200));
		Assert.Equal(9, _main.player.lastWinLevelId);
	}

	// ---- rules under the shell ----

	[Fact]
	public void CloseImmediately_TakesTheWindowOffItsStack()
	{
		WindowsManager manager = CreateWindowsUI(_main);
		RegisterWindow<AlertWindow>("AlertWindow");
		// InfoAlertWindow is registered as a Popup. The soft alert therefore goes on the popup
		// stack while the two alerts go on the window stack, so both stacks are checked.
		RegisterWindow<InfoAlertWindow>("InfoAlertWindow", w => w.windowType = WindowsManager.WindowType.Popup);
		int closed = 0;

		manager.ShowAlertWindow("a", "b", ok => closed++);
		manager.ShowAlertWindow("c", "d", ok => closed++);
		manager.ShowSoftAlertWindow(() => closed++);
		// CloseAll(true) loops until both stacks are empty; each immediate close must leave its stack.
		for (int i = 0; i < 3; i++)
		{
			// Each call closes the current top immediately. Three calls cover the three windows
			// opened above.
			manager.CloseLastOpened(true);
		}
		EngineLoop.RunFrame();

		Assert.Equal(3, closed);
		Assert.False(manager.OpenedWindowsExist || manager.OpenedPopupsExist);
	}

	[Fact]
	public void DebugConsoleToggle_ShowsAndDismissesTheWidget()
	{
		// The widget prefab is built and registered under HUD/GraphicsApiWidget, the resource path
		// the node is expected to load it from.
		GameObject prefab = EngineLoop.CreatePrefab("GraphicsApiWidget");
		FillFields(prefab.AddComponent<Garmerel.Log.Widget.GraphicsApiWidget>());
		EngineLoop.RegisterResource("HUD/GraphicsApiWidget", prefab);
		HUDDelegate hud = HUDDelegate.Instance;
		GraphicsApiNode node = hud.VisibleNodes.OfType<GraphicsApiNode>().Single();

		// The first press shows the widget under the node, with its label set to the device's
		// graphics API version. The second press removes it, and after a frame the node is off.
		hud.Press(node);
		var widget = node.GetComponentInChildren<Garmerel.Log.Widget.GraphicsApiWidget>();
		Assert.Equal(SystemInfo.graphicsDeviceVersion, Field<Text>(widget, "_apiLabel").text);
		hud.Press(node);
		EngineLoop.RunFrame();

		Assert.False(node.IsOn);
		Assert.Null(node.GetComponentInChildren<Garmerel.Log.Widget.GraphicsApiWidget>());
	}

	[Fact]
	public void SwitchLoad_ReplacesTheClickAction()
	{
		SwitchController toggle = Build<SwitchController>("Switch");
		int first = 0, second = 0;

		// A second Load must replace the click action rather than add to it. Only the second
		// counter counts the click.
		toggle.Load(true, () => first++);
		toggle.Load(true, () => second++);
		Field<Button>(toggle, "_button").onClick.Invoke();

		Assert.Equal(0, first);
		Assert.Equal(1, second);
	}

	[Fact]
	public void SerialProcess_WaitsForAsyncStepsAndIgnoresASecondContinuation()
	{
		var order = new List<string>();
		Action resume = null;
		var process = new SerialProcess();
		process.AddFunc(p => order.Add("sync"));
		// The async step gets its continuation as the first element of its arguments. Nothing
		// after that step runs until the continuation is called.
		process.AddAsyncFunc(p => { order.Add("async"); resume = (Action)p[0]; });
		process.AddFunc(p => order.Add("after"));

		process.Execute(p => order.Add("done"));
		Assert.Equal(new[] { "sync", "async" }, order);
		// The continuation is called twice, but the rest runs once, so "after" and "done" each
		// appear a single time.
		resume();
		resume();

		Assert.Equal(new[] { "sync", "async", "after", "done" }, order);
	}

	[Fact]
	public void SharedPrefs_RegistersOnceAndKeepsTheId()
	{
		// Removing the stored id forces GenerateUniqueId to register a new player instead of
		// reusing a saved one.
		PlayerPrefs.DeleteKey("UniqueId");
		SharedPrefs.Init();
		int calls = 0;

		// Two calls are made back to back and both callbacks must run. The id left afterwards must
		// be the one in prefs and the one the server knows.
		SharedPrefs.GenerateUniqueId(string.Empty, () => calls++);
		SharedPrefs.GenerateUniqueId(string.Empty, () => calls++);
		Assert.True(WaitFor(() => calls == 2));
		string id = SharedPrefs.UniqueId;

		Assert.False(string.IsNullOrEmpty(id));
		Assert.True(SharedPrefs.isNewRegister);
		Assert.Equal(id, PlayerPrefs.GetString("UniqueId"));
		Assert.NotNull(_server.State.FindPlayer(id));
	}

	[Fact]
	public void CheckInternet_AnswersByProbingTheServer()
	{
		string answer = null;
		DeviceInfo.CheckInternet(() => answer = "ok", () => answer = "fail");
		Assert.True(WaitFor(() => answer != null));
		Assert.Equal("ok", answer);

		// With the server stopped the probe cannot get through, and the failure callback must run
		// instead.
		_server.Stop();
		answer = null;
		DeviceInfo.CheckInternet(() => answer = "ok", () => answer = "fail");
		Assert.True(WaitFor(() => answer != null));
		Assert.Equal("fail", answer);
	}

	[Fact]
	public void TutorialLock_LetsOnlyNamedButtonsThroughAndAClickLiftsIt()
	{
		BaseButton allowed = new GameObject("allowed").AddComponent<BaseButton>();
		BaseButton other = new GameObject("other").AddComponent<BaseButton>();
		int clicks = 0;
		allowed.AddListener(() => clicks++);
		other.AddListener(() => clicks += 10);
		// A frame lets the BaseButtons set up the Button components that Click reads.
		EngineLoop.RunFrame();

		// Registering a restricted button turns on restrict mode and makes other buttons
		// non-interactable, so Click skips other. The allowed click counts 1 and lifts the lock.
		TutorialUILockController.Instance.AddRestrictedButton(allowed);
		Assert.False(other.Interactable);
		Click(other);
		Click(allowed);

		Assert.Equal(1, clicks);
		Assert.False(TutorialUILockController.Instance.IsRestrictModeEnabled);
		Assert.True(other.Interactable);
	}

	[Fact]
	public void DestroyedPlayButton_StopsListeningToTheTutorialLock()
	{
		PlayButton button = Build<PlayButton>("play");
		UnityEngine.Object.DestroyImmediate(button.gameObject);

		// The event's delegate is read through reflection. A null value means no listeners and is
		// treated as an empty list.
		var listeners = Field<Action<bool>>(TutorialUILockController.Instance, "OnRestrictedModeChange");
		Assert.DoesNotContain(listeners?.GetInvocationList() ?? new Delegate[0], d => ReferenceEquals(d.Target, button));
	}

	[Fact]
	public void ActionController_StartsASaleOnlyAfterTheCooldown()
	{
		// A fresh client config gives the first-payment sale 100 units of duration and 1000 of
		// cooldown, in PFExtension.GetTimestamp units. Id 99 is a FirstPay item in the shared
		// BankLibrary, removed in finally so later tests do not see it.
		SettingsLibrary.Instance.client = new ControlLibrary.ControlClient();
		SettingsLibrary.Instance.client.action.firstPayment.duration = 100;
		SettingsLibrary.Instance.client.action.firstPayment.cooldown = 1000;
		BankLibrary.Instance.itemsDict[99] = new BankLibItem { id = 99, type = (int)BankLibItem.Type.FirstPay };
		var controller = new ActionController();
		PlayerData.Actions data = _main.player.currentData.actions;
		try
		{
			// With no sale run yet, the time left is negative. Starting a sale leaves 99 to 100,
			// allowing for one tick to pass.
			Assert.True(controller.GetTimeLeft() < 0);
			Assert.True(controller.TryStartAction());
			Assert.InRange(controller.GetTimeLeft(), 99, 100);

			// A finish 10 before now is inside the 1000 cooldown, so the start is refused. A
			// finish 1001 before now is past it, so the sale starts.
			data.finishStamp = PFExtension.GetTimestamp() - 10;
			Assert.False(controller.TryStartAction());
			data.finishStamp = PFExtension.GetTimestamp() - 1001;
			Assert.True(controller.TryStartAction());

			// After a purchase no time is left, and even a finish stamp of 0 does not let the sale
			// start again.
			controller.FinishWithPurchase();
			Assert.True(controller.GetTimeLeft() < 0);
			data.finishStamp = 0;
			Assert.False(controller.TryStartAction());
		}
		finally
		{
			BankLibrary.Instance.itemsDict.Remove(99);
		}
	}

	// ---- scene and UI set-up ----

	/// <summary>
	/// The level screen of a headless run: it holds the level, with no views to build.
	/// </summary>
	private sealed class HeadlessLevelScreen : LevelScreen
	{
		/// <summary>
		/// The empty override skips the base Awake, so the screen only carries the Level set on it
		/// and builds no views.
		/// </summary>
		protected override void Awake()
		{
		}
	}

	/// <summary>
	/// The shipped library, level id loaded into the round flow, and the "Level" scene active with
	/// its level screen.
	/// </summary>
	private static LevelData StartLevel(int id)
	{
		LoadLibrary();
		LevelData level = LoadLevel(id);
		// LevelRoundFlow's private level data and library item are set directly, so console
		// commands and the win path act on this level.
		SetField(LevelRoundFlow.Instance, "_levelData", level);
		SetField(LevelRoundFlow.Instance, "_levelLibItem", LevelLibrary.Instance.GetItem(id));

		// The level screen is created while the scene loads. Making the scene active afterwards
		// lets lookups of the active scene find "Level".
		EngineLoop.RegisterScene(SceneController.LEVEL_SCENE_NAME, scene => new GameObject("Level").AddComponent<HeadlessLevelScreen>().Level = level);
		AsyncOperation load = SceneManager.LoadSceneAsync(SceneController.LEVEL_SCENE_NAME, LoadSceneMode.Additive);
		EngineLoop.RunUntil(() => load.isDone);
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(SceneController.LEVEL_SCENE_NAME));
		return level;
	}

	private static void RegisterLoaderScene()
	{
		// The root stays inactive while its components are added and wired. Their Awake and
		// OnEnable only run when it is activated, by which point the animator and state event are
		// set.
		EngineLoop.RegisterScene(SceneController.LOADER_SCENE_NAME, scene =>
		{
			var root = new GameObject("Loader");
			root.SetActive(false);
			Animator animator = root.AddComponent<Animator>();
			AnimatorStateEvent stateEvent = root.AddComponent<AnimatorStateEvent>();
			stateEvent.animator = animator;
			LoaderScene loader = root.AddComponent<LoaderScene>();
			SetField(loader, "_animator", animator);
			SetField(loader, "_stateEvent", stateEvent);
			root.SetActive(true);
		});
	}

	/// <summary>
	/// Plays the loader's animator as its controller would: "idle" once asked to start, "end" once
	/// told the load is done.
	/// </summary>
	private static void PlayLoaderAnimation()
	{
		// This waits up to 300 frames for a loader whose "start" flag is set, plays "idle", waits
		// for the "loaded" trigger, then plays "end". The five frames after that let the loader
		// finish. It searches for the loader each time, so a second call finds a newly loaded one.
		Animator animator = null;
		Assert.True(EngineLoop.RunUntil(() =>
		{
			LoaderScene loader = UnityEngine.Object.FindObjectOfType<LoaderScene>();
			animator = loader != null ? loader.GetComponent<Animator>() : null;
			return animator != null && animator.GetBool("start");
		}, 300));
		animator.Play("idle");
		Assert.True(EngineLoop.RunUntil(() => animator.IsTriggerSet("loaded"), 300));
		animator.Play("end");
		RunFrames(5);
	}

	private static AudioClip RegisterClip(string path)
	{
		// One minute of mono audio at 44,100 Hz is 44100 × 60 = 2,646,000 samples. That is long
		// enough to still be playing after the test's frames.
		AudioClip clip = AudioClip.Create(path, 44100 * 60, 1, 44100, false);
		EngineLoop.RegisterResource(path, clip);
		return clip;
	}

	private void RegisterLocaleSettingsWindow()
	{
		// The locale window needs a UI config whose button click effect has a prefab with a
		// RectTransform. The config goes into Main's private uiConfig, and "en" and "ru" are
		// offered as locales.
		var config = ScriptableObject.CreateInstance<UIConfig>();
		config.buttons = new UIConfig.ButtonsConfig { baseLineButton = ScriptableObject.CreateInstance<BaseLineButtonConfig>() };
		config.buttons.baseLineButton.clickFXSettingsPrefab = EngineLoop.CreatePrefab("fx");
		config.buttons.baseLineButton.clickFXSettingsPrefab.AddComponent<RectTransform>();
		SetField(_main, "uiConfig", config);
		SettingsLibrary.Instance.locale = new ControlLibrary.ControlLocale { available = new[] { "en", "ru" } };

		RegisterWindow<LocaleSettingsWindow>("LocaleSettingsWindow", window =>
		{
			// The element type of _localeButtons is only reached through reflection. Four buttons
			// and the pagination object are created and filled against the window's transform
			// before it opens.
			FieldInfo buttonsField = typeof(LocaleSettingsWindow).GetField("_localeButtons", BindingFlags.NonPublic | BindingFlags.Instance);
			Type buttonType = buttonsField.FieldType.GetElementType();
			Array buttons = Array.CreateInstance(buttonType, 4);
			for (int i = 0; i < 4; i++)
			{
				object button = Activator.CreateInstance(buttonType);
				FillFields(button, window.transform);
				buttons.SetValue(button, i);
			}
			buttonsField.SetValue(window, buttons);
			object pagination = Activator.CreateInstance(typeof(LocaleSettingsWindow).GetField("_pagination", BindingFlags.NonPublic | BindingFlags.Instance).FieldType);
			FillFields(pagination, window.transform);
			SetField(window, "_pagination", pagination);
		});
	}

	private static T Build<T>(string name) where T : Component
	{
		var go = new GameObject(name);
		// The object stays inactive until FillFields has run, so the component's Awake and
		// OnEnable see filled fields. The RectTransform is added first for UI components that
		// expect one.
		go.SetActive(false);
		go.AddComponent<RectTransform>();
		T component = go.AddComponent<T>();
		FillFields(component);
		go.SetActive(true);
		return component;
	}

	private void PressBack()
	{
		// Press and release fall on separate frames, so the input controller sees a key-down frame
		// and then a key-up frame.
		Input.PressKey(KeyCode.Escape);
		EngineLoop.RunFrame();
		Input.ReleaseKey(KeyCode.Escape);
		EngineLoop.RunFrame();
	}

	/// <summary>
	/// A tap on a BaseButton: the Button it made is clicked.
	/// </summary>
	private static void Click(BaseButton button)
	{
		Button target = button.GetComponent<Button>();
		// Only an interactable Button is invoked, as a real tap would be ignored otherwise. A
		// frame runs either way so that effects of the click take place.
		if (target.interactable)
		{
			target.onClick.Invoke();
		}
		EngineLoop.RunFrame();
	}
}

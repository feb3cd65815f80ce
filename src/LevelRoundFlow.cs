/*
 * Runs one level from start to result: preloading, an optional start window, loading views and
 * logic, the per-frame game loop, and the win or fail outcome. Start either begins at once or
 * waits for the start window to close. StartLevel then chains the loading steps through a
 * SerialProcess that ends in StartPlay. StartPlay hooks OnEnterFrame into MainBehavior's update
 * delegate, which feeds real elapsed milliseconds to MainLogic until it reports finished.
 * OnFlowDone shows the result window and logs, and that window's callback clears the state and
 * loads the house editor scene.
 */
using System;
using System.Collections;
using UnityEngine;

public class LevelRoundFlow
{
	/// <summary>
	/// A single shared instance; the state below is reused across levels and reset by Clear.
	/// </summary>
	public static readonly LevelRoundFlow Instance = new LevelRoundFlow();

	private LevelData _levelData;

	private LevelLibItem _levelLibItem;

	private MainLogic _mainLogic;

	private int _timeStamp;

	private int _timeOfBegin;

	private string _levelType;

	private LevelStartWindow _startWindow;

	public LevelData LevelData
	{
		get
		{
			return _levelData;
		}
	}

	public IBoostLogic BoostLogic { get; private set; }

	public event Action OnStartWindowShown;

	public event Action OnPlayStarted;

	public event Action OnConditionsCompleted;

	public event Action OnPlayDone;

	public event Action OnClear;

	public void Init()
	{
		_levelData = SingletonBehavior<LevelScreen>.Instance.Level;
	}

	public void Start(LevelLibItem level, bool forcedStart = false, bool isQuest = false)
	{
		_levelLibItem = level;
		TryStartLevel(forcedStart);
	}

	private void TryStartLevel(bool forced = false)
	{
		_levelData.Preload(_levelLibItem);
		if (forced)
		{
			StartLevel();
		}
		else
		{
			ShowStartWindow();
		}
	}

	private void ShowStartWindow()
	{
		int id = _levelLibItem.id;
		PlayerModel player = Main.Instance.player;
		_startWindow = WindowsManager.Instance.ShowLevelStartWindow(SettingsLibrary.Instance.client.levelRewardSettings.softCount, 0);
		_startWindow.OnShowDone += DispatchStartWindowShown;
		_startWindow.OnCloseDone += StartLevel;
	}

	private void DispatchStartWindowShown()
	{
		if (this.OnStartWindowShown != null)
		{
			this.OnStartWindowShown();
		}
	}

	private void StartLevel()
	{
		// _startWindow is null on a forced start; otherwise both handlers are detached from the
		// closed window before it is dropped.
		if (_startWindow != null)
		{
			_startWindow.OnShowDone -= DispatchStartWindowShown;
			_startWindow.OnCloseDone -= StartLevel;
			_startWindow = null;
		}
		Debug.Log("Level start #" + _levelLibItem.id);
		LogManager.Instance.Table.AddLevel(LogTable.ActionLogTable.ActionLogTableStatus.start, _levelLibItem.id, 0, 0, 0, 0, 0, 0, _levelData.conditionManager.GetIds(), _levelData.conditionManager.GetPercentages());
		ExternalLoggerManager.Instance.LogLevelStart(_levelLibItem.id);
		SerialProcess serialProcess = new SerialProcess();
		// Loading is asynchronous. The step receives the process's OnAsyncFuncDone and must call
		// it, which LoadCurrentLevel does after the views are loaded, before LoadLogic runs.
		serialProcess.AddAsyncFunc(LoadCurrentLevel, new object[] { new Action(serialProcess.OnAsyncFuncDone) }, null, null);
		serialProcess.AddFunc(LoadLogic, null);
		serialProcess.AddFunc(HandleStartData, null);
		serialProcess.Execute(StartPlay, false, false, false, new object[0]);
	}

	private void LoadCurrentLevel(params object[] param)
	{
		_levelData.Load();
		SingletonBehavior<LevelScreen>.Instance.LoadViews(_levelData);
		((Action)param[0])();
	}

	private void LoadLogic(params object[] param)
	{
		// Logic is built once and reused until Clear sets _mainLogic to null. The input, decision
		// and boost logic all take _mainLogic, so it is assigned first.
		if (_mainLogic == null)
		{
			_mainLogic = new MainLogic(_levelData);
			IInputLogic newInputLogic = GetNewInputLogic();
			IDecisionLogic newDecisionLogic = GetNewDecisionLogic();
			BoostLogic = GetNewBoostLogic();
			_mainLogic.SetLogic(newInputLogic, newDecisionLogic, BoostLogic);
			_mainLogic.SetView(SingletonBehavior<LevelScreen>.Instance.GetFieldView());
		}
	}

	private void HandleStartData(object[] obj)
	{
		PlayerModel player = Main.Instance.player;
		// A life is spent on every start; a win returns it in OnFlowDone.
		player.ChangeLives(-1);
	}

	private IInputLogic GetNewInputLogic()
	{
		return new UserInputLogic(_mainLogic, _levelData, SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea(), SingletonBehavior<LevelScreen>.Instance.GetFieldView().highlighter, SingletonBehavior<LevelScreen>.Instance.GetFieldView().brickHighlighter);
	}

	private IDecisionLogic GetNewDecisionLogic()
	{
		return new UserDecisionLogic(_mainLogic);
	}

	private IBoostLogic GetNewBoostLogic()
	{
		return new BoostLogic(_levelData, _mainLogic, SingletonBehavior<LevelScreen>.Instance.GetFieldHitArea());
	}

	private void StartPlay(params object[] param)
	{
		_mainLogic.Start();
		_timeStamp = GetTimer();
		_timeOfBegin = _timeStamp;
		SingletonBehavior<MainBehavior>.Instance.updateDelegate += OnEnterFrame;
		if (this.OnPlayStarted != null)
		{
			this.OnPlayStarted();
		}
		TryStartTutorial();
	}

	private void TryStartTutorial()
	{
		// Player input stays paused until the tutorial manager raises OnTutorialTryDone.
		_mainLogic.UserInputLogic.Pause();
		TutorialManager.Instance.OnTutorialTryDone += OnTutorialTryDone;
		TutorialManager.Instance.TryStartLevelTutor(_levelLibItem.id);
	}

	private void OnTutorialTryDone()
	{
		TutorialManager.Instance.OnTutorialTryDone -= OnTutorialTryDone;
		_mainLogic.UserInputLogic.Resume();
	}

	private void OnEnterFrame()
	{
		// A finished round is reported after 1 second while soft flights are still playing, or
		// after 0.2 seconds otherwise.
		float delay = (SingletonBehavior<LevelScreen>.Instance.HasActiveSoftFlightAnimations() ? 1f : 0.2f);
		if (_mainLogic.isFinished)
		{
			// OnFlowDone removes this handler first, so a finished round is handled on one frame
			// only, and the rest is deferred by a coroutine.
			OnFlowDone(_mainLogic.isSuccess, canceled: false, delay);
		}
		else
		{
			UpdateMainLogic();
		}
		// Raised on each frame the flag holds, not just once.
		if (_levelData.ConditionsCompleteLevelUnfinished && this.OnConditionsCompleted != null)
		{
			this.OnConditionsCompleted();
		}
	}

	private void UpdateMainLogic()
	{
		float timeScale = _mainLogic.timeScale;
		int timer = GetTimer();
		if (_mainLogic != null && timeScale >= 0f)
		{
			// Elapsed real milliseconds are scaled by timeScale and capped at
			// EngineTimeManager.MAX_TIME_DELTA: timeScale 1.5 over 20 ms gives 30 if the cap is
			// higher. A negative timeScale skips the update.
			_mainLogic.Update(Mathf.Min((int)(timeScale * (timer - _timeStamp)), EngineTimeManager.MAX_TIME_DELTA));
		}
		// The stamp advances even when no update ran, so skipped time is not replayed later.
		_timeStamp = timer;
	}

	private IEnumerator OnFlowDoneRoutine(bool success, bool canceled = false, float delay = 1f)
	{
		yield return new WaitForSeconds(delay);
		OnFlowDone(success, canceled, 0f);
	}

	private void OnFlowDone(bool success, bool canceled = false, float delay = 1f)
	{
		// After Clear, _levelLibItem is null and a late call does nothing.
		if (_levelLibItem == null)
		{
			return;
		}
		SingletonBehavior<MainBehavior>.Instance.updateDelegate -= OnEnterFrame;
		if (delay > 0f)
		{
			// Deferred: the coroutine calls back with delay 0 to run the result handling.
			SingletonBehavior<MainBehavior>.Instance.StartCoroutine(OnFlowDoneRoutine(success, canceled, delay));
			return;
		}
		_levelType = _levelLibItem.type;
		int id = _levelLibItem.id;
		PlayerModel player = Main.Instance.player;
		int levelBoughtBoostCount = player.levelBoughtBoostCount;
		int levelBoostHardCount = player.levelBoostHardCount;
		if (success)
		{
			int softCount = SettingsLibrary.Instance.client.levelRewardSettings.softCount;
			// The bonus is turns left before effects plus fx bricks, so 3 + 2 gives 5; it goes to
			// the log and to SaveCompletedLevel.
			int bonusCount = _levelData.leftTurnBeforeEffects + _levelData.fxBrickCount;
			player.ChangeLives(1);
			WindowsManager.Instance.ShowLevelCompleteWindow(softCount, 0, OnResultWindowDone);
			player.lastWinLevelId = id;
			player.currentData.levelQTY++;
			player.LastWinLevelOrder = _levelLibItem.order;
			LogManager.Instance.Table.AddLevel(LogTable.ActionLogTable.ActionLogTableStatus.complete, _levelLibItem.id, GetTimer() - _timeOfBegin, softCount + bonusCount, 0, _levelData.leftTurnBeforeEffects, levelBoughtBoostCount, levelBoostHardCount, _levelData.conditionManager.GetIds(), _levelData.conditionManager.GetPercentages());
			Main.Instance.player.SaveCompletedLevel(_levelLibItem, bonusCount);
			ExternalLoggerManager.Instance.LogLevelWin(_levelLibItem.id, _levelLibItem.order, player.currentData.currency);
		}
		else
		{
			WindowsManager.Instance.ShowLevelFailWindow(_levelData, OnResultWindowDone);
			LogManager.Instance.Table.AddLevel(LogTable.ActionLogTable.ActionLogTableStatus.fail, _levelLibItem.id, GetTimer() - _timeOfBegin, 0, 0, 0, levelBoughtBoostCount, levelBoostHardCount, _levelData.conditionManager.GetIds(), _levelData.conditionManager.GetPercentages());
			ExternalLoggerManager.Instance.LogLevelFail(_levelLibItem.id);
		}
		// The per-level boost counters are read above for logging, then reset for the next level.
		player.levelBoughtBoostCount = 0;
		player.levelBoostHardCount = 0;
		if (this.OnPlayDone != null)
		{
			this.OnPlayDone();
		}
	}

	private void OnResultWindowDone()
	{
		Clear();
		if (this.OnClear != null)
		{
			this.OnClear();
		}
		Main.Instance.sceneController.LoadHouseEditorScene();
	}
	
	private static int GetTimer()
	{
		return (int)(Time.realtimeSinceStartup * 1000f);
	}

	public void Clear()
	{
		if (SingletonBehavior<MainBehavior>.Instance.updateDelegate != null)
		{
			SingletonBehavior<MainBehavior>.Instance.updateDelegate -= OnEnterFrame;
		}
		if (_mainLogic != null)
		{
			_mainLogic.Finish();
		}
		// Setting this to null makes LoadLogic build fresh logic for the next level.
		_mainLogic = null;
		_levelData.Clear();
		_levelLibItem = null;
	}

	public void TryExitLevel()
	{
		_mainLogic.Pause();
		_levelData.PausePlaying();
		_mainLogic.Abort();
	}

	public void Pause()
	{
		_mainLogic.Pause();
		_levelData.PausePlaying();
	}

	public void Resume()
	{
		_mainLogic.Resume();
		_levelData.ResumePlaying();
	}

	public void ForceResume()
	{
		_mainLogic.Resume();
		_levelData.ResumePlaying();
	}

	public void ForceCompleteLevel()
	{
		// Uses the default 1 second delay, so the win is handled by a coroutine, not within this
		// call.
		OnFlowDone(success: true);
	}
}

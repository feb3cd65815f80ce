using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

// Level screen, board views and HUD, then the rules they rest on.
[Collection("Engine")]
public class ViewsTests : IDisposable
{
	private readonly string _dir = Path.Combine(Path.GetTempPath(), "views-tests-" + Guid.NewGuid().ToString("N"));
	private readonly Main _main;
	private readonly GameServer.LocalGameServer _server = new GameServer.LocalGameServer();

	public ViewsTests()
	{
		EngineLoop.Reset();
		EngineLoop.PersistentDataPath = Path.Combine(_dir, "persistent");
		EngineLoop.PlayerPrefsFile = Path.Combine(_dir, "prefs.json");
		EngineLoop.LogToConsole = false;
		// The game runs in landscape (BaseFieldView keeps full scale from 1.6 wide to 1 high).
		EngineLoop.ScreenWidth = 1920;
		EngineLoop.ScreenHeight = 1080;

		LoadLibrary();
		SettingsLibrary.Instance.client.tutorialEnabled = false;

		// A won level syncs with the server: the stand-in on this machine answers.
		Main.initialUrl = _server.Start();
		Main.apiUrl = null;

		_main = new GameObject("Main").AddComponent<Main>();
		_main.sceneController = new SceneController();
		_main.globalInputController = new GlobalInputController();
		_main.globalInputController.Init();
		_main.player = new PlayerModel();
		_main.newPlayer = new _GarmeRel.Scripts.Player.Player(_main.player);
		_main.houseImageController = new HouseImageController();
		LogManager.Instance.Init();
	}

	public void Dispose()
	{
		// The round flow is one for the whole game: a level left unfinished here must not reach
		// the next test.
		foreach (string name in new[] { "_mainLogic", "OnStartWindowShown", "OnPlayStarted", "OnConditionsCompleted", "OnPlayDone", "OnClear" })
		{
			SetField(LevelRoundFlow.Instance, name, null);
		}
		EngineLoop.Reset();
		_server.Stop();
		EngineLoop.ScreenWidth = 1080;
		EngineLoop.ScreenHeight = 1920;
		DeleteFolder(_dir);
	}

	// ---- level screen ----

	[Fact]
	public void LevelHud_GoalsTurnsCoinFlightsAndLeaving()
	{
		LevelScreen screen = OpenLevel(1);
		LevelData level = screen.Level;
		FieldView view = screen.GetFieldView();
		LevelProgressPanel progress = screen.LevelProgressPanel;
		ConditionPanelItem goal = progress.GetItemByColorId(ConditionDataType.COLOR, 1);
		Text turns = Field<Text>(progress, "turnCountTF");

		// The start window is up with the goals panel; closing it loads the board: a brick view
		// per brick, the view listens to the field.
		Assert.True(progress.gameObject.activeSelf);
		Assert.Equal(level.ConditionList.Count, Field<List<ConditionPanelItem>>(progress, "_items").Count);
		CloseStartWindow();
		Assert.Same(view, level.field.listener);
		Assert.Same(view, level.field.effectsManager.listener);
		Assert.Equal(level.field.brickList.Count, Field<Dictionary<BrickData, BrickView>>(view, "_brickViewsByBrick").Count);
		Assert.Equal("20", turns.text);

		// A swap by the hit area: the turn counter and the goal's count follow, the blown bricks'
		// views are gone.
		PlayMove(screen);
		Assert.Equal("19", turns.text);
		Assert.Equal((goal.ConditionData.TargetCount - goal.ConditionData.currentCount).ToString(), Field<Text>(goal, "countTF").text);
		Assert.Equal(level.field.brickList.Count, Field<LinkedList<BrickView>>(view, "_brickViewList").Count);

		// Played to the goal: the goal is checked, coins fly to the soft counter for the turns left
		// and the special bricks the last turns made; the result waits for the flights.
		while (!level.isMainConditionsComplete)
		{
			PlayMove(screen);
		}
		Assert.True(Field<Image>(goal, "checkMark").gameObject.activeSelf);
		Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelCompleteWindow>() != null, 3000));
		Assert.False(screen.HasActiveSoftFlightAnimations());
		Assert.InRange(_main.player.FakeSoftCount, level.leftTurnBeforeEffects + 1, level.leftTurnBeforeEffects + level.fxBrickCount);
		Assert.Equal(_main.player.FakeSoftCount.ToString(), Field<Text>(Field<SoftPanel>(screen, "_softPanel"), "text").text);

		// Leaving: the board views are taken down and the house editor is asked for.
		Field<Button>(UnityEngine.Object.FindObjectOfType<LevelCompleteWindow>(), "_okBtn").onClick.Invoke();
		RunFrames(3);
		Assert.Null(level.field.listener);
		Assert.Empty(Field<Dictionary<BrickData, BrickView>>(view, "_brickViewsByBrick"));
		Assert.False(progress.gameObject.activeSelf);
		Assert.True(_main.sceneController.isLoadingNow);
		level.AddTurnsCount(1); // the torn down HUD no longer follows the level

	}

	// ---- branches of the HUD ----

	[Fact]
	public void LevelSettings_SwitchSoundThenExitEndsTheLevelFailed()
	{
		LevelScreen screen = OpenLevel(1);
		CloseStartWindow();
		bool soundWasOn = SettingsManager.IsSoundEnable();

		Click(Field<BaseButton>(screen, "settingsBtn"));
		LevelSettingsWindow window = UnityEngine.Object.FindObjectOfType<LevelSettingsWindow>();
		Field<Button>(Field<SwitchController>(window, "_soundSwitch"), "_button").onClick.Invoke();
		Assert.Equal(!soundWasOn, SettingsManager.IsSoundEnable());

		Field<Button>(window, "_exitButton").onClick.Invoke();
		Assert.True(EngineLoop.RunUntil(() => UnityEngine.Object.FindObjectOfType<LevelFailWindow>() != null, 600));
		Assert.Null(UnityEngine.Object.FindObjectOfType<LevelSettingsWindow>());
	}

	[Fact]
	public void BoostAlert_OkBuysForHardCoinsAClickOutsideAnswersNo()
	{
		LevelScreen screen = OpenLevel(1);
		CloseStartWindow();
		_main.player.ChangeHardForDebug(100, false);
		BoostLibItem boost = BoostLibrary.Instance.GetItem(4);
		var answers = new List<bool>();

		screen.ShowBoostAlert(boost, answers.Add);
		Field<Button>(screen.boostConfirm, "_okBtn").onClick.Invoke();
		screen.ShowBoostAlert(boost, answers.Add);
		Input.PressMouseButton(0, new Vector3(-500f, -500f));
		EngineLoop.RunFrame();
		Input.ReleaseMouseButton(0, new Vector3(-500f, -500f));

		Assert.Equal(new[] { true, false }, answers);
		Assert.Equal((100 - boost.Price.GetHard()).ToString(), Field<Text>(screen.GetHardPanel(), "countTF").text);
	}

	// ---- board views ----

	[Fact]
	public void CellElementViews_FollowTheirElementsAndAShovelBlowsTheTrash()
	{
		RegisterPrefab("trash_l1", typeof(Animator), typeof(SpriteRenderer));
		RegisterPrefab("trash_l2", typeof(Animator), typeof(SpriteRenderer));
		RegisterPool("IceCaviar2");
		LevelScreen screen = OpenLevel(5);
		CloseStartWindow();
		LevelData level = screen.Level;
		FieldView view = screen.GetFieldView();
		CellData trashCell = level.field.GetCell(6, 2);
		Dictionary<BaseCellElementData, ICellElementView> trashViews = view.GetCellView(trashCell).GetElementsViews();
		TrashCEV trash = Assert.IsType<TrashCEV>(trashViews[trashCell.GetElementData(typeof(TrashCED))]);
		Assert.IsType<TreasureCEV>(view.GetCellView(level.field.GetCell(6, 5)).GetElementsViews().Values.Single());
		Assert.IsType<GeneratorCEV>(view.GetCellView(level.field.GetCell(0, 0)).GetElementsViews().Values.Single());

		// The shovel digs the trash out at level 0: its shown layer is blown and its view leaves
		// the cell.
		Animator layer = Field<Animator>(trash, "_lAnim");
		level.field.effectsManager.Shovel();
		Assert.True(layer.IsTriggerSet("blow"));
		Assert.DoesNotContain(trash, trashViews.Values);
	}

	[Fact]
	public void ShellView_ShowsTheLevelsTheShellHasLeft()
	{
		RegisterPool("shellCrash1", "shell");
		RegisterPool("shellCrash2", "shell");
		RegisterPrefab("Chains", typeof(Animator));
		LevelScreen screen = OpenLevel(4);
		CloseStartWindow();
		CellData cell = screen.Level.field.GetCell(4, 3);
		ICellElementView shell = screen.GetFieldView().GetCellView(cell).GetElementsViews()[cell.GetElementData(typeof(ShellCED))];
		Assert.StartsWith("shellCrash2", Field<GameObject>(shell, "_baseAnim").name);

		cell.TakeHit(HitType.MATCH, cell.fixedBrick.color);

		Assert.StartsWith("shellCrash1", Field<GameObject>(shell, "_baseAnim").name);
	}

	[Fact]
	public void BrickView_FollowsHintColourAndSpecialTransform()
	{
		LevelScreen screen = OpenLevel(2);
		CloseStartWindow();
		LevelData level = screen.Level;
		Assert.True(EngineLoop.RunUntil(() => level.field.IsStable && level.timeLineManager.IsStable, 2000));
		BrickData brick = level.field.GetCell(4, 4).fixedBrick;
		BrickView view = screen.GetFieldView().GetBrickView(brick);

		brick.ShowHint(HintType.Blink);
		Assert.True(view.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("blink"));

		// A new colour shows the gem of that colour a moment later.
		ColorLibItem color = ColorLibrary.Instance.GetItem(brick.color.id % 5 + 1);
		brick.ChangeColor(color);
		RunFrames(20);
		Assert.Equal("brick_" + color.id, view.GetCurrentBrick().name.Replace("(Clone)", ""));

		// A brick made a line brick is drawn as one after the transform delay.
		((SimpleBrickState)brick.State).TransformToVerLine();
		RunFrames(40);
		Assert.IsType<LineBrickViewState>(Field<IBrickViewState>(view, "_state"));
		Assert.Equal("line_" + color.id, view.GetCurrentBrick().name.Replace("(Clone)", ""));
	}

	[Fact]
	public void SuperColorBombBuff_AreaMarkersGoWhenTheBuffEnds()
	{
		RegisterPrefab("powerVFX");
		RegisterPrefab("colorBombPowerVFX");
		RegisterPrefab("under_item_wave", typeof(ParticleSystem));
		LevelScreen screen = OpenLevel(2);
		CloseStartWindow();
		LevelData level = screen.Level;
		Assert.True(EngineLoop.RunUntil(() => level.field.IsStable && level.timeLineManager.IsStable, 2000));
		CellData cell = level.field.GetCell(4, 4);
		((SimpleBrickState)cell.fixedBrick.State).TransformToColorBomb();
		RunFrames(40);

		Assert.Equal(BoostLibrary.ID_SUPER_COLOR_BOMB_HIT, level.boostManager.TryShowCellBuff(cell).id);
		PowerAreaAnimation area = Field<PowerAreaAnimation>(screen.GetFieldView(), "_powerAreaAnim");
		Assert.True(Field<GameObject>(area, "_colorBombAnim1").activeSelf);
		level.boostManager.ClearSuperBoost();
		Assert.False(Field<GameObject>(area, "_colorBombAnim1").activeSelf);
		Assert.False(Field<GameObject>(area, "_colorBombAnim2").activeSelf);
	}

	[Fact]
	public void Shuffle_OverARunningOneEndsWithEveryBrickInPlace()
	{
		LevelScreen screen = OpenLevel(2);
		CloseStartWindow();
		LevelData level = screen.Level;
		Assert.True(EngineLoop.RunUntil(() => level.field.IsStable && level.timeLineManager.IsStable, 2000));

		level.field.effectsManager.Shuffle();
		RunFrames(5);
		level.field.effectsManager.Shuffle();
		RunFrames(120);

		BrickView[] bricks = UnityEngine.Object.FindObjectsOfType<BrickView>();
		Assert.Equal(level.field.brickList.Count, bricks.Length);
		Assert.All(bricks, b => Assert.Equal(Vector3.one, b.transform.Find("BrickLayer").localScale));
		Assert.All(bricks, b => Assert.True(b.GetComponent<Animator>().enabled));
	}

	// Each level step of the shipped library starts when its level is played and ends with
	// its move: the swap its cells allow, which makes the step's special brick, or the double tap
	// on the bomb of the super bomb step and the free alert's OK.
	[Theory]
	[InlineData(1, 2, 7, 3, 7, typeof(BombBrickState))]
	[InlineData(2, 2, 7, 3, 7, typeof(LineBrickState))]
	[InlineData(3, 5, 2, 4, 2, typeof(ColorBombBrickState))]
	[InlineData(4, 4, 6, 4, 6, typeof(BombBrickState))]
	public void LevelTutorial_StartsOnItsLevelAndEndsWithItsMove(int id, int row, int col, int toRow, int toCol, Type made)
	{
		SettingsLibrary.Instance.client.tutorialEnabled = true;
		new GameObject("Main Camera", typeof(Camera)).tag = "MainCamera";
		// The views of the trash of level 5 and of the buff's area.
		RegisterPrefab("trash_l1", typeof(Animator), typeof(SpriteRenderer));
		RegisterPrefab("trash_l2", typeof(Animator), typeof(SpriteRenderer));
		RegisterPool("IceCaviar2");
		RegisterPrefab("powerVFX");
		RegisterPrefab("colorBombPowerVFX");
		// The tutorial's art: the house tests' character, bubble and dimming, the cell cut-out and the
		// pointer.
		RegisterTutorialPrefabs();
		RegisterPrefab("UiMask_Rectangle", typeof(RectTransform));
		GameObject pointer = Prefab("Tutorial ui pointer", typeof(RectTransform), typeof(UiPointerController));
		Child(pointer, "arrow").AddComponent<RectTransform>();
		EngineLoop.RegisterResource("Tutorial ui pointer", pointer);
		LevelScreen screen = OpenLevel(TutorialLibrary.Instance.GetItem(id).level);
		Field<Text>(screen.boostConfirm, "_price").gameObject.AddComponent<ContentSizeFitter>();
		CloseStartWindow();
		LevelData level = screen.Level;
		Assert.True(EngineLoop.RunUntil(() => level.field.IsStable && level.timeLineManager.IsStable, 2000));
		TutorialManager tutorial = TutorialManager.Instance;
		Assert.True(tutorial.IsStepShowing);

		CellData target = level.field.GetCell(toRow, toCol);
		IBrickState state = target.fixedBrick.State;
		Action onSwap = () => state = target.fixedBrick.State;
		EndTurnManager.OnSwapMade += onSwap;
		for (int tap = 0; tap < (id == 4 ? 2 : 1); tap++)
		{
			Swipe(screen.GetFieldHitArea(), row, col, toRow, toCol);
		}
		if (id == 4)
		{
			Assert.True(tutorial.IsStepShowing);
			screen.boostConfirm.OkBtn.onClick.Invoke();
		}

		Assert.True(EngineLoop.RunUntil(() => !tutorial.IsStepShowing, 2000));
		EndTurnManager.OnSwapMade -= onSwap;
		Assert.IsType(made, state);
	}

	// ---- level screen ----

	private LevelScreen OpenLevel(int id)
	{
		CreateWindowsUI(_main);
		RegisterWindow<LevelStartWindow>("LevelStartWindow", w => SetField(w, "_starPrefab", Build<LevelStarWindowItem>("star", true)));
		RegisterWindow<LevelSettingsWindow>("LevelSettingsWindow");
		RegisterWindow<LevelCompleteWindow>("LevelCompleteWindow", w => SetField(w, "_starPrefab", Build<LevelStarWindowItem>("star", true)));
		RegisterWindow<LevelFailWindow>("LevelFailWindow");
		RegisterPoolPrefabs();
		RegisterPrefab("BrickHighlighter");
		RegisterPrefab("additive", typeof(Animator), typeof(SpriteRenderer));
		RegisterPrefab("generator");

		Build<ConditionGFX>("ConditionGFX", false, g =>
		{
			SetField(g, "_colors", Enumerable.Range(1, 6).Select(i => new Sprite()).ToArray());
			SetField(g, "_gemsEffectPrefabs", Enumerable.Range(1, 6).Select(i => Prefab("gem_effect_" + i)).ToArray());
			SetField(g, "_mechanicsEffectPrefabs", new[] { "paint_drop_count", "shellCount", "IceCount", "track_arrow_count" }
				.Select(n => Prefab(n, typeof(Animator), typeof(AnimatorStateEvent))).ToArray());
			g.conditionBubblePrefab = Prefab("bubble", typeof(Image));
		});
		new GameObject("ConditionBubble").AddComponent<ConditionBubble>();

		FieldView view = Build<FieldView>("FieldView", false);
		Build<FieldBGView>("FieldBGView", false, bg =>
		{
			foreach (string name in new[] { "_cellBgOdd", "_cellBgEven", "_line", "_cornerIn", "_cornerOut" })
			{
				SetField(bg, name, Prefab(name, typeof(SpriteRenderer)));
			}
		});
		var hitArea = new GameObject("HitArea");
		hitArea.AddComponent<BoxCollider2D>();
		hitArea.AddComponent<FieldViewHitArea>();

		LevelScreen.levelId = id;
		LevelScreen screen = Build<LevelScreen>("LevelScreen", false, s =>
		{
			SetField(s, "_brickSoftAnimPrefab", SoftFlightPrefab());
			LevelProgressPanel progress = Field<LevelProgressPanel>(s, "_levelProgressPanel");
			SetField(progress, "_softFlightAnimPrefab", SoftFlightPrefab());
			GameObject item = Prefab("ConditionPanelItem");
			item.AddComponent<RectTransform>();
			FillFields(item.AddComponent<ConditionPanelItem>());
			SetField(progress, "conditionPanelItemPrefab", item);
		});
		RunFrames(3);
		return screen;
	}

	/// <summary>
	/// A move of colour 1 (the goal of level 1) if the board offers one, swiped on the hit area as a finger would, played until the
	/// board is still.
	/// </summary>
	private static void PlayMove(LevelScreen screen)
	{
		LevelData level = screen.Level;
		Assert.True(EngineLoop.RunUntil(() => level.field.IsStable && level.timeLineManager.IsStable, 2000));
		List<MoveData> moves = level.field.swapManager.swapSearchManager.AvailableMoves;
		MoveData move = moves.FirstOrDefault(m => m.cells.Count(c => c != null && c.fixedBrick != null && c.fixedBrick.color != null && c.fixedBrick.color.id == 1) >= 2) ?? moves[0];
		Swipe(screen.GetFieldHitArea(), move.primarySwapCell.row, move.primarySwapCell.col, move.secondarySwapCell.row, move.secondarySwapCell.col);
		RunFrames(5);
		Assert.True(EngineLoop.RunUntil(() => level.field.IsStable && level.timeLineManager.IsStable, 2000));
		RunFrames(90);
	}

	/// <summary>
	/// A tap on a BaseButton: the Button it made is clicked.
	/// </summary>
	private static void Click(BaseButton button)
	{
		button.GetComponent<Button>().onClick.Invoke();
		RunFrames(2);
	}

	private static void CloseStartWindow()
	{
		LevelStartWindow window = UnityEngine.Object.FindObjectOfType<LevelStartWindow>();
		Field<Button>(window, "_playBtn").onClick.Invoke();
		RunFrames(3);
	}

	/// <summary>
	/// The pooled prefabs (Resources "Pool") with the children the view states look up.
	/// </summary>
	private static void RegisterPoolPrefabs()
	{
		GameObject brickView = Prefab("brick_view", typeof(Animator));
		BrickView component = brickView.AddComponent<BrickView>();
		component.brickLayer = Child(brickView, "BrickLayer");
		component.brickElementLayer = Child(brickView, "BrickElementLayer");
		EngineLoop.RegisterResource("Pool/brick_view", brickView);
		for (int color = 1; color <= 6; color++)
		{
			RegisterPool("brick_" + color, "gem/sprite", "blow");
			RegisterPool("bomb_" + color, "bomb", "bomb_shell_anim", "splash");
			RegisterPool("line_" + color, "body/front", "body/back", "body/vfx/gem_polosat_form_fr_vfx 1", "splash");
		}
		RegisterPool("color_bomb", "gem", "blow", "shine");
		foreach (string name in new[] { "specialBrickVFX", "fail move_v", "fail move_h", "small_bomb_blow", "striped_anim_h", "striped_anim_v", "hamster_star", "hamster_line", "DonatBomb" })
		{
			RegisterPool(name);
		}
		GameObject superLine = Prefab("super_striped");
		FillFields(superLine.AddComponent<SuperStrippedView>());
		EngineLoop.RegisterResource("Pool/super_striped", Painted(superLine));

		// The effects of special bricks and combos a played board may make.
		RegisterPrefab("color_bomb_hit", typeof(MeshRenderer));
		RegisterPrefab("color_bomb_gem_glow", typeof(ParticleSystemRenderer));
		RegisterPrefab("color_bomb_combo");
		RegisterPrefab("vfx_items_super_hit");
	}

	private static void RegisterPool(string name, params string[] children)
	{
		GameObject prefab = Prefab(name, typeof(Animator));
		foreach (string path in children)
		{
			Transform parent = prefab.transform;
			foreach (string part in path.Split('/'))
			{
				parent = parent.Find(part) ?? Child(parent.gameObject, part).transform;
			}
			parent.gameObject.AddComponent<SpriteRenderer>();
		}
		EngineLoop.RegisterResource("Pool/" + name, Painted(prefab));
	}

	private static GameObject SoftFlightPrefab()
	{
		GameObject prefab = Prefab("SoftFlight", typeof(RectTransform), typeof(Animator), typeof(AnimatorStateEvent));
		SoftFlightAnimation flight = prefab.AddComponent<SoftFlightAnimation>();
		prefab.GetComponent<AnimatorStateEvent>().animator = prefab.GetComponent<Animator>();
		SetField(flight, "_animator", prefab.GetComponent<Animator>());
		SetField(flight, "_animatorListener", prefab.GetComponent<AnimatorStateEvent>());
		SetField(flight, "_display", Child(prefab, "display"));
		SetField(flight, "_particle", Child(prefab, "particle"));
		return prefab;
	}

	// ---- objects ----

	private static void RegisterPrefab(string path, params Type[] components)
	{
		EngineLoop.RegisterResource(path, Painted(Prefab(path, components)));
	}

	/// <summary>
	/// Gives the prefab's renderers a material, as the art has.
	/// </summary>
	private static GameObject Painted(GameObject prefab)
	{
		foreach (Renderer renderer in prefab.GetComponentsInChildren<Renderer>(true))
		{
			renderer.sharedMaterial = new Material(Shader.Find("Sprites/Default"));
		}
		return prefab;
	}

	private static GameObject Prefab(string name, params Type[] components)
	{
		GameObject prefab = EngineLoop.CreatePrefab(name);
		foreach (Type type in components)
		{
			prefab.AddComponent(type);
		}
		return prefab;
	}

	/// <summary>
	/// A scene object (or a prefab) with the component and its component fields filled; a scene
	/// object's parts are objects of their own, woken before it.
	/// </summary>
	private static T Build<T>(string name, bool prefab, Action<T> setUp = null) where T : Component
	{
		GameObject go = prefab ? EngineLoop.CreatePrefab(name) : new GameObject(name);
		go.SetActive(false);
		go.AddComponent<RectTransform>();
		T component = go.AddComponent<T>();
		GameObject parts = prefab ? go : new GameObject(name + " parts");
		parts.SetActive(false);
		FillFields(component, parts.transform);
		setUp?.Invoke(component);
		parts.SetActive(true);
		go.SetActive(true);
		return component;
	}
}

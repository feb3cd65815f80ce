/*
 * Every test builds its world from nothing. NewPlayer resets the static engine state, gives the
 * test its own prefs file, points Main at a closed loopback address, loads the library and wires a
 * Main with a fresh PlayerModel, so it must be the first call in each test. Each test then creates
 * only the GameObjects its components read and fills their private fields through SetField. Time
 * moves only through EngineLoop.RunFrame or RunUntil, and input comes from Input.Press/Release
 * calls or direct SendMessage and onClick invocations. Assertions read the player's data, the
 * singletons' flags and where objects sit in the hierarchy.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestSupport;

namespace Game.Tests
{
    /// <summary>
    /// House editor, design finishing, camera and dialogue helpers, tutorials: the logic under the
    /// editor's screens, on the shipped library with a fresh player (no scene or prefab needed).
    /// </summary>
    [Collection("Engine")]
    public class HouseTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test and disposes it afterwards, so this runs after
        /// every test; File.Delete does nothing if the file was never written.
        /// </summary>
        public void Dispose()
        {
            // The prefs file each test's NewPlayer made.
            File.Delete(EngineLoop.PlayerPrefsFile);
        }

        /// <summary>
        /// The steps run in order. EngineLoop.Reset comes first so no object or static from an
        /// earlier test survives. The prefs path and Main.initialUrl are set before the library
        /// loads and before PlayerModel is constructed, so both are already in place when those
        /// run. The soft argument is the starting soft currency, and the returned model is the one
        /// stored in Main.player.
        /// </summary>
        private static PlayerModel NewPlayer(int soft)
        {
            EngineLoop.Reset();
            // A new Guid per call gives each test its own prefs file, so nothing saved in one test
            // is read by the next.
            EngineLoop.PlayerPrefsFile = Path.Combine(Path.GetTempPath(), "house-tests-" + Guid.NewGuid() + ".json");
            // The player syncs (CoreSync): not towards the game's own address.
            Main.initialUrl = ClosedLoopbackUrl();
            LoadLibrary();

            Main main = new GameObject("Main").AddComponent<Main>();
            main.player = new PlayerModel();
            main.player.currentData.currency.soft = soft;
            main.newPlayer = new _GarmeRel.Scripts.Player.Player(main.player);
            return main.player;
        }

        /// <summary>
        /// The collider is passed as the argument of OnTriggerEnter (through SendMessage), so the
        /// view sees a touch on a volume with this tag. The name is also the tag.
        /// </summary>
        private static Collider Tagged(string tag)
        {
            var go = new GameObject(tag, typeof(Collider));
            go.tag = tag;
            return go.GetComponent<Collider>();
        }

        // The house steps pass in their order and each brings its part of the HUD.
        [Fact]
        public void HouseTutorialStepsPassInOrderAndUnlockTheHud()
        {
            PlayerModel player = NewPlayer(0);
            TutorialManager tutorial = TutorialManager.Instance;

            Assert.True(tutorial.CanShowSoftPanel());
            Assert.False(tutorial.CanShowMarketButton());
            // Saved before BuildPanelTutorial has passed, this step is not recorded: the completed
            // count stays 0, and ContinuePlayTutorial appears only once in the final list, after
            // BuildPanelTutorial.
            tutorial.SaveStep(new ContinuePlayTutorial(1));
            Assert.Equal(0, player.GetCompletedTutorCount());

            tutorial.SaveStep(new BuildPanelTutorial(1));
            Assert.True(tutorial.CanShowMarketButton());
            Assert.True(tutorial.CanShowTaskButton());
            Assert.False(tutorial.CanShowCameraButton());

            tutorial.SaveStep(new ContinuePlayTutorial(1));
            Assert.True(tutorial.CanShowCameraButton());
            // This is the only call between the second ContinuePlayTutorial save and the
            // CameraViewTutorial save, so the CameraButtonTutorial entry in the final list comes
            // from it.
            tutorial.CameraModeVisited();
            tutorial.SaveStep(new CameraViewTutorial(1));
            Assert.False(tutorial.CanShowInstadesignButton());
            tutorial.SaveStep(new DesignEndButtonTutorial(1));
            Assert.True(tutorial.CanShowInstadesignButton());

            // Before the Instadesign step the battle step is not kept and the battle button stays
            // hidden. After TryStartInstadesignTutor records Instadesign, the same call records
            // BattleButtonTutorial.
            tutorial.SaveBattleStep();
            Assert.False(tutorial.CanShowBattleButton());
            tutorial.TryStartInstadesignTutor();
            tutorial.SaveBattleStep();
            Assert.True(tutorial.CanShowBattleButton());

            // The list is in the order the steps were recorded, and the two refused saves leave no
            // entries.
            Assert.Equal(new[] { "BuildPanelTutorial", "ContinuePlayTutorial", "CameraButtonTutorial", "CameraViewTutorial",
                "DesignEndButtonTutorial", "Instadesign", "BattleButtonTutorial" }, player.currentData.passedTutors);
        }

        // In the editor's main view the play step raises the play button, lets only it be
        // pressed, and on its click saves itself, hides its tooltip and puts the button back.
        [Fact]
        public void PlayStepRaisesThePlayButtonUntilItIsPressed()
        {
            PlayerModel player = NewPlayer(0);
            // The player starts with BuildPanelTutorial passed and one placed decor. The count of
            // 2 after the click means the play step adds exactly one passed tutor.
            player.SaveTutor("BuildPanelTutorial");
            player.GetHouse().decorList.Add(new PlayerData.House.Decor { id = 1 });
            RegisterTutorialPrefabs();
            new GameObject("Windows").AddComponent<WindowsManager>();
            // The MainUI-tagged canvas is where the raised play button goes. The Hud child is its
            // usual parent and is checked again at the end.
            var canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            canvas.tag = "MainUI";
            var hud = new GameObject("Hud", typeof(RectTransform)).transform;
            hud.SetParent(canvas.transform, false);

            var guiObject = new GameObject("BuildSceneGUI");
            // The GUI object stays inactive, so Unity-style deferred Awake and OnEnable never run
            // for BuildSceneGUI here; only its fields are used.
            guiObject.SetActive(false);
            UI.BuildSceneGUI gui = guiObject.AddComponent<UI.BuildSceneGUI>();
            gui.buildPanel = new GameObject("Shop", typeof(RectTransform)).AddComponent<UI.BuildPanel>();
            var playObject = new GameObject("Play", typeof(RectTransform));
            // PlayButton is added while its object is inactive, and contentAnimator is set before
            // SetActive(true), so the field is already filled when Awake and OnEnable run.
            playObject.SetActive(false);
            playObject.transform.SetParent(hud, false);
            PlayButton play = playObject.AddComponent<PlayButton>();
            SetField(play, "contentAnimator", playObject.AddComponent<Animator>());
            playObject.SetActive(true);
            SetField(gui, "playBtn", play);
            new HouseEditorSceneManager(gui);

            TutorialManager tutorial = TutorialManager.Instance;
            tutorial.OnHouseEditorGuiInitDone();
            tutorial.TryStartHouseEditorSceneTutor();
            var restriction = _GarmeRel.Scripts.Tutorial.TutorialUILockController.Instance;
            Assert.True(tutorial.IsStepShowing);
            Assert.Same(canvas.transform, play.transform.parent);
            Assert.True(restriction.IsRestrictModeEnabled && restriction.IsRestrictedButton(play));

            EngineLoop.RunFrame();
            play.GetComponent<Button>().onClick.Invoke();
            Assert.Equal(2, player.GetCompletedTutorCount());
            EngineLoop.RunFrame();
            // The arrow and bubble animators are pushed into the "empty" state; the step is then
            // expected to stop showing within the 120-frame bound.
            foreach (GreenCurvedArrow part in UnityEngine.Object.FindObjectsOfType<GreenCurvedArrow>())
            {
                part.GetComponent<Animator>().Play("empty");
            }
            foreach (TutorialBubble part in UnityEngine.Object.FindObjectsOfType<TutorialBubble>())
            {
                part.GetComponent<Animator>().Play("empty");
            }
            // RunUntil returns false when the bound runs out, which fails the assertion instead of
            // letting the loop go on.
            Assert.True(EngineLoop.RunUntil(() => !tutorial.IsStepShowing, 120));
            Assert.Same(hud, play.transform.parent);
            // The click reaches the game after the button's delay and lifts the lock.
            Assert.True(EngineLoop.RunUntil(() => !restriction.IsRestrictModeEnabled, 60));
            Assert.False(tutorial.IsStepShowing);

            // Cleanup for later tests: the editor GUI close is reported and Hider's private static
            // _instance is nulled by reflection, so the next test does not start with this test's
            // value.
            tutorial.OnHouseEditorGuiClose();
            typeof(Hider).GetField("_instance", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
        }

        [Fact]
        public void LevelTryIsDoneAtOnceWithoutAStepAndTutorialsCanBeOff()
        {
            NewPlayer(0);
            TutorialManager tutorial = TutorialManager.Instance;
            int tries = 0;
            Action onTry = () => tries++;
            // tries counts OnTutorialTryDone raises. The handler is removed before the asserts, so
            // only the two calls below are counted.
            tutorial.OnTutorialTryDone += onTry;

            // Level 2 is tried with tutorials still enabled, and level 1 after switching them off.
            // Both are expected to raise the event without showing a step.
            tutorial.TryStartLevelTutor(2);
            // This changes the loaded SettingsLibrary. With tutorials off, the market and battle
            // buttons count as shown although no tutor step has passed.
            SettingsLibrary.Instance.client.tutorialEnabled = false;
            tutorial.TryStartLevelTutor(1);
            tutorial.OnTutorialTryDone -= onTry;

            Assert.Equal(2, tries);
            Assert.False(tutorial.IsStepShowing);
            Assert.True(tutorial.CanShowMarketButton());
            Assert.True(tutorial.CanShowBattleButton());
        }

        // A shop item is placed (valid in the room, not in a wall), turned, bought and sold.
        [Fact]
        public void DecorItemIsPlacedTurnedBoughtAndSold()
        {
            // 10 soft are enough for the sofa; the asserts below check 10 minus its price, then 10
            // again.
            PlayerModel player = NewPlayer(10);
            DecorLibItem sofa = DecorLibrary.Instance.GetItem(1);
            WorldView world = new GameObject("World").AddComponent<WorldView>();
            var item = new GameObject("sofa", typeof(Collider));
            DecorItemView view = item.AddComponent<DecorItemView>();
            view.Init(sofa, world);
            view.StartIntersectionTracking();

            // Entering a room-tagged trigger, then moving to (2, 0, 3) and turning to 24, then
            // FixateCurrentPlacement, stores this as the valid placement.
            item.SendMessage("OnTriggerEnter", Tagged("room"));
            view.transform.localPosition = new Vector3(2f, 0f, 3f);
            view.SetTargetRotation(24);
            view.FixateCurrentPlacement();
            Assert.True(view.TestHasValidIntersections());

            // Touching a wall and moving to (9, 0, 9) at 48 makes the placement invalid.
            // RestoreValidPlacement brings back the fixed one, as the saved 2, 3, 24 below show.
            item.SendMessage("OnTriggerEnter", Tagged("wall"));
            view.transform.localPosition = new Vector3(9f, 0f, 9f);
            view.SetTargetRotation(48);
            Assert.False(view.TestHasValidIntersections());
            view.RestoreValidPlacement();

            // The purchase records the view's x, z and y rotation, read after the restore.
            view.data = player.PurchaseNewHouseDecorItem(sofa, view.GetPosX(), view.GetPosZ(), view.GetRotY());
            Assert.Equal(10 - sofa.GetSoftPrice(), player.Soft);
            PlayerData.House.Decor placed = player.GetHouse().decorList.Single();
            // The three saved values are packed into a Vector3 only to compare them in one assert.
            // Assert.Equal uses Equals, which compares each component exactly, unlike the tolerant
            // ==.
            Assert.Equal(new Vector3(2f, 3f, 24f), new Vector3(placed.posX, placed.posZ, placed.rotY));

            // Selling gives back the whole price: soft returns to 10 and the house list is empty.
            player.SellHouseDecorItem(view.data, sofa);
            Assert.Equal(10, player.Soft);
            Assert.Empty(player.GetHouse().decorList);
        }

        [Fact]
        public void ShopListsACategoryCheapestFirst()
        {
            NewPlayer(0);
            var go = new GameObject("BuildPanel", typeof(RectTransform));
            var list = new GameObject("List", typeof(RectTransform));
            // The list object is inactive while LoopVerticalScrollRect is added and its content is
            // set, and is activated only after, so the component starts with content present.
            list.SetActive(false);
            var scroll = list.AddComponent<LoopVerticalScrollRect>();
            scroll.content = new GameObject("Content", typeof(RectTransform)).GetComponent<RectTransform>();
            list.SetActive(true);
            UI.BuildPanel panel = go.AddComponent<UI.BuildPanel>();
            SetField(panel, "_scroll", scroll);
            panel.Load(null);

            panel.Open();
            // With no category the panel lists every shipped decor ordered by price, which is why
            // the ids are not in id order.
            Assert.Equal(new[] { 3, 5, 1, 6, 7, 4, 2 }, panel.FilteredDecors.Select(decor => decor.id));
            panel.Open(DecorCategoryLibrary.Instance.GetItem(1));
            // Category 1 holds decors 1 and 2, and the scroll's totalCount follows the filtered
            // count, 2.
            Assert.Equal(new[] { 1, 2 }, panel.FilteredDecors.Select(decor => decor.id));
            Assert.Equal(2, scroll.totalCount);

            panel.Close();
            Assert.False(panel.IsOpened);
        }

        // The house goals are met by buying decor; finishing pays the house drop and moves
        // the player to the next house.
        [Fact]
        public void FinishingTheHousePaysItsDropAndStartsTheNextHouse()
        {
            // 40 soft covers decors 1, 2 and 3, bought below at position (1, 1) with rotation 0.
            PlayerModel player = NewPlayer(40);
            var progress = new HouseProgressController();
            Main.Instance.houseProgressController = progress;
            progress.Init();
            // IsAllSoftEarned is expected true from the start, with the house goals not yet met.
            Assert.True(progress.IsAllSoftEarned);
            Assert.False(progress.IsHouseComplete);

            foreach (int id in new[] { 1, 2, 3 })
            {
                player.PurchaseNewHouseDecorItem(DecorLibrary.Instance.GetItem(id), 1f, 1f, 0);
            }
            Assert.True(progress.IsHouseComplete);

            int hard = player.Hard;
            // House 1's drops are applied before OnHouseCompleted moves the player on. The asserts
            // expect them to add 20 hard.
            player.ApplyDrops(HouseLibrary.Instance.GetItem(1).Drops, true);
            player.OnHouseCompleted();
            // LoadCurrentHouse makes the progress controller read house 2, whose goals are not met
            // and whose decor list is empty.
            progress.LoadCurrentHouse();

            Assert.Equal(hard + 20, player.Hard);
            Assert.Equal(2, player.GetHouse().id);
            Assert.Empty(player.GetHouse().decorList);
            Assert.False(progress.IsHouseComplete);
        }

        // The start view is the centre of the house's camera limits at the middle angle.
        [Fact]
        public void StartCameraViewIsTheMiddleOfTheHouseLimits()
        {
            NewPlayer(0);
            HouseLibItem.CameraLimiters limits = HouseLibrary.Instance.GetItem(1).camera;

            // Height 7 is passed in and the expected start position has y equal to 7. The FOV must
            // lie between the house's minimum and maximum angle.
            RenderManager.CameraSettings start = RenderManager.CameraSettings.FromCameraLimiters(limits, 7f, Quaternion.identity);

            Assert.InRange(start.FOV, limits.min.angle, limits.max.angle);
            Assert.Equal(new Vector3(10f, 7f, 10f), start.position);
        }

        // A horizontal swipe over the photo view turns to the next or previous camera,
        // within the cameras there are; a short move does nothing.
        [Fact]
        public void PhotoViewSwipesThroughTheCameras()
        {
            NewPlayer(0);
            var go = new GameObject("Pager", typeof(RectTransform));
            SwipePager pager = go.AddComponent<SwipePager>();
            SetField(pager, "_hBox", go.GetComponent<RectTransform>());
            SetField(pager, "_pointPrefab", new GameObject("Point", typeof(RectTransform)).AddComponent<Image>());
            var pages = new List<int>();
            pager.OnSwipeToPage += pages.Add;
            // Three cameras are given, so the pages run 0 to 2 and _hBox is expected to get one
            // point per camera, 3 children.
            pager.UpdateCamerasCount(3);
            pager.Show();

            // Each value is one press and release 540 + dx apart. Traced from page 0: -500 goes to
            // 1, -500 to 2, a third -500 is at the last camera and raises nothing, 20 is too
            // short, and +500 goes back to 1, giving [1, 2, 1].
            foreach (float dx in new[] { -500f, -500f, -500f, 20f, 500f })
            {
                var press = new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(540f, 900f) };
                pager.OnPointerDown(press);
                pager.OnPointerUp(new UnityEngine.EventSystems.PointerEventData(null) { position = new Vector2(540f + dx, 900f) });
            }

            Assert.Equal(new[] { 1, 2, 1 }, pages);
            Assert.Equal(3, pager.HBox.childCount);
        }

        // Opening the plan of house 1 the first time runs its dialogue, left and right
        // bubbles by turns, a tap moving it on once the bubble is shown; then it counts as shown.
        [Fact]
        public void DesignPlanDialogueRunsReplicaByReplica()
        {
            PlayerModel player = NewPlayer(0);
            // The "DialogueBubble" resource is what the window instantiates for each speaker.
            EngineLoop.RegisterResource("DialogueBubble", BubblePrefab());
            new GameObject("Windows").AddComponent<WindowsManager>();
            Main.Instance.houseImageController = new HouseImageController();
            HelperController helper = Main.Instance.helperController = new HelperController();
            helper.Init();
            var parent = new GameObject("People", typeof(RectTransform)).transform;
            DesignGoalsWindow window = new GameObject("DesignGoalsWindow", typeof(RectTransform)).AddComponent<DesignGoalsWindow>();
            // Every field the window reads gets a Text placeholder, even the goal item prefab.
            foreach (string field in new[] { "_title", "_subTitle", "_starGoal", "_goalItemPrefab" })
            {
                SetField(window, field, new GameObject(field, typeof(RectTransform)).AddComponent<Text>());
            }
            SetField(window, "_goalsContainer", new GameObject("Goals", typeof(RectTransform)).GetComponent<RectTransform>());
            SetField(window, "_closeBtn", new GameObject("Close", typeof(RectTransform)).AddComponent<BaseButton>());
            SetField(window, "_peopleContainer", parent);

            // The (object) cast picks the Load overload that takes an object.
            window.Load((object)null);
            EngineLoop.RunFrame();
            // After one frame the People container holds two bubbles: child 0 for the left speaker
            // and child 1 for the right.
            GameObject left = parent.GetChild(0).gameObject, right = parent.GetChild(1).gameObject;
            Assert.Equal("Anna", left.transform.Find("header").GetComponent<Text>().text);

            // Each replica is passed as idle, tap, hidden. The dialogue is still due after the
            // first replica and counts as shown only after the last.
            Animate(left, "idle");
            Tap();
            Animate(left, "hidden");
            Assert.Equal("Max", right.transform.Find("header").GetComponent<Text>().text);
            Assert.True(player.NeedShowDialogueForCurrentHouse);

            Animate(right, "idle");
            Tap();
            Animate(right, "hidden");
            Assert.False(player.NeedShowDialogueForCurrentHouse);
        }

        /// <summary>
        /// Forces the bubble's Animator into a state, then runs one frame so code watching that
        /// state can react before the next step.
        /// </summary>
        private static void Animate(GameObject bubble, string state)
        {
            bubble.GetComponent<Animator>().Play(state);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Press and release fall on separate frames, so code that polls Input each frame sees the
        /// button go down and then come up.
        /// </summary>
        private static void Tap()
        {
            Input.PressMouseButton(0, Vector3.zero);
            EngineLoop.RunFrame();
            Input.ReleaseMouseButton(0, Vector3.zero);
            EngineLoop.RunFrame();
        }

        /// <summary>
        /// Builds the bubble prefab with the parts the asserts use. The child named "header" is
        /// found by name, AnimatorStateEvent watches the same Animator the bubble uses, and the
        /// private _header, _text and _bubbleBackground fields point at the children.
        /// </summary>
        private static GameObject BubblePrefab()
        {
            var go = new GameObject("DialogueBubble", typeof(RectTransform));
            Animator animator = go.AddComponent<Animator>();
            go.AddComponent<AnimatorStateEvent>().animator = animator;
            DialogueBubble bubble = go.AddComponent<DialogueBubble>();
            SetField(bubble, "_animator", animator);
            foreach (string child in new[] { "header", "text", "background" })
            {
                var part = new GameObject(child, typeof(RectTransform));
                part.transform.SetParent(go.transform, false);
                if (child == "background")
                {
                    SetField(bubble, "_bubbleBackground", part.GetComponent<RectTransform>());
                }
                else
                {
                    // The children "header" and "text" fill the private fields _header and _text.
                    SetField(bubble, "_" + child, part.AddComponent<Text>());
                }
            }
            return go;
        }

        [Fact]
        public void TutorialAndDialogueTextsFollowALibraryReload()
        {
            NewPlayer(0);
            Assert.NotNull(TutorialLibrary.Instance.GetItemByLevelID(1));
            Assert.NotNull(DialogueLibrary.Instance.GetItemByHouseID(1));

            // If either phrase were missing from the file, Replace would leave the text unchanged
            // and the StartsWith asserts below would fail.
            string json = File.ReadAllText(Path.Combine(StreamingAssets(), "Library_en.txt"))
                .Replace("Line up four bricks", "Four in a row").Replace("This cottage needs", "The cottage wants");
            // LibraryData.Clear runs before Init on the edited JSON, so the tutorial and dialogue
            // libraries then return the edited texts.
            LibraryData.Clear();
            _GarmeRel.Scripts.Tools.JsonUtility.FromJson<LibraryData>(json).Init();

            Assert.StartsWith("Four in a row", TutorialLibrary.Instance.GetItemByLevelID(1).text);
            Assert.StartsWith("The cottage wants", DialogueLibrary.Instance.GetItemByHouseID(1).replica[0].text);
        }

        // Helpers: the back key goes to the newest listener only.
        [Fact]
        public void BackKeyGoesToTheNewestListenerOnly()
        {
            NewPlayer(0);
            var input = new GlobalInputController();
            input.Init();
            var calls = new List<string>();
            Action shop = () => calls.Add("shop"), edit = () => calls.Add("edit");
            input.AddBackCommandListener(shop);
            input.AddBackCommandListener(edit);

            // With both listeners added, the first Escape reaches only the newest one, edit.
            Input.PressKey(KeyCode.Escape);
            EngineLoop.RunFrame();
            Input.ReleaseKey(KeyCode.Escape);
            // Escape is released and edit removed without a frame between. The second press, in
            // its own frame, then reaches shop, giving ["edit", "shop"].
            input.RemoveBackCommandListener(edit);
            Input.PressKey(KeyCode.Escape);
            EngineLoop.RunFrame();

            Assert.Equal(new[] { "edit", "shop" }, calls);
        }
    }
}

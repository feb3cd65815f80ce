/*
 * Drives the heads-up interface of the house-building scene: it wires the buttons, panels and
 * currency counters to the player model, and routes clicks either to the house editor scene
 * manager or to the windows manager. Start must run before Init, because Init reads the player
 * model that Start caches. Init loads every panel, subscribes to input and model events, then
 * checks the internet connection. That check starts a chain of start-up windows: an optional
 * connection alert, an optional compensation-drops window, then a house-specific window. The chain
 * ends in OnLoadWindowsDone, which lifts the interaction lock set in Start. Close hides the UI and
 * removes the handlers, and level or scene loads are attached to OnClose before Close is called.
 */
using System;
using _GarmeRel.Scripts;
using DG.Tweening;
using Garmerel.Native.Crossplatform;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UI
{
    public class BuildSceneGUI : BaseSceneGUI
    {
        /// <summary>
        /// Raised once the internet check in Init returns, whether it passed or failed, and before
        /// any start-up window is shown.
        /// </summary>
        public event Action OnInitDone;
        
        [SerializeField]
        public Canvas canvas;
        
        [SerializeField]
        public BuildPanel buildPanel;
        [SerializeField]
        public ConfirmBuildPanel confirmBuildPanel;
        
        [SerializeField]
        private PlayButton playBtn;
        [SerializeField]
        private BaseButton buildPanelOpenBtn;
        [SerializeField]
        private BaseButton settingsBtn;

        [SerializeField]
        private GoalsPanel goalsPanel;
        [SerializeField]
        private BaseButton instadesignBtn;
        [SerializeField]
        private PlayerPanel playerPanel;
        
        [SerializeField]
        private BattlePanel battlePanel;
        [SerializeField]
        private SoftPanel softPanel;
        [SerializeField]
        private ActionPanel actionPanel;

        [SerializeField]
        private WorldView world;
        /// <summary>
        /// Copied from the serialized world field in Start, so it reads null until Start has run.
        /// </summary>
        public WorldView World { get; private set; }
        [SerializeField]
        private BaseButton changeCameraBtn;

        [SerializeField]
        private HardPanel hardPanel;
        
        [SerializeField]
        private BaseRoundButton _backBtn;

        [SerializeField]
        private SoftFlightAnimation softFlightAnim;
        [SerializeField]
        private SoftFlightAnimation _hardFlightAnim;
        
        /// <summary>
        /// The curve offset is passed with decor purchase and sale flights between the soft panel
        /// star and the goals star.
        /// </summary>
        private static readonly Vector3 SOFT_FLIGHT_CURVE_OFFSET = new Vector3(300f, 0f, 0f);
        /// <summary>
        /// Used by both the level-win soft flight and the battle-win hard flight, together with the
        /// one-second duration below.
        /// </summary>
        private static readonly Vector3 SOFT_FLIGHT_LEVEL_WIN_CURVE_OFFSET = new Vector3(-200f, -200f, 0f);
        private static readonly float SOFT_FLIGHT_LEVEL_WIN_ANIM_DURATION = 1f;

        [SerializeField] 
        private GameObject _loadingFX;

        [SerializeField]
        private SwipePager _swipePager;
        public SwipePager Pager
        {
            get { return _swipePager; }
        }

        /// <summary>
        /// Set to true only in OnLoadWindowsDone, once the whole start-up window chain has
        /// finished.
        /// </summary>
        public bool startWindowsShown;
        /// <summary>
        /// Invoked at the same point that startWindowsShown becomes true, and only if a handler is
        /// attached.
        /// </summary>
        public Action OnStartWindowsShown;

        /// <summary>
        /// The first instance to wake keeps this reference, and any later instance destroys its own
        /// game object.
        /// </summary>
        public static BuildSceneGUI Instance { get; private set; }

        [SerializeField]
        public Canvas windowsCanvas;

        [Header("Battle")]
        [SerializeField]
        private GameObject battleWindowPrefab;
        /// <summary>
        /// The battle window is created once in Start under windowsCanvas and reused:
        /// OpenBattleWindow activates it and OnBattleWindowClosed deactivates it.
        /// </summary>
        private GameObject _battleWindowObject;
        private BattleScreen _battleWindow;
        
        private const int FIRST_HOUSE_ID = 1;
        
        /// <summary>
        /// Stays null when the library has no entry for the player's current house; the click
        /// handlers and TryShowWindowsOnLoad then show the no-content board alert instead of
        /// acting.
        /// </summary>
        private HouseLibItem _houseLib;
        private HouseEditorSceneManager _sceneManager;
        private MainSettingsWindow _settingsWindow;
        private BoardAlertWindow _boardAlertWindow;

        /// <summary>
        /// Computed in Init by TryApplyCompensationDrops and read later in ContinueTryShowWindows,
        /// once the internet check has returned.
        /// </summary>
        private bool _needShowCompensationDropsWindow;
        private Drops _compensationDrops;
        
        private SceneController _sceneController;
        private _GarmeRel.Scripts.Player.Player _player;
        private PlayerModel _playerModel;

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Destroy(gameObject);
            }
            
            // The drag threshold is scaled to screen density with 160 dpi as the base. With a
            // default of 10 at 320 dpi, it becomes 10 * 320 / 160 = 20. At 96 dpi the result is 6,
            // so Math.Max keeps 10. When Screen.dpi reports 0 the product is 0, and the default is
            // kept as well.
            int defaultThreshold = EventSystem.current.pixelDragThreshold;
            EventSystem.current.pixelDragThreshold = Math.Max(defaultThreshold, defaultThreshold * (int) Screen.dpi / 160);
        }

        private void Start()
        {
            // World is filled here rather than in Awake, so other components see it only after
            // this scene object has started.
            World = world;
            
            _sceneController = Main.Instance.sceneController;
            
            _player = _GarmeRel.Scripts.Player.Player.Instance;
            _playerModel = _player.PlayerModel;
            
            // The scene manager receives this GUI and is started before the battle window exists,
            // so the interaction lock is set after both are in place.
            _sceneManager = new HouseEditorSceneManager(this);
            _sceneManager.OnStart();

            _battleWindowObject = Instantiate(battleWindowPrefab, windowsCanvas.transform);
            _battleWindow = _battleWindowObject.GetComponent<BattleScreen>();
            
            // Input stays locked from here until OnLoadWindowsDone. Every click handler checks
            // this flag first.
            InteractionLocked = true;
        }

        /// <summary>
        /// Must be called after Start, since it dereferences _playerModel and _player. The internet
        /// check at its end starts the start-up window chain.
        /// </summary>
        public void Init()
        {
            // The library lookup may return null. Later code treats a null _houseLib as a house
            // with no content.
            int houseId = _playerModel.GetHouse().id;
            _houseLib = HouseLibrary.Instance.GetItem(houseId);
            
            playBtn.Load();
            playerPanel.Load();
            battlePanel.Load();
            buildPanel.Load(this);
            confirmBuildPanel.Load();

            goalsPanel.Load(_houseLib);
            
            // Each flight animation is initialised before its completion handler is attached.
            // HideUIOnClose removes both handlers again.
            softFlightAnim.Init();
            softFlightAnim.OnFlyDone += _playerModel.ClearFakeSoftCount;

            _hardFlightAnim.Init();
            _hardFlightAnim.OnFlyDone += OnHardAnimationDone;
            
            
            // Listeners are attached only after every panel has loaded, so model events such as
            // currency changes arrive at ready panels.
            AttachListeners();

            hardPanel.Init();
            _swipePager.Hide();

            // A fake count of zero or more is shown instead of the real balance while a flight
            // animation is pending. For example, a fake soft count of 120 with a real balance of
            // 150 shows 120. A negative fake count means there is none, and the real value is
            // used.
            int softCount = _playerModel.FakeSoftCount >= 0 ? _playerModel.FakeSoftCount : _playerModel.Soft;
            softPanel.CommitCurrentSoft(softCount, false);

            int hardCount = _playerModel.FakeHardCount >= 0 ? _playerModel.FakeHardCount : _playerModel.Hard;
            hardPanel.SetHard(hardCount);

            // This call already applies the drops to the player model. Only the window that
            // announces them waits until the connection check returns.
            _needShowCompensationDropsWindow = TryApplyCompensationDrops();

            // Exactly one of the two callbacks continues the start-up chain. The fail callback
            // adds the connection alert in front of it.
            DeviceInfo.CheckInternet(OnCheckInternetSuccess, OnCheckInternetFail);
        }

        public void OnLeanRotationStart()
        {
            confirmBuildPanel.OnLeanRotationStart();
        }

        public void OnLeanRotationStop()
        {
            confirmBuildPanel.OnLeanRotationStop();
        }

        public void OnLeanRotatorValueChanged(float delta)
        {
            confirmBuildPanel.OnLeanRotationChanged(delta);
        }
        
        public PlayButton GetPlayButtonForTutorial()
        {
            return playBtn;
        }
        
        public BaseButton GetGoalsButtonForTutorial()
        {
            return goalsPanel.Button;
        }
        
        public BaseButton GetCompleteDesignButtonForTutorial()
        {
            return goalsPanel.CompleteButton;
        }
        
        public BaseButton GetCameraButtonForTutorial()
        {
            return changeCameraBtn;
        }
        
        public BaseButton GetInstadesignButtonForTutorial()
        {
            return instadesignBtn;
        }

        public BattlePanel GetBattlePanelForTutorial()
        {
            return battlePanel;
        }

        public ConfirmBuildPanel GetConfirmBuildPanelForTutorial()
        {
            return confirmBuildPanel;
        }

        public BaseButton GetOpenBuildPanelButtonForTutorial()
        {
            return buildPanelOpenBtn;
        }

        public PlayerPanel GetPlayerPanelForTutorial()
        {
            return playerPanel;
        }

        public void HideOpenButtonForTutorial()
        {
            HideMarketButtonIfNeed();
        }

        /// <summary>
        /// Runs when the battle-win hard flight lands. It hides the battle panel and drops the fake
        /// hard count so the real balance is shown again.
        /// </summary>
        private void OnHardAnimationDone()
        {
            battlePanel.AnimateHide();
            _playerModel.ClearFakeHardCount();
        }
        
        private void OnCheckInternetSuccess()
        {
            if (OnInitDone != null)
            {
                OnInitDone();
            }
            
            ContinueTryShowWindows(false);
        }
        
        private void OnCheckInternetFail()
        {
            if (OnInitDone != null)
            {
                OnInitDone();
            }
            
            ContinueTryShowWindows(true);
        }
        
        /// <summary>
        /// The internet alert, when needed, is shown first and passes on to the next step. After it
        /// comes the compensation window if drops were applied, and then TryShowWindowsOnLoad, so
        /// the order is always alert, drops, load windows.
        /// </summary>
        private void ContinueTryShowWindows(bool needShowInternetConnectionAlertWindow)
        {
            if (needShowInternetConnectionAlertWindow)
            {
                if (_needShowCompensationDropsWindow)
                {
                    WindowsManager.Instance.ShowInternetAlertWindow(ShowDropCompensationWindow);
                }
                else
                {
                    WindowsManager.Instance.ShowInternetAlertWindow(TryShowWindowsOnLoad);
                }
            }
            else
            {
                if (_needShowCompensationDropsWindow)
                {
                    ShowDropCompensationWindow();
                }
                else
                {
                    TryShowWindowsOnLoad();
                }
            }
        }

        /// <summary>
        /// Closing the drops window goes on to TryShowWindowsOnLoad.
        /// </summary>
        private void ShowDropCompensationWindow()
        {
            WindowsManager.Instance.ShowDropAlertWindow(_compensationDrops, TryShowWindowsOnLoad);
        }

        /// <summary>
        /// Returns true only when every condition holds and the model returned non-null drops. The
        /// player must be on the first house, their last played level must be at or past the
        /// configured tutorial compensation level, and the drop must not have been collected yet.
        /// </summary>
        private bool TryApplyCompensationDrops()
        {
            if (_playerModel.GetHouse().id == FIRST_HOUSE_ID)
            {
                if (_playerModel.LastPlayedLevelId >= SettingsLibrary.Instance.client.tutorialCompensationLevel)
                {
                    if (!_playerModel.GetClientState().collectedCompensationDrop)
                    {
                        // The drops are applied to the model here, during Init. The returned
                        // object is kept for the alert window shown later.
                        _compensationDrops = _playerModel.ApplyCompensationDrops();
                        if (_compensationDrops == null)
                        {
                            return false;
                        }
 
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Picks one start-up window in priority order. First the no-content board alert when the
        /// house library is missing. Then the all-stars window when all soft is earned but the
        /// house is not complete. Then the house start windows if they were not yet shown for this
        /// house. Then the help window. Each branch ends in OnLoadWindowsDone.
        /// </summary>
        private void TryShowWindowsOnLoad()
        {
            HouseProgressController houseProgressController = Main.Instance.houseProgressController;
            
            if (_houseLib == null)
            {
                // The board alert is kept in a field so its close handler can be removed in
                // OnBoardAlertWindowDone.
                _boardAlertWindow = WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.NoContent);
                _boardAlertWindow.OnCloseDone += OnBoardAlertWindowDone;
            }
            else if (houseProgressController.IsAllSoftEarned && !houseProgressController.IsHouseComplete)
            {
                WindowsManager.Instance.ShowAllStarsWindow(OnLoadWindowsDone);
            }
            else if (!_playerModel.GetClientState().startWindowForCurrentHouseWasShown)
            {
                OpenHouseStartWindows();
            }
            else if (GetNeedShowHelpWindowOnStart())
            {
                OpenHelpWindow();
            }
            else
            {
                OnLoadWindowsDone();
            }
        }

        /// <summary>
        /// Every subscription made here is undone in DetachListeners, which Close calls.
        /// </summary>
        private void AttachListeners()
        {
            buildPanelOpenBtn.AddListener(OnBuildPanelOpenBtnClick);
            settingsBtn.AddListener(OnSettingsClick);
            changeCameraBtn.AddListener(OnCameraBtnClick);
            _backBtn.AddListener(OnBackBtnClick);
            instadesignBtn.AddListener(OnInstadesignClick);

            goalsPanel.OnClick += OnGoalsButtonClick;
            playerPanel.OnClick += OnLikesPanelClick;
            playBtn.OnClick += OnPlayBtnClick;
            battlePanel.OnClick += OnBattleClick;
            actionPanel.OnClick += OnActionClick;

            _playerModel.onChangeSoft += OnSoftChanged;
            _playerModel.onChangeHard += OnHardChanged;
            _playerModel.OnDecorPurchased += OnDecorPurchased;
            _playerModel.OnDecorSold += OnDecorSold;
            // The first-like handler is attached only while the player has no likes.
            // TryShowFirstLike removes it after its first call.
            if (_player.Likes.GetTotalLikesCount() == 0)
            {
                _player.Likes.OnPlayerTotalLikesCountChanged += TryShowFirstLike;
            }
        }

        /// <summary>
        /// Removing the first-like handler is harmless even if it was never attached or has already
        /// removed itself, because removing an absent handler from a C# event does nothing.
        /// </summary>
        private void DetachListeners()
        {
            buildPanelOpenBtn.RemoveListener(OnBuildPanelOpenBtnClick);
            settingsBtn.RemoveListener(OnSettingsClick);
            changeCameraBtn.RemoveListener(OnCameraBtnClick);
            _backBtn.RemoveListener(OnBackBtnClick);
            instadesignBtn.RemoveListener(OnInstadesignClick);

            goalsPanel.OnClick -= OnGoalsButtonClick;
            playerPanel.OnClick -= OnLikesPanelClick;
            playBtn.OnClick -= OnPlayBtnClick;
            battlePanel.OnClick -= OnBattleClick;
            actionPanel.OnClick -= OnActionClick;

            _playerModel.onChangeSoft -= OnSoftChanged;
            _playerModel.onChangeHard -= OnHardChanged;
            _playerModel.OnDecorPurchased -= OnDecorPurchased;
            _playerModel.OnDecorSold -= OnDecorSold;
            _player.Likes.OnPlayerTotalLikesCountChanged -= TryShowFirstLike;
        }
        
        private void OnActionClick()
        {
            WindowsManager.Instance.ShowActionWindow();
        }
        
        private void UpdateActionPanel()
        {
            int time = ActionController.Instance.GetTimeLeft();
        }

        /// <summary>
        /// The UI is hidden and handlers are detached before the base close, so no click or model
        /// event reaches this object while it closes.
        /// </summary>
        public override void Close()
        {
            HideUIOnClose();
            DetachListeners();
            
            base.Close();
        }

        private void HideUIOnClose()
        {
            settingsBtn.Hide();
            hardPanel.Hide();
            goalsPanel.Hide();

            // Running flights are stopped before their completion handlers are removed, and the
            // handlers are the same ones Init attached.
            softFlightAnim.StopAnimation(true);
            softFlightAnim.OnFlyDone -= _playerModel.ClearFakeSoftCount;

            _hardFlightAnim.StopAnimation(true);
            _hardFlightAnim.OnFlyDone -= OnHardAnimationDone;
            
            instadesignBtn.Hide();
            changeCameraBtn.Hide();
            playBtn.Hide();
            battlePanel.Hide();
            actionPanel.Hide();
            playerPanel.Hide();
            
            softPanel.Hide();
            buildPanelOpenBtn.Hide();
            _backBtn.Hide();
            HidePager();
        }

        /// <summary>
        /// The value from the event is replaced by the fake count while one is pending. The second
        /// argument to CommitCurrentSoft is true only when the real value is shown. Init always
        /// passes false.
        /// </summary>
        private void OnSoftChanged(int value)
        {
            int fakeSoft = _playerModel.FakeSoftCount;
            if (fakeSoft >= 0)
            {
                value = fakeSoft;
            }
            
            if (softPanel != null)
            {
                softPanel.CommitCurrentSoft(value, fakeSoft < 0);
            }
        }

        /// <summary>
        /// Mirrors OnSoftChanged for hard currency: a fake hard count of zero or more overrides the
        /// event value.
        /// </summary>
        private void OnHardChanged(int value)
        {
            int fakeHard = _playerModel.FakeHardCount;
            if (fakeHard >= 0)
            {
                value = fakeHard;
            }

            if (hardPanel != null)
            {
                hardPanel.SetHard(value);
            }
        }

        /// <summary>
        /// A purchase flies soft from the soft panel star to the goals star, and OnDecorSold flies
        /// it the opposite way with the same timings.
        /// </summary>
        private void OnDecorPurchased()
        {
            softFlightAnim.StartAnimation(softPanel.GetStarTransform(), goalsPanel.GetStarTransform(), SOFT_FLIGHT_CURVE_OFFSET, 0.5f, 0.7f, 0.5f);
        }

        private void OnDecorSold()
        {
            softFlightAnim.StartAnimation(goalsPanel.GetStarTransform(), softPanel.GetStarTransform(), SOFT_FLIGHT_CURVE_OFFSET, 0.5f, 0.7f, 0.5f);
        }
        
        /// <summary>
        /// Unsubscribes itself first, so only the first change in total likes reaches
        /// ShowPlayerPanelIfNeed, which still depends on the tutorial gate.
        /// </summary>
        private void TryShowFirstLike(int newCount)
        {
            _player.Likes.OnPlayerTotalLikesCountChanged -= TryShowFirstLike;
            
            ShowPlayerPanelIfNeed();
        }

        /// <summary>
        /// Flies soft from the play button to the soft panel star. It runs from OnLoadWindowsDone
        /// only when the model flags a pending level win.
        /// </summary>
        private void ShowLevelCompleteSoftFlight()
        {
            softFlightAnim.StartAnimation(playBtn.transform, softPanel.GetStarTransform(), SOFT_FLIGHT_LEVEL_WIN_CURVE_OFFSET, SOFT_FLIGHT_LEVEL_WIN_ANIM_DURATION, 0.7f, 0.5f);
        }

        /// <summary>
        /// Battle panel input is disabled before the flight. OnHardAnimationDone hides the panel
        /// when the flight finishes.
        /// </summary>
        private void ShowBattleCompleteHardFlight()
        {
            battlePanel.SetInteractive(false);
            
            _hardFlightAnim.StartAnimation(battlePanel.GetHardTransform(), hardPanel.GetHardTransform(), SOFT_FLIGHT_LEVEL_WIN_CURVE_OFFSET, SOFT_FLIGHT_LEVEL_WIN_ANIM_DURATION, 0.7f, 0.5f);
        }

        /// <summary>
        /// The Show methods gated by TutorialManager or the action timer may leave the element
        /// hidden. The Hide methods always hide. The settings, play and back Show methods have no
        /// gate.
        /// </summary>
        public void ShowMarketButtonIfNeed()
        {
            if (TutorialManager.Instance.CanShowMarketButton())
            {
                buildPanelOpenBtn.Show();
            }
        }

        public void HideMarketButtonIfNeed()
        {
            buildPanelOpenBtn.Hide();
        }
        
        public void ShowCameraButtonIfNeed()
        {
            if (TutorialManager.Instance.CanShowCameraButton())
            {
                changeCameraBtn.Show();
            }
        }
        public void HideCameraButtonIfNeed()
        {
            changeCameraBtn.Hide();
        }
        public void ShowGoalsButtonIfNeed()
        {
            if (TutorialManager.Instance.CanShowTaskButton())
            {
                goalsPanel.Show();
            }
        }
        public void HideGoalsButtonIfNeed()
        {
            goalsPanel.Hide();
        }
        
        public void ShowPlayerPanelIfNeed()
        {
            if (TutorialManager.Instance.CanShowPlayerPanel())
            {
                playerPanel.Show();
            }
        }
        public void HidePlayerPanelIfNeed()
        {
            playerPanel.Hide();
        }
        
        public void ShowSoftPanelIfNeed()
        {
            if (TutorialManager.Instance.CanShowSoftPanel())
            {
                softPanel.Show();
            }
        }
        
        public void HideSoftPanelIfNeed()
        {
            softPanel.Hide();
        }
        
        public void ShowHardPanelIfNeed()
        {
            if (TutorialManager.Instance.CanShowHardPanel())
            {
                hardPanel.Show();
            }
        }
        
        public void HideHardPanelIfNeed()
        {
            hardPanel.Hide();
        }

        public void ShowSettingsButtonIfNeed()
        {
            settingsBtn.Show();
        }
        public void HideSettingsButtonIfNeed()
        {
            settingsBtn.Hide();
        }
        
        public void ShowInstadesignButtonIfNeed()
        {
            if (TutorialManager.Instance.CanShowInstadesignButton())
            {
                instadesignBtn.Show();
            }
        }
        public void HideInstadesignButtonIfNeed()
        {
            instadesignBtn.Hide();
        }
        
        public void ShowBattlePanelIfNeed()
        {
            if (TutorialManager.Instance.CanShowBattleButton())
            {
                battlePanel.Show();
            }
        }
        
        public void HideBattlePanelIfNeed()
        {
            battlePanel.Hide();
        }

        /// <summary>
        /// The action panel appears only while the action has time left.
        /// </summary>
        public void ShowActionPanelIfNeed()
        {
            if (ActionController.Instance.GetTimeLeft() > 0)
            {
                actionPanel.Show();
            }
        }
        
        public void HideActionPanelIfNeed()
        {
            actionPanel.Hide();
        }

        public void ShowPlayButtonIfNeed()
        {
            playBtn.Show();
        }
        
        public void HidePlayButtonIfNeed()
        {
            playBtn.Hide();
        }
        
        public void ShowBackButtonIfNeed()
        {
            _backBtn.Show();
        }
        
        public void HideBackButtonIfNeed()
        {
            _backBtn.Hide();
        }
        
        /// <summary>
        /// Each call adds the swipe handler, and HidePager removes it. Init hides the pager
        /// directly, without going through HidePager.
        /// </summary>
        public void ShowPager(int specialCamerasCount)
        {
            _swipePager.UpdateCamerasCount(specialCamerasCount);
            _swipePager.Show();
            _swipePager.OnSwipeToPage += OnPagerSwipeToPage;
        }

        private void OnPagerSwipeToPage(int page)
        {
            HouseEditorSceneManager.instance.OnPagerPageChanged(page);
        }

        public void HidePager()
        {
            _swipePager.OnSwipeToPage -= OnPagerSwipeToPage;
            _swipePager.Hide();
        }

        public void ShowLoadingFX()
        {
            _loadingFX.SetActive(true);
        }

        public void HideLoadingFX()
        {
            _loadingFX.SetActive(false);
        }
        
        /// <summary>
        /// The flag records that the build panel was opened, so HideMarketPanelIfNeed calls its
        /// Close only after an Open.
        /// </summary>
        public void ShowMarketPanel(DecorCategoryLibItem category = null)
        {
            _marketPanelIsOpened = true;

            buildPanel.gameObject.SetActive(true);
            buildPanel.Open(category);
            buildPanelOpenBtn.Show();
        }
        
        private bool _marketPanelIsOpened;
        
        /// <summary>
        /// Repeated calls close the panel at most once per open, because the flag is cleared before
        /// Close.
        /// </summary>
        public void HideMarketPanelIfNeed()
        {
            if (!_marketPanelIsOpened)
            {
                return;
            }
            
            _marketPanelIsOpened = false;

            buildPanel.Close();
        }

        /// <summary>
        /// The target is set before Open. SwitchEditPanelTarget can retarget the panel later
        /// without reopening it.
        /// </summary>
        public void ShowEditPanel(DecorItemView targetDecorItemView)
        {
            _editPanelIsOpened = true;
            confirmBuildPanel.SetTargetDecorView(targetDecorItemView);
            confirmBuildPanel.Open();
        }
        
        public void SwitchEditPanelTarget(DecorItemView newTargetDecorItemView)
        {
            confirmBuildPanel.SetTargetDecorView(newTargetDecorItemView);
        }
        
        private bool _editPanelIsOpened;
        
        public void HideEditPanelIfNeed()
        {
            if (!_editPanelIsOpened)
            {
                return;
            }
            
            _editPanelIsOpened = false;

            confirmBuildPanel.Close();
        }

        /// <summary>
        /// An interaction lock is added before the window opens. OnBattleWindowClosed removes it
        /// after the close work is done.
        /// </summary>
        private void OpenBattleWindow()
        {
            AddInteractionLock();
            _battleWindowObject.SetActive(true);
            
            _battleWindow.OnClosed += OnBattleWindowClosed;
            _battleWindow.Open();
        }

        /// <summary>
        /// The handler is removed, the reused window deactivated and, if the model flags a battle
        /// win, the hard flight is played and the flag is cleared, so the flight plays once per
        /// win.
        /// </summary>
        private void OnBattleWindowClosed()
        {
            _battleWindow.OnClosed -= OnBattleWindowClosed;
            _battleWindowObject.SetActive(false);

            if (_playerModel.needShowBattleWin)
            {
                ShowBattleCompleteHardFlight();
                _playerModel.needShowBattleWin = false;
            }
            
            RemoveInteractionLock();
        }
        
        public void OpenSoftAlertWindow()
        {
            WindowsManager.Instance.ShowSoftAlertWindow();
        }
        
        /// <summary>
        /// The like condition is checked first, so when both conditions fail only the like alert is
        /// shown.
        /// </summary>
        public void OpenDecorConditionsAlertWindow(bool likeConditionMet, bool houseConditionMet)
        {
            if (!likeConditionMet)
            {
                WindowsManager.Instance.ShowDecorLikeConditionAlertWindow();
                return;
            }

            WindowsManager.Instance.ShowDecorHouseConditionAlertWindow();
        }

        private void OpenHouseStartWindows()
        {
            WindowsManager.Instance.ShowHouseStartWindow(OnHouseStartWindowDone);
        }

        /// <summary>
        /// The model is told the house has started before the chain continues to the help window or
        /// straight to OnLoadWindowsDone.
        /// </summary>
        private void OnHouseStartWindowDone()
        {
            _playerModel.OnHouseStarted();
            if (GetNeedShowHelpWindowOnStart())
            {
                OpenHelpWindow();
            }
            else
            {
                OnLoadWindowsDone();
            }
        }

        private void OpenHelpWindow()
        {
            _playerModel.OnHelpWindowShow();
            WindowsManager.Instance.ShowHelpWindow(OnLoadWindowsDone);
        }

        /// <summary>
        /// Help shows at start only if it was not shown this session and the stored show count is
        /// below zero.
        /// </summary>
        private bool GetNeedShowHelpWindowOnStart()
        {
            return !_playerModel.helpWindowShownInSession 
                        && _playerModel.GetClientState().helpWindowShowCount < 0;
        }

        private bool GetNeedShowHelpWindowOnTasks()
        {
            return _playerModel.GetClientState().helpWindowOnTasksShowCount < 3;
        }

        /// <summary>
        /// The window reference is kept so its two handlers can be removed when it closes.
        /// </summary>
        private void OpenSettingsWindow()
        {
            _settingsWindow = WindowsManager.Instance.ShowSettingsWindow();
            _settingsWindow.OnLocaleSelected += ReloadLocale;
            _settingsWindow.OnCloseDone += OnSettingsWindowClosed;
        }

        /// <summary>
        /// Clears the reference after unsubscribing, so a later settings open starts fresh.
        /// </summary>
        private void OnSettingsWindowClosed()
        {
            _settingsWindow.OnLocaleSelected -= ReloadLocale;
            _settingsWindow.OnCloseDone -= OnSettingsWindowClosed;
            _settingsWindow = null;
        }

        private void OnBoardAlertWindowDone()
        {
            _boardAlertWindow.OnCloseDone -= OnBoardAlertWindowDone;
            _boardAlertWindow = null;
            OnLoadWindowsDone();
        }

        /// <summary>
        /// The end of every start-up path. It plays a pending level-win flight once, marks start
        /// windows as shown, unlocks input and notifies OnStartWindowsShown.
        /// </summary>
        private void OnLoadWindowsDone()
        {
            if (_playerModel.needShowLastLevelWin)
            {
                ShowLevelCompleteSoftFlight();
                _playerModel.needShowLastLevelWin = false;
            }
            
            startWindowsShown = true;
            InteractionLocked = false;

            if (OnStartWindowsShown != null)
            {
                OnStartWindowsShown();
            }
        }

        /// <summary>
        /// Closes this GUI first, which detaches all listeners, then stores the language and loads
        /// it. The scene is reloaded once loading reports back.
        /// </summary>
        private void ReloadLocale(string langCode)
        {
            Close();
            SettingsManager.SetLanguage(langCode);
            LibraryManager.Instance.LoadLanguage(OnLanguageLoadDone);
        }        

        /// <summary>
        /// The current core scene is reloaded whether or not the language load succeeded.
        /// </summary>
        private void OnLanguageLoadDone(bool isSuccess)
        {
            _sceneController.ReloadCurrentCoreScene();
        }

        /// <summary>
        /// Does nothing while input is locked or a scene is already loading, so repeated taps
        /// cannot start two loads.
        /// </summary>
        private void TryStartLevel()
        {
            if (InteractionLocked) return;
            if(_sceneController.isLoadingNow) return;

            if (!_playerModel.HasEnoughLives)
            {            
                LocaleLibrary.UILocale.AlertsLocale.LivesLocale alertData = Localization.Instance.locale.UI.alerts.lives;
                PriceData[] moneyData = SettingsLibrary.Instance.client.health.pointPrice;
                Price price = new Price(moneyData);
                // The cost to refill is the hard price of one life times the missing lives. For
                // example, a price of 5 with 3 lives missing gives 15, and the alert text gets "
                // 15 " and the currency title appended. A cost of 0 leaves the text unchanged.
                int cost = price.GetHard() * _playerModel.LivesCountToFull;
                
                string descr = alertData.description;
                if (cost > 0)
                {
                    descr = descr + " " + cost + " " + CurrencyLibrary.Instance.GetItem(CurrencyLibrary.HARD_CRYSTALS_ID).title;
                }
                WindowsManager.Instance.ShowAlertWindow(alertData.title, descr, OnLivesAlertDone);

                return;
            }
            
            var realLevelIdToPlay = _playerModel.GetLevelIdToPlay();
            // The model returns -1 when there is no level left to play.
            if (realLevelIdToPlay == -1)
            {
                WindowsManager.Instance.ShowAllLevelsDoneAlertWindow();
                return;
            }

            // The play counter is increased before the scene changes, so it counts the start, not
            // the finish.
            _playerModel.currentData.totalLevelsPlayed++;
            _playerModel.currentData.levelMatrix = "obsolete";
            
            Debug.LogFormat("<color=white> Playing level id: {0}</color>", realLevelIdToPlay);

            // The level load is attached to OnClose and Close is then called. The render manager
            // is deactivated before the level scene starts loading.
            OnClose += () =>
            {
                world.DeactivateRenderManager();
                _sceneController.LoadLevelScene(realLevelIdToPlay);
            };

            Close();
        }

        /// <summary>
        /// A negative answer does nothing. A positive one recomputes the same cost as
        /// TryStartLevel, then spends hard and restores lives if the player can pay.
        /// </summary>
        private void OnLivesAlertDone(bool result)
        {

            if (result)
            {
                PriceData[] moneyData = SettingsLibrary.Instance.client.health.pointPrice;
                Price price = new Price(moneyData);
   
                int cost = price.GetHard() * _playerModel.LivesCountToFull;

                if (_playerModel.HasHard(cost))
                { 
                    _playerModel.DecrementHard(cost);
                    _playerModel.RestoreLives();
                }
                else
                {
                    // When the player cannot pay, the bank opens only after all windows close.
                    // ShowBank unsubscribes itself so it opens once.
                    WindowsManager.Instance.OnAllWindowsClose += ShowBank;
                }
            }
        }

        private void ShowBank()
        {
            WindowsManager.Instance.OnAllWindowsClose -= ShowBank;
            WindowsManager.Instance.ShowBankWindow();
        }
        
        private void OnPlayBtnClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            // With no house content, the play button and the build, camera, back and goals buttons
            // all show the no-content board alert instead of acting. Here that alert gets no close
            // handler.
            if (_houseLib == null)
            {
                WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.NoContent);
                return;
            }
            
            LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_play_level_button);

            TryStartLevel();
        }

        private void OnBuildPanelOpenBtnClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            if (_houseLib == null)
            {
                WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.NoContent);
                return;
            }
            
            LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_shop_button);
            HouseEditorSceneManager.instance.OnMarketButtonClick();
        }

        private void OnCameraBtnClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            if (_houseLib == null)
            {
                WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.NoContent);
                return;
            }
            
            AudioManager.Instance.PlaySound("House/camera", false, 0.05f);
            HouseEditorSceneManager.instance.OnCameraButtonClick();
        }

        private void OnBackBtnClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            if (_houseLib == null)
            {
                WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.NoContent);
                return;
            }
            
            HouseEditorSceneManager.instance.OnBackButtonClick();
        }
        
        private void OnLikesPanelClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            WindowsManager.Instance.ShowLikesWindow();
        }
        
        private void OnSettingsClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_settings_button);
            OpenSettingsWindow();
        }

        private void OnGoalsButtonClick()
        {
            if (InteractionLocked)
            {
                return;
            }

            if (_houseLib == null)
            {
                WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.NoContent);
                return;
            }

            // A completed house turns the goals button into the design-finalize action, and the
            // goals window is not shown.
            if (Main.Instance.houseProgressController.IsHouseComplete)
            {
                HouseEditorSceneManager.instance.OnDesignFinalizeButtonClick();
                return;
            }
            
            LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_quest_button);
            WindowsManager.Instance.ShowDesignGoalsWindow(null);
        }

        /// <summary>
        /// Like TryStartLevel, the scene load is attached to OnClose before Close is called. This
        /// path checks only the interaction lock and not whether a scene is already loading.
        /// </summary>
        private void OnInstadesignClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_insta_button);
            
            OnClose += () =>
            {
                _sceneController.LoadInstadesignScene(null);
            };

            Close();
        }
        
        /// <summary>
        /// Opening the battle window adds its own interaction lock, which stays until the window
        /// reports that it has closed.
        /// </summary>
        private void OnBattleClick()
        {
            if (InteractionLocked)
            {
                return;
            }
            
            OpenBattleWindow();
        }
    }
}

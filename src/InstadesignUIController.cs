/*
 * Drives the Instadesign screen: four bottom tabs (profile, new, popular, friends) each feed a
 * list of UserWork into one shared LoopVerticalScrollRect, and the new and popular pages add
 * filter sub-tabs. Each of the four SwitchTo methods goes through SetView, which swaps
 * currentDesignDataList, resets the scroll count, refills the cells and fires Open/Close triggers
 * on the page animators. Updates from PlayerInstadesignController refill the list only while the
 * matching tab is still selected. Taps, swipes and the back command share one pointer state and a
 * tab history list, and the base class's interaction lock gates most handlers. Opening a design
 * detaches the listeners and hides the top buttons until the design window reports its close.
 */
using System;
using System.Collections.Generic;
using _GarmeRel.Scripts;
using _GarmeRel.Scripts.Player;
using _GarmeRel.Scripts.Player.Instadesign;
using _GarmeRel.Scripts.Player.Instadesign.Likes;
using PFExtensions;
using UI;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class InstadesignUIController : BaseSceneGUI
{
    [SerializeField] private Camera mainCamera;

    [SerializeField] private LoopVerticalScrollRect scroll;

    [SerializeField] private CanvasGroup scrollCanvas;
    
    [SerializeField] private GridLayoutGroup grid;
    
    [SerializeField] private RectTransform designGridCanvas;
    [SerializeField] private BaseButton backBtn;
    [SerializeField] private ProfilePanel profilePanel;
    [SerializeField] private GridLayoutGroup friendsGrid;
    [SerializeField] private SelectorAnimator selectorAnimator;
    
    [Header("Pages")]
    [SerializeField] private Animator profileView;
    
    [SerializeField] private Animator newView;
    
    [SerializeField] private Animator popularView;
    
    [SerializeField] private Animator friendView;
    
    [SerializeField] private GameObject previewView;

    [Header("TopPanel")] 
    [SerializeField] private BaseButton settingsBtn;

    [SerializeField] private HardPanel bankBtn;
    [SerializeField] private PlayerPanel playerPanel;
    
    [Header ("BottomPanel")] 
    [SerializeField] private TabController profileTab;
    [SerializeField] private TabController newTab;
    [SerializeField] private TabController popularTab;
    [SerializeField] private TabController friendTab;

    [Header("NewPanel")] 
    [SerializeField] private TabController globalNewTab;
    [SerializeField] private TabController localNewTab;
    
    [Header ("PopularPanel")] 
    [SerializeField] private TabController todayPopularTab;
    [SerializeField] private TabController weekPopularTab;
    [SerializeField] private TabController monthPopularTab;

    [Header ("FriendsPanel")] 
    [SerializeField] private GameObject authView;
    
    [SerializeField] private Button authBtn;
    
    [Header("Text")]
    [SerializeField] private Text likes;
    [SerializeField] private Text works;
    //buttons
    [SerializeField] private Text tabProfileDefault;
    [SerializeField] private Text tabNewDefault;
    [SerializeField] private Text tabPopularDefault;
    [SerializeField] private Text tabFriendsDefault;
    
    [SerializeField] private Text tabProfileSelected;
    [SerializeField] private Text tabNewSelected;
    [SerializeField] private Text tabPopularSelected;
    [SerializeField] private Text tabFriendsSelected;
    //titles
    [SerializeField] private Text timeFilter;
    [SerializeField] private Text popularFilter;
    [Header("New")]
    [SerializeField] private Text globalNewDefault;
    [SerializeField] private Text localNewDefault;
    [SerializeField] private Text globalNewSelected;
    [SerializeField] private Text localNewSelected;
    [Header("Popular")]
    [SerializeField] private Text todayPopularDefault;
    [SerializeField] private Text monthPopularDefault;
    [SerializeField] private Text weekPopularDefault;
    [SerializeField] private Text todayPopularSelected;
    [SerializeField] private Text monthPopularSelected;
    [SerializeField] private Text weekPopularSelected;
    //Friends
    [SerializeField] private Text friendsTitle;
    [SerializeField] private Text autorizeTitle;
    [SerializeField] private Text autorizeButton;
    
    [Header("Design")] 
    [SerializeField] private Transform designWindowParent;
    [SerializeField] private GameObject designWindowPrefab;
    /// <summary>
    /// Instantiated once in Awake and then shown or hidden with SetActive, so it is reused for
    /// every design that is opened.
    /// </summary>
    private GameObject _designWindowObject;
    private DesignScene _designWindow;
    
    public LoopVerticalScrollRect Scroll => scroll;
    
    #region LOGIC
    public static InstadesignUIController Instance { get; private set; }
    
    /// <summary>
    /// Two cell sizes for the grid, one for three items per row and one for two, kept as fields.
    /// </summary>
    private Vector2 CELL_SIZE_3_INLINE = new Vector2(492f, 360f);
    private Vector2 CELL_SIZE_2_INLINE = new Vector2(738f, 540f);
    
    /// <summary>
    /// Page animator that received "Open" most recently; it is null until the first SetView, so
    /// that first call sends no "Close" trigger.
    /// </summary>
    private Animator lastPageAnimator;
    
    /// <summary>
    /// Swipe thresholds are 10% of the screen size, and the click thresholds below are 1%. Field
    /// initializers run when the instance is created, so the sizes are captured once. Example: a
    /// 1080-pixel-wide screen gives a horizontal swipe threshold of 108 px.
    /// </summary>
    private float scrollTresholdX = Screen.width * 0.1f;
    private float scrollTresholdY = Screen.height * 0.1f;
    
    private float clickTresholdX = Screen.width * 0.01f;
    private float clickTresholdY = Screen.height * 0.01f;

    /// <summary>
    /// The main tab whose page is showing. OnBackCommand, OpenTab and the update callbacks compare
    /// against it.
    /// </summary>
    private TabController _selectedTab;
    
    /// <summary>
    /// Friend item controllers keyed by friend id. Dictionary.Add throws on a repeated id, so a
    /// list passed to LoadFriendsScroll must not contain duplicate ids.
    /// </summary>
    private Dictionary<int, FriendItemController> friendsDict = new Dictionary<int, FriendItemController>();
    
    /// <summary>
    /// Filter keys compared by value in the Commit methods. DAY, WEEK and MONTH select the popular
    /// lists; GLOBAL and LOCAL select the new lists.
    /// </summary>
    private const string DAY = "day";
    private const string WEEK = "week";
    private const string MONTH = "month";
    private const string GLOBAL = "global";
    private const string LOCAL = "local";
    
    
    /// <summary>
    /// Main tabs left by the user, in visit order. OnBackCommand takes them back out with Pop.
    /// Close sets this list to null, so nothing may add to it after Close.
    /// </summary>
    private List<TabController> _tabSelectionHistory = new List<TabController>();
    /// <summary>
    /// The order here, profile then new, popular and friends, is the order that OpenTab and
    /// horizontal swipes step through. The list is only filled in Start when no user id was passed.
    /// </summary>
    private List<TabController> tabList = new List<TabController>();
    private Vector3 lastMousePosition;
    /// <summary>
    /// Set on pointer down and cleared in OnDrag once the pointer moves past the click threshold,
    /// so a drag over a work item does not also open it.
    /// </summary>
    private bool canOpenDesign = false;

    private PlayerInstadesignController _playerInstadesignController;
    private PlayerLikesController _playerLikesController;
    

    private void Awake()
    {
        // The first instance becomes Instance. Any later one requests destruction of its own
        // GameObject.
        if (Instance == null)
        {
            Instance = this;
        }
        else
            Destroy(gameObject);

        // When the scene was loaded with parameters, the first one must be a boxed int; it becomes
        // userId and switches Start to its short path.
        if (Main.Instance.sceneController.paramsList.Count > 0)
        {
            userId = (int) Main.Instance.sceneController.paramsList[0];
        }

        _playerInstadesignController = Player.Instance.Instadesign;
        _playerLikesController = Player.Instance.Likes;


        //create design window
        _designWindowObject = Instantiate(designWindowPrefab, designWindowParent);
        _designWindow = _designWindowObject.GetComponent<DesignScene>();
        
        // This subscription is made here rather than in AttachListeners, so it stays active while
        // a design window is open. OnDestroy removes it.
        _playerLikesController.OnPlayerTotalLikesCountChanged += OnPlayerLikesCounChanged;
        
        //Correct double clicks and drag 
        var defaulTreshold = EventSystem.current.pixelDragThreshold;
        EventSystem.current.pixelDragThreshold = Math.Max(defaulTreshold,defaulTreshold * (int)Screen.dpi / 160);
    }


    private void Start()
    {
        _selectedTab = profileTab;
        // The player's own works are shown first, matching the profile tab being the initial
        // selection.
        currentDesignDataList = _playerInstadesignController.PlayerInstadesignData.works;
        scroll.totalCount = currentDesignDataList.Count;

        // With a user id passed, setup stops here. The profile tab is deselected, the selector is
        // disabled and back reloads the Instadesign scene. Locale, tabList, listeners and the
        // profile panel are left untouched.
        if (userId >= 0)
        {
            profileTab.Select(false);
            selectorAnimator.SetEnable(false);
            //as go to player profile
            backBtn.RemoveAllListeners();
            backBtn.AddListener(GoToInstadesignScene);

            return;
        }
        
        profilePanel.Load(
            Main.Instance.player.Name,
            _playerInstadesignController.PlayerInstadesignData.Rank,
            _playerLikesController.GetTotalLikesCount(),
            _playerInstadesignController.PlayerInstadesignData.works.Count);
        
        bankBtn.Init();
        
        tabList.Add(profileTab);
        tabList.Add(newTab);
        tabList.Add(popularTab);
        tabList.Add(friendTab);
        
        SetTextLocale();
        
        playerPanel.Load();

        _designWindow.OnClose += OnDesignWindowClose;
        AttachListeners();
        ShowUI();
        
        // A FakeHardCount of zero or more overrides the player's real Hard value for display;
        // OnHardChanged applies the same rule.
        var hard = Main.Instance.player.FakeHardCount >= 0 ? Main.Instance.player.FakeHardCount : Main.Instance.player.Hard;
        bankBtn.SetHard(hard);

        // The cached works are already on screen; this requests fresh data, and
        // OnPlayerProfileChanged refills the list when it arrives.
        _playerInstadesignController.UpdatePlayerInstadesign();

        // Start of the visit, used by GoToHouseEditorScene to report the time spent in
        // milliseconds.
        _startTime = DateTime.Now;

        TutorialManager.Instance.TryStartInstadesignTutor();
    }
    
    
   

    private void OnDestroy()
    {
        _playerLikesController.OnPlayerTotalLikesCountChanged -= OnPlayerLikesCounChanged;
    }

    private void OnBackCommand()
    {
        // On the profile tab, or with no history left, back leaves the scene; otherwise it returns
        // to the previous tab.
        if (_selectedTab == profileTab || _tabSelectionHistory.Count == 0)
        {
            GoToHouseEditorScene();  
        }
        else
        {
            // The tab comes back without calling SaveCurrentTabToHistory, so going back does not
            // push the tab being left and the history shrinks by one each time.
            var nextTab = _tabSelectionHistory.Pop();
            
            if (nextTab == profileTab)
            {
                // Start and End are called together here because there is no separate pointer down
                // and up, so the selector animation runs in one step.
                StartSelectorAnimFor(profileTab);
                EndSelectorAnimFor(profileTab);
                
                SwitchToProfileTab();
            } else if (nextTab == newTab)
            {
                StartSelectorAnimFor(newTab);
                EndSelectorAnimFor(newTab);
                
                SwitchToNewTab();
            } else if (nextTab == popularTab)
            {
                StartSelectorAnimFor(popularTab);
                EndSelectorAnimFor(popularTab);
                
                SwitchToPopularTab();
            } else if (nextTab == friendTab)
            {
                StartSelectorAnimFor(friendTab);
                EndSelectorAnimFor(friendTab);
                
                SwitchToFriendTab();
            }
        }
    }

    private void OnPlayerLikesCounChanged(int newCount)
    {
        profilePanel.SetLikeCount(newCount);
    }

    //Settings
    private void OpenSettingWindow()
    {
        // Blocked while the interaction lock is held, for example while the likes window or a
        // design is open.
        if(InteractionLocked) return;
        
        _settingsWindow = WindowsManager.Instance.ShowSettingsWindow();
        
        // These subscriptions last only as long as the window and are removed in
        // OnSettingsWindowClosed, which also drops the reference.
        _settingsWindow.OnLocaleSelected += ReloadLocale;
        _settingsWindow.OnCloseDone += OnSettingsWindowClosed;
    }

    private void OnSettingsWindowClosed()
    {
        _settingsWindow.OnLocaleSelected -= ReloadLocale;
        _settingsWindow.OnCloseDone -= OnSettingsWindowClosed;
        _settingsWindow = null;
    }
    
    private void ReloadLocale(string langCode)
    {
        // The screen is closed before switching language, which detaches its listeners. The scene
        // reload in OnLanguageLoadDone then builds a fresh screen with the new texts.
        Close();
        
        SettingsManager.SetLanguage(langCode);

        SingletonBehavior<LibraryManager>.Instance.LoadLanguage(OnLanguageLoadDone);
    }

    private void OnLanguageLoadDone(bool isSuccess)
    {
        // The scene reloads whether or not the language load succeeded; isSuccess is not checked.
        Main.Instance.sceneController.ReloadCurrentCoreScene();
    }

    private void OpenBankWindow()
    {
        if(InteractionLocked) return;

        WindowsManager.Instance.ShowBankWindow();
    }
    
    private void AttachListeners()
    {
        // Every subscription here has a matching removal in DetachListeners. The two must stay
        // paired, since OnDesignWindowClose calls this again after GotoUserDesign detached
        // everything; an unpaired handler would fire twice.
        backBtn.AddListener(GoToHouseEditorScene);
        settingsBtn.AddListener(OpenSettingWindow);
        
        profileTab.onPointerDown += OnProfilePointerDown;
        profileTab.onPointerUp += OnProfilePointerUp;

        newTab.onPointerDown += OnNewTabPointerDown;
        newTab.onPointerUp += OnNewTabPointerUp;

        popularTab.onPointerDown += OnPopularTabPointerDown;
        popularTab.onPointerUp += OnPopularTabPointerUp;

        friendTab.onPointerDown += OnFriendTabPointerDown;
        friendTab.onPointerUp += OnFriendTabPointerUp;
        
        // Only pointer down is used for the filter sub-tabs, so they switch on touch rather than
        // on release.
        globalNewTab.onPointerDown += GotoNewDayTab;
        localNewTab.onPointerDown += GotoNewWeekTab;
        
        todayPopularTab.onPointerDown += GotoPopularDayTab;
        weekPopularTab.onPointerDown += GotoPopularWeekTab;
        monthPopularTab.onPointerDown += GotoPopularMonthTab;
        
        playerPanel.OnClick += OnLikesPanelClick;
        profilePanel.OnNameChange += OnPlayerNameChange;
        
        Main.Instance.player.onChangeHard += OnHardChanged;
        Main.Instance.player.onChangeName += profilePanel.SetName;

        _playerInstadesignController.OnTopNewChange += OnTopNewChanged;
        _playerInstadesignController.OnPlayerInstadesignChange += OnPlayerProfileChanged;
        
        // Hardware or system back goes to OnBackCommand, which walks the tab history.
        Main.Instance.globalInputController.AddBackCommandListener(OnBackCommand);
    }


    private void DetachListeners()
    {
        backBtn.RemoveListener(GoToHouseEditorScene);
        settingsBtn.RemoveListener(OpenSettingWindow);
        
        profileTab.onPointerDown -= OnProfilePointerDown;
        profileTab.onPointerUp -= OnProfilePointerUp;

        newTab.onPointerDown -= OnNewTabPointerDown;
        newTab.onPointerUp -= OnNewTabPointerUp;

        popularTab.onPointerDown -= OnPopularTabPointerDown;
        popularTab.onPointerUp -= OnPopularTabPointerUp;

        friendTab.onPointerDown -= OnFriendTabPointerDown;
        friendTab.onPointerUp -= OnFriendTabPointerUp;
        
        globalNewTab.onPointerDown -= GotoNewDayTab;
        localNewTab.onPointerDown -= GotoNewWeekTab;
        
        todayPopularTab.onPointerDown -= GotoPopularDayTab;
        weekPopularTab.onPointerDown -= GotoPopularWeekTab;
        monthPopularTab.onPointerDown -= GotoPopularMonthTab;
        
        playerPanel.OnClick -= OnLikesPanelClick;
        
        Main.Instance.player.onChangeHard -= OnHardChanged;
        Main.Instance.player.onChangeName -= profilePanel.SetName;
        
        _playerInstadesignController.OnTopNewChange -= OnTopNewChanged;
        _playerInstadesignController.OnPlayerInstadesignChange -= OnPlayerProfileChanged;
        
        profilePanel.OnNameChange -= OnPlayerNameChange;
        Main.Instance.globalInputController.RemoveBackCommandListener(OnBackCommand);
    }
    
    private void OnDesignWindowClose()
    {
        // Reverses GotoUserDesign step by step: release the lock, hide the window, re-subscribe
        // and show the top buttons.
        RemoveInteractionLock();
        _designWindowObject.SetActive(false);
        AttachListeners();
        ShowUI();
    }

    private void OnPlayerNameChange(string newName)
    {
        Main.Instance.player.SaveName(newName);
    }

    public override void Close()
    {
        // The order is: unsubscribe from the design window, drop the history, hide the buttons,
        // detach the listeners, then let the base class close.
        _designWindow.OnClose -= OnDesignWindowClose;
        _tabSelectionHistory.Clear();
        _tabSelectionHistory = null;

        HideUI();
        DetachListeners();
        base.Close();
    }

    private void ShowUI()
    {
        backBtn.Show();
        settingsBtn.Show();
        bankBtn.Show();
    }

    private void HideUI()
    {
        backBtn.Hide();
        settingsBtn.Hide();
        bankBtn.Hide();
    }
    #endregion
    
    
    #region Locale

    private void SetTextLocale()
    {
        var instadesignLocale = Localization.Instance.locale.UI.instadesign;
        var timeLocale = Localization.Instance.locale.common.time;
        
        likes.text = instadesignLocale.likes;
        works.text = instadesignLocale.works;
        
        tabProfileDefault.text = instadesignLocale.tabProfile;
        tabNewDefault.text = instadesignLocale.tabNew;
        tabPopularDefault.text = instadesignLocale.tabPopular;
        tabFriendsDefault.text = instadesignLocale.tabFriends;
        
        tabProfileSelected.text = instadesignLocale.tabProfile;
        tabNewSelected.text = instadesignLocale.tabNew;
        tabPopularSelected.text = instadesignLocale.tabPopular;
        tabFriendsSelected.text = instadesignLocale.tabFriends;

        timeFilter.text = instadesignLocale.timeFilter;
        popularFilter.text = instadesignLocale.popularFilter;
        
        todayPopularDefault.text = timeLocale.today;
        monthPopularDefault.text = timeLocale.month;
        weekPopularDefault.text = timeLocale.week;

        todayPopularSelected.text = timeLocale.today;
        monthPopularSelected.text = timeLocale.month;
        weekPopularSelected.text = timeLocale.week;
        
        globalNewDefault.text = instadesignLocale.global;
        localNewDefault.text = instadesignLocale.local;
        
        globalNewSelected.text = instadesignLocale.global;
        localNewSelected.text = instadesignLocale.local;
        
        friendsTitle.text = instadesignLocale.friendsTitle;
        autorizeTitle.text = instadesignLocale.autorizeTitle;
        autorizeButton.text = instadesignLocale.autorizeButton;
    }


    #endregion

    #region View Controller

    /// <summary>
    /// Moves by delta positions in tabList, clamped to its ends, and does nothing when the clamped
    /// index equals the current one. Example: on popular (index 2), +1 goes to friends (3); on
    /// friends, +1 clamps to 3 and returns. It invokes the tab's own pointer handlers, so the lock
    /// check, history save and selector animation apply as for a real tap.
    /// </summary>
    public void OpenTab(int delta)
    {
        int currentIndex = tabList.IndexOf(_selectedTab);
        currentIndex += delta;
        if (currentIndex > tabList.Count - 1) currentIndex = tabList.Count - 1;
        if (currentIndex < 0) currentIndex = 0;
        
        if(currentIndex == tabList.IndexOf(_selectedTab)) return;

        tabList[currentIndex].onPointerDown();
        tabList[currentIndex].onPointerUp();
    }

    private void SetView(Animator pageAnimator, TabController selected, List<UserWork> designDataList)
    {
        _selectedTab = selected;
        
        // The list and totalCount are set before RefillCells so that the loop scroll rebuilds with
        // the new item count.
        currentDesignDataList = designDataList;
        scroll.totalCount = designDataList.Count;
        
        scroll.RefillCells();
        
        // All four main tabs are cleared first so that exactly one ends up highlighted.
        profileTab.Select(false);
        newTab.Select(false);
        popularTab.Select(false);
        friendTab.Select(false);

        _selectedTab.Select(true);
        
        if (lastPageAnimator) lastPageAnimator.SetTrigger("Close");

        pageAnimator.SetTrigger("Open");
        lastPageAnimator = pageAnimator;

        // For the friends page, unlocked is fixed to false, so the auth overlay is always shown
        // there and the scroll is blocked. Every other page hides the overlay.
        if (pageAnimator == friendView)
        {
            var unlocked = false;
            SetAuthView(!unlocked);
        }
        else
        {
            SetAuthView(false);
        }
    }

    /// <summary>
    /// Records where a press on a work item started; OnDrag and OnPointerUp measure movement from
    /// this point.
    /// </summary>
    public void OnPointerDown()
    {
        lastMousePosition = Input.mousePosition;
        canOpenDesign = true;
    }

    public void OnDrag()
    {
        var deltaX = Input.mousePosition.x - lastMousePosition.x;
        var deltaY = Input.mousePosition.y - lastMousePosition.y;
        if (Math.Abs(deltaX) > clickTresholdY || Math.Abs(deltaY) > clickTresholdX)
        {
            canOpenDesign = false;
        }
    }

    /// <summary>
    /// A release counts only when the vertical movement stays under 10% of the screen height;
    /// larger vertical moves are left to the scroll. Within that, a horizontal move over 10% of the
    /// width changes tab. Otherwise it is a tap, which opens data if no drag cancelled it. Example:
    /// on a 1080-wide screen, a 200 px move to the right with little vertical motion calls
    /// OpenTab(-1).
    /// </summary>
    public void OnPointerUp(UserWork data)
    {
        var deltaX =  Input.mousePosition.x - lastMousePosition.x;
        var deltaY =  Input.mousePosition.y - lastMousePosition.y;

        if (Math.Abs(deltaY) < scrollTresholdY)
        {
            if (Math.Abs(deltaX) > scrollTresholdX)
            {
                // A rightward drag (x grew) goes to the previous tab, a leftward drag to the next.
                var delta = Input.mousePosition.x > lastMousePosition.x ? -1 : 1;
                OpenTab(delta);
            }
            else if (data != null && canOpenDesign)
            {
                GotoUserDesign(data);
            }
        }
    }

    private void OnLikesPanelClick()
    {
        // The lock taken here is released only in OnLikeWindowClosed, so the close callback must
        // always be called.
        if(InteractionLocked) return;
        
        AddInteractionLock();
        
        WindowsManager.Instance.ShowLikesWindow(OnLikeWindowClosed);
    }

    private void OnLikeWindowClosed()
    {
        RemoveInteractionLock();
    }

    private void OnHardChanged(int value)
    {
        var fakeHard = Main.Instance.player.FakeHardCount;
        if (fakeHard >= 0) value = fakeHard;
        // The null check covers a handler that fires after the bank button has been destroyed.
        if (bankBtn != null)
        {
            bankBtn.SetHard(value);
        }
    }

    #region ButtonFunctions

    private void GoToInstadesignScene()
    {
        if(InteractionLocked) return;
        
        // The scene load is queued on OnClose before Close is called, so it runs as part of
        // closing.
        OnClose += () => Main.Instance.sceneController.LoadInstadesignScene();
        Close();
    }
    
    private void GoToHouseEditorScene()
    {
        // Also ignored while a scene is already loading, so the log entry and scene load are not
        // repeated.
        if(InteractionLocked || Main.Instance.sceneController.isLoadingNow) return;

        var timeInMs = (DateTime.Now - _startTime).TotalMilliseconds;
        // Reports the public counters, the sizes of the two unique-id lists and the time since
        // Start in whole milliseconds.
        LogManager.Instance.Table.AddInstagram(viewPictureCount, likesCount, uniqUserView.Count,uniqHousesView.Count, (int)timeInMs);
        OnClose += Main.Instance.sceneController.LoadHouseEditorScene;
        Close();
    }

    private void GotoUserDesign(UserWork userWork)
    {
        if(InteractionLocked) return;
        // The lock is held until OnDesignWindowClose; meanwhile listeners are detached so tabs,
        // back and swipes do nothing.
        AddInteractionLock();

        _designWindow.Load(userWork);
        _designWindowObject.SetActive(true);
        
        HideUI();
        DetachListeners();
        // uniqUserView acts as a set: each user id is added once, so its Count is the number of
        // distinct authors opened.
        if (!uniqUserView.Contains(userWork.UserId))
        {
            uniqUserView.Add(userWork.UserId);
        }
    }

    #endregion


    private void StartSelectorAnimFor(TabController tab)
    {
        selectorAnimator.StartBefore(tab.RectTransform);
    }
    
    private void EndSelectorAnimFor(TabController tab)
    {
        selectorAnimator.EndAfter(tab.RectTransform);
    }

    /// <summary>
    /// Called before switching in each pointer-up handler, so the history holds the tab being left.
    /// </summary>
    private void SaveCurrentTabToHistory()
    {
        _tabSelectionHistory.Add(_selectedTab);
    }

    private void OnProfilePointerDown()
    {
        if(InteractionLocked) return;
        StartSelectorAnimFor(profileTab);
    }
    
    private void OnProfilePointerUp()
    {
        if(InteractionLocked) return;
        
        // Tapping the tab that is already selected adds nothing to the history and does not
        // reload.
        if(_selectedTab == profileTab) return;

        SaveCurrentTabToHistory();
        
        EndSelectorAnimFor(profileTab);
        SwitchToProfileTab();
    }

    private void SwitchToProfileTab()
    {
        // Cached works are shown at once; UpdatePlayerInstadesign then asks for new data, which
        // arrives through OnPlayerProfileChanged.
        SetView(profileView, profileTab, _playerInstadesignController.PlayerInstadesignData.works);
        
        _playerInstadesignController.UpdatePlayerInstadesign();
    }

    private void OnPlayerProfileChanged(InstadesignUsersData newData)
    {
        // Ignored while another tab is showing, so a late update does not replace that tab's list.
        if(_selectedTab != profileTab) return;

        currentDesignDataList = _playerInstadesignController.PlayerInstadesignData.works;
        scroll.totalCount = currentDesignDataList.Count;
        scroll.RefillCells();
        
        profilePanel.SetLikeCount(_playerLikesController.GetTotalLikesCount());
        profilePanel.SetWorkCount(_playerInstadesignController.PlayerInstadesignData.works.Count);
    }

    private void OnNewTabPointerDown()
    {
        if(InteractionLocked) return;
        StartSelectorAnimFor(newTab);
    }
    
    private void OnNewTabPointerUp()
    {
        if(InteractionLocked) return;
        
        if(_selectedTab == newTab) return;
        
        SaveCurrentTabToHistory();
        
        EndSelectorAnimFor(newTab);
        SwitchToNewTab();
    }

    private void SwitchToNewTab()
    {
        // The filter is set directly, without CommitNewTimeFilter, so re-entering the tab always
        // starts on the global list. The sub-tab highlight is updated later in
        // CommitCurrentNewTimeItems, when OnTopNewChanged fires.
        _currentNewFilter = GLOBAL;
        SetView(newView, newTab, _playerInstadesignController.InstadesignTopNew.global);
        _playerInstadesignController.UpdateTopNew();
    }

    private void OnTopNewChanged(InstadesignTopNewData newData)
    {
        if(_selectedTab != newTab) return;
        
        CommitCurrentNewTimeItems();
    }


    private void GotoNewDayTab()
    {
        // Despite the method names, this one selects GLOBAL and GotoNewWeekTab selects LOCAL.
        CommitNewTimeFilter(GLOBAL);
    }
    
    private void GotoNewWeekTab()
    {
        CommitNewTimeFilter(LOCAL);
    }
    
    private void CommitNewTimeFilter(string filter)
    {
        if(InteractionLocked) return;
        // Choosing the filter that is already active does nothing.
        if(_currentNewFilter == filter) return;

        _currentNewFilter = filter;
        CommitCurrentNewTimeItems();
    }
    
    /// <summary>
    /// Requires _currentNewFilter to be GLOBAL or LOCAL; any other value leaves designItems null
    /// before its Count is read. Callers reach it only after SwitchToNewTab or CommitNewTimeFilter
    /// has set one of those keys.
    /// </summary>
    private void CommitCurrentNewTimeItems()
    {
        globalNewTab.Select(_currentNewFilter == GLOBAL);
        localNewTab.Select(_currentNewFilter == LOCAL);

        InstadesignTopNewData topPlayersData = _playerInstadesignController.InstadesignTopNew;

        List<UserWork> designItems = null;
        switch (_currentNewFilter)
        {
            case GLOBAL:
                designItems = topPlayersData.global;
                break;
           case LOCAL:
                designItems = topPlayersData.local;
                break;
        }

        currentDesignDataList = designItems;
        scroll.totalCount = designItems.Count;
        scroll.RefillCells();
    }
    
    /// <summary>
    /// Both filters start empty, so the first commit of any valid key passes the "already selected"
    /// check.
    /// </summary>
    private string _currentPopularFilter = string.Empty;
    private string _currentNewFilter = string.Empty;
    private void OnPopularTabPointerDown()
    {
        if(InteractionLocked) return;
        
        StartSelectorAnimFor(popularTab);
    }
    
    private void OnPopularTabPointerUp()
    {
        if(InteractionLocked) return;
        
        if(_selectedTab == popularTab) return;
        
        SaveCurrentTabToHistory();
        
        EndSelectorAnimFor(popularTab);
        SwitchToPopularTab();
    }

    private void SwitchToPopularTab()
    {
        SetView(popularView, popularTab, _playerInstadesignController.InstadesignTopPopular.dayly);
        // SetView already shows the daily list. This call updates the sub-tab highlight, but it
        // returns early when DAY is already the filter, and it also respects the interaction lock.
        // Example: leaving popular on WEEK and coming back switches to DAY and refills; leaving on
        // DAY keeps the highlight as it was.
        GotoPopularDayTab();
    }


    private void GotoPopularDayTab()
    {
        CommitPopularTimeFilter(DAY);
    }
    
    private void GotoPopularWeekTab()
    {
        CommitPopularTimeFilter(WEEK);
    }
    
    private void GotoPopularMonthTab()
    {
        CommitPopularTimeFilter(MONTH);
    }
    
    private void CommitPopularTimeFilter(string filter)
    {
        if(InteractionLocked) return;
        // Skips the refill when the filter has not changed, so repeated taps on a selected sub-tab
        // do nothing.
        if(_currentPopularFilter == filter) return;

        _currentPopularFilter = filter;

        todayPopularTab.Select(filter == DAY);
        weekPopularTab.Select(filter == WEEK);
        monthPopularTab.Select(filter == MONTH);
        
        
        InstadesignTopPopularData topPlayersData = _playerInstadesignController.InstadesignTopPopular;
        
        List<UserWork> designItems = null;
        // Only DAY, WEEK and MONTH are passed in by this class; any other key would leave
        // designItems null.
        switch (filter)
        {
            case DAY:
                designItems = topPlayersData.dayly;
                break;
            case WEEK:
                designItems = topPlayersData.weekly;
                break;
            case MONTH:
                designItems = topPlayersData.monthly;
                break;
        }

        currentDesignDataList = designItems;
        scroll.totalCount = designItems.Count;
        scroll.RefillCells();
    }

    
    
    private void OnFriendTabPointerDown()
    {
        if(InteractionLocked) return;
        
        StartSelectorAnimFor(friendTab);
    }
    
    private void OnFriendTabPointerUp()
    {
        if(InteractionLocked) return;
        
        if(_selectedTab == friendTab) return;
        
        SaveCurrentTabToHistory();
        
        EndSelectorAnimFor(friendTab);
        SwitchToFriendTab();
    }

    private void SwitchToFriendTab()
    {
        // LoadFriendDesignData only clears the list, so the friends page shows no cells and relies
        // on the auth overlay from SetView.
        if (friendDesignDataList.Count == 0)
        {
            LoadFriendDesignData();
        }
        
        SetView(friendView, friendTab, friendDesignDataList);
    }

    private int userId = -1;
    private List<UserWork> friendDesignDataList = new List<UserWork>();

    private void LoadFriendDesignData()
    {
        friendDesignDataList.Clear();
    }

    private void ClearFriendsGrid()
    {
        // Destroy is deferred by Unity to the end of the frame, so it is safe to call on each
        // child while iterating over the transform.
        foreach (Transform t in friendsGrid.transform)
        {
           Destroy(t.gameObject);
        }
        
        friendsDict.Clear();
    }

    /// <summary>
    /// Rebuilds the friend items from scratch. script.Load() takes no arguments, and friend.id is
    /// used only as the dictionary key; name and image are not read here.
    /// </summary>
    public void LoadFriendsScroll(List<FriendData> list)
    {
        ClearFriendsGrid();
        foreach (var friend in list)
        {
            var item = Instantiate(Main.Instance.PrefabManager.FriendItemPrefab, grid.transform);
            var script = item.GetComponent<FriendItemController>();

            script.Load();
            friendsDict.Add(friend.id, script);
        }
    }

    /// <summary>
    /// When value is true, the overlay is shown and the scroll's CanvasGroup stops taking input and
    /// raycasts; the preview is hidden. False reverses all of this.
    /// </summary>
    private void SetAuthView(bool value)
    {
        scrollCanvas.interactable = !value;
        scrollCanvas.blocksRaycasts = !value;
        authView.SetActive(value);
        previewView.SetActive(!value);
        // Existing listeners are removed first, because this runs on every SetView and would
        // otherwise stack one alert per visit.
        authBtn.onClick.RemoveAllListeners();
        authBtn.onClick.AddListener(() =>
        {
            WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.Facebook);
        });
    }

    /// <summary>
    /// The tutorial gets direct access to these tabs so it can point at them.
    /// </summary>
    public TabController GetProfileTabForTutorial()
    {
        return profileTab;
    }

    public TabController GetPopularTabForTutorial()
    {
        return popularTab;
    }

    public TabController GetNewTabForTutorial()
    {
        return newTab;
    }

    /// <summary>
    /// Statistics sent by GoToHouseEditorScene. They are public, so other classes can change them.
    /// </summary>
    public int viewPictureCount = 0;
    public int likesCount = 0;
    public List<int> uniqUserView = new List<int>();
    public List<int> uniqHousesView = new List<int>();
    
    public List<UserWork> currentDesignDataList = new List<UserWork>();
    private DateTime _startTime;
    private MainSettingsWindow _settingsWindow;
    #endregion
}

/// <summary>
/// Plain data for one friend: an id, a name and an image string. Only id is read in this document.
/// </summary>
public class FriendData
{
    public int id;
    public string name;
    public string image;
}

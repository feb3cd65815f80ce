/*
 * Runs the house editor as a state machine over four modes: main view, market, decor editing and
 * photo camera view. World clicks and GUI buttons become mode switches that show or hide panels
 * and add or remove back-command listeners. Startup is a coroutine that reads the player's house,
 * waits for the world view, then initialises the GUI; after GUI init it shows the main view and
 * hands off to the tutorial and timed-action logic. Editing keeps one selected item view, and
 * committing it buys, saves or removes that item. Confirming the design applies the house drops
 * and loads the next scene after the GUI closes.
 */
using System;
using System.Collections;
using UnityEngine;
using _GarmeRel.Scripts.Tutorial;
using Action = System.Action;

public class HouseEditorSceneManager
{
    /// <summary>
    /// Set by the constructor, so it always points to the most recently constructed manager.
    /// </summary>
    public static HouseEditorSceneManager instance;

    /// <summary>
    /// Starts as MainView, the enum's first member. Most click handlers branch on this value.
    /// </summary>
    private Mode _mode;

    private WorldView _worldView;
    private UI.BuildSceneGUI _gui;
    /// <summary>
    /// Null in main view. It is also null in DecorItemEditing while a market item is still loading;
    /// OnWorldEmptyClick and OnWorldDecorItemClick check for that state.
    /// </summary>
    private DecorItemView _selectedDecorItemView;

    /// <summary>
    /// Read from the world view once its Init coroutine has finished. It sets the pager's page
    /// count in photo mode.
    /// </summary>
    private int _photoCameraCount;
    private int _currentPhotoCameraIndex;

    /// <summary>
    /// Non-null while a design finalisation is open. OnDesignFinalizeButtonClick ignores clicks
    /// until cancel or confirm clears it.
    /// </summary>
    private DesignFinalizer _designFinalizer;

	private int _houseId;

	private bool _decorItemWasClickedForTutorial;

	
	
	/// <summary>
	/// Raised once, at the end of OnGuiInitDone, and then cleared, so each handler runs a single
	/// time.
	/// </summary>
	public event Action OnFullyLoaded;
	public event Action OnSwitchFromCameraView;

	
	public bool DecorItemWasClickedForTutorial {
		get => _decorItemWasClickedForTutorial;
		set => _decorItemWasClickedForTutorial = value;
	}
	
	
	public HouseEditorSceneManager(UI.BuildSceneGUI gui)
    {
        instance = this;

        _gui = gui;
        _worldView = _gui.World;
    }

    public void OnStart()
    {
        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(StartRoutine());
    }

    /// <summary>
    /// If the house library has no entry for the player's house, it shows a no-content alert and
    /// stops. The GUI is then never initialised, and OnFullyLoaded never fires.
    /// </summary>
    private IEnumerator StartRoutine()
    {
	    _houseId = Main.Instance.player.GetHouse().id;
	    HouseLibItem houseLib = HouseLibrary.Instance.GetItem(_houseId);

	    if (houseLib == null)
	    {
		    WindowsManager.Instance.ShowBoardAlertWindow(BoardAlertWindow.Type.NoContent);
		    yield break; 
	    }
	    
	    // Waits for the world to load before reading the photo camera count from it.
	    yield return _worldView.Init();

        _photoCameraCount = _worldView.GetPhotoCameraCount();

        // Subscribes before calling Init, so the handler is in place even if Init raises
        // OnInitDone straight away.
        _gui.OnInitDone += OnGuiInitDone;
        _gui.Init();
    }

    private void OnGuiInitDone()
    {
	    // Unsubscribes first, so this setup runs only once per subscription.
	    _gui.OnInitDone -= OnGuiInitDone;
		
        HideAll();
        SwitchToMainViewMode();

        TutorialManager.Instance.OnHouseEditorGuiInitDone();
		_gui.OnClose += OnGuiClose;

		// The start windows may already be showing. If so, it continues at once; otherwise it
		// waits for the event.
		if (!_gui.startWindowsShown)
		{
			_gui.OnStartWindowsShown += OnStartWindowsShown;
		}
		else
		{
			OnStartWindowsShown();
		}

		if (OnFullyLoaded != null)
		{
			OnFullyLoaded();
			OnFullyLoaded = null;
		}
    }

    private void OnGuiClose()
    {
	    _gui.OnClose -= OnGuiClose;
		TutorialManager.Instance.OnHouseEditorGuiClose();
    }

    
    private void OnStartWindowsShown()
    {
		_gui.OnStartWindowsShown -= OnStartWindowsShown;

		// The restriction listener lives only as long as the GUI; RemoveRestrictionModeListener
		// drops it on close.
		TutorialUILockController.Instance.OnRestrictedModeChange += ToggleWorldRestriction;
		_gui.OnClose += RemoveRestrictionModeListener;

		// The event reports only later changes, so a restrict mode that is already on is applied
		// here.
		if (TutorialUILockController.Instance.IsRestrictModeEnabled)
	    {
		    ToggleWorldRestriction(true);
	    }
		
		TutorialManager.Instance.TryStartHouseEditorSceneTutor();
		
		_gui.OnClose += RemoveActionListeners;
		// While a tutorial step is showing, the action offer is skipped here. TryShowAction is
		// public and can be called later.
		if (!TutorialManager.Instance.IsStepShowing)
		{
			TryShowAction();
		}
    }

    /// <summary>
    /// A time left of 0 or more means an action is running; a negative value means none is, so it
    /// tries to start one. With 120 left, only the panel shows. With -1 and a successful start, the
    /// panel and the action window both show. If the start fails, it waits for OnStart instead.
    /// ShowAction is unsubscribed at the start so repeated calls never stack it.
    /// </summary>
    public void TryShowAction()
    {
	    ActionController.Instance.OnStart -= ShowAction;
	    int timeLeft = ActionController.Instance.GetTimeLeft();
	    bool isStarted = timeLeft >= 0;
	    if (timeLeft < 0)
	    {
		    isStarted = ActionController.Instance.TryStartAction();
	    }

	    if (isStarted)
	    {
		    _gui.ShowActionPanelIfNeed();
		    if (timeLeft < 0)
		    {
			    WindowsManager.Instance.ShowActionWindow();
		    }

		    // Watches each tick so that, once the action runs out, the next start is shown through
		    // ShowAction.
		    ActionController.Instance.OnTick += TryHandleActionTimeout;
	    }
	    else
	    {
		    ActionController.Instance.OnStart += ShowAction;
	    }
    }

    private void RemoveActionListeners()
    {
	    _gui.OnClose -= RemoveActionListeners;
	    ActionController.Instance.OnStart -= ShowAction;
	    ActionController.Instance.OnTick -= TryHandleActionTimeout;
    }

    /// <summary>
    /// When time runs out, it re-arms ShowAction for the next OnStart. The remove-then-add on every
    /// expired tick keeps a single subscription.
    /// </summary>
    private void TryHandleActionTimeout()
    {
	    int timeLeft = ActionController.Instance.GetTimeLeft();
	    if (timeLeft < 0)
	    {
		    ActionController.Instance.OnStart -= ShowAction;
		    ActionController.Instance.OnStart += ShowAction;
	    }
    }
    
    private void ShowAction()
    {
	    _gui.ShowActionPanelIfNeed();
	    WindowsManager.Instance.ShowActionWindow();
    }

    private void RemoveRestrictionModeListener()
    {
	    TutorialUILockController.Instance.OnRestrictedModeChange -= ToggleWorldRestriction;
    }
    
    /// <summary>
    /// True freezes world updates and disables camera panning and zooming; false restores them.
    /// </summary>
    public void ToggleWorldRestriction(bool value)
    {
	    _worldView.IgnoreUpdates = value;
	    _worldView.CamMover.enabled = !value;
	    _worldView.CamZoomer.enabled = !value;
    }

    private void HideAll()
    {
        _gui.HidePlayerPanelIfNeed();
        _gui.HideSoftPanelIfNeed();
        _gui.HideHardPanelIfNeed();
        _gui.HideSettingsButtonIfNeed();
        _gui.HideGoalsButtonIfNeed();
        _gui.HideCameraButtonIfNeed();
        _gui.HideMarketButtonIfNeed();
        _gui.HideInstadesignButtonIfNeed();
        _gui.HideBattlePanelIfNeed();
        _gui.HidePlayButtonIfNeed();

        _gui.HideActionPanelIfNeed();
    }

    /// <summary>
    /// Common exit from every other mode. It drops the market back listener, clears the selection,
    /// returns the camera to main mode, hides the mode panels and shows the main HUD again.
    /// </summary>
    private void SwitchToMainViewMode()
    {
	    Main.Instance.globalInputController.RemoveBackCommandListener(ExitFromMarket);

	    _mode = Mode.MainView;

        _selectedDecorItemView = null;
        _worldView.ClearSelectionIfNeed();
        _worldView.SwitchToMainCameraModeIfNeed();

        _gui.HideMarketPanelIfNeed();
        _gui.HideEditPanelIfNeed();
        _gui.HideBackButtonIfNeed();
        _gui.HidePager();
        _gui.HideLoadingFX();

        _gui.ShowPlayerPanelIfNeed();
        _gui.ShowSoftPanelIfNeed();
        _gui.ShowHardPanelIfNeed();
        _gui.ShowSettingsButtonIfNeed();
        _gui.ShowGoalsButtonIfNeed();
        _gui.ShowCameraButtonIfNeed();
        _gui.ShowMarketButtonIfNeed();
        _gui.ShowInstadesignButtonIfNeed();
        _gui.ShowBattlePanelIfNeed();
        _gui.ShowPlayButtonIfNeed();
        
        _gui.ShowActionPanelIfNeed();
    }

    /// <summary>
    /// Passing false keeps the soft currency panel visible while browsing. Back then exits to main
    /// view through ExitFromMarket.
    /// </summary>
    private void SwitchToMarketMode(DecorCategoryLibItem category = null)
    {
        _mode = Mode.Market;

        _worldView.SwitchToMainCameraModeIfNeed();

        HideAllMainGUI(false);

        _gui.ShowMarketPanel(category);
        Main.Instance.globalInputController.AddBackCommandListener(ExitFromMarket);
    }
    
    /// <summary>
    /// Used for an item dragged or picked from the market. The selection stays null until the world
    /// view finishes loading the item. On success the item is selected, and back removes it. If
    /// loading fails, the editor returns to main view.
    /// </summary>
    private void SwitchToDecorItemEditingMode(DecorLibItem sourceDecorLibItem)
    {
	    Main.Instance.globalInputController.RemoveBackCommandListener(ExitFromMarket);
	    
	    _mode = Mode.DecorItemEditing;
        _selectedDecorItemView = null;

        _gui.HideMarketPanelIfNeed();
        _gui.HideSoftPanelIfNeed();
        _gui.ShowLoadingFX();

        _worldView.LoadAndAddDecorItem(
            sourceDecorLibItem, 
            (DecorItemView loadedDecorItemView) => {
                _gui.HideLoadingFX();

                if (loadedDecorItemView != null)
                {
                    _selectedDecorItemView = loadedDecorItemView;
                    _worldView.SelectDecorItem(_selectedDecorItemView);
                    _gui.ShowEditPanel(_selectedDecorItemView);
					Main.Instance.globalInputController.AddBackCommandListener(OnEditRemoveButtonClick);
                }
				else
				{ // dropped decor item was not loaded
					SwitchToMainViewMode();
				}
            }
        );
    }

    /// <summary>
    /// Used for an item already in the world. Here back applies the edit rather than removing the
    /// item.
    /// </summary>
    private void SwitchToDecorItemEditingMode(DecorItemView targetDecorItemView)
    {
        _mode = Mode.DecorItemEditing;
        _selectedDecorItemView = targetDecorItemView;

        _worldView.SelectDecorItem(_selectedDecorItemView);

        HideAllMainGUI();

        _gui.HideMarketPanelIfNeed();
		_gui.ShowEditPanel(_selectedDecorItemView);	
		Main.Instance.globalInputController.AddBackCommandListener(OnEditApplyButtonClick);
	}

    /// <summary>
    /// Always opens on camera 0 with the hideable walls turned off, matching what
    /// OnPagerPageChanged does for page 0.
    /// </summary>
    private void SwitchToPhotoCameraViewMode()
    {
        _mode = Mode.PhotoCameraView;

        HideAllMainGUI();

        _gui.ShowBackButtonIfNeed();
        _gui.ShowPager(_photoCameraCount);
        _currentPhotoCameraIndex = 0;

        _worldView.SetHideableWallsActive(false); // hide walls
        _worldView.SwitchToPhotoCameraMode(_currentPhotoCameraIndex);
        Main.Instance.globalInputController.AddBackCommandListener(OnBackButtonClick);	
		
		TutorialManager.Instance.CameraModeVisited();
    }
	
	/// <summary>
	/// False leaves the soft panel shown; the market mode uses this.
	/// </summary>
	private void HideAllMainGUI(bool inclueSoftPanel = true)
    {
        _gui.HidePlayerPanelIfNeed();
        if (inclueSoftPanel)
        {
            _gui.HideSoftPanelIfNeed();
        }
        _gui.HideHardPanelIfNeed();
        _gui.HideSettingsButtonIfNeed();
        _gui.HideGoalsButtonIfNeed();
        _gui.HideCameraButtonIfNeed();
        _gui.HideMarketButtonIfNeed();
        _gui.HideInstadesignButtonIfNeed();
        _gui.HideBattlePanelIfNeed();
        _gui.HidePlayButtonIfNeed();
        
        _gui.HideActionPanelIfNeed();
    }

    /// <summary>
    /// Needs a non-null selection. If the placement is invalid but can be restored, it is restored
    /// and treated as valid. A valid new item (null data) is bought when the player has its soft
    /// price; otherwise it is taken off the world and the soft alert opens. A valid moved item has
    /// its new pose saved. A placement that stays invalid is removed from the world. The selection
    /// is cleared in every case.
    /// </summary>
    private void ForceSelectedDecorItemCommit()
    {
        bool isValid = _selectedDecorItemView.TestHasValidIntersections();

        _worldView.ClearSelectionIfNeed();

        if (!isValid && _selectedDecorItemView.canRestoreValidPlacement)
        {
            _selectedDecorItemView.RestoreValidPlacement();
            isValid = true;
        }

        if (isValid)
        {
            if (_selectedDecorItemView.data == null)
            { // new decor item was placed
				DecorLibItem libItem = _selectedDecorItemView.LibItem;
				
				if (Main.Instance.player.HasSoft(libItem.GetSoftPrice()))
				{
					PerformDecorItemPurchasing(_selectedDecorItemView);
				}
				else
				{ // cancel placement - not enough soft
					_worldView.RemoveDecorItem(_selectedDecorItemView);
					_gui.OpenSoftAlertWindow();
				}
            }
            else
            { // transfer - decor item was moved in world
                PerformDecorItemChange(_selectedDecorItemView);
            }
        }
        else
        {
            _worldView.RemoveDecorItem(_selectedDecorItemView);
		}

		_selectedDecorItemView = null;
    }
 
    /// <summary>
    /// Sends the view's current position and rotation to the purchase, stores the returned data on
    /// the view, and reloads the view's placement from that data.
    /// </summary>
    private void PerformDecorItemPurchasing(DecorItemView sourceDecorItemView)
    {
	    DecorLibItem libItem = sourceDecorItemView.LibItem;

        float posX = sourceDecorItemView.GetPosX();
        float posZ = sourceDecorItemView.GetPosZ();
        int rotY = sourceDecorItemView.GetRotY();
        sourceDecorItemView.data = Main.Instance.player.PurchaseNewHouseDecorItem(libItem, posX, posZ, rotY);
        sourceDecorItemView.LoadPlacementFromData();

        LogManager.Instance.Table.AddDecor(libItem);

        AudioManager.Instance.PlaySound("UI/buy_item", false, 0.05f);
    }
	
    private void PerformDecorItemChange(DecorItemView sourceDecorItemView)
    {
	    float posX = sourceDecorItemView.GetPosX();
        float posZ = sourceDecorItemView.GetPosZ();
        int rotY = sourceDecorItemView.GetRotY();
		Main.Instance.player.ChangeHouseDecorItem(sourceDecorItemView.data, posX, posZ, rotY);
    }

    /// <summary>
    /// Outside editing mode, a click starts editing the clicked item. Inside editing mode, a click
    /// on another item moves the selection to it. Clicking the already selected item does nothing.
    /// </summary>
    public void OnWorldDecorItemClick(DecorItemView clickedDecorItemView)
    {
        if (_mode != Mode.DecorItemEditing)
        {
            SwitchToDecorItemEditingMode(clickedDecorItemView);
        }
        else if (clickedDecorItemView != _selectedDecorItemView)
        {
			// A null selection during editing means a market item is still loading. That load is
			// aborted, and the clicked item is selected in its place.
			if(_selectedDecorItemView == null ){
				_worldView.AbortDecorItemLoading();
				
				_selectedDecorItemView = clickedDecorItemView;
				_worldView.SelectDecorItem(_selectedDecorItemView);
				_gui.ShowEditPanel(_selectedDecorItemView);
			} else {
				// Commits the previous item first. Both back listeners are then removed and Apply
				// added again, so exactly one Apply listener remains for the new selection.
				ForceSelectedDecorItemCommit();
				Main.Instance.globalInputController.RemoveBackCommandListener(OnEditRemoveButtonClick);
				Main.Instance.globalInputController.RemoveBackCommandListener(OnEditApplyButtonClick);
				Main.Instance.globalInputController.AddBackCommandListener(OnEditApplyButtonClick);

				_selectedDecorItemView = clickedDecorItemView;
				_worldView.SelectDecorItem(_selectedDecorItemView);
				_gui.SwitchEditPanelTarget(_selectedDecorItemView);
			}
        }
    }

    /// <summary>
    /// Acts only in market mode, or in editing mode while a new item is still loading. Other empty
    /// clicks are ignored.
    /// </summary>
    public void OnWorldEmptyClick()
    {
        if (_mode == Mode.Market)
        {
            SwitchToMainViewMode();
        }
        else if (_mode == Mode.DecorItemEditing && _selectedDecorItemView == null)
        { // selected decor item is not loaded yet
			_worldView.AbortDecorItemLoading();
            SwitchToMainViewMode();
        }
    }

    public void OnMarketButtonClick()
    {
        if (_mode == Mode.Market)
        {
            SwitchToMainViewMode();
        }
        else
        {
            SwitchToMarketMode();
        }
    }

    public void OnCameraButtonClick()
    {
	    LogManager.Instance.Table.AddCameraButtonClick(true, 0);

	    SwitchToPhotoCameraViewMode();
    }

    /// <summary>
    /// Leaves photo mode, logs the exit as camera index 0 and notifies listeners before returning
    /// to main view.
    /// </summary>
    public void OnBackButtonClick()
    {
	    Main.Instance.globalInputController.RemoveBackCommandListener(OnBackButtonClick);

	    LogManager.Instance.Table.AddCameraButtonClick(false, 0);
	    OnSwitchFromCameraView?.Invoke();
        SwitchToMainViewMode();
    }

    /// <summary>
    /// Page 0 keeps the hideable walls off; every other page turns them back on.
    /// </summary>
    public void OnPagerPageChanged(int page)
    {
        _currentPhotoCameraIndex = page;
	    LogManager.Instance.Table.AddCameraButtonClick(true, _currentPhotoCameraIndex);

        _worldView.SetHideableWallsActive(_currentPhotoCameraIndex == 0 ? false : true);

        _worldView.SwitchPhotoCamera(_currentPhotoCameraIndex);
    }

    public void GoToMarket(DecorCategoryLibItem category = null)
    {
        SwitchToMarketMode(category);
    }

    public void ExitFromMarket()
    {
        SwitchToMainViewMode();
    }

	/// <summary>
	/// Shares the checks of OnMarketDecorClick. If either condition fails, an alert names the
	/// failed ones and editing does not start.
	/// </summary>
	public void OnMarketDecorDragOut(DecorLibItem sourceDecorLibItem)
	{
		bool decorLikeConditionMet = Main.Instance.player.DecorLikeConditionMet(sourceDecorLibItem);
		bool decorHouseConditionMet = Main.Instance.player.DecorHouseConditionMet(sourceDecorLibItem);

		if (!decorLikeConditionMet || !decorHouseConditionMet)
		{
			_gui.OpenDecorConditionsAlertWindow(decorLikeConditionMet, decorHouseConditionMet);
			return;
		}

		_decorItemWasClickedForTutorial = true;
        SwitchToDecorItemEditingMode(sourceDecorLibItem);
	}
	
    public void OnMarketDecorClick(DecorLibItem sourceDecorLibItem)
    {
		bool decorLikeConditionMet = Main.Instance.player.DecorLikeConditionMet(sourceDecorLibItem);
		bool decorHouseConditionMet = Main.Instance.player.DecorHouseConditionMet(sourceDecorLibItem);

		if (!decorLikeConditionMet || !decorHouseConditionMet)
		{
			_gui.OpenDecorConditionsAlertWindow(decorLikeConditionMet, decorHouseConditionMet);
		}
		else
		{
			_decorItemWasClickedForTutorial = true;
			SwitchToDecorItemEditingMode(sourceDecorLibItem);
		}
    }

	public void OnDroppedDecorItemWasNotLoaded()
	{
		_worldView.AbortDecorItemLoading();
		SwitchToMainViewMode();
	}

	/// <summary>
	/// Removes both back listeners, because either one may be registered depending on how editing
	/// started.
	/// </summary>
	public void OnEditApplyButtonClick()
    {
		Main.Instance.globalInputController.RemoveBackCommandListener(OnEditApplyButtonClick);
		Main.Instance.globalInputController.RemoveBackCommandListener(OnEditRemoveButtonClick);

		ForceSelectedDecorItemCommit();
		
		SwitchToMainViewMode();
    }

    /// <summary>
    /// Needs a selection. An owned item (non-null data) asks for confirmation first; an item not
    /// yet bought is removed at once.
    /// </summary>
    public void OnEditRemoveButtonClick()
    {
	    Main.Instance.globalInputController.RemoveBackCommandListener(OnEditApplyButtonClick);
	    Main.Instance.globalInputController.RemoveBackCommandListener(OnEditRemoveButtonClick);

	    if (_selectedDecorItemView.data != null)
	    {
		    LocaleLibrary.HouseEditorLocale.DecorRemoveConfirmLocale locale = Localization.Instance.locale.UI.houseEditor.decorRemoveConfirm;
		    WindowsManager.Instance.ShowAlertWindow(locale.title, locale.message, OnDecorItemRemovingConfirmationDone);
	    }
	    else
	    {
		    OnDecorItemRemovingConfirmationDone(true);
	    }
    }

    /// <summary>
    /// A cancelled confirmation changes nothing here.
    /// </summary>
    private void OnDecorItemRemovingConfirmationDone(bool isConfirmed)
    {
	    if (!isConfirmed)
	    {
		    return;
	    }
	    
	    RemoveDecorItem(_selectedDecorItemView);
		
	    SwitchToMainViewMode();
    }

    /// <summary>
    /// Gives the selected view a target rotation; a selection must exist.
    /// </summary>
    public void RotateSelectedDecorItem(int rotation) 
    {
        _selectedDecorItemView.SetTargetRotation(rotation);
    }
	
	public void OnLeanRotationStart()
	{
		_gui.OnLeanRotationStart();
	}
	
	public void OnLeanRotationStop()
	{
		_gui.OnLeanRotationStop();
	}

	public void OnLeanRotatorValueChanged(float delta)
    {
        _gui.OnLeanRotatorValueChanged(delta);
    }
	public void ShowBattlePanelForTutorial()
	{
		_gui.ShowBattlePanelIfNeed();
	}
	public PlayButton GetPlayButtonForTutorial()
	{
		return _gui.GetPlayButtonForTutorial();
	}

	public BaseButton GetGoalsButtonForTutorial()
	{
		return _gui.GetGoalsButtonForTutorial();
	}

	public BaseButton GetCompleteDesignButtonForTutorial()
	{
		return _gui.GetCompleteDesignButtonForTutorial();
	}

	public UI.BuildPanel GetBuildPanelForTutorial()
	{
		return _gui.buildPanel;
	}

	public BattlePanel GetBattleButtonForTutorial()
	{
		return _gui.GetBattlePanelForTutorial();
	}

	public UI.ConfirmBuildPanel GetConfirmBuildPanelForTutorial()
	{
		return _gui.GetConfirmBuildPanelForTutorial();
	}

	public BaseButton GetOpenBuildPanelButtonForTutorial()
	{
		return _gui.GetOpenBuildPanelButtonForTutorial();
	}

	public void SetupBackButtonForTutorial()
	{
		_gui.HideOpenButtonForTutorial();
	}

	public GameObject GetSwipeTargetForTutorial()
	{
		return _gui.Pager.HBox.gameObject;
	}

    /// <summary>
    /// The sale reads _selectedDecorItemView rather than the parameter, so callers pass the
    /// selected view, as OnDecorItemRemovingConfirmationDone does. Only owned items are sold and
    /// play the buyback sound.
    /// </summary>
    private void RemoveDecorItem(DecorItemView targetDecorItemView)
    {
        _worldView.ClearSelectionIfNeed();
        _worldView.RemoveDecorItem(targetDecorItemView);
		if (_selectedDecorItemView.data != null)
		{
			Main.Instance.player.SellHouseDecorItem(_selectedDecorItemView.data, _selectedDecorItemView.LibItem);
			AudioManager.Instance.PlaySound("UI/buyback_item", false, 0.05f);
		}

		_selectedDecorItemView = null;
    }

    /// <summary>
    /// Ignores the click while a finalisation is open. Throws if called outside main view or photo
    /// view.
    /// </summary>
    public void OnDesignFinalizeButtonClick()
    {
        if (_designFinalizer != null)
        {
            return;
        }

        if (_mode != Mode.MainView && _mode != Mode.PhotoCameraView)
        {
            throw new InvalidOperationException("wrong current mode!");
        }

        _designFinalizer = new DesignFinalizer(_gui, _worldView);
    }

    public void OnDesignFinalizeCanceled()
    {
        _designFinalizer = null;
    }

	/// <summary>
	/// Grants the house drops, marks the house complete and shows the end window. The window's hard
	/// amount is 0 when the drops carry no currency.
	/// </summary>
	public void OnDesignFinalizeConfirmed()
	{
        _designFinalizer = null;

		var player = Main.Instance.player;

        HouseLibItem libItem = HouseLibrary.Instance.GetItem(_houseId);
        player.ApplyDrops(libItem.Drops, true);

        player.OnHouseCompleted();

        int hard = libItem.Drops.currency != null ? libItem.Drops.currency.hard : 0;
        WindowsManager.Instance.ShowHouseEndWindow(hard, OnHouseEndWindowDone);
    }
	
	public bool IsCameraViewMode()
	{
		return _mode == Mode.PhotoCameraView;
	}

	/// <summary>
	/// The reload and the scene change are deferred to OnClose, so they run after the GUI has
	/// closed. House id 1 reopens the house editor; any other id goes to the instadesign scene.
	/// </summary>
	private void OnHouseEndWindowDone()
    {
		_gui.OnClose += () => {
			Main.Instance.houseProgressController.LoadCurrentHouse();
			Main.Instance.houseImageController.ReloadForNewHouse(_houseId);

			if (_houseId == 1)
			{ 
				Main.Instance.sceneController.LoadHouseEditorScene();
			}
			else
			{
				Main.Instance.sceneController.LoadInstadesignScene(null);
			}
		};

		_gui.Close();
	}

    private enum Mode
    {
        MainView,
        Market,
        DecorItemEditing,
        PhotoCameraView
    }
} // end class HouseEditorSceneManager

 /*
  * Builds the editable house scene and turns pointer input into decor selection, dragging and
  * camera control. Init runs as a coroutine: it loads the house scene, creates the house
  * controller and render manager, turns off light shadows and waits until every saved decor item
  * has loaded. It then enters main camera mode and hooks up the camera and rotation handlers.
  * Update does nothing until Init has set the house data, and handles clicks and drags only in
  * main camera mode. SelectDecorItem and ClearSelectionIfNeed keep selection, highlight,
  * intersection tracking and camera activity in step.
  */
 using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WorldView : MonoBehaviour
{
    /// <summary>
    /// Pointer travel in pixels below which a press and release count as a click rather than a
    /// drag.
    /// </summary>
    private const int CLICK_RECOGNITION_THRESHOLD = 20;

	[SerializeField] private Lean.Touch.LeanCameraMove   camMover;
	[SerializeField] private Lean.Touch.LeanCameraZoom   camZoomer;
    [SerializeField] private LeanTouchRotator _rotator;
    [SerializeField] private Transform          decorParent;
	[SerializeField] private LayerMask          raycastMask;
    [SerializeField] private RenderManager renderManager;

    [Header("Highlight")]
    [SerializeField] private cakeslice.OutlineEffect outlineEffect;

    private int                                           _globalDecorId;
    private List<DecorItemView>                           _decorItemViews;
    private HouseLibItem                                  _houseLib;
    private HouseController                               _houseController;
    private DecorBundleHelper                             _decorBundleHelper;
    /// <summary>
    /// Offset from the floor point under the cursor to the dragged item, so the item keeps its grip
    /// point instead of jumping under the cursor.
    /// </summary>
    private Vector3                                       _draggingMousePositionDelta;
    private HighlightController                           _highlightController;
    private bool                                          _decorItemDraggingIsActive;
    private Vector3                                       _lastMouseDownPosition;
    private bool                                          _isWaitingForMouseUp;
    private Vector3                                       _lastUpdateMousePosition;
    private CameraMode                                    _cameraMode = CameraMode.Undefined;
    private HouseLibItem.CameraLimiters.CameraData        _minCamLimitersData;
    private HouseLibItem.CameraLimiters.CameraData        _maxCamLimitersData;
    private float                                         _lastUpdateSimpleCameraFOV;
    private DecorItemView                                 _selectedDecorItemView;
    
    //Two examples of using pending decor item loading:
    //- 1. Item loading was canceled by the user by clicking on the item from the decor panel before the item is loaded
    //- 2. User opens decor panel and expects several items to be loaded. 
    //      If he opens the panel again while a part of the items is loading, then the ids of the new items will not have time to increase to the moment of the first loading ending.
    //      This may cause incorrect work with item selection.
    private static int _decorLoadingIdCounter;
    /// <summary>
    /// Id of the one abortable load whose result is still used. A value of 0 matches no load,
    /// because the counter is pre-incremented from 0.
    /// </summary>
    private int        _pendingDecorLoadingId;
    public  cakeslice.OutlineEffect OutlineEffect           { get { return outlineEffect; } }
	public  Transform               DecorParent             { get { return decorParent; } }
	public  Lean.Touch.LeanCameraMove    CamMover           { get { return camMover; } }
	public  Lean.Touch.LeanCameraZoom    CamZoomer          { get { return camZoomer; } }
	public  RenderManager                RenderManager      { get { return renderManager; } }
	public  bool                         IgnoreUpdates      { get; set; }

    public IEnumerator Init()
    {
        _decorItemViews             = new List<DecorItemView>();
        _highlightController        = new HighlightController();
        _highlightController.Init(this);
		_decorBundleHelper          = new DecorBundleHelper();
        _decorBundleHelper.Init(this);

        int houseId = Main.Instance.player.GetHouse().id;

        _houseLib = HouseLibrary.Instance.GetItem(houseId);

        bool sceneLoaded = false;
        // The callback only raises a flag, and the next line polls it.
        Main.Instance.sceneController.LoadHouseScene(_houseLib, () => { sceneLoaded = true; });

        yield return new WaitUntil(() => sceneLoaded);

        _houseController = new HouseController();
        _houseController.Init();

        renderManager.Init(this,
                            _houseController.MainCamera,
                            _houseController.PhotoCameras, _houseLib.camera);

        foreach (var light in FindObjectsOfType<Light>())
        {
            light.shadows = LightShadows.None;
        }

        //loading furniture items
        var playerHouseData       = Main.Instance.player.GetHouse();
        // Each load lowers the counter in its callback, including loads whose bundle gave no
        // object, so the wait ends once every callback has run. With an empty decor list it ends
        // at once.
        int loadingCount          = 0;
        foreach (var decorItemData in playerHouseData.decorList)
        {
            loadingCount++;
            LoadDecorItemViewFromData(decorItemData, () => loadingCount--);
        }
        yield return new WaitWhile(() => loadingCount > 0);

        //activating cameras
        renderManager.InitMainCameraMode();

        InitCamMoverAndCamZoomer();
	    InitLeanTouchRotator();
    }

    public void DeactivateRenderManager()
    {
        renderManager.Deactivate();
    }

    private void LoadDecorItemViewFromData(PlayerData.House.Decor itemData, Action onDone)
    {
        var libItem = DecorLibrary.Instance.GetItem(itemData.id);

        LoadFurnitureItemFromLibItem(libItem, loadedDecorItemView =>
        {
            // A decor whose bundle gave no object is left out of the room, so Init still ends.
            if (loadedDecorItemView != null)
            {
                // The saved placement is applied after the view exists, replacing the drop point
                // set while loading.
                loadedDecorItemView.data = itemData;
                loadedDecorItemView.LoadPlacementFromData();
            }
            onDone();
        });
    }

    private void InitCamMoverAndCamZoomer()
    {
        _minCamLimitersData = _houseLib.camera.min;
        _maxCamLimitersData = _houseLib.camera.max;

        camZoomer.ZoomMin = _minCamLimitersData.angle;
        camZoomer.ZoomMax = _maxCamLimitersData.angle;
        UpdateCamMoverBounds();

        // Moving and zooming each hold a main camera activity from begin to end.
        camMover.onBeginMoving += renderManager.AddMainCameraActivity;
        camMover.onEndMoving   += renderManager.RemoveMainCameraActivity;

        camZoomer.onBeginZooming += renderManager.AddMainCameraActivity;
        camZoomer.onEndZooming   += renderManager.RemoveMainCameraActivity;
	}

    private void InitLeanTouchRotator()
    {
        _rotator.OnValueChanged += OnLeanRotatorValueChanged;
        _rotator.OnRotationStop += OnLeanRotationStop;
        _rotator.OnRotationStart += OnLeanRotationStart;
        // Rotation stays off until an item is selected.
        _rotator.IsRotationAllowed = false;
    }

    private void OnLeanRotationStart()
    {
        HouseEditorSceneManager.instance.OnLeanRotationStart();
        DisableMoverAndZoomer();
    }

    private void OnLeanRotationStop()
    {
        HouseEditorSceneManager.instance.OnLeanRotationStop();
        EnableMoverAndZoomer();
    }

    private void OnLeanRotatorValueChanged(float delta)
    {
        HouseEditorSceneManager.instance.OnLeanRotatorValueChanged(delta);
    }

	private void UpdateCamMoverBounds()
	{
		float currentSimpleCameraFOV = renderManager.SimpleCamera.fieldOfView;
		// Skips the work when the FOV is unchanged, and before InitCamMoverAndCamZoomer has set
		// the limits.
		if(currentSimpleCameraFOV == _lastUpdateSimpleCameraFOV
		|| _minCamLimitersData    == null)
			return;

		// Maps the FOV onto the min-to-max angle range. With angles 30 and 60 and a FOV of 45,
		// lerp is 0.5 and each bound lands halfway between its two values. Mathf.Lerp clamps to
		// 0..1, so a FOV outside the range takes the nearer limit.
		float lerp = ( currentSimpleCameraFOV - _minCamLimitersData.angle )
		/ ( _maxCamLimitersData.angle - _minCamLimitersData.angle );

		float minBx = Mathf.Lerp( _minCamLimitersData.minX,
			_maxCamLimitersData.minX,
			lerp );
		float maxBx = Mathf.Lerp( _minCamLimitersData.maxX,
			_maxCamLimitersData.maxX,
			lerp );
		float minBz = Mathf.Lerp( _minCamLimitersData.minZ,
			_maxCamLimitersData.minZ,
			lerp );
		float maxBz = Mathf.Lerp( _minCamLimitersData.maxZ,
			_maxCamLimitersData.maxZ,
			lerp );

		camMover.BoundsX = new Vector2( minBx,
			maxBx );
		camMover.BoundsZ = new Vector2( minBz,
			maxBz );

		_lastUpdateSimpleCameraFOV = currentSimpleCameraFOV;
	}

	private void Update()
	{
        if(_houseLib        == null
        || _houseController == null){
            return;
        }

		if(IgnoreUpdates)
			return;

        UpdateCamMoverBounds();

        if(_cameraMode == CameraMode.Main)
        {
            UpdateMainCameraMode();
        }
	}

    private void UpdateMainCameraMode()
    {
        if(_decorItemDraggingIsActive)
            UpdateDecorItemDragging();
        else if(Input.GetMouseButtonDown(0) && (Lean.Touch.LeanTouch.Fingers.Count == 0 || !Lean.Touch.LeanTouch.Fingers[0].StartedOverGui))
        {
            // A press counts only when no Lean finger exists or the first one began outside the
            // GUI. Pressing on the selected item starts a drag at once.
            _lastMouseDownPosition = Input.mousePosition;
            _isWaitingForMouseUp   = true;

            if(_selectedDecorItemView != null
            && TestSelectedDecorViewIsAtScreenPoint(Input.mousePosition))
                ActivateDecorItemDragging(_selectedDecorItemView.transform.localPosition
                                            - GetFloorPointUnderMouseCursor());
        }
        else if(_isWaitingForMouseUp && Input.GetMouseButtonUp(0))
        {
            _isWaitingForMouseUp = false;

            // Only a short press is a click; a longer move was a camera pan.
            if(Vector3.Distance(_lastMouseDownPosition, Input.mousePosition) < CLICK_RECOGNITION_THRESHOLD )
            {
                // Physics raycasts skip inactive objects, so a hidden decor parent is shown just
                // for this hit test and then hidden again.
                bool decorParentShouldBeActivated = !decorParent.gameObject.activeSelf;
                if(decorParentShouldBeActivated)
                    decorParent.gameObject.SetActive(true);
                var decorItemViewUnderCursor
                    = FindDecorItemViewByScreenPoint(_lastMouseDownPosition);
                if(decorParentShouldBeActivated)
                    decorParent.gameObject.SetActive(false);

                if(decorItemViewUnderCursor != null)
                {
                    HouseEditorSceneManager.instance.OnWorldDecorItemClick(decorItemViewUnderCursor);
                }
                else
                {
                    HouseEditorSceneManager.instance.OnWorldEmptyClick();
                }
            }
        }
    }

    private void UpdateDecorItemDragging()
    {
        if(_selectedDecorItemView != null
        && Input.GetMouseButton(0))
        {
            // The item moves only when the cursor has moved, which avoids a raycast every frame.
            if(Input.mousePosition != _lastUpdateMousePosition)
            {
                _selectedDecorItemView.transform.position = GetFloorPointUnderMouseCursor()
                                                             + _draggingMousePositionDelta;
                _lastUpdateMousePosition = Input.mousePosition;
            }
        }
        else if(Input.GetMouseButtonUp(0))
        {
            // On release the placement is fixed and the camera controls return. A drag begun for
            // an item that is still loading ends with nothing selected, and that case is reported.
            if(_selectedDecorItemView != null)
                _selectedDecorItemView.FixateCurrentPlacement();
            DeactivateDecorItemDragging();

            if(_selectedDecorItemView == null)
                HouseEditorSceneManager.instance.OnDroppedDecorItemWasNotLoaded();
        }
    }

    private Vector3 GetFloorPointUnderMouseCursor()
    {
        return GetFloorPointUnderScreenPoint( Input.mousePosition );
    }

    private Vector3 GetFloorPointUnderScreenPoint(Vector3 screenPoint)
    {
        var ray  = renderManager.SimpleCamera.ScreenPointToRay(screenPoint);
        var hits = Physics.RaycastAll(ray, 100);
        foreach(var hit in hits)
        {
            string hitTag = hit.collider.gameObject.tag;
            if(hitTag == "floor" || hitTag == "ground")
                return hit.point;
        }
        // With no floor or ground hit within 100 units, the point falls back to the world origin.
        return Vector3.zero;
    }

    private void ActivateDecorItemDragging(Vector3 delta)
    {
        _decorItemDraggingIsActive         = true;
        _draggingMousePositionDelta        = delta;
        // Rotation and camera movement are blocked while dragging, so one gesture drives only the
        // item.
        _rotator.IsRotationAllowed         = false;
        DisableMoverAndZoomer();
    }

    private void DeactivateDecorItemDragging()
    {
        _decorItemDraggingIsActive         = false;
        _rotator.IsRotationAllowed         = true;
        EnableMoverAndZoomer();
    }

    private bool TestSelectedDecorViewIsAtScreenPoint(Vector3 screenPoint)
    {
        var ray  = renderManager.SimpleCamera.ScreenPointToRay(screenPoint);
        var hits = Physics.RaycastAll(ray, 100, raycastMask);
        // Any hit of the selected item counts, whatever the order of the hit list.
        for(int i = hits.Length - 1; i >= 0; --i )
        {
            var hit                  = hits[i];
            var itemViewUnderCursor = hit.collider.GetComponent<DecorItemView>();
            if(itemViewUnderCursor == _selectedDecorItemView)
                return true;
        }
        return false;
    }

    private DecorItemView FindDecorItemViewByScreenPoint(Vector3 screenPoint)
    {
        var ray  = renderManager.SimpleCamera.ScreenPointToRay(screenPoint);
        var hits = Physics.RaycastAll(ray, 100, raycastMask);
        // RaycastAll gives no order: the farthest hit goes first, so the backward scan takes the
        // nearest item.
        Array.Sort(hits, (a, b) => b.distance.CompareTo(a.distance));
        for(int i = hits.Length - 1; i >= 0; --i )
        {
            var hit                  = hits[i];
            var itemViewUnderCursor = hit.collider.GetComponent<DecorItemView>();
            if(itemViewUnderCursor != null)
                return itemViewUnderCursor;
        }
        return null;
    }

    public void EnableMoverAndZoomer()
    {
        camMover.enabled  = true;
        camZoomer.enabled = true;
    }

    public void DisableMoverAndZoomer()
    {
        camMover.enabled  = false;
        camZoomer.enabled = false;
    }

    public void SetWorldEnabled(bool value)
    {
        _houseController.SetRootActive(value);
        decorParent.gameObject.SetActive(value);
    }

    public void AbortDecorItemLoading()
    {
        // No load id equals 0, so the result of any pending abortable load is dropped when it
        // arrives.
        _pendingDecorLoadingId = 0;
    }
    private void LoadFurnitureItemFromLibItem(
        DecorLibItem libItem,
        Action<DecorItemView> onDone,
        bool isAbortable = false)
    {
        // Non-abortable loads keep id 0 and skip the check. Each abortable load replaces the
        // pending id, so an earlier abortable load is dropped when it returns.
        int decorLoadingId = 0;
        if(isAbortable)
            _pendingDecorLoadingId = decorLoadingId
                = ++_decorLoadingIdCounter;

        _decorBundleHelper.GetDecor<GameObject>(libItem, "root.prefab", obj =>
        {
            // A dropped load neither instantiates anything nor calls onDone.
            if(isAbortable
            && decorLoadingId != _pendingDecorLoadingId)
                return;

            DecorItemView decorItemView = null;
            if ((obj as GameObject) != null)
            {
                // The running uid keeps instance names unique, e.g. decor_type12_id3 for library
                // id 12 as the fourth instance.
                int uid = _globalDecorId++;
                var prefab  = obj as GameObject;
                var newDecorFurnObject = Instantiate(prefab, decorParent);
                newDecorFurnObject.name = string.Format("decor_type{0}_id{1}", libItem.id, uid);

                decorItemView = newDecorFurnObject.AddComponent<DecorItemView>();
                decorItemView.Init(libItem, this);
                _decorItemViews.Add(decorItemView);

                // A held button places the new item under the cursor; otherwise it goes under the
                // screen centre.
                var dropPoint = Input.GetMouseButton(0)
                    ? Input.mousePosition
                    : new Vector3(Screen.width / 2, Screen.height / 2);
                decorItemView.transform.localPosition     = GetFloorPointUnderScreenPoint(dropPoint);
            }

            if(onDone != null)
                onDone(decorItemView);
        });
    }

    internal void OnDecorItemIntersectionStatusChanged()
    {
        if(_selectedDecorItemView != null)
            UpdateSelectedDecorHighlight();
    }

    private void UpdateSelectedDecorHighlight()
    {
        if(_selectedDecorItemView.TestHasValidIntersections())
            _highlightController.SetPositiveStyle();
        else
            _highlightController.SetNegativeStyle();
    }

	public void SwitchToMainCameraModeIfNeed()
	{
        // Repeated calls do nothing. Leaving photo mode hides the photo view, then restores
        // controls, shadows, world and hidden walls before the render manager switches.
        if(_cameraMode == CameraMode.Main)
        {
            return;
        }

        if(_cameraMode == CameraMode.Photo)
            renderManager.HidePhotoCameraView();

        _cameraMode = CameraMode.Main;

        EnableMoverAndZoomer();
        SetLightShadows(LightShadows.None);
        SetWorldEnabled(true);
        _houseController.SetHidableWallsActive(false);

        renderManager.SwitchToMainCameraMode();
    }

    public void SwitchToPhotoCameraMode(int targetPhotoCameraIndex)
	{
        _cameraMode = CameraMode.Photo;

        DisableMoverAndZoomer();
        renderManager.SwitchToPhotoCameraMode();
        SetLightShadows(LightShadows.Hard);
        SwitchPhotoCamera(targetPhotoCameraIndex);
    }

    public void SetLightShadows(LightShadows lightShadows)
    {
        _houseController.SetLightShadows(lightShadows);
    }

    public void SetHideableWallsActive(bool value)
    {
        _houseController.SetHidableWallsActive(value);
    }

    public void SwitchPhotoCamera(int targetPhotoCameraIndex)
	{
        // The world is shown only while the render manager draws the chosen photo camera, then
        // hidden again until main mode shows it.
        SetWorldEnabled(true);

        renderManager.ShowPhotoCameraView(targetPhotoCameraIndex);

        SetWorldEnabled(false);
    }

    public void SelectDecorItem(DecorItemView targetDecorItemView)
    {
        // A main camera activity is added only when nothing was selected, matching the single
        // removal in ClearSelectionIfNeed.
        if(_selectedDecorItemView != null)
            _selectedDecorItemView.StopIntersectionTracking();
        else
            renderManager.AddMainCameraActivity();

        _selectedDecorItemView = targetDecorItemView;
        _highlightController.ShowOnDecor(_selectedDecorItemView);
        _selectedDecorItemView.StartIntersectionTracking();
        _rotator.IsRotationAllowed = true;
    }

    public void ClearSelectionIfNeed()
    {
        if(_selectedDecorItemView == null)
            return;

        _selectedDecorItemView.StopIntersectionTracking();
        _selectedDecorItemView = null;
        _highlightController.Hide();
        renderManager.RemoveMainCameraActivity();

        _rotator.IsRotationAllowed = false;
    }

    public void LoadAndAddDecorItem(DecorLibItem sourceDecorLibItem, Action<DecorItemView> onDone)
    {
        Debug.Log("WorldView : LoadAndAddDecorItem -> id : " + sourceDecorLibItem.id);

        LoadFurnitureItemFromLibItem(sourceDecorLibItem, onDone, isAbortable: true);
        // Dragging starts with zero offset even before the item exists. If the button is released
        // before it loads, UpdateDecorItemDragging finds no selection and reports it.
        if(Input.GetMouseButton(0))
            ActivateDecorItemDragging(Vector3.zero);
    }

    public void RemoveDecorItem(DecorItemView targetDecorItemView)
    {
        _decorItemViews.Remove(targetDecorItemView);
        // The object is destroyed immediately, not at the end of the frame.
        DestroyImmediate(targetDecorItemView.gameObject);
    }

    public int GetPhotoCameraCount()
    {
        return _houseController.PhotoCameras.Count;
    }

    public IEnumerator MakePhotos(List<Texture2D> previewsCollection, List<byte[]> photosBytes)
    {
        // The mover's state stands in for both controls; they are re-enabled after the photos only
        // if they were on before.
        var actionsWasEnabled = camMover.enabled;
        if(actionsWasEnabled)
            DisableMoverAndZoomer();
        yield return renderManager.MakePhotos(previewsCollection, photosBytes);
        if(actionsWasEnabled)
            EnableMoverAndZoomer();
    }

    #region
    /// <summary>
    /// Undefined until the first switch to main mode; Update handles input only in Main.
    /// </summary>
    private enum CameraMode
    {
        Undefined,
        Main,
        Photo
    }
	#endregion
}

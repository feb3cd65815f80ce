/*
 * Shows the house either through a live simple camera or as a still frame rendered once by the
 * house's global camera into a RenderTexture on a RawImage, and captures photos from every house
 * camera. An activity counter drives the switch: the first activity turns on live rendering
 * without shadows, and when the count returns to zero a timeout coroutine renders a shadowed
 * still, fades it in with DOTween and then turns the world off. Photo mode parks the simple camera
 * and shows stills from chosen photo cameras. The marked methods run in pairs,
 * SwitchToMainCameraMode before InitMainCameraMode and SwitchToPhotoCameraMode before
 * ShowPhotoCameraView, and _mainCameraModeIsInitialized gates whether activity changes switch
 * modes.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class RenderManager : MonoBehaviour
{
    /// <summary>
    /// Preview and full photo sizes, both 16:9.
    /// </summary>
    private const int LOW_RES_PHOTO_WIDTH = 480;
    private const int LOW_RES_PHOTO_HEIGHT = 270;
    private const int HIGH_RES_PHOTO_WIDTH = 1920;
    private const int HIGH_RES_PHOTO_HEIGHT = 1080;
   
    [SerializeField] private Camera simpleCamera;
    [SerializeField] private Camera uiCamera;

    [Header("UI")]
    public RectTransform canvas;
    public RawImage advancedRawImage;

    private RenderTexture _advancedRenderTexture;

    private WorldView _world;
    
    private CameraSettings _mainCamStartSettings;
    private CameraSettings _mainCamPhotoSettings;

    private Camera _advancedMainCamera;
    private List<Camera> _photoCameras;

    /// <summary>
    /// Number of current activities; above zero the simple camera renders live.
    /// </summary>
    private int _mainCameraActivityCount;
    /// <summary>
    /// While false, AddMainCameraActivity and RemoveMainCameraActivity only change the count
    /// without switching modes.
    /// </summary>
    private bool _mainCameraModeIsInitialized;
    private Coroutine _mainCameraSimpleModeTimeoutCoroutine;
    private Tweener _mainCameraCrossfadingTweener;

    public Camera SimpleCamera => simpleCamera;
    public Camera UiCamera => uiCamera;

    public void Init(WorldView world, 
                     Camera houseMainCamera, 
                     List<Camera> housePhotoCameras, 
                     HouseLibItem.CameraLimiters cameraLimiters)
    {
        _world = world;
        
        // Still-frame target sized to the canvas in pixels with a 24-bit depth buffer; every still
        // reuses it.
        _advancedRenderTexture = new RenderTexture((int)canvas.sizeDelta.x, (int)canvas.sizeDelta.y, 24);
        advancedRawImage.color = Color.white;
        advancedRawImage.gameObject.SetActive(false);

        _advancedMainCamera = houseMainCamera;
        _photoCameras = housePhotoCameras;

        InitCameras(cameraLimiters);
    }

    public void Deactivate()
    {
        AbortMainCameraCrossfadingIfNeed();
        AbortSimpleMainCameraModeTimeoutIfNeed();
    }

    private void OnDestroy()
    {
        Deactivate();
    }
    
    private void InitCameras(HouseLibItem.CameraLimiters cameraLimiters)
    {
        // Photo settings copy the global camera's authored pose; start settings are centered
        // within the limiters but keep that camera's height and rotation.
        _mainCamPhotoSettings = CameraSettings.FromCamera(_advancedMainCamera);
        _mainCamStartSettings = CameraSettings.FromCameraLimiters(cameraLimiters, _mainCamPhotoSettings.position.y, _mainCamPhotoSettings.rotation);

        ResetGlobalCamera();
    }

    private void LateUpdate()
    {
        // The UI camera and, while live rendering runs, the global camera follow the simple
        // camera's position and field of view each frame, so the next still matches the view;
        // rotation is not copied here.
        uiCamera.transform.position = simpleCamera.transform.position;
        uiCamera.fieldOfView = simpleCamera.fieldOfView;

        if (_advancedMainCamera != null && simpleCamera.enabled)
        {
            _advancedMainCamera.transform.position = simpleCamera.transform.position;
            _advancedMainCamera.fieldOfView = simpleCamera.fieldOfView;
        }
    }
    
    public IEnumerator MakePhotos(List<Texture2D> resultPreviews, List<byte[]> resultPhotosBytes)
    {
        #region // !!! MAKE SCREENSHOTS !!!

        int jpegPhotoQuality = SettingsLibrary.Instance.client.instadesign.pictureQuality;
        // Only SwitchToPhotoCameraMode deactivates the simple camera's object, so this is true in
        // photo mode.
        bool specialCameraModeWasActive = !simpleCamera.gameObject.activeSelf;
        // !!! ПРИМЕЧАНИЕ: Если мы делаем фотографии с включённым продвинутым режимом главной камеры (например, перетаскиваем какой-то
        // декор), то для экономии ресурсоемкого RenderTexture изображение размытого анимированного буфера будет оставаться,
        // пока мы не выключим специальный режим, так что нет смысла снова его делать.
        if (advancedRawImage.gameObject.activeSelf)
        {
            AbortMainCameraCrossfadingIfNeed();
            // Aborting a running crossfade hides the image, so it is shown again here to keep the
            // current still on screen.
            advancedRawImage.gameObject.SetActive(true);
            simpleCamera.enabled = false;
        }
        else
        {
            AbortSimpleMainCameraModeTimeoutIfNeed();
            // Renders a fresh still from the global camera and covers the view with it before the
            // world is changed for capture.
            SetAdvancedMainCameraMode();
        }

        if (!specialCameraModeWasActive)
        {
            // Blocks activity-driven mode switches during capture; InitMainCameraMode at the end
            // sets the flag again.
            _mainCameraModeIsInitialized = false;
        }

        _world.SetLightShadows(LightShadows.Hard);
        // The world is enabled for capture because advanced mode turns it off; hidable walls start
        // hidden for the first camera.
        _world.SetWorldEnabled(true);
        _world.SetHideableWallsActive(false);

        var photoRenderTexture = new RenderTexture(HIGH_RES_PHOTO_WIDTH, HIGH_RES_PHOTO_HEIGHT, 24, RenderTextureFormat.ARGB32);
        var previewRenderTexture = new RenderTexture(LOW_RES_PHOTO_WIDTH, LOW_RES_PHOTO_HEIGHT, 24, RenderTextureFormat.ARGB32);
        // One buffer reused for every full-size read; previews each get a new texture, which the
        // caller keeps.
        var tempTexture = new Texture2D(HIGH_RES_PHOTO_WIDTH, HIGH_RES_PHOTO_HEIGHT, TextureFormat.RGB24, false);

        // Moves both cameras to the global camera's authored pose and field of view, also
        // resetting the zoomer.
        ResetGlobalCamera(true);

        int sourcePhotoCameraIndex = 0;
        Debug.LogWarningFormat("RenderManager -> MakePhotos: Graphics.CopyTexture supported: {0}", IsCopyTexturesSupported());
        while (sourcePhotoCameraIndex < _photoCameras.Count)
        {
            RenderCameraToTexture(_photoCameras[sourcePhotoCameraIndex], photoRenderTexture);
            RenderCameraToTexture(_photoCameras[sourcePhotoCameraIndex], previewRenderTexture);
            
            // Waits for the end of the frame before copying from the render targets.
            yield return new WaitForEndOfFrame();
            
            Texture2D photo = RenderTextureToTexture2D(photoRenderTexture, tempTexture);
            // Only the JPEG bytes of the full-size image are kept, since tempTexture is
            // overwritten by the next camera.
            byte[] photoBytes = photo.EncodeToJPG(jpegPhotoQuality);

            Texture2D preview = RenderTextureToTexture2D(previewRenderTexture);
            resultPreviews.Add(preview);
            resultPhotosBytes.Add(photoBytes);

            sourcePhotoCameraIndex++;
            
            // After the first camera, the global one at index 0, walls are shown, so only that
            // photo is taken with hidable walls hidden.
            _world.SetHideableWallsActive(true);
        }

        _world.SetHideableWallsActive(false);
        photoRenderTexture.DiscardContents();
        photoRenderTexture.Release();
        // Temporary targets are destroyed here; the textures in resultPreviews are not.
        Object.Destroy(photoRenderTexture);
        previewRenderTexture.DiscardContents();
        previewRenderTexture.Release();
        Object.Destroy(previewRenderTexture);
        Object.Destroy(tempTexture);

        #endregion

        yield return new WaitForEndOfFrame();
        
        if (!specialCameraModeWasActive)
        {
            // Outside photo mode, picks simple or advanced mode from the current activity count.
            InitMainCameraMode();
        }
    }
    
    private Texture2D RenderTextureToTexture2D(RenderTexture sourceRenderTexture, Texture2D resultTexture = null)
    {
        // Allocates an RGB24 texture the size of the source when none is passed.
        resultTexture = resultTexture != null ? resultTexture : new Texture2D(sourceRenderTexture.width, sourceRenderTexture.height, TextureFormat.RGB24, false);
        // IsCopyTexturesSupported returns false, so the ReadPixels branch is the one that runs.
        if (IsCopyTexturesSupported())
        {
            Graphics.CopyTexture(sourceRenderTexture, resultTexture);
            resultTexture.Apply();
        }
        else
        {
            RenderTexture previousActiveRenderTexture = RenderTexture.active;
            // ReadPixels copies from the active render texture, so the source is made active and
            // the previous one is put back afterwards.
            RenderTexture.active = sourceRenderTexture;
            resultTexture.ReadPixels(new Rect(0, 0, sourceRenderTexture.width, sourceRenderTexture.height), 0, 0);
            resultTexture.Apply();
            RenderTexture.active = previousActiveRenderTexture;
        }
        return resultTexture;
    }

    private bool IsCopyTexturesSupported()
    {
        return false;
    }
    
    public void ResetGlobalCamera(bool forPhotos = false)
    {
        CameraSettings source = forPhotos ? _mainCamPhotoSettings : _mainCamStartSettings;
        // Chained assignments give both cameras and the zoomer the same pose and field of view.
        _advancedMainCamera.transform.position = simpleCamera.transform.position = source.position;
        _advancedMainCamera.transform.rotation = simpleCamera.transform.rotation = source.rotation;
        float targetFieldOfView = source.FOV;
        _world.CamZoomer.Zoom = _advancedMainCamera.fieldOfView = targetFieldOfView;
        simpleCamera.fieldOfView = targetFieldOfView;
    }

    /** ВАЖНОЕ ПРИМЕЧАНИЕ: этот метод должен быть вызван до InitMainCameraMode ИМЕННО В ТАКОЙ ПОСЛЕДОВАТЕЛЬНОСТИ !!! */
    public void SwitchToMainCameraMode()
    {
        simpleCamera.gameObject.SetActive(true);
        // The global camera is synced to the simple camera's view before a still may be rendered
        // from it.
        _advancedMainCamera.transform.position = simpleCamera.transform.position;
        _advancedMainCamera.transform.rotation = simpleCamera.transform.rotation;
        _advancedMainCamera.fieldOfView = simpleCamera.fieldOfView;
        // Same choice as InitMainCameraMode, but the initialized flag is not set here.
        if (_mainCameraActivityCount == 0)
        {
            SetAdvancedMainCameraMode();
        }
        else
        {
            SetSimpleMainCameraMode();
        }
    }

    /** ВАЖНОЕ ПРИМЕЧАНИЕ: этот метод должен быть вызван перед ShowPhotoCameraView ИМЕННО В ТАКОЙ ПОСЛЕДОВАТЕЛЬНОСТИ !!! */
    public void SwitchToPhotoCameraMode()
    {
        simpleCamera.gameObject.SetActive(false);
        simpleCamera.enabled = false;
        // Pending timeout and crossfade are stopped so neither can switch modes while in photo
        // mode.
        AbortSimpleMainCameraModeTimeoutIfNeed();
        AbortMainCameraCrossfadingIfNeed();
        
        _advancedMainCamera.transform.position = _mainCamPhotoSettings.position;
        _advancedMainCamera.transform.rotation = _mainCamPhotoSettings.rotation;
        _advancedMainCamera.fieldOfView = _mainCamPhotoSettings.FOV;
    }

    /** ВАЖНОЕ ПРИМЕЧАНИЕ: перед вызовом этого метода должен быть предварительно впервые вызван метод SwitchToPhotoCameraMode !!! */
    public void ShowPhotoCameraView(int photoCameraIndex)
    {
        // Renders the chosen camera once into the shared still texture; index 0 is the global
        // camera, and an index outside the list throws.
        ShowPictureFromCamera(_photoCameras[photoCameraIndex]);
    }

    public void HidePhotoCameraView()
    {
        advancedRawImage.gameObject.SetActive(false);
        advancedRawImage.texture = null;
    }

    /** ВАЖНОЕ ПРИМЕЧАНИЕ: этот метод должен быть вызван после SwitchToMainCameraMode ИМЕННО В ТАКОЙ ПОСЛЕДОВАТЕЛЬНОСТИ !!! */
    public void InitMainCameraMode()
    {
        _mainCameraModeIsInitialized = true;
        if (_mainCameraActivityCount == 0)
        {
            SetAdvancedMainCameraMode();
        }
        else
        {
            SetSimpleMainCameraMode();
        }
    }

    public void AddMainCameraActivity()
    {
        _mainCameraActivityCount++;
        // Only the step from 0 to 1 switches; for example two overlapping activities give 1
        // (simple mode), 2, 1, then 0, which starts the timeout.
        if (_mainCameraActivityCount == 1 && _mainCameraModeIsInitialized)
        {
            SetSimpleMainCameraMode();
        }
    }

    public void RemoveMainCameraActivity()
    {
        _mainCameraActivityCount--;
        // More removals than additions throw, and the count is left negative.
        if (_mainCameraActivityCount < 0) throw new System.Exception("[RenderManager] _mainCameraActivityCount == " + _mainCameraActivityCount);

        if (_mainCameraActivityCount == 0 && _mainCameraModeIsInitialized)
        {
            StartSimpleMainCameraModeTimeout();
        }
    }
    
    private void SetAdvancedMainCameraMode(bool afterCrossfade = false)
    {
        simpleCamera.enabled = false;

        // After a crossfade the image already holds the shadowed still, so it is not rendered
        // again.
        if (!afterCrossfade)
        {
            _world.SetLightShadows(LightShadows.Hard);
            ShowPictureFromCamera(_advancedMainCamera);
        }
        
        // The world is turned off while the still stays on screen.
        _world.SetWorldEnabled(false);
    }

    private void SetSimpleMainCameraMode()
    {
        AbortSimpleMainCameraModeTimeoutIfNeed();
       
        AbortMainCameraCrossfadingIfNeed();
        
        _advancedMainCamera.enabled = false;
        // Live rendering runs without shadows; the still path switches them to hard only while
        // rendering.
        _world.SetLightShadows(LightShadows.None);
        _world.SetWorldEnabled(true);
        simpleCamera.enabled = true;
        advancedRawImage.gameObject.SetActive(false);
    }
    
    private void StartSimpleMainCameraModeTimeout()
    {
        // Runs on MainBehavior's instance, so stopping it goes through that instance too.
        _mainCameraSimpleModeTimeoutCoroutine = MainBehavior.Instance.StartCoroutine(ProcessSimpleMainCameraModeTimeout());
    }
    
    private void AbortSimpleMainCameraModeTimeoutIfNeed()
    {
        if (_mainCameraSimpleModeTimeoutCoroutine == null) return;
        // During quit this returns without stopping the coroutine or clearing the handle.
        if (MainBehavior.ApplicationIsQuitting) return;
        
        MainBehavior.Instance.StopCoroutine(_mainCameraSimpleModeTimeoutCoroutine);
        _mainCameraSimpleModeTimeoutCoroutine = null;
    }
    
    private IEnumerator ProcessSimpleMainCameraModeTimeout()
    {
        // Waits housePostTouchScrollTimeout seconds from the client settings, then clears the
        // handle so a later abort does not try to stop a finished coroutine.
        yield return new WaitForSeconds(SettingsLibrary.Instance.client.housePostTouchScrollTimeout);
        _mainCameraSimpleModeTimeoutCoroutine = null;
        CrossfadeSimpleMainCameraModeToAdvanced();
    }
    
    private void CrossfadeSimpleMainCameraModeToAdvanced()
    {
        // Shadows are hard only for this one render and go back to none, so the live view under
        // the fading image stays unshadowed.
        _world.SetLightShadows(LightShadows.Hard);
        ShowPictureFromCamera(_advancedMainCamera);
        _world.SetLightShadows(LightShadows.None);
        
        float timeout = SettingsLibrary.Instance.client.housePostTouchFadeTime;

        // Starts fully transparent and fades to opaque over housePostTouchFadeTime seconds;
        // completion enters advanced mode without rendering again.
        advancedRawImage.color = new Color(1, 1, 1, 0);

        _mainCameraCrossfadingTweener = advancedRawImage.DOFade(1, timeout)
            .OnComplete(OnMainCameraCrossfadingComplete);
    }

    private void ShowPictureFromCamera(Camera sourceCamera)
    {
        RenderCameraToTexture(sourceCamera, _advancedRenderTexture);
        advancedRawImage.texture = _advancedRenderTexture;
        advancedRawImage.gameObject.SetActive(true);
    }

    private void RenderCameraToTexture(Camera targetCamera, RenderTexture targetRenderTexture)
    {
        // House cameras are kept inactive and disabled, so each render briefly activates the
        // object, renders once into the target and deactivates it; the target texture stays
        // assigned afterwards.
        targetCamera.gameObject.SetActive(true);
        targetCamera.targetTexture = targetRenderTexture;
        targetCamera.Render();
        targetCamera.gameObject.SetActive(false);
    }
    
    private void OnMainCameraCrossfadingComplete()
    {
        _mainCameraCrossfadingTweener = null;
        SetAdvancedMainCameraMode(true);
    }
    
    private void AbortMainCameraCrossfadingIfNeed()
    {
        if (_mainCameraCrossfadingTweener == null) return;

        // Kill(false) stops the tween without running OnComplete, so advanced mode is not entered;
        // the image is then reset to opaque and hidden.
        _mainCameraCrossfadingTweener.Kill(false);
        _mainCameraCrossfadingTweener = null;

        // Checked because this also runs from OnDestroy, when the image may already be destroyed.
        if (advancedRawImage != null)
        {
            advancedRawImage.color = Color.white;
            advancedRawImage.gameObject.SetActive(false);
        }
    }

    public class CameraSettings
    {
        public Vector3 position;
        public Quaternion rotation;
        public float FOV;

        public static CameraSettings FromCameraLimiters(HouseLibItem.CameraLimiters limiters, float posY, Quaternion rotation)
        {
            var result = new CameraSettings();
            result.rotation = rotation;
            // Field of view is the mean of the two limiter angles, e.g. 40 and 60 give 50.
            result.FOV = (limiters.max.angle + limiters.min.angle) / 2;
            // Each bound is the midpoint of the min and max limiters, and the position is the
            // center of those bounds: min.minX -4, max.minX -2, min.maxX 4 and max.maxX 6 give
            // minX -3, maxX 5 and posX 1.
            float minX = Mathf.Lerp(limiters.min.minX, limiters.max.minX, 0.5f);
            float maxX = Mathf.Lerp(limiters.min.maxX, limiters.max.maxX, 0.5f);
            float minZ = Mathf.Lerp(limiters.min.minZ, limiters.max.minZ, 0.5f);
            float maxZ = Mathf.Lerp(limiters.min.maxZ, limiters.max.maxZ, 0.5f);
            float posX = (minX + maxX) / 2;
            float posZ = (minZ + maxZ) / 2;

            result.position = new Vector3(posX, posY, posZ);
            return result;
        }

        public static CameraSettings FromCamera(Camera item)
        {
            // Snapshot of the camera's world pose and field of view at call time.
            return new CameraSettings {
                position = item.transform.position,
                rotation = item.transform.rotation,
                FOV = item.fieldOfView
            };
        }
    }
}

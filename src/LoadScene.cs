using System;
using _GarmeRel.Scripts.Player;
using Garmerel.Native.Crossplatform;
using Garmerel.SocialPlatforms;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;

public class LoadScene : MonoBehaviour
{
    [SerializeField] private Image _progress;
    [SerializeField] private Text _progressText;
    [SerializeField] private Text _loadingText;
    [SerializeField] private Text _messageText;
    [SerializeField] private Canvas _canvas;

    private float _progressValue = 0;

    private SerialProcess _serialProcess;
    private long _prevLoadStamp;

    private void Awake()
    {
        ExternalLoggerManager.Instance.LogGameInit();

        _prevLoadStamp = PFExtension.GetTimestampInMilliseconds();

        _progress.fillAmount = 0f;
        _progressValue = 0;

        _loadingText.canvasRenderer.SetAlpha(0);
        _messageText.canvasRenderer.SetAlpha(0);
    }

    void Start()
    {
        _progressValue = 0.9f;
        Debug.Log("<color=blue> LoadScene: Start -> SerialProcessStarted </color>");
        _serialProcess = new SerialProcess();
        _serialProcess.AddFunc(InitBase);
        _serialProcess.AddAsyncFunc(InitSharedPrefs);
        _serialProcess.AddFunc(CreateControllers);
        _serialProcess.AddFunc(CreatePlayer);
        _serialProcess.AddFunc(InitSession);
        _serialProcess.AddFunc(InitLog);
        _serialProcess.AddAsyncFunc(CheckInternetConnection);
        _serialProcess.AddAsyncFunc(GetCanvas);
        _serialProcess.AddAsyncFunc(CreateDebugLogger);
        _serialProcess.AddAsyncFunc(GetUserData);
        _serialProcess.AddAsyncFunc(CreateLibrary);
        _serialProcess.AddAsyncFunc(UpdateLibrary);
        _serialProcess.AddFunc(CorrectUserLoadedData);
        _serialProcess.AddFunc(ShowLocale);
        _serialProcess.AddAsyncFunc(InitControllers);
        _serialProcess.Execute(FinalizeInitialization);
    }

    private void Update()
    {
        if (_progress.fillAmount < _progressValue)
        {
            _progress.fillAmount += 0.005f;
            _progressText.text = (int) (_progress.fillAmount * 100) +
                                 "%";
        }
        else if (Math.Abs(_progressValue - 1f) < 0.0001f && Math.Abs(_progressValue - _progress.fillAmount) < 0.0001f)
        {
            FinishLoading();
        }
    }

    private void InitBase(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: InitBase -> started </color>");
        Screen.sleepTimeout = -1;

        UnityEngine.Random.InitState(DateTime.Now.Millisecond);
        Application.targetFrameRate = 60;

        DeviceInfo.Init();
        GPGSWrapper.Init((bool success) => { Debug.Log("GPGS inited " + success); });

        SharedPrefs.Init();

        LocalNotification.Init();
        LocalNotification.CancelAll();
        LocalNotification.CleanIconBudge();
    }

    private void CheckInternetConnection(object[] param)
    {
        #if UNITY_EDITOR
        ((Action) param[0])();
        #else
        DeviceInfo.CheckInternet((Action) param[0], ShowFatalInternetError);
        #endif
    }

    private void ShowFatalInternetError()
    {
        var prefab = Resources.Load<RectTransform>("OnLoadInternetAlertWindow");
        if (prefab != null && _canvas != null)
        {
            var window = Instantiate(prefab, _canvas.transform);
            window.GetComponent<OnLoadInternetAlertWindow>().Load(new object[] { new Action(ExitApplication) });
        }
    }

    private void ExitApplication()
    {
        Time.timeScale = 0;
        #if UNITY_EDITOR
        if (UnityEditor.EditorApplication.isPlaying)
            UnityEditor.EditorApplication.isPlaying = false;
        #elif UNITY_ANDROID
        Application.Quit();
        #endif
    }

    private void InitSharedPrefs(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: InitSharedPrefs -> started </color>");
        SharedPrefs.GenerateUniqueId(string.Empty, () =>
        {
            if (String.IsNullOrEmpty(SharedPrefs.UniqueId))
            {
                ShowFatalInternetError();
            }
            else
            {
                ((Action) param[0]).Invoke();
            }
        });
    }

    void CreateDebugLogger(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: CreateDebugLogger -> started </color>");
        var loggerGameObject = new GameObject("DebugLogger");
        loggerGameObject.AddComponent<DebugLogger>();
        DontDestroyOnLoad(loggerGameObject);

        DebugLogger debugLogger = loggerGameObject.GetComponent<DebugLogger>();
        debugLogger.Load();
        Debug.Log("<color=yellow> LoadScene: CreateDebugLogger -> finish </color>");

        ((Action) param[0]).Invoke();
    }

    void InitSession(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: InitSession -> started </color>");
        Main.Instance.session.LoadFromSave();
    }

    private void CreateControllers(object[] obj)
    {
        Debug.Log("<color=yellow> LoadScene: CreateControllers -> started </color>");
        var main = Main.Instance;
        main.sceneController = new SceneController();
        main.houseProgressController = new HouseProgressController();
        main.houseImageController = new HouseImageController();
        main.globalInputController = new GlobalInputController();
        main.helperController = new HelperController();
        new ActionController();
    }

    private void CreatePlayer(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: CreatePlayer -> started </color> ");
        var main = Main.Instance;
        main.player = new PlayerModel();
        main.newPlayer = new _GarmeRel.Scripts.Player.Player(main.player);
        main.StartPlayerUpdateCoroutine();
    }

    void InitLog(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: InitLog -> started </color>");
        LogManager.Instance.Init();
    }

    private void GetCanvas(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: GetCanvas -> started </color>");
        SharedPrefs.GenerateUniqueId(string.Empty, () =>
        {
            _GarmeRel.Scripts.Server.Requests.RequestCanvas.Send(canvasData =>
            {
                Main.apiUrl = canvasData.data.swf.flashvars._game.game.apiUrl;
                Main.staticUrl = canvasData.data.swf.flashvars._game.game.staticUrl;
                Main.browser = canvasData.data.swf.flashvars._game.game.browser.family;
                Main.browserVersion = canvasData.data.swf.flashvars._game.game.browser.major + "." +
                                      canvasData.data.swf.flashvars._game.game.browser.minor;

                Main.lastKnownHostId = canvasData.data.swf.flashvars._game.game.pid;
                ((Action) param[0]).Invoke();
            }, ShowFatalInternetError);
        });
    }

    private void GetUserData(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: GetUserData -> started </color>");
        ServerSyncHelper.CoreSync(syncData =>
        {
            Main.Instance.player.syncData = syncData;
            Main.Instance.player.UpdateFromSyncData();
            ((Action) param[0]).Invoke();
        }, ShowFatalInternetError);
    }

    private void CreateLibrary(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: CreateLibrary -> started </color>");
        LibraryManager.Instance.CreateLibrary(isSuccess =>
        {
            if (isSuccess)
            {
                ((Action) param[0]).Invoke();
            }
            else
            {
                ShowFatalInternetError();
            }
        });
    }

    void UpdateLibrary(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: UpdateLibrary -> started </color>");
        LibraryManager.Instance.UpdateLibrary(isSuccess =>
        {
            if (isSuccess)
            {
                ((Action) param[0]).Invoke();
            }
            else
            {
                ShowFatalInternetError();
            }
        }, false);
    }

    private void CorrectUserLoadedData(object[] obj)
    {
        Debug.Log("<color=yellow> LoadScene: CheckUserSavedData -> started </color>");
        Main.Instance.player.CorrectLoadedSave();
    }

    private void ShowLocale(object[] obj)
    {
        LocaleLibrary.UILocale.LoadingLocale locale = Localization.Instance.locale.UI.load;
        _loadingText.text = locale.loading;
        _messageText.text = locale.description;
        _loadingText.CrossFadeAlpha(1, 0.5f, false);
        _messageText.CrossFadeAlpha(1, 0.5f, false);
    }

    private void InitFacebook(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: InitFacebook -> started </color>");
        FacebookManager.Instance.Initialize(((Action) param[0]));
    }

    private void InitControllers(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: InitControllers -> started </color>");
        Main.Instance.houseProgressController.Init();
        Main.Instance.globalInputController.Init();
        Main.Instance.helperController.Init();
        ActionController.Instance.Init();

        _GarmeRel.Scripts.Player.Player.Instance.PrepareControllers();
        Main.Instance.houseImageController.Init(((Action) param[0]));
    }

    private void FinalizeInitialization(object[] param)
    {
        Debug.Log("<color=yellow> LoadScene: FinalizeInitialization -> started </color>");
        Main.Instance.player.OnGameLoaded();

        if (SharedPrefs.isNewRegister)
        {
            Main.Instance.session.RegisterStamp = PFExtension.GetLocalTimestamp();
            Main.Instance.session.CreateSave();
        }

        IAPManager.Instance.InitializePurchasing();

        LogManager.Instance.SetTableFromFile();

        Main.Instance.session.BeginNewSession();

        LogManager.Instance.Table.AddAuthorize();
        LogManager.Instance.TrySend();

        ExternalLoggerManager.Instance.Init();

        Action<string, PurchaseResult> onPurchase = (storeId, result) =>
        {
            if (result != PurchaseResult.success)
                return;
            Product product = IAPManager.Instance.storeController.products.WithStoreSpecificID(storeId);
            if (product == null)
                return;
            AppsFlyerHelper.SetCurrency(product.metadata.isoCurrencyCode);
            AppsFlyerHelper.SendRevenue(product.metadata.localizedPrice.ToString(), storeId);
        };

        IAPManager.Instance.OnPurchaseProcessed += onPurchase;

        OneSignal
            .StartInit("YOUR_ONESIGNAL_APP_ID")
            .EndInit();

        OneSignal.inFocusDisplayType = OneSignal.OSInFocusDisplayOption.Notification;

        OneSignal.IdsAvailable(OnOneSignalIdsAvailable);

        _serialProcess = null;
        _progressValue = 1;
    }

    private void OnOneSignalIdsAvailable(string userId, string pushToken)
    {
        #if UNITY_IOS
        TrackingManager.Instance.SendAuthorization();
        #endif
        Debug.Log("One signal id : " + userId);
        Main.Instance.player.currentData.oneSignalId = userId;
    }

    private void FinishLoading()
    {
        Debug.Log("---LOAD--- FinishLoading");
        _progressValue = 1.1f;
        Main.isLoadingDone = true;
        var sessionId = Main.Instance.session.counter;
        Debug.LogWarning("SessionID on finish loading is " + sessionId);
        Main.Instance.sceneController.LoadHouseEditorScene(LogFullyLoaded);
        var loadStamp = PFExtension.GetTimestampInMilliseconds();
        var time = (loadStamp - _prevLoadStamp) * 0.001f;
        ExternalLoggerManager.Instance.LogGameStart(sessionId, time);
        _prevLoadStamp = loadStamp;
    }

    void LogFullyLoaded()
    {
        var loadStamp = PFExtension.GetTimestampInMilliseconds();
        var time = (loadStamp - _prevLoadStamp) * 0.001f;
        ExternalLoggerManager.Instance.LogGameStartDone(time);
    }
}

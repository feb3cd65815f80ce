using Garmerel.Native.Crossplatform;
using _GarmeRel.Scripts.Player;
using UnityEngine;

public class Main : MonoBehaviour
{
    [SerializeField]    private PrefabManager prefabManager;
    [SerializeField]    private UIConfig uiConfig;

    public SceneController sceneController;
    public HouseProgressController houseProgressController;
    public HouseImageController houseImageController;
    public GlobalInputController globalInputController;
    public HelperController helperController;

    public PlayerModel player;
    public _GarmeRel.Scripts.Player.Player newPlayer;

    const string INITIAL_PROD_URL = "design.studio.example/design";
    const string INITIAL_DEV1_URL = "dev1.studio.example/design";

    public static bool isProduction;
    public static string apiUrl;
    public static string staticUrl;
    public static string lastKnownHostId;
    public static bool isLoadingDone = false;
    public static string browser;
    public static string browserVersion;
    public static string platform = "and";
#if UNITY_ANDROID
    public static string initialUrl = INITIAL_PROD_URL;
#elif UNITY_IPHONE
    public static string initialUrl = INITIAL_PROD_URL;
#endif
    public UserSessionData session = new UserSessionData();

    private Coroutine _playerUpdateCoroutine;

    public static Main Instance { get; private set; }

    public UIConfig UIConfig
    {
        get { return uiConfig; }
    }

    public PrefabManager PrefabManager
    {
        get { return prefabManager; }
    }

    void Awake()
    {
        isProduction = !Debug.isDebugBuild;
        if (Instance == null)
            Init();
        else Destroy(gameObject);
    }

    public void StartPlayerUpdateCoroutine()
    {
        StopPlayerUpdateCoroutine();
        _playerUpdateCoroutine = StartCoroutine(newPlayer.Update());
    }

    public void StopPlayerUpdateCoroutine()
    {
        if (_playerUpdateCoroutine != null)
            StopCoroutine(_playerUpdateCoroutine);
    }

    private void Init()
    {
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    private void Update()
    {
        if(helperController != null)
            helperController.Update();
    }

    // Lives and retention notifications are scheduled while the game is in the background, where
    // the session also ends and is saved for the next start to count on from.
    private void OnApplicationPause(bool pauseStatus)
    {
        if (!isLoadingDone)
            return;
        if (pauseStatus)
        {
            session.EndSession();
            LocalNotificationManager.CreateAll();
        }
        else
            LocalNotificationManager.CancelAllSent();
    }
}

// The start: does Unity's part for scene 0 and no more. It points the engine stand-in's data folders and
// the game's server setting (Main.initialUrl) at this machine, starts the game-server stand-in on a free
// loopback port, creates scene 0's objects (Main, AudioManager, the loading canvas with LoadScene) with blank
// placeholders for their serialized fields, and runs the frame loop until the loading sequence has finished
// and the house editor scene has been asked for. `--no-server` starts no server: the game then takes its
// fatal network error path (alert window, quit).
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using GameServer;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>
    /// Wall-clock limit for RunUntilLoaded; once it passes, the process exits with code 2.
    /// </summary>
    private const int TIMEOUT_SECONDS = 120;

    public static int Main(string[] args)
    {
        bool noServer = args.Contains("--no-server");
        string root = FindRepositoryRoot();
        // The path is fixed under the temp folder, so files left there by an earlier run are still
        // in place.
        string data = Path.Combine(Path.GetTempPath(), "garmerel-host");

        EngineLoop.StreamingAssetsPath = Path.Combine(root, "StreamingAssets");
        EngineLoop.PersistentDataPath = Path.Combine(data, "persistent");
        EngineLoop.TemporaryCachePath = Path.Combine(data, "cache");
        EngineLoop.PlayerPrefsFile = Path.Combine(data, "playerprefs.json");
        EngineLoop.ResourcesFolder = Path.Combine(data, "Resources");
        Directory.CreateDirectory(EngineLoop.PersistentDataPath);

        LocalGameServer server = null;
        if (noServer)
        {
            // FreePort stops its listener before returning, so this URL points at a loopback port
            // that nothing listens on.
            global::Main.initialUrl = "http://127.0.0.1:" + FreePort() + "/design";
        }
        else
        {
            server = new LocalGameServer(EngineLoop.StreamingAssetsPath);
            global::Main.initialUrl = server.Start();
        }
        Console.WriteLine("Game server: " + global::Main.initialUrl);

        // The finally block quits the engine loop and stops the server whether the run succeeds,
        // times out or throws while the scene is built.
        try
        {
            // The frame loop reads Main.Instance on every frame, so scene 0's objects must exist
            // before it starts.
            CreateSceneZero();
            // The result of the run becomes the process exit code: 0 loaded, 1 quit, 2 timed out.
            return RunUntilLoaded();
        }
        finally
        {
            EngineLoop.ApplicationQuit();
            if (server != null)
            {
                server.Stop();
            }
        }
    }

    /// <summary>
    /// Runs frames until loading is done and the house editor is asked for (0), the game quits (1) or time runs out (2).
    /// </summary>
    public static int RunUntilLoaded()
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < TIMEOUT_SECONDS)
        {
            EngineLoop.RunFrame();
            var main = global::Main.Instance;
            // The scene controller is checked for null before isLoadingNow is read; both
            // conditions together mark the house editor request.
            if (global::Main.isLoadingDone && main.sceneController != null && main.sceneController.isLoadingNow)
            {
                Console.WriteLine("Loading done: the house editor scene has been asked for; player id " +
                                  main.player.id + ".");
                return 0;
            }
            // Searched again on every frame, because the game can show the alert at any point of
            // loading.
            var alert = Object.FindObjectOfType<OnLoadInternetAlertWindow>();
            if (alert != null)
            {
                Console.WriteLine("Fatal network error: the alert window is shown; its button is pressed.");
                // The Button found here is the ExitButton child built in CreateSceneZero; if the
                // click asks the game to quit, the check below can already see it in this pass.
                alert.GetComponentInChildren<Button>().onClick.Invoke();
            }
            if (EngineLoop.QuitRequested)
            {
                Console.WriteLine("The game asked to quit.");
                return 1;
            }
            // A 1 ms pause between frames keeps the loop from spinning the CPU at full speed.
            Thread.Sleep(1);
        }
        Console.WriteLine("Loading did not finish in " + TIMEOUT_SECONDS + " s.");
        return 2;
    }

    public static void CreateSceneZero()
    {
        var mainObject = new GameObject("Main");
        // The object stays inactive while its components are added and their fields filled, so in
        // Unity's rules Awake and OnEnable run only at SetActive(true), with the fields already
        // set; the other three objects follow the same order.
        mainObject.SetActive(false);
        var main = mainObject.AddComponent<global::Main>();
        Set(main, "uiConfig", ScriptableObject.CreateInstance<UIConfig>());
        mainObject.AddComponent<Garmerel.Log.HUDDelegate>();
        mainObject.SetActive(true);

        var audioObject = new GameObject("AudioManager");
        audioObject.SetActive(false);
        var audio = audioObject.AddComponent<AudioManager>();
        audio.musicSourceObject = Child(audioObject, "Music").gameObject;
        audio.soundSourceObject = Child(audioObject, "Sound").gameObject;
        audio.specialSoundSourceObject = Child(audioObject, "SpecialSound").gameObject;
        // Each of the three source objects gets its own AudioSource.
        foreach (var source in new[] { audio.musicSourceObject, audio.soundSourceObject, audio.specialSoundSourceObject })
        {
            source.AddComponent<AudioSource>();
        }
        audioObject.SetActive(true);

        var canvasObject = new GameObject("Canvas");
        canvasObject.SetActive(false);
        var canvas = canvasObject.AddComponent<Canvas>();
        var loadScene = canvasObject.AddComponent<LoadScene>();
        Set(loadScene, "_progress", Child(canvasObject, "Progress").gameObject.AddComponent<Image>());
        Set(loadScene, "_progressText", Child(canvasObject, "ProgressText").gameObject.AddComponent<Text>());
        Set(loadScene, "_loadingText", Child(canvasObject, "LoadingText").gameObject.AddComponent<Text>());
        Set(loadScene, "_messageText", Child(canvasObject, "MessageText").gameObject.AddComponent<Text>());
        Set(loadScene, "_canvas", canvas);
        canvasObject.SetActive(true);

        var alertObject = new GameObject("OnLoadInternetAlertWindow");
        alertObject.SetActive(false);
        alertObject.AddComponent<RectTransform>();
        var alert = alertObject.AddComponent<OnLoadInternetAlertWindow>();
        Set(alert, "_title", Child(alertObject, "Title").gameObject.AddComponent<Text>());
        Set(alert, "_description", Child(alertObject, "Description").gameObject.AddComponent<Text>());
        Set(alert, "_exitBtn", Child(alertObject, "ExitButton").gameObject.AddComponent<Button>());
        alertObject.SetActive(true);
        // The finished alert object is registered with the engine loop under the window's name.
        EngineLoop.RegisterResource("OnLoadInternetAlertWindow", alertObject);
    }

    private static Transform Child(GameObject parent, string name)
    {
        var child = new GameObject(name);
        // Passing false keeps the child's local transform as created instead of keeping its world
        // position.
        child.transform.SetParent(parent.transform, false);
        return child.transform;
    }

    private static void Set(object target, string field, object value)
    {
        // GetField with NonPublic finds no private field declared in a base class, so each base
        // type is searched in turn, starting from the runtime type.
        for (Type type = target.GetType(); type != null; type = type.BaseType)
        {
            FieldInfo info = type.GetField(field, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null)
            {
                info.SetValue(target, value);
                return;
            }
        }
        // A field name that matches nothing throws at start-up rather than leaving a placeholder
        // unset.
        throw new MissingFieldException(target.GetType().Name, field);
    }

    private static string FindRepositoryRoot()
    {
        // Climbs from the executable's folder to the first ancestor that holds both
        // StreamingAssets and src; if none does, the current directory is used.
        for (var dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
        {
            if (Directory.Exists(Path.Combine(dir.FullName, "StreamingAssets")) &&
                Directory.Exists(Path.Combine(dir.FullName, "src")))
            {
                return dir.FullName;
            }
        }
        return Directory.GetCurrentDirectory();
    }

    private static int FreePort()
    {
        // Port 0 lets the operating system pick a free loopback port, which is read back from the
        // bound endpoint.
        var listener = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        listener.Start();
        int port = ((System.Net.IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }
}

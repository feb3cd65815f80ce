/*
 * Loads the game's data library into memory and keeps a copy in Library.txt under the persistent
 * data folder. CreateLibrary refills that file from a language-specific bundled copy when the file
 * is missing or its stored version is older than LIBRARY_VERSION, then parses and initializes it.
 * UpdateLibrary fetches the library from the server, initializes it and saves it to the same file.
 * LoadLanguage takes that path when online and otherwise recopies the bundled file. Callers get a
 * bool, either directly or through the shared _callback that LoadLibrary invokes.
 */
using System;
using System.Collections;
using UnityEngine;
using Garmerel.Native.Crossplatform;
using _GarmeRel.Scripts.Server.Requests;

public class LibraryManager : SingletonBehavior<LibraryManager>
{
    /// <summary>
    /// Compared with the version stored by SettingsManager; raising it makes the next CreateLibrary
    /// replace the local file with the bundled copy.
    /// </summary>
    public const int LIBRARY_VERSION = 16;
    
    [SerializeField]
    [HideInInspector]
    private LibraryData _library;

    /// <summary>
    /// Only LoadLibrary invokes this, at its end. Each entry point that leads into LoadLibrary
    /// stores its callback here first, so a later call overwrites an earlier one that is still
    /// waiting.
    /// </summary>
    private Action<bool> _callback;
    /// <summary>
    /// Set by the first reload and never cleared in this class, so after one retry from the bundled
    /// copy, any later parse failure reports false at once.
    /// </summary>
    private bool _isReloaded;
    private bool _isLoaded;

    public void CreateLibrary(Action<bool> callback = null)
    {
        Debug.Log("LibraryManager -> CreateLibrary");
        this._callback = callback;
        StartCoroutine(CreateLibraryCoroutine());
    }

    public void UpdateLibrary(Action<bool> callback = null, bool force = false)
    {
        Debug.LogFormat("LibraryManager -> UpdateLibrary: called. _isLoaded={0}, force={1}", _isLoaded, force);

        if (_isLoaded && !force)
        {
            if (callback != null)
            {
                callback.Invoke(true);
            }
            return;
        }

        RequestLib.Send((data) =>
        {
            // Null data is not treated as failure: nothing changes and the callback still receives
            // true.
            if (data != null)
            {
                // Static library state is cleared before the received data initializes, so a throw
                // from Init leaves that state partly built. The catch then rebuilds it from the
                // file on disk, and LoadLibrary answers callback through _callback instead of this
                // method.
                LibraryData.Clear();
                try
                {
                    Debug.LogFormat("LibraryManager -> UpdateLibrary: data.Init");
                    data.Init();
                }
                catch (Exception e)
                {
                    Debug.LogFormat("LibraryManager -> UpdateLibrary: data.Init Exception");
                    Debug.LogError(e);
                    this._callback = callback;
                    StartCoroutine(LoadLibrary());
                    return;
                }
                
                TryCreateLibraryFolder();
                // The file is written only after Init succeeds, so data that fails to initialize
                // never replaces the saved copy.
                System.IO.File.WriteAllText(GetLibraryFilePath(), JsonUtility.ToJson(data));
                _isLoaded = true;
            }
            if (callback != null)
            {
                callback.Invoke(true);
            }
        }, () =>
        {
            if (callback != null)
            {
                callback.Invoke(false);
            }
            return;
        });
    }

    public void LoadLanguage(Action<bool> callback = null)
    {
        Debug.Log("LibraryManager -> LoadLanguage");

        DeviceInfo.CheckInternet(() =>
        {
            UpdateLibrary(callback, true);
        }, () =>
        {
            StartCoroutine(LoadLanguageCoroutine(callback));
        });
    }

    private IEnumerator CreateLibraryCoroutine()
    {
        Debug.Log("LibraryManager -> CreateLibraryCoroutine");

        TryCreateLibraryFolder();
        // Example: on first run the file is missing and the stored version is older, so this copy
        // sets the version to LIBRARY_VERSION and the check below is false. If the copy fails, the
        // version stays old and the check below tries again.
        if (!System.IO.File.Exists(GetLibraryFilePath()))
        {
            yield return StartCoroutine(CopyFromStreamingAssets());
        }

        if (SettingsManager.GetLibraryVersion() < LIBRARY_VERSION)
        {
            Debug.LogFormat("LibraryManager -> CreateLibraryCoroutine: version {0}<{1}. CopyFromStreamingAssets",
                SettingsManager.GetLibraryVersion(), LIBRARY_VERSION);
            yield return StartCoroutine(CopyFromStreamingAssets());
        }
        
        yield return StartCoroutine(LoadLibrary());
    }

    private void TryCreateLibraryFolder()
    {
        if (!System.IO.Directory.Exists(GetLibraryFolderPath()))
        {
            System.IO.Directory.CreateDirectory(GetLibraryFolderPath());
        }
    }

    string GetLibraryFolderPath()
    {
        // GetFullPath normalizes the joined path. LoadLibrary builds the same location itself from
        // persistentDataPath, so a change to the folder or file name must also be made there.
        return System.IO.Path.GetFullPath(Application.persistentDataPath + "/Library");
    }

    string GetLibraryFilePath()
    {
        return GetLibraryFolderPath()  + "/Library.txt";
    }

    IEnumerator CopyFromStreamingAssets()
    {
        // Example: a language of "EN" reads Library_en.txt.
        string fileName = "Library_" + SettingsManager.GetLanguage().ToLower() + ".txt";
        Debug.LogFormat("LibraryManager -> CopyFromStreamingAssets. FileName={0}", fileName);
        
        string path = Application.streamingAssetsPath + "/" + fileName;
        WWW www = new WWW(path);
        yield return www;
        // A read error or empty text stops here, without writing the file or raising the stored
        // version.
        if (!string.IsNullOrEmpty(www.error) || string.IsNullOrEmpty(www.text))
        {
            Debug.LogErrorFormat("LibraryManager -> CopyFromStreamingAssets: read failed. Error:{0}", www.error);
            yield break;
        }
        string loadedString = www.text;

        TryCreateLibraryFolder();
        System.IO.File.WriteAllText(GetLibraryFilePath(), loadedString);

        Debug.LogFormat("LibraryManager -> CopyFromStreamingAssets: SetLibraryVersion:{0}", LIBRARY_VERSION);
        SettingsManager.SetLibraryVersion(LIBRARY_VERSION);
    }

    IEnumerator LoadLibrary()
    {
        Debug.Log("LibraryManager -> LoadLibrary");
        WWW www = new WWW("file://" + Application.persistentDataPath + "/Library/Library.txt");
        yield return www;

        try
        {
            string jsonString = www.text;
            Debug.LogFormat("LibraryManager -> LoadLibrary: parse JSON. JSON string length: {0}", jsonString.Length);
            this._library = _GarmeRel.Scripts.Tools.JsonUtility.FromJson<LibraryData>(jsonString);
            InitLibrary();
        }
        catch (Exception e)
        {
            Debug.LogErrorFormat("LibraryManager -> LoadLibrary: Exception:{0}", e);
            if (!_isReloaded)
            {
                // The first failure recopies the bundled file and loads again. Answering the
                // callback is left to that nested LoadLibrary, so it fires only once.
                StartCoroutine(ReloadFromStreamingAssets());
                yield break;
            }
            else
            {
                if (_callback != null)
                {
                    _callback.Invoke(false);
                }
                yield break;
            }
        }

        if (_callback != null)
        {
            _callback.Invoke(true);
        }
    }

    IEnumerator ReloadFromStreamingAssets()
    {
        Debug.Log("LibraryManager -> ReloadFromStreamingAssets");

        _isReloaded = true;
        yield return StartCoroutine(CopyFromStreamingAssets());
        yield return StartCoroutine(LoadLibrary());
    }

    private void InitLibrary()
    {
        Debug.Log("LibraryManager -> InitLibrary");

        LibraryData.Clear();
        this._library.Init();
    }

    private IEnumerator LoadLanguageCoroutine(Action<bool> callback = null)
    {
        Debug.Log("LibraryManager -> LoadLanguageCoroutine");

        yield return StartCoroutine(CopyFromStreamingAssets());
        // The result reaches the caller through _callback once LoadLibrary, including any retry
        // from the bundled copy, has finished.
        this._callback = callback;
        yield return StartCoroutine(LoadLibrary());
    }
}

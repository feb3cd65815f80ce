/*
 * Loads asset bundles, and optionally one named asset from them, trying StreamingAssets/Bundles
 * first and then the server under Main.staticUrl. Each loaded bundle is stored in a static
 * dictionary keyed by its short URL plus version 0, so later requests for that URL reuse it
 * without a new request. Work runs as coroutines on MainBehavior.Instance, and results come back
 * through callbacks, often in a later frame. Entries leave the dictionary only through
 * UnloadAssetBundle.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

public class DLCManager
{
    /// <summary>
    /// Holds a loaded bundle. The URL and version are only stored here.
    /// </summary>
    class AssetBundleReference
    {
        public AssetBundle assetBundle;
        private int _version;
        private string _url;
        public AssetBundleReference(string urlIn, int versionIn)
        {
            _url = urlIn;
            _version = versionIn;
        }
    }
    /// <summary>
    /// Static, so loaded bundles are shared by all callers and stay until UnloadAssetBundle removes
    /// them.
    /// </summary>
    private static readonly Dictionary<string, AssetBundleReference> AssetBundleRefs;

    static DLCManager()
    {
        AssetBundleRefs = new Dictionary<string, AssetBundleReference>();
    }

    // COMMON ===

    static AssetBundle GetAssetBundle(string url, int version)
    {
        // The key is the URL text followed by the version. For example, "items/hats" with 0 gives
        // "items/hats0".
        string key = url + version;
        AssetBundleReference assetBundleRef;
        if (AssetBundleRefs.TryGetValue(key, out assetBundleRef))
        {
            Debug.LogFormat("DLCManager -> GetAssetBundle: key={0} found", key);
            return assetBundleRef.assetBundle;
        }
        else
        {
            Debug.LogFormat("DLCManager -> GetAssetBundle: key={0} not found", key);
            return null;
        }
    }

    // DOWNLOAD ASSET ===

    public static void DownloadAsset<T>(string url, string name, Action<UnityEngine.Object> callback)
    {
        // The local attempt reports null when the bundle is not under StreamingAssets. Only then
        // is the server URL built and the same coroutine run against it.
        TryGetInStreamingAssets<T>(url, name, (obj) =>
        {
            if (obj != null)
            {
                Debug.LogFormat("DLCManager -> DownloadAsset: url={0} found in StreamingAssets", url);
                callback(obj);
            }
            else
            {
                string fullUrl = Main.staticUrl + url;
                MainBehavior.Instance.StartCoroutine(DownloadAssetEnumerator<T>(fullUrl, url, name, callback));
            }
        });
    }

    /// <summary>
    /// url is the address to fetch, while shortUrl forms the dictionary key. As a result, a bundle
    /// loaded locally and one loaded from the server share one entry. An empty name returns the
    /// bundle itself instead of an asset.
    /// </summary>
    static IEnumerator DownloadAssetEnumerator<T>(string url, string shortUrl, string name, Action<UnityEngine.Object> callback)
    {
        // Wait for caching system to be ready...
        Debug.Log("DLCManager -> DownloadAssetEnumerator");
        while (!Caching.ready)
        {
            Debug.Log("DLCManager -> DownloadAssetEnumerator: Caching not ready");
            yield return null;
        }

        // For a bundle that is already loaded, no request is made. This path loads by
        // UnityEngine.Object type, while LoadAsset uses T.
        AssetBundle assetBundle = GetAssetBundle(shortUrl, 0);
        if (assetBundle != null)
        {
            Debug.LogFormat("DLCManager -> DownloadAssetEnumerator: AssetBundle {0} ready", shortUrl);
            if (string.IsNullOrEmpty(name))
            {
                callback(assetBundle);
                yield break;
            }
            Debug.LogFormat("DLCManager -> DownloadAssetEnumerator: AssetBundle {0} LoadAssetAsync {1}", shortUrl, name);
            AssetBundleRequest bundleRequest = assetBundle.LoadAssetAsync(name, typeof(UnityEngine.Object));
            yield return bundleRequest;

            if (callback != null) callback(bundleRequest.asset);
            yield break;
        }

        // Nested coroutine: this enumerator resumes only after the download and its callback have
        // finished.
        yield return DownloadAssetBundleEnumerator(url, shortUrl, (bundleRef) =>
        {
            if (bundleRef == null)
            {
                Debug.LogFormat("DLCManager -> DownloadAssetEnumerator -> DownloadAssetBundleEnumerator: {0} not found in streaming assets.", shortUrl);
                if (callback != null) callback(null);
                return;
            }
            Debug.LogFormat("DLCManager -> DownloadAssetEnumerator -> DownloadAssetBundleEnumerator -> LoadAsset: name={0}", name);
            MainBehavior.Instance.StartCoroutine(LoadAsset<T>(bundleRef, name, (asset) =>
            {
                if (callback != null) callback(asset);
            }));

        });
    }

    // DOWNLOAD BUNDLE ===

    public static void DownloadBundle(string url, Action<bool> callback)
    {
        Debug.LogFormat("DLCManager -> DownloadBundle: url={0}", url);
        // An empty name makes the local attempt return the bundle itself, so obj is non-null
        // whenever the bundle was found under StreamingAssets.
        TryGetInStreamingAssets<GameObject>(url, string.Empty, (obj) =>
        {
            Debug.LogFormat("DLCManager -> DownloadBundle -> TryGetInStreamingAssets: url={0} not found in StreamingAssets", url);
            if (obj != null)
            {
                callback(true);
            }
            else
            {
                string fullUrl = Main.staticUrl + url;
                Debug.LogFormat("DLCManager -> DownloadBundle -> DownloadBundleEnumerator: download url={0}", url);
                MainBehavior.Instance.StartCoroutine(DownloadBundleEnumerator(fullUrl, url, callback));
            }
        });
    }

    static IEnumerator DownloadBundleEnumerator(string url, string shortUrl, Action<bool> callback)
    {
        // Wait for caching system to be ready...
        while (!Caching.ready)
        {
            Debug.LogFormat("DLCManager -> DownloadBundleEnumerator: Caching not ready");
            yield return null;
        }

        // Download asset bundle...
        AssetBundle assetBundle = GetAssetBundle(shortUrl, 0);
        if (assetBundle != null)
        {
            if (callback != null) callback(true);
            yield break;
        }

        // The callback receives true only when the download succeeded.
        yield return DownloadAssetBundleEnumerator(url, shortUrl, (bundleref) =>
        {
            if (callback != null) callback(bundleref != null);
        });
    }

    /// <summary>
    /// Requests with version 0 and CRC 0. Network or HTTP errors report null. The bundle is stored
    /// under shortUrl + 0 unless that key already exists; in that case the new reference still goes
    /// to the callback but is not stored.
    /// </summary>
    static IEnumerator DownloadAssetBundleEnumerator(string url, string shortUrl, Action<AssetBundleReference> callback)
    {
        // Load asset bundle from server...
        UnityWebRequest request = UnityWebRequest.GetAssetBundle(url, 0, 0);
        yield return request.SendWebRequest();
        if (request.isHttpError || request.isNetworkError)
        {
            Debug.LogWarning("DLCManager -> DownloadAssetBundleEnumerator: failed to load bundle: " + request.error);
            callback(null);
            yield break;
        }
        if (request.responseCode == 200)
        {
            Debug.LogFormat("DLCManager -> DownloadAssetBundleEnumerator: url={0} loaded from: server", url);
        }
        else if (request.responseCode == 0)
        {
            Debug.LogFormat("DLCManager -> DownloadAssetBundleEnumerator: url={0} loaded from: cache", url);
        }

        AssetBundle _bundle = DownloadHandlerAssetBundle.GetContent(request);
        AssetBundleReference bundleRef = new AssetBundleReference(url, 0) { assetBundle = _bundle };
        string key = shortUrl + 0; // default version is 0
        Debug.LogFormat("DLCManager -> DownloadAssetBundleEnumerator: AssetBundleRefs.ContainsKey({0})={1}", key, AssetBundleRefs.ContainsKey(key));
        if (!AssetBundleRefs.ContainsKey(key))
        {
            AssetBundleRefs.Add(key, bundleRef);
        }

        callback(bundleRef);
    }

    static IEnumerator LoadAsset<T>(AssetBundleReference bundleRef, string name, Action<UnityEngine.Object> callback)
    {
        // Same empty-name rule: the whole bundle is returned.
        if (string.IsNullOrEmpty(name))
        {
            callback(bundleRef.assetBundle);
            yield break;
        }

        Debug.LogFormat("DLCManager -> LoadAsset: name={0}", name);
        AssetBundleRequest bundleRequest = bundleRef.assetBundle.LoadAssetAsync(name, typeof(T));
        yield return bundleRequest;

        // A missing asset is only logged, and the callback still receives null.
        if (bundleRequest.asset == null)
        {
            Debug.LogWarningFormat("DLCManager -> LoadAsset: GameObject {0} not found in bundle", name);
        }

        callback(bundleRequest.asset);
    }

    // Service ===

    static void TryGetInStreamingAssets<T>(string url, string name, Action<UnityEngine.Object> callback)
    {
        Debug.LogFormat("DLCManager -> TryGetInStreamingAssets: url={0} name={1}", url, name);
        // Builds a file URI for the local folder and reuses the download coroutine, so local and
        // server bundles go through the same request and caching code. AbsoluteUri escapes
        // characters such as spaces.
        string fullUrl = new Uri(Application.streamingAssetsPath + "/Bundles/" + url).AbsoluteUri;
        MainBehavior.Instance.StartCoroutine(DownloadAssetEnumerator<T>(fullUrl, url, name, callback));
    }

    public static void UnloadAssetBundle(string url, bool unloadAllObjects)
    {
        // Uses the same key form as loading, so an unknown URL does nothing.
        string key = url + 0;
        Debug.LogFormat("DLCManager -> UnloadAssetBundle: url={0} unloadAllObjects={1}", key, unloadAllObjects);
        AssetBundleReference assetBundleRef;
        if (AssetBundleRefs.TryGetValue(key, out assetBundleRef))
        {
            assetBundleRef.assetBundle.Unload(unloadAllObjects);
            assetBundleRef.assetBundle = null;
            AssetBundleRefs.Remove(key);
        }
    }

    /// <summary>
    /// Clears Unity's download cache. The dictionary of loaded bundles is not touched.
    /// </summary>
    public static void CleanCache()
    {
        Caching.ClearCache();
    }

    public static bool IsCached(string url, int version)
    {
        return Caching.IsVersionCached(url, version);
    }

    // SERVICE DLC

    private static bool EntryBundle(string bundleItemName, List<string> excludedPrefix)
    {
        // Returns true when the item name contains any listed text anywhere, not only at its
        // start. An empty list gives false.
        foreach (string xplag in excludedPrefix)
        {
            if (bundleItemName.Contains(xplag))
            {
                return true;
            }
        }
        return false;
    }
}

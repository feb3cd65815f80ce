/*
 * Merges decor downloads by URL. The first request for a URL starts a DLCManager download and
 * stores its callback. Requests for the same URL made before that download finishes are chained
 * onto the stored callback, so one result reaches every waiter. Init must run first, because it
 * creates the dictionary.
 */
using System;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class DecorBundleHelper
{
	public const string DECOR_PREFAB_NAME = "root.prefab";
	public const string DECOR_TEXTURE_NAME = "root.jpg";
    /// <summary>
    /// Holds one entry per URL that is still downloading. Each entry is the combined delegate of
    /// every caller waiting on that URL.
    /// </summary>
    private Dictionary<string, Action<Object>> _loadCallbacks;

	
	/// <summary>
	/// True when no download is pending. Before Init the dictionary is null, so reading this
	/// throws.
	/// </summary>
	public bool IsComplete => _loadCallbacks.Count == 0;

	
	public void Init(UnityEngine.MonoBehaviour coroutineParent = null)
	{
		_loadCallbacks = new Dictionary<string, Action<Object>>();
	}


	public void GetDecor<T>(DecorLibItem libItem, string name, Action<Object> callback)
	{
		string url = libItem.url;
		
		if (_loadCallbacks.ContainsKey(url))
		{ 
			_loadCallbacks[url] = (Action<Object>)Delegate.Combine(_loadCallbacks[url], callback);
		}
		else
		{
			LoadDecor<T>(url, name, callback);
		}
	}

	private void LoadDecor<T>(string url, string name, Action<Object> callback)
	{
		_loadCallbacks.Add(url, callback);

		DLCManager.DownloadAsset<T>(url, name, obj => {
			// Reads and removes the entry before invoking it, so a callback that asks for the same
			// URL starts a fresh download instead of joining a finished one.
			Action<Object> callbackCopy = _loadCallbacks[url];
			_loadCallbacks.Remove(url);
			callbackCopy(obj);
		});
	}
	
} // end class DecorBundleHelper

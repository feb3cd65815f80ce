/*
 * Loads the asset bundle named by the current house's background entry and keeps its "root"
 * object. It hands out fresh copies of named children of that root: start-window people,
 * goals-window people and the level background. Requests made before the root arrives are queued
 * on the loaded and failed delegates and answered when the load ends. After a failure they get
 * null. ReloadForNewHouse drops the root and any waiting requests, unloads the old house's bundle
 * and loads the bundle of the house that is now current.
 */
using System;
using UnityEngine;

public class HouseImageController {
	private const bool USE_AUTO_LAZY_INIT = false;

	private const string START_WINDOW_PEOPLE = "StartPeople";
	private const string GOALS_WINDOW_PEOPLE = "GoalsPeople";
	private const string LEVEL_BG = "LevelBg";
	private const string ROOT = "root";
	
	private Action _onRootLoaded;
	private Action _onRootLoadFailed;
	private GameObject _root;
	private bool _isRootLoadFailed;

	public void Init(Action callback = null) {
		if (callback != null) {
			// The same callback goes on both delegates, so Init's caller hears back once the load
			// either succeeds or fails.
			_onRootLoaded += callback;
			_onRootLoadFailed += callback;
		}
		GetBundleRoot();
	}

	public void ReloadForNewHouse(int oldHouseId) {
		_root = null;
		// Requests still waiting on the old load are dropped here without being called.
		_onRootLoaded = null;
		_onRootLoadFailed = null;

		string oldHouseUrl = GetUrl(oldHouseId);
		DLCManager.UnloadAssetBundle(oldHouseUrl, true);

		Init();
	}

	public void GetPeopleForStartWindow(Action<GameObject> callback) {
		GetItemFromRoot(START_WINDOW_PEOPLE, callback);
	}

	public void GetPeopleForGoalsWindow(Action<GameObject> callback) {
		GetItemFromRoot(GOALS_WINDOW_PEOPLE, callback);
	}

	public void GetLevelBG(Action<GameObject> callback) {
		GetItemFromRoot(LEVEL_BG, callback);
	}

#region PRIVATE

	private string GetUrl() {
		PlayerData.House currentHouse = Main.Instance.player.GetHouse();
		return GetUrl(currentHouse.id);
	}

	private string GetUrl(int houseId) {
		HouseLibItem houseLibItem = HouseLibrary.Instance.GetItem(houseId);
		if (houseLibItem == null) {
			Debug.LogWarning("Не могу загрузить бандл с картинками для дома которого нет");
			return null;
		}

		return houseLibItem.background;
	}

	private void GetBundleRoot() {
		string url = GetUrl();
		Debug.LogWarning($"Загружаю бандл с картинками, URL: {url}");
		// The failure flag is reset at the start of each load, so requests made during the load
		// are queued instead of getting null.
		_isRootLoadFailed = false;

		// An unknown house yields a null URL, which counts as a failed load at once.
		if (string.IsNullOrEmpty(url)) {
			_isRootLoadFailed = true;
			if (_onRootLoadFailed != null) {
				_onRootLoadFailed();
			}
			return;
		}
		DLCManager.DownloadAsset<GameObject>(url, ROOT, loadResult => {
			GameObject root = loadResult as GameObject;
			if (root == null) {
				// A bundle without a "root" object is reported as a failed load, so queued
				// requests are answered with null.
				Debug.LogError("Отвратительно! Не удалось заполучить корневой объект из бандла с картинками!");
				_isRootLoadFailed = true;
				if (_onRootLoadFailed != null) {
					_onRootLoadFailed();
				}
				return;
			}

			_root = root;
			if (_onRootLoaded != null) {
				_onRootLoaded();
			}
		});
	}

	private void GetItemFromRoot(string name, Action<GameObject> callback) {
		if (_root == null) {
			// A root that failed to load answers with null at once.
			if (_isRootLoadFailed) {
				callback(null);
				return;
			}
			// Queued on _onRootLoaded; if the root fails to load this callback receives null.
			_onRootLoaded += () => GetItemFromRoot(name, callback);
			_onRootLoadFailed += () => callback(null);
			return;
		}

		// Find by a plain name looks only at direct children of the root; a missing child is
		// answered with null.
		Transform item = _root.transform.Find(name);
		if (item == null) {
			callback(null);
			return;
		}
		
		// Each request gets its own unparented copy, and the bundle's root itself is never handed
		// out.
		GameObject itemGo = GameObject.Instantiate(item.gameObject);
		callback(itemGo);
	}

#endregion

}

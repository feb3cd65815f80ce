/*
 * Switches between the core scenes (house editor, Instadesign, level) behind an additive loader
 * scene, and streams the house scene from asset bundles. Each switch waits for any previous loader
 * to go, loads the loader scene and hands it the next step. That step unloads the active scene and
 * the house editor, loads the target additively, makes it active and ends the loader. Ending the
 * loader unloads it and clears isLoadingNow. While isLoadingNow is set, new switch requests are
 * ignored, and OnIsLoadingChanged reports each change. The stored core scene name lets
 * ReloadCurrentCoreScene repeat the last switch.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneController {
	public const string LOADER_SCENE_NAME = "Loader";

	public const string HOUSE_EDITOR_SCENE_NAME = "HouseEditor";
	public const string INSTADESIGN_SCENE_NAME = "Instadesign";
	public const string LEVEL_SCENE_NAME = "Level";

	public const string HOUSE_SCENE_NAME = "house";

	public Action<bool> OnIsLoadingChanged;
	public bool isLoadingNow { get; private set; }

	private string currentCoreSceneName;

	public List<object> paramsList = new List<object>();

	public void ReloadCurrentCoreScene() {
		switch (currentCoreSceneName) {
			case INSTADESIGN_SCENE_NAME:
				LoadInstadesignScene();
				break;
			case LEVEL_SCENE_NAME:
				LoadLevelScene(LevelScreen.levelId);
				break;
			// Any other name, null before the first switch included, reloads the house editor.
			default:
				LoadHouseEditorScene();
				break;
		}
	}

#region HOUSE EDITOR

	public void LoadHouseEditorScene() {
		LoadHouseEditorScene(null);
	}

	public void LoadHouseEditorScene(Action callback) {
		// A request made during a switch is dropped, not queued, and its callback is never called.
		if (isLoadingNow) {
			return;
		}
		SetIsLoadingNow(true);
		currentCoreSceneName = HOUSE_EDITOR_SCENE_NAME;

		// LoaderScene.StartLoad receives this action, which starts the editor load.
		MainBehavior.Instance.StartCoroutine(LoadLoaderEnumerator(() => {
			MainBehavior.Instance.StartCoroutine(LoadHouseEditorEnumerator(callback));
		}, true));
	}

	private System.Collections.IEnumerator LoadHouseEditorEnumerator(Action callback = null) {
		Scene activeScene = SceneManager.GetActiveScene();
		SceneManager.UnloadSceneAsync(activeScene);
		
		UnloadAdditionalsScenes();

		AsyncOperation ao = SceneManager.LoadSceneAsync(HOUSE_EDITOR_SCENE_NAME, LoadSceneMode.Additive);
		// With activation held back, Unity stops loading progress at 0.9; activation is then
		// allowed and the scene completes.
		ao.allowSceneActivation = false;

		while (ao.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}
		ao.allowSceneActivation = true;

		while (!ao.isDone) {
			yield return new WaitForEndOfFrame();
		}
		
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(HOUSE_EDITOR_SCENE_NAME));

		HouseEditorSceneManager hesm = HouseEditorSceneManager.instance;
		if (hesm != null) {
			// For the editor, the loader is hidden only when the editor scene reports that it is
			// fully loaded, and the caller's callback runs on the same event.
			hesm.OnFullyLoaded += HideLoader;
			if (callback != null) {
				hesm.OnFullyLoaded += callback;
			}
		}
	}

#endregion

#region INSTADESIGN

	public void LoadInstadesignScene(List<object> paramsList = null) {
		if (isLoadingNow) return;
		SetIsLoadingNow(true);
		currentCoreSceneName = INSTADESIGN_SCENE_NAME;

		this.paramsList.Clear();
		if (paramsList != null) {
			// The caller's list is copied, so later changes to it do not reach this controller.
			this.paramsList = new List<object>(paramsList);
		}

		MainBehavior.Instance.StartCoroutine(LoadLoaderEnumerator(() => {
			MainBehavior.Instance.StartCoroutine(LoadInstadesignEnumerator());
		}, true));
	}

	private System.Collections.IEnumerator LoadInstadesignEnumerator() {

		Scene activeScene = SceneManager.GetActiveScene();
		SceneManager.UnloadSceneAsync(activeScene);
		
		UnloadAdditionalsScenes();

		AsyncOperation ao =
			SceneManager.LoadSceneAsync(INSTADESIGN_SCENE_NAME, LoadSceneMode.Additive);
		ao.allowSceneActivation = false;

		while (ao.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}
		ao.allowSceneActivation = true;

		while (!ao.isDone) {
			yield return new WaitForEndOfFrame();
		}
		
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(INSTADESIGN_SCENE_NAME));
		
		LoaderScene loader = GameObject.FindObjectOfType<LoaderScene>();
		// This ends the loader the same way HideLoader does.
		loader.EndLoad(() => {
			SceneManager.UnloadSceneAsync(LOADER_SCENE_NAME);
			Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
			SetIsLoadingNow(false);
		});
	}

#endregion

#region LEVEL

	public void LoadLevelScene(int levelId) {
		if (isLoadingNow) {
			return;
		}
		SetIsLoadingNow(true);
		currentCoreSceneName = LEVEL_SCENE_NAME;

		// The level id is kept statically on LevelScreen, where ReloadCurrentCoreScene reads it
		// back.
		LevelScreen.levelId = levelId;

		MainBehavior.Instance.StartCoroutine(LoadLoaderEnumerator(() => {
			MainBehavior.Instance.StartCoroutine(LoadLevelEnumerator());
		}, true));

		// The last played level is recorded as soon as the switch starts, before the level scene
		// loads.
		Main.Instance.player.LastPlayedLevelId = levelId;
		Main.Instance.player.LastPlayedLevelOrder = LevelLibrary.Instance.GetItem(levelId).order;
	}

	private System.Collections.IEnumerator LoadLevelEnumerator() {
		Scene activeScene = SceneManager.GetActiveScene();
		SceneManager.UnloadSceneAsync(activeScene);
		
		UnloadAdditionalsScenes();
		
		AsyncOperation ao = SceneManager.LoadSceneAsync(LEVEL_SCENE_NAME, LoadSceneMode.Additive);
		ao.allowSceneActivation = false;

		while (ao.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}
		ao.allowSceneActivation = true;

		while (!ao.isDone) {
			yield return new WaitForEndOfFrame();
		}
		
		SceneManager.SetActiveScene(SceneManager.GetSceneByName(LEVEL_SCENE_NAME));

		HideLoader();
	}

#endregion

#region HOUSE

	public Scene GetCurrentHouseScene() {
		return SceneManager.GetSceneByName(HOUSE_SCENE_NAME);
	}

	public void LoadHouseScene(HouseLibItem libItem, Action onDone) {
		Scene currentHouseScene = GetCurrentHouseScene();
		// A house scene that is already loaded is unloaded before the next house is fetched.
		if (currentHouseScene.IsValid() && currentHouseScene.isLoaded) {
			SceneManager.UnloadSceneAsync(currentHouseScene);
		}

		// The house bundle is downloaded only after the shared materials succeed.
		DownloadSharedMaterials(() => {
			DownloadHouseAsset(libItem, onDone);
		});
	}

	private void DownloadSharedMaterials(Action onSuccess) {
		string url = SettingsLibrary.Instance.client.sharedMaterialsUrl;
		Debug.Log($"Load shared materials from {url}");

		DLCManager.DownloadBundle(url, isSuccess => {
			if (isSuccess) {
				Debug.Log($"Shared materials successfully loaded");
				if (onSuccess != null) {
					onSuccess();
				}
			} else {
				// On failure onSuccess is not called, so the house load ends here and onDone never
				// runs.
				Debug.LogError($"Shared materials not loaded");
			}
		});
	}

	private void DownloadHouseAsset(HouseLibItem libItem, Action onDone) {
		string url = libItem.asset;
		Debug.Log($"Load house asset from {url}");

		DLCManager.DownloadBundle(url, isSuccess => {
			if (!isSuccess) {
				Debug.LogError($"House download error. {url}");
				return;
			}
			
			MainBehavior.Instance.StartCoroutine(HouseSceneLoadEnumerator(url, onDone));
		});
	}

	private System.Collections.IEnumerator HouseSceneLoadEnumerator(string url, Action onDone) {
		// The coroutine resumes only after the additive load finishes, so the scene can be looked
		// up and activated.
		yield return SceneManager.LoadSceneAsync(HOUSE_SCENE_NAME, LoadSceneMode.Additive);
		
		Scene scene = GetCurrentHouseScene();
		if (scene.IsValid()) {
			SceneManager.SetActiveScene(scene);
		}

		// The house bundle is released through DLCManager once its scene is loaded.
		DLCManager.UnloadAssetBundle(url, false);
		
		if (onDone != null) {
			onDone();
		}
	}

#endregion

#region LOADER

	/// <summary>
	/// Unlike the core switches, this neither checks nor sets isLoadingNow.
	/// </summary>
	public static void ShowLoader(Action action, bool needUnloadResources) {
		MainBehavior.Instance.StartCoroutine(LoadLoaderEnumerator(action, needUnloadResources));
	}

	public void HideLoader() {
		LoaderScene loader = GameObject.FindObjectOfType<LoaderScene>();
		if (loader == null) {
			return;
		}

		// Ending the loader unloads its scene, restores BelowNormal background priority and clears
		// isLoadingNow; with no loader present, nothing changes.
		loader.EndLoad(() => {
			SceneManager.UnloadSceneAsync(LOADER_SCENE_NAME);
			Application.backgroundLoadingPriority = ThreadPriority.BelowNormal;
			SetIsLoadingNow(false);
		});
	}

	private static void UnloadAdditionalsScenes() {
		// Only the house editor is removed here; the other core scenes leave by being the active
		// scene.
		Scene scene = SceneManager.GetSceneByName(HOUSE_EDITOR_SCENE_NAME);
		if (scene.isLoaded) {
			SceneManager.UnloadSceneAsync(scene);
		}
	}

	private static System.Collections.IEnumerator LoadLoaderEnumerator(Action action, bool needUnloadResources = true) {
		// A loader still unloading from the last switch is waited for.
		while (LoaderIsEnable()) {
			yield return null;
		}
		yield return new WaitForEndOfFrame();

		// Background loading runs at Low priority while the loader is up; ending the loader puts
		// it back to BelowNormal.
		Application.backgroundLoadingPriority = ThreadPriority.Low;
		AsyncOperation ao = SceneManager.LoadSceneAsync(LOADER_SCENE_NAME, LoadSceneMode.Additive);
		ao.allowSceneActivation = false;

		while (ao.progress < 0.9f) {
			yield return new WaitForEndOfFrame();
		}
		ao.allowSceneActivation = true;

		while (!ao.isDone) {
			yield return new WaitForEndOfFrame();
		}

		LoaderScene loader = GameObject.FindObjectOfType<LoaderScene>();
		loader.StartLoad(action, needUnloadResources);
	}

	private static bool LoaderIsEnable() {
		LoaderScene loader = GameObject.FindObjectOfType<LoaderScene>();
		return loader != null;
	}

#endregion

	private void SetIsLoadingNow(bool isLoading) {
		// The flag is set before listeners are told, so they read the new value.
		isLoadingNow = isLoading;
		if (OnIsLoadingChanged != null) {
			OnIsLoadingChanged(isLoadingNow);
		}
	}
}

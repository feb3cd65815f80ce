/*
 * Drives a loading-screen animator and runs a caller's action when it enters named states.
 * StartLoad sets the "start" flag and registers an "idle" handler, and EndLoad fires the "loaded"
 * trigger and registers an "end" handler. Each handler runs whichever action was stored last,
 * because both calls share the one _action field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LoaderScene : MonoBehaviour
{
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private Text _loading;
    [SerializeField]
    private AnimatorStateEvent _stateEvent;

    private Action _action;
    private int _loadingDotCount = 0;

    // Use this for initialization
    void Start()
    {
        _stateEvent.statesEnterActions.Clear();
        if (_loading != null)
        {
            _loading.text = Localization.Instance.locale.UI.load.loading;
        }
    }

    public void StartLoad(Action action, bool needUnloadResources)
    {
        // While the idle handler is still registered, a second StartLoad is ignored along with its
        // action, and only Start clears the handlers.
        if (!_stateEvent.statesEnterActions.ContainsKey("idle"))
        {
            this._action = action;
            _animator.SetBool("start", true);
            _stateEvent.statesEnterActions.Add("idle", needUnloadResources ? OnIdleWithUnload : (Action) OnIdle);
        }
    }

    public void EndLoad(Action action)
    {
        this._action = action;
        _stateEvent.statesEnterActions.Add("end", OnEnd);
        _animator.SetTrigger("loaded");
    }

    void OnEnd()
    {
        if (_action != null)
            _action();
    }

    void OnIdle()
    {
        if (_action != null)
            _action();
      }

    void OnIdleWithUnload()
    {
        Resources.UnloadUnusedAssets();
        if (_action != null)
            _action();
    }
}

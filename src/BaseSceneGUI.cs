using System;
using UnityEngine;

/// <summary>
/// Base of a scene's screen: an interaction lock the click handlers check, and Close, which
/// fires OnClose once (handlers added before Close run, e.g. the next scene load).
/// </summary>
public class BaseSceneGUI : MonoBehaviour
{
    public event Action OnClose;

    private int _interactionLocks;

    /// <summary>
    /// Setting it true or false replaces any added locks.
    /// </summary>
    protected bool InteractionLocked
    {
        get { return _interactionLocks > 0; }
        set { _interactionLocks = value ? 1 : 0; }
    }

    protected void AddInteractionLock()
    {
        _interactionLocks++;
    }

    protected void RemoveInteractionLock()
    {
        if (_interactionLocks > 0)
            _interactionLocks--;
    }

    public virtual void Close()
    {
        Action onClose = OnClose;
        OnClose = null;
        if (onClose != null)
            onClose();
    }
}

/*
 * Wraps a callback and its arguments so an ActorManager can run it later: Play invokes the
 * callback once, removes this object from its manager, then drops every reference it holds.
 */
using System.Collections.Generic;
using UnityEngine;

public class DelayedEffect : IActor
{
    public static int instanceCounter = 0;
    private System.Action<object[]> _callback;
    private object[] _callbackParams;
    private ActorManager _manager;

    public DelayedEffect(System.Action<object[]> callback, params object[] callbackParams)
    {
        // Counts every construction; nothing here decreases it.
        instanceCounter++;

        _callback = callback;
        _callbackParams = callbackParams;
    }

    public ActorManager Manager
    {
        get { return _manager; }
        set { _manager = value; }
    }

    /// <summary>
    /// Manager must be set before Play is called.
    /// </summary>
    public void Play()
    {
        _callback(_callbackParams);
        _manager.Remove(this);
        Clear();
    }

    public void Clear()
    {
        _manager = null;
        _callback = null;
        _callbackParams = null;
    }
}

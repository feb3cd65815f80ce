/*
 * Sends each Escape key press to the most recently added back listener. While active, it polls
 * through MainBehavior.Instance.updateDelegate; Init switches it on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GlobalInputController
{
    private bool _isActive;
    private List<Action> _backCommandHandlers = new List<Action>();

    public void Init()
    {
        IsActive = true;
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            DispatchBackCommand();
        }
    }

    private void DispatchBackCommand()
    {
        if (_backCommandHandlers.Count == 0)
        {
            return;
        }
        // Only the last-added listener runs, so whichever handler was added most recently takes
        // the press. It must remove itself when it no longer applies.
        Action listener = _backCommandHandlers[_backCommandHandlers.Count - 1];
        if (listener != null)
        {
            listener();
        }
    }

    public void AddBackCommandListener(Action listener)
    {
        _backCommandHandlers.Add(listener);
    }

    public void RemoveBackCommandListener(Action listener)
    {
        _backCommandHandlers.Remove(listener);
    }

    public bool IsActive
    {
        get
        {
            return _isActive;
        }
        set
        {
            // Subscribes or unsubscribes only when the value changes, so setting true twice does
            // not run Update twice per frame.
            if (_isActive && value == false)
            {
                MainBehavior.Instance.updateDelegate -= Update;
            }
            else if (_isActive == false && value)
            {
                MainBehavior.Instance.updateDelegate += Update;
            }
            _isActive = value;
        }
    }
}

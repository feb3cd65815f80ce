/*
 * Help window that shows four localized texts. Tapping the touch area closes it, and the Action
 * passed as the first Load option runs after it closes.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Client;

public class HelpWindow : BaseWindow
{
    [SerializeField] Text _taskText;
    [SerializeField] Text _shareText;
    [SerializeField] Text _playText;
    [SerializeField] Text _designText;
    [SerializeField] Button _touchArea;
    
    Action _callback;

    public override void Load(params object[] options)
    {
        base.Load();

        LocaleLibrary.TutorialLocale.HelpWindowLocale locale = Localization.Instance.locale.tutorial.helpWindow;
        _taskText.text = locale.taskText;
        _shareText.text = locale.shareText;
        _playText.text = locale.playText;
        _designText.text = locale.designText;
        
        // options must contain at least one element; a null entry is allowed, and then no callback
        // runs.
        _callback = (Action)options[0];
        
        _touchArea.onClick.AddListener(() => {
            Close();
        });
    }    

    public override void Close()
    {
		// Unity's overloaded equality makes this true for a destroyed window, so a late Close does
		// nothing.
		if (this == null || gameObject == null) {
            return;
        }

        // An inactive window skips the animation and finishes at once.
        if (gameObject.activeInHierarchy)
        {
            CloseAnimation(OnCloseAnimDone);
        }
        else
        {
            OnCloseAnimDone();
        }
    }


	protected override void OnCloseAnimDone()
    {        
        // Removed from the open list before the callback runs, so the callback sees the window as
        // closed.
        WindowsManager.Instance.RemoveOpened(this);
        
        if (null != _callback)        
        {			
            _callback();
        }

		base.OnCloseAnimDone();
	}
}

/*
 * Round play button that forwards clicks through OnClick. Its animator switches between timer and
 * simple states depending on whether the player has enough lives. The view is refreshed on start,
 * on enable, whenever all windows close, and on Load if start has already run.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class PlayButton : BaseRoundButton
{
	private const int SECONDS_IN_HOUR = 3600;
	
	public event Action OnClick;

	[SerializeField] private Text timerTF;
	[SerializeField] private Animator contentAnimator;

	private WaitForSeconds _waitASec;
	private bool _isStarted;
	
    public void Load() {
		_waitASec = new WaitForSeconds(1);
	    if (WindowsManager.Instance != null)
	    {
		    WindowsManager.Instance.OnAllWindowsClose += UpdateView;
	    }

		AddListener(DispatchClick);
		// If OnBaseStart has already run, the view is refreshed now; otherwise OnBaseStart does it
		// later.
		if (_isStarted)
		{
			UpdateView();
		}
	}

	private void DispatchClick()
	{
		OnClick?.Invoke();
	}

	protected override void OnBaseStart ()
	{
		UpdateView();
		_isStarted = true;
	}

	/// <summary>
	/// A lack of lives sets the timer trigger and turns idle off; enough lives sets the simple
	/// trigger and turns idle on.
	/// </summary>
	private void UpdateView()
	{
		bool noLives = !Main.Instance.player.HasEnoughLives;
		if (noLives){
			contentAnimator.SetTrigger("needTimer");
			contentAnimator.SetBool("needIdle", false);
		} else {
			contentAnimator.SetTrigger("needSimple");
			contentAnimator.SetBool("needIdle", true);
		}
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		RemoveListener(DispatchClick);
		if (WindowsManager.Instance != null)
		{
			WindowsManager.Instance.OnAllWindowsClose -= UpdateView;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		UpdateView();
	}
	
} // end class PlayButton

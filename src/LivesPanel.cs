/*
 * Shows the player's lives count and, while lives are short, a countdown to the next automatic
 * life, switching layouts through animator triggers. Each lives change restarts one coroutine on
 * MainBehavior. That coroutine waits a second, refreshes the timer and reschedules itself while
 * lives stay short. OnDestroy stops it and unsubscribes.
 */
using System.Collections;
using PFExtensions;
using UnityEngine;
using UnityEngine.UI;
using Player = _GarmeRel.Scripts.Player.Player;

public class LivesPanel : MonoBehaviour
{		
	[SerializeField]
	private Text _counter;
	[SerializeField]
	private Text _timer;
	[SerializeField]
	private Animator contentAnimator;

	private bool _timerEnabled;
	private Coroutine _timerRoutine;
	
	private void Start()
	{
		Player.Instance.Lives.onLivesChange += OnLivesChange;
		if (Main.Instance.player.HasEnoughLives){
			SwitchToSimple();
		} else {
			SwitchToTimer();
		}
		OnLivesChange();
	}

	private void OnLivesChange()
	{
		_counter.text = Player.Instance.Lives.GetCount().ToString();

		// Only one timer coroutine is kept; the previous one is stopped before a new one starts.
		if(_timerRoutine != null)
			MainBehavior.Instance.StopCoroutine(_timerRoutine);
		_timerRoutine = MainBehavior.Instance.StartCoroutine(UpdateLivesTimer());
	}

	private IEnumerator UpdateLivesTimer()
	{
		yield return new WaitForSeconds(1);

		if(Main.Instance.player.HasEnoughLives)
		{
			if(_timerEnabled)
				SwitchToSimple();
		} else {
			if(!_timerEnabled)
				SwitchToTimer();

			int left = Player.Instance.Lives.GetTimeToNextAutoIncrement();
			_timer.text = PFExtension.SecondsToTime(left, false, false, true, true);
			// Reschedules while more than 1 second remains. At 1 or less it shows the simple
			// layout and stops; the next lives change starts the timer again.
			if(left > 1){
				_timerRoutine = MainBehavior.Instance.StartCoroutine(UpdateLivesTimer());	
			} else {
				SwitchToSimple();
			}
		}
	}

	private void CommitTime(int time)
	{
		_timer.text = PFExtension.SecondsToTime(time, false, false, true, true);
	}

	/// <summary>
	/// Resets the opposite trigger so a pending one cannot flip the layout back.
	/// </summary>
	private void SwitchToTimer() {
		contentAnimator.ResetTrigger("needSimple");
		contentAnimator.SetTrigger("needTimer");
		_timerEnabled = true;
	}

	private void SwitchToSimple() {
		contentAnimator.ResetTrigger("needTimer");
		contentAnimator.SetTrigger("needSimple");
		_timerEnabled = false;
	}
	
	private void OnDestroy()
	{
		if(_timerRoutine != null){
			// MainBehavior may already be gone during teardown, so the coroutine is stopped only
			// when it still exists.
			if(MainBehavior.Instance != null)
				MainBehavior.Instance.StopCoroutine(_timerRoutine);
			_timerRoutine = null;
		}

		Player.Instance.Lives.onLivesChange -= OnLivesChange;
	}
}

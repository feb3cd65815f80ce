/*
 * Shows the soft currency count with an optional blink, plus show and hide animations guarded by a
 * shown flag that starts true. ForceHide skips the guard and jumps straight to the hidden state.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoftPanel : MonoBehaviour
{
	private bool _isShown = true;

	[SerializeField] private Animator animator;
	[SerializeField] private Text text;

	[SerializeField] private Image starIcon;

	/// <summary>
	/// Starts at -1, so the first commit, even of 0, always writes the text.
	/// </summary>
	private int _lastCount = -1;
	
	public void CommitCurrentSoft(int value, bool withAnimation) {
		if (value == _lastCount)
		{
			return;
		}
		
		text.text = value.ToString();
		if (withAnimation && animator != null){
			animator.SetTrigger("needBlink");
		}

		_lastCount = value;
	}

	public void Show() {
		if (_isShown)
		{
			return;
		}

		_isShown = true;
		if (animator != null){
			animator.SetTrigger("needShow");
		}
	}

	public void Hide()
	{
		if (!_isShown)
		{
			return;
		}

		_isShown = false;
		if (animator != null){
			animator.SetTrigger("needHide");
		}
	}

	/// <summary>
	/// Unlike Hide, it runs even when already hidden. It clears pending show and hide triggers so
	/// none can play after the jump to hidden.
	/// </summary>
	public void ForceHide()
	{
		_isShown = false;
		if (animator != null){
			animator.ResetTrigger("needHide");
			animator.ResetTrigger("needShow");
			animator.Play("hidden");
		}
	}

	public Transform GetStarTransform()
	{
		return starIcon.transform;
	}

	private void OnEnable()
	{
		if(animator != null)
			animator.Play(_isShown ? "idle" : "hidden");
	}
}

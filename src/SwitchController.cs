using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// On/off switch. A press calls the action given by the last Load (a new Load replaces it, it does
/// not add one); the owner decides the new state and shows it with SetValue.
/// </summary>
public class SwitchController : MonoBehaviour
{
	[SerializeField] private Button _button;
	[SerializeField] private GameObject _onState;
	[SerializeField] private GameObject _offState;
	[SerializeField] private Animator _animator;

	private Action _onClick;
	private bool _isListening;

	public void Load(bool isOn, Action onClick)
	{
		_onClick = onClick;

		if (!_isListening)
		{
			_button.onClick.AddListener(OnButtonClick);
			_isListening = true;
		}

		SetValue(isOn, false);
	}

	/// <summary>
	/// showAnim plays the animator's switch; without it the animator jumps to the end state.
	/// </summary>
	public void SetValue(bool isOn, bool showAnim)
	{
		if (_onState != null)
		{
			_onState.SetActive(isOn);
		}
		if (_offState != null)
		{
			_offState.SetActive(!isOn);
		}

		if (_animator != null)
		{
			_animator.SetBool("isOn", isOn);
			if (!showAnim)
			{
				_animator.Play(isOn ? "On" : "Off");
			}
		}
	}

	private void OnButtonClick()
	{
		if (_onClick != null)
		{
			_onClick();
		}
	}
}

/*
 * Wraps a child BaseButton, forwards its clicks as OnClick, and drives show and hide through the
 * animator's needShow and needHide triggers. Load fills the reward label from the client battle
 * settings.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Battle entry button with the hard reward a won battle gives; after the reward has flown to the
/// hard panel it hides with its animation.
/// </summary>
public class BattlePanel : MonoBehaviour
{
    [SerializeField] private Animator _animator;
    [SerializeField] private Transform _hardIcon;
    [SerializeField] private Text _rewardText;

    private BaseButton _button;

    public event Action OnClick;

    private void Awake()
    {
        // The button is looked up once here; SetInteractive and OnDestroy use it without a null
        // check.
        _button = GetComponentInChildren<BaseButton>();
        _button.AddListener(DispatchClick);
    }

    private void OnDestroy()
    {
        _button.RemoveListener(DispatchClick);
    }

    public void Load()
    {
        _rewardText.text = SettingsLibrary.Instance.client.battle.dropCount.ToString();
    }

    public void Show()
    {
        gameObject.SetActive(true);
        SetInteractive(true);

        if (_animator != null)
        {
            // Clearing the opposite trigger keeps an earlier, still pending hide from playing
            // after this show.
            _animator.ResetTrigger("needHide");
            _animator.SetTrigger("needShow");
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }

    public void AnimateHide()
    {
        // Unlike Hide, the object stays active; only input stops and the animation plays.
        SetInteractive(false);

        if (_animator != null)
        {
            _animator.ResetTrigger("needShow");
            _animator.SetTrigger("needHide");
        }
    }

    public void SetInteractive(bool value)
    {
        _button.Interactable = value;
    }

    public Transform GetHardTransform()
    {
        return _hardIcon;
    }

    private void DispatchClick()
    {
        // With no subscribers the click is dropped.
        if (OnClick != null)
        {
            OnClick();
        }
    }
}

using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// HUD badge of the running sale with its time left; it hides itself when the sale ends.
/// </summary>
public class ActionPanel : MonoBehaviour
{
    [SerializeField] private BaseButton _button;
    [SerializeField] private Text _title;
    [SerializeField] private Text _timer;

    public event Action OnClick;

    private void Awake()
    {
        _button.AddListener(DispatchClick);
    }

    private void OnDestroy()
    {
        _button.RemoveListener(DispatchClick);
        ActionController.Instance.OnTick -= UpdateTimer;
    }

    public void Show()
    {
        _title.text = Localization.Instance.locale.UI.action.panel;

        // Removed first so repeated Show calls keep one subscription.
        ActionController.Instance.OnTick -= UpdateTimer;
        ActionController.Instance.OnTick += UpdateTimer;

        gameObject.SetActive(true);
        UpdateTimer();
    }

    public void Hide()
    {
        ActionController.Instance.OnTick -= UpdateTimer;
        gameObject.SetActive(false);
    }

    private void UpdateTimer()
    {
        int timeLeft = ActionController.Instance.GetTimeLeft();
        if (timeLeft <= 0)
        {
            Hide();
            return;
        }

        _timer.text = PFExtension.SecondsToTime(timeLeft, true);
    }

    private void DispatchClick()
    {
        if (OnClick != null)
        {
            OnClick();
        }
    }
}

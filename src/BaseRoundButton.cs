/*
 * Round button with a 0.28 s click delay and an Animator that it adds itself. The Animator is
 * driven by triggers for press, release, show, hide and blink, and a click flash prefab comes from
 * the config. OnBaseAwake sets up the controller and the flash only if CheckCanInitialize passes.
 * Otherwise it logs a warning and the Animator has no controller. _hided makes Show and Hide do
 * nothing on repeat calls and lets OnEnable pick the matching state.
 */
using UnityEngine;

public class BaseRoundButton : BaseButton
{
	protected static readonly float CLICK_BUTTON_DELAY = 0.28f;

	Animator buttonAnimator;

	//чтобы понимать что показывать при активации анимации [OnEnable]
	private bool _hided = false;

	[SerializeField]
	private float fxScale = 1.0f;

	private bool _canBlink = true;

	/// <summary>
	/// Sets the inherited click delay, so OnClick always takes the coroutine path here.
	/// </summary>
	public BaseRoundButton()
	{
		_clickDelay = CLICK_BUTTON_DELAY;
	}

	protected override void OnBaseAwake()
	{
		buttonAnimator = gameObject.AddComponent<Animator>();

		if (!CheckCanInitialize())
		{
			return;
		}

		BaseRoundButtonConfig config = Main.Instance.UIConfig.buttons.baseRoundButton;

		GameObject clickFX = Instantiate(config.clickFXPrefab, transform);
		clickFX.name = config.clickFXName;
		// Zero or negative fxScale keeps the prefab's own scale, and z stays 1.
		if (fxScale > 0f)
		{
			clickFX.transform.localScale = new Vector3(fxScale, fxScale, 1);
		}

		buttonAnimator.runtimeAnimatorController = config.animatorController;
	}

	private bool CheckCanInitialize()
	{
		if (buttonAnimator == null)
		{
			Debug.LogWarning("Не могу инициализировать BaseRoundButton - невозможно добавить аниматор!");
			return false;
		}

		if (Main.Instance == null || Main.Instance.UIConfig == null || Main.Instance.UIConfig.buttons == null)
		{
			Debug.LogWarning("Не могу инициализировать BaseRoundButton - недоступен глобальный набор конфигураций!");
			return false;
		}

		if (Main.Instance.UIConfig.buttons.baseRoundButton == null
		    || !Main.Instance.UIConfig.buttons.baseRoundButton.IsValid)
		{
			Debug.LogWarning("Не могу инициализировать BaseRoundButton - конфигурация кнопки отсутствует или некорректна!");
			return false;
		}

		return true;
	}

	protected override void ShowPointerDownAnimation()
	{
		// Blinking is blocked while the button is held and allowed again on release.
		_canBlink = false;

		if (buttonAnimator != null)
		{
			buttonAnimator.SetTrigger("needDown");
		}
	}

	protected override void ShowPointerUpAnimation()
	{
		_canBlink = true;

		if (buttonAnimator != null)
		{
			buttonAnimator.SetTrigger("needUp");
		}
	}

	public override void Show()
	{
		if (!_hided) return;

		Interactable = true;
		_hided = false;
		_canBlink = true;

		if (buttonAnimator != null)
		{
			buttonAnimator.SetTrigger("needShow");
			// Clears the opposite pending trigger so a queued hide can't follow a show.
			buttonAnimator.ResetTrigger("needHide");
		}
	}

	public override void Hide()
	{
		if (_hided)
			return;

		Interactable = false;
		_hided = true;
		_canBlink = false;

		if (buttonAnimator != null)
		{
			buttonAnimator.ResetTrigger("needShow");
			buttonAnimator.SetTrigger("needHide");
		}
	}

	public void ShowBlink()
	{
		if (!_canBlink) return;

		if (buttonAnimator != null)
		{
			// Resetting first restarts a trigger that is still pending.
			buttonAnimator.ResetTrigger("blink");
			buttonAnimator.SetTrigger("blink");
		}
	}

	protected virtual void OnEnable()
	{
		// Jumps straight to the state matching _hided so a re-enabled button shows as hidden or
		// idle.
		buttonAnimator.Play(_hided ? "Hidden" : "Idle");
	}
}

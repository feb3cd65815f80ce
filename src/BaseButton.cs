/*
 * Wraps a Unity Button so that its clicks reach listeners added with AddListener through a guarded
 * dispatch, which can be delayed by _clickDelay using a coroutine on MainBehavior.Instance. Awake
 * creates or finds the Button, runs the subclass hook and subscribes to the tutorial lock
 * controller. Start then hooks OnClick to button.onClick. The caller's interactable wish is kept
 * in _selfInteractive and put back when tutorial restriction ends. While restriction is on, the
 * Button's interactable state follows the controller instead. Pointer down and up only call the
 * virtual animation hooks, and only while the button is interactable.
 */
using _GarmeRel.Scripts.Tutorial;
using System;
using System.Collections;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BaseButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IHideableUI
{
	/// <summary>
	/// Seconds from an accepted click to dispatch. Exactly 0 dispatches in the same call, and any
	/// other value goes through the coroutine.
	/// </summary>
	[SerializeField] protected float _clickDelay = 0f;

	protected Button button;
	/// <summary>
	/// True from an accepted click until DispatchClick runs. Clicks that arrive in between are
	/// ignored.
	/// </summary>
	protected bool _isDispatchPhase = false;
	/// <summary>
	/// Started on MainBehavior.Instance, so it has to be stopped through that same instance.
	/// </summary>
	protected Coroutine _clickDelayCoroutine = null;
	/// <summary>
	/// While true, the Interactable setter only records the wish and leaves the Button to the
	/// tutorial controller.
	/// </summary>
	private bool _isRestrictionEnabled = false;

	private bool _selfInteractive = true;

	/// <summary>
	/// Callbacks for work that needs the Button. They run once in Start, after OnBaseStart.
	/// </summary>
	protected event Action onInitialized;
	protected event UnityAction _listener = null;

	/// <summary>
	/// Order matters: subclasses read button in OnBaseAwake, and the lock listener runs
	/// OnRestrictionChange at once, which needs the Button already created.
	/// </summary>
	void Awake()
	{
		CreateButton();
		OnBaseAwake();
		AttachTutorialLockListener();
	}

	void Start()
	{
		OnBaseStart();
		if (onInitialized != null)
			onInitialized();
		// If a subclass's CreateButton found no Button, the onClick hookup is put into
		// onInitialized.
		if (button != null)
			button.onClick.AddListener(OnClick);
		else
		{
			onInitialized += () =>
			{
				button.onClick.AddListener(OnClick);
			};
		}
	}

	protected virtual void OnDestroy()
	{
		DetachTutorialLockListener();
	}

	public void AddListener(UnityAction listener)
	{
		_listener += listener;
	}

	private void OnClick()
	{
		// Если кнопка уже в процессе отработки клика, не обращаем на дополнительные клики внимания.
		if (_isDispatchPhase)
			return;

		// Если есть незаконченные тайминг неотработанных кликов, останавливаем их.
		if (_clickDelayCoroutine != null)
			MainBehavior.Instance.StopCoroutine(_clickDelayCoroutine);
		_clickDelayCoroutine = null;


		// Теперь кнопка активна. Если таймер отработки равен нулю - отработаем клик сразу, иначе запустим тайминг.
		_isDispatchPhase = true;

		if (_clickDelay == 0)
		{
			DispatchClick();
		}
		else
		{
			_clickDelayCoroutine = MainBehavior.Instance.StartCoroutine(DispatchClickCoroutine());
		}
	}

	private IEnumerator DispatchClickCoroutine()
	{
		yield return new WaitForSeconds(_clickDelay);

		DispatchClick();
	}

	/// <summary>
	/// Dispatch state is reset before the listeners run, so the next click is accepted again.
	/// </summary>
	private void DispatchClick()
	{
		_isDispatchPhase = false;
		_clickDelayCoroutine = null;

		// Listeners run only when no restriction is active or the controller allows this button;
		// otherwise the click is dropped silently.
		if (_listener != null && IsTutorialRestricted())
		{
			_listener();
		}
	}

	public void RemoveListener(UnityAction listener)
	{
		_listener -= listener;
	}

	/// <summary>
	/// Clears only the listeners added through AddListener; OnClick stays hooked to button.onClick.
	/// </summary>
	public void RemoveAllListeners()
	{
		_listener = null;
	}

	public bool Interactable
	{
		get
		{
			// Reports false until a Button exists.
			return button != null ? button.interactable : false;
		}
		// Always stores the value so that RestoreSelfInteractiveState can apply it once
		// restriction is turned off.
		set
		{
			_selfInteractive = value;
			if (_isRestrictionEnabled)
				return;

			if (button == null)
			{
				onInitialized += () =>
				{
					button.interactable = value;
				};
			}
			else
			{
				button.interactable = value;
			}
		}
	}

	/// <summary>
	/// Adds a new Button with color transition off; a null result aborts with an exception.
	/// Subclasses override this to reuse an existing Button.
	/// </summary>
	protected virtual void CreateButton()
	{
		button = gameObject.AddComponent<Button>();
		if (button == null)
			throw new System.Exception("Не удалось инициализировать BaseButton! Родитель не должен содержать кнопок!");

		//без смены цвета
		button.transition = Selectable.Transition.None;
	}

	protected virtual void OnBaseAwake() { }
	protected virtual void OnBaseStart() { }

	public void OnPointerDown(PointerEventData eventData)
	{
		if (Interactable)
		{
			ShowPointerDownAnimation();
		}
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		if (Interactable)
		{
			ShowPointerUpAnimation();
		}
	}

	protected virtual void ShowPointerUpAnimation() { }
	protected virtual void ShowPointerDownAnimation() { }

	public virtual void Show()
	{
		gameObject.SetActive(true);
	}

	public virtual void Hide()
	{
		gameObject.SetActive(false);
	}

	private void AttachTutorialLockListener()
	{
		TutorialUILockController.Instance.OnRestrictedModeChange += OnRestrictionChange;
		OnRestrictionChange(TutorialUILockController.Instance.IsRestrictModeEnabled);
	}

	private void DetachTutorialLockListener()
	{
		TutorialUILockController.Instance.OnRestrictedModeChange -= OnRestrictionChange;
	}

	/// <summary>
	/// Turning restriction on takes interactable from the controller; turning it off restores
	/// _selfInteractive.
	/// </summary>
	private void OnRestrictionChange(bool isRestrictionEnabled)
	{
		_isRestrictionEnabled = isRestrictionEnabled;

		if (!isRestrictionEnabled)
		{
			RestoreSelfInteractiveState();
		}
		else
		{
			CommitTutorialLockState();
		}
	}

	/// <summary>
	/// Returns true (click allowed) when restriction is off or when the controller lists this
	/// button.
	/// </summary>
	private bool IsTutorialRestricted()
	{
		if (!_isRestrictionEnabled)
			return true;

		return TutorialUILockController.Instance.IsRestrictedButton(this);
	}

	private void CommitTutorialLockState()
	{
		if (button != null)
			button.interactable = TutorialUILockController.Instance.IsRestrictedButton(this);
	}

	private void RestoreSelfInteractiveState()
	{
		if (button != null)
		{
			button.interactable = _selfInteractive;
		}
	}
}

/*
 * Shows the level's remaining turns and its condition items, and animates remaining turns flying
 * off as soft currency. Init builds one item per level condition and subscribes the turn label to
 * turn changes. It leaves the panel hidden until Show. ShowSoftFlight replaces the shown turn
 * number with a tweened fake value that falls to 0 while the flights play. OnSoftFlightDone then
 * credits the player's fake soft count and returns the label to the real count.
 */
using DG.Tweening;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelProgressPanel : MonoBehaviour
{
	private static readonly Vector3 CURVE_OFFSET = new Vector3(0f, -200f, 0f);

	private const float FAKE_TURN_TWEEN_DURATION_MAX = 1.2f;

	private const int FAKE_TURN_COUNT_TWEEN_DURATION_MAX = 20;

	private const float STARS_FLIGHT_DELAY = 0.08f;

	private const float STARS_FLIGHT_CURVE_COEFFITIENT = 0.4f;

	[SerializeField]
	private GameObject conditionPanelItemPrefab;

	[SerializeField]
	private Text turnCountTF;

	[SerializeField]
	private RectTransform conditionItemParent;

	[SerializeField]
	private Text turnsTF;

	[SerializeField]
	private Text conditionsTF;

	[SerializeField]
	private Animator turnsPanelAnimator;

	[SerializeField]
	private Animator conditionPanelAnimator;

	[SerializeField]
	private GameObject _softFlightAnimPrefab;

	[SerializeField]
	private Transform _softFlightAnimParent;

	private LevelData _level;

	private readonly List<ConditionPanelItem> _items = new List<ConditionPanelItem>();

	private SoftFlightAnimationsController _softFlightController;

	private Tweener _fakeTurnCountTween;

	/// <summary>
	/// -1 means no soft flight is running; UpdateTurnCount shows the real LeftTurnCount whenever
	/// _fakeTurnCount is below 0.
	/// </summary>
	private int _initialFakeTurnCount = -1;

	private int _fakeTurnCount = -1;

	public void Init(LevelData level)
	{
		_level = level;
		LoadConditions();
		UpdateTurnCount();
		// The label refreshes both when the level's start animation ends and when its restriction
		// count changes; Clear removes both handlers.
		SingletonBehavior<LevelScreen>.Instance.OnStartAnimDone += UpdateTurnCount;
		_level.restrictionCountChangeHandler += UpdateTurnCount;
		turnsTF.text = Localization.Instance.locale.UI.level.turns;
		conditionsTF.text = Localization.Instance.locale.UI.level.conditions;
		_softFlightController = new SoftFlightAnimationsController();
		_softFlightController.Init(_softFlightAnimPrefab, _softFlightAnimParent);
		_softFlightController.OnAnimationDone += OnSoftFlightDone;
		base.gameObject.SetActive(value: false);
	}

	private void LoadConditions()
	{
		foreach (BaseConditionData condition in _level.ConditionList)
		{
			GameObject gameObject = UnityEngine.Object.Instantiate(conditionPanelItemPrefab);
			gameObject.transform.SetParent(conditionItemParent, worldPositionStays: false);
			gameObject.transform.SetAsLastSibling();
			ConditionPanelItem component = gameObject.GetComponent<ConditionPanelItem>();
			component.Load(condition);
			_items.Add(component);
		}
		conditionItemParent.gameObject.SetActive(value: true);
	}

	private void UpdateTurnCount()
	{
		turnCountTF.text = ((_fakeTurnCount >= 0) ? _fakeTurnCount.ToString() : _level.LeftTurnCount.ToString());
	}

	public void Show()
	{
		base.gameObject.SetActive(value: true);
		turnsPanelAnimator.SetTrigger("needShow");
		conditionPanelAnimator.SetTrigger("needShow");
		foreach (ConditionPanelItem item in _items)
		{
			item.Show();
		}
	}

	public void ShowSoftFlight(int initialValueToShow, Transform target)
	{
		_softFlightAnimParent.SetAsLastSibling();
		// Both values start at the number to convert. The tween lowers only _fakeTurnCount, and
		// _initialFakeTurnCount is kept for the credit in OnSoftFlightDone.
		_initialFakeTurnCount = (_fakeTurnCount = initialValueToShow);
		// Syncs the fake soft count to the real balance before the flights start, so the later
		// credit is added onto the current amount.
		Main.Instance.player.SetFakeSoftCount(Main.Instance.player.Soft);
		_softFlightController.ShowSoftFlight(_softFlightAnimParent.transform, target, STARS_FLIGHT_CURVE_COEFFITIENT, CURVE_OFFSET, STARS_FLIGHT_DELAY);
		// The duration grows with the value, capped at 1.2 seconds: for 40, 40 / 20 is 2, 1.2 * 2
		// is 2.4, and the minimum gives 1.2.
		float duration = Mathf.Min(FAKE_TURN_TWEEN_DURATION_MAX * (initialValueToShow / FAKE_TURN_COUNT_TWEEN_DURATION_MAX), FAKE_TURN_TWEEN_DURATION_MAX);
		// DOTween drives the count to 0 through SetFakeCount, which refreshes the label on each
		// step.
		_fakeTurnCountTween = DOTween.To(GetFakeCount, SetFakeCount, 0, duration);
	}

	private int GetFakeCount()
	{
		return _fakeTurnCount;
	}

	private void SetFakeCount(int value)
	{
		_fakeTurnCount = value;
		UpdateTurnCount();
	}

	private void OnSoftFlightDone()
	{
		if (_fakeTurnCountTween != null)
		{
			_fakeTurnCountTween.Kill();
			_fakeTurnCountTween = null;
		}
		// Credits the whole initial value at once, whatever point the tween had reached, since the
		// tween is killed first.
		Main.Instance.player.SetFakeSoftCount(Main.Instance.player.FakeSoftCount + _initialFakeTurnCount);
		// Back to the sentinel, so the UpdateTurnCount below shows the real count again.
		_initialFakeTurnCount = (_fakeTurnCount = -1);
		UpdateTurnCount();
	}

	public bool HasActiveSoftFlightAnimations()
	{
		return !_softFlightController.IsComplete();
	}

	public void Hide()
	{
		turnsPanelAnimator.SetTrigger("needHide");
		conditionPanelAnimator.SetTrigger("needHide");
		foreach (ConditionPanelItem item in _items)
		{
			item.Hide();
		}
	}

	public void Clear()
	{
		if (_fakeTurnCountTween != null)
		{
			_fakeTurnCountTween.Kill();
			_fakeTurnCountTween = null;
		}
		// Unsubscribed before _level is set to null, since the -= needs the level reference.
		_level.restrictionCountChangeHandler -= UpdateTurnCount;
		_level = null;
		SingletonBehavior<LevelScreen>.Instance.OnStartAnimDone -= UpdateTurnCount;
		_softFlightController.StopAnimation(false);
		_softFlightController.OnAnimationDone -= OnSoftFlightDone;
		base.gameObject.SetActive(value: false);
	}

	public ConditionPanelItem GetItem(int type)
	{
		foreach (ConditionPanelItem item in _items)
		{
			if (item.ConditionData.Type == type)
			{
				return item;
			}
		}
		return null;
	}

	public ConditionPanelItem GetItemByColorId(int type, int colorId)
	{
		// Items whose condition has no color are skipped; List.Find returns null when nothing
		// matches, as GetItem does.
		return _items.Find((ConditionPanelItem o) => o.ConditionData.Type == type && o.ConditionData.Color != null && o.ConditionData.Color.id == colorId);
	}
}

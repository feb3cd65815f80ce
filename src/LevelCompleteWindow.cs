using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level won: the reward and bonus stars earned; the callback runs once the window has closed.
/// </summary>
public class LevelCompleteWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _rewardTF;
	[SerializeField] private Text _bonusTF;
	[SerializeField] private RectTransform _rewardParent;
	[SerializeField] private RectTransform _bonusParent;
	[SerializeField] private LevelStarWindowItem _starPrefab;
	[SerializeField] private Button _okBtn;
	[SerializeField] private Text _okBtnText;

	private readonly LevelWindowStarItemHelper _stars = new LevelWindowStarItemHelper();
	private bool _starsShown;

	/// <summary>
	/// options: reward stars (int), bonus stars (int), Action run after closing (may be null).
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		Action callback = (Action)options[2];
		if (callback != null)
		{
			OnCloseDone += callback;
		}

		LocaleLibrary.UILocale.LevelLocale locale = Localization.Instance.locale.UI.level;
		_title.text = locale.win.title;
		_rewardTF.text = locale.reward;
		_bonusTF.text = locale.bonus;
		_okBtnText.text = Localization.Instance.locale.UI.alerts.ok;

		_stars.Init(_rewardParent, _bonusParent, _rewardTF, _bonusTF);
		_stars.LoadItems((int)options[0], (int)options[1], _starPrefab);

		_okBtn.onClick.AddListener(Close);
	}

	protected override void OnShowAnimDone()
	{
		if (!_starsShown)
		{
			_starsShown = true;
			_stars.ShowItems(this);
		}
		base.OnShowAnimDone();
	}

	/// <summary>
	/// The stars hide, and their show routine stops, as the window starts to close.
	/// </summary>
	public override void Close()
	{
		if (_starsShown)
		{
			_starsShown = false;
			_stars.HideItems();
			_stars.Clear();
		}
		base.Close();
	}
}

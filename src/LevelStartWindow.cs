using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Level intro with the reward and bonus stars; the level starts when it has closed (LevelRoundFlow
/// listens to OnShowDone and OnCloseDone).
/// </summary>
public class LevelStartWindow : BaseWindow
{
	[SerializeField] private Text _title;
	[SerializeField] private Text _hintTitle;
	[SerializeField] private Text _hintDescription;
	[SerializeField] private Text _rewardTF;
	[SerializeField] private Text _bonusTF;
	[SerializeField] private RectTransform _rewardParent;
	[SerializeField] private RectTransform _bonusParent;
	[SerializeField] private LevelStarWindowItem _starPrefab;
	[SerializeField] private Button _playBtn;

	private readonly LevelWindowStarItemHelper _stars = new LevelWindowStarItemHelper();
	private bool _starsShown;

	/// <summary>
	/// options: reward stars (int), bonus stars (int).
	/// </summary>
	public override void Load(params object[] options)
	{
		base.Load();

		LocaleLibrary.UILocale.LevelLocale locale = Localization.Instance.locale.UI.level;
		_title.text = locale.start.title;
		_hintTitle.text = locale.start.hintTitle;
		_hintDescription.text = locale.start.hintDescription;
		_rewardTF.text = locale.reward;
		_bonusTF.text = locale.bonus;

		_stars.Init(_rewardParent, _bonusParent, _rewardTF, _bonusTF);
		_stars.LoadItems((int)options[0], (int)options[1], _starPrefab);

		_playBtn.onClick.AddListener(Close);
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

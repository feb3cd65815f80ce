/*
 * Shows the player's name and an abbreviated total likes count. Clicks are logged and then
 * forwarded through OnClick. Awake subscribes to name changes. Load wires the button, shows the
 * current count without animation and subscribes to likes changes, so OnDestroy's unsubscriptions
 * match those calls. Show and Hide drive animator triggers behind a hidden flag.
 */
using System;
using _GarmeRel.Scripts.Player.Instadesign.Likes;
using UnityEngine;
using UnityEngine.UI;

public class PlayerPanel : MonoBehaviour 
{
	private const int MILLION = 1000000;
	private const int THOUSAND = 1000;

	public event Action OnClick;

	public Button Button => button;
	
	

	[SerializeField] private Animator animator;
	[SerializeField] private Text text;
	[SerializeField] private Button button;
	[SerializeField] private Text _playerName;

	private PlayerLikesController _likesController;
	/// <summary>
	/// The last count shown. Notifications that repeat it are ignored, so the likes animation plays
	/// only on a real change.
	/// </summary>
	private int _lastLikeCount;
	private bool _isHidden;
	
	
	
	private void Awake()
	{
		_likesController = _GarmeRel.Scripts.Player.Player.Instance.Likes;
		
		
		Main.Instance.player.onChangeName+= SetName;
		SetName(Main.Instance.player.Name);
	}

	private void SetName(string name)
	{
		_playerName.text = name;
	}

	private void OnDestroy()
	{
		Main.Instance.player.onChangeName -= SetName;
		_likesController.OnPlayerTotalLikesCountChanged -= OnPlayerLikesHistoryChanged;

		button.onClick.RemoveListener(DispatchClick);		
	}
	
	public void Load() {
		button.onClick.AddListener(DispatchClick);
		
		CommitCurrnetLikesCount(_likesController.GetTotalLikesCount(), false);
		_likesController.OnPlayerTotalLikesCountChanged += OnPlayerLikesHistoryChanged;
	}

	private void DispatchClick()
	{
		LogManager.Instance.Table.AddButtonClick(LogTable.ActionLogTable.ActionLogTableType.click_likes_button);
		OnClick?.Invoke();
	}
	
	

	private void CommitCurrnetLikesCount(int newCount, bool withAnimation)
	{
		text.text = GetLikesText(newCount);

		if (withAnimation){
			animator.SetTrigger("needLikes");
		}

		_lastLikeCount = newCount;
	}

	private void OnPlayerLikesHistoryChanged(int newCount)
	{
		if (newCount == _lastLikeCount)
		{
			return;
		}

		CommitCurrnetLikesCount(newCount, true);
	}
	
	/// <summary>
	/// Integer division truncates the value. For example, 999 gives "999", 1999 gives "1K" and
	/// 2500000 gives "2M".
	/// </summary>
	private string GetLikesText(int count)
	{
		int divider = count;
		string text;
		if (count >= MILLION)
		{
			divider /= MILLION;
			text = divider + "M";
		}
		else if (count >= THOUSAND)
		{
			divider /= THOUSAND;
			text = divider + "K";
		}
		else
		{
			text = divider.ToString();
		}

		return text;
	}

	/// <summary>
	/// _isHidden starts false, so Show does nothing until Hide has run once.
	/// </summary>
	public void Show()
	{
		if (!_isHidden)
		{
			return;
		}
		
		_isHidden = false;
		if (animator != null){
			animator.SetTrigger("needShow");
			animator.ResetTrigger("needHide");
		}
	}

	public void Hide()
	{
		if(_isHidden)
			return;
		
		_isHidden = true;
		if(animator != null){
			animator.ResetTrigger("needShow");
			animator.SetTrigger("needHide");
		}
	}

	/// <summary>
	/// On enable, it jumps straight to the animator state that matches _isHidden, with no
	/// transition.
	/// </summary>
	private void OnEnable()
	{
		if(animator != null)
			animator.Play(_isHidden ? "hidden" : "idle");
	}
}

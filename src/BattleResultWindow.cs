/*
 * Shows the outcome of a battle between two contestants: which side won, which side the player
 * chose, and each side's name, design title, like count and reward count. Load reads a BattleData,
 * a BattleResultData and an Action from options in that order, fills both Content blocks and the
 * win ribbons, and starts a timer coroutine. Clicks on the window are ignored for the first
 * second, after which a click closes it; if none comes, the window closes itself five seconds
 * after loading. Close stops the timer and invokes the callback before running the base close
 * sequence.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using _GarmeRel.Scripts.Player.Instadesign.Battles;

public class BattleResultWindow : BaseWindow, IPointerClickHandler
{
	/// <summary>
	/// Both values are seconds: the routine waits CLICK_CLOSE_START_TIME, then the rest, so
	/// auto-close comes after 1 + (5 - 1) = 5 seconds.
	/// </summary>
	private const int AUTO_CLOSE_TIMEOUT = 5;
	private const int CLICK_CLOSE_START_TIME = 1;
	
	[SerializeField]private WinState leftWinState;
	[SerializeField]private WinState rightWinState;
	[SerializeField]private Content leftContent;
	[SerializeField]private Content rightContent;

	private int _victorIndex;
	private int _choiceIndex;
	private BattleUserData _leftContestant;
	private BattleUserData _rightContestant;
	private BattleData _battle;
	private BattleResultData _battleResult;
	private bool _canBeClosedByClick;
	private System.Action _callback;
	private Coroutine _closeRoutine;

	public override void Load(params object[] options)
	{
		// Direct casts throw on a wrong type, and fewer than three options throw on indexing; a
		// null callback is allowed because Close uses a null-conditional call.
		_battle = (BattleData) options[0];
		_battleResult = (BattleResultData) options[1];
		_callback = (System.Action) options[2];

		// Index 0 stands for the left contestant (User1); any other value is treated as the right
		// side.
		_victorIndex = _battleResult.WinPlayerIndex;
		_choiceIndex = _battle.SelectedIndex;
		
		_leftContestant = _battle.User1;
		_rightContestant = _battle.User2;
		
		LoadState();
		leftContent.Load(_leftContestant, _battleResult.HardDropCount, _battleResult.LeftUserLikes);
		rightContent.Load(_rightContestant, _battleResult.HardDropCount, _battleResult.RightUserLikes);
		
		_canBeClosedByClick = false;
		// Runs on MainBehavior, so the timer would outlive this window; Close stops it.
		_closeRoutine = MainBehavior.Instance.StartCoroutine(CloseRoutine());

		leftWinState.tapeText.text = Localization.Instance.locale.UI.design.battle.bestDesign;
		rightWinState.tapeText.text = Localization.Instance.locale.UI.design.battle.bestDesign;
	}
	
	public void OnPointerClick(PointerEventData eventData)
	{
		if (_canBeClosedByClick)
			Close();
	}
	
	private IEnumerator CloseRoutine()
	{
		yield return new WaitForSeconds(CLICK_CLOSE_START_TIME);
		_canBeClosedByClick = true;
		yield return new WaitForSeconds(AUTO_CLOSE_TIMEOUT - CLICK_CLOSE_START_TIME);
		// The handle is cleared before Close so Close does not try to stop the coroutine that is
		// calling it.
		_closeRoutine = null;
		Close();
	}
	
	private void LoadState()
	{
		// Win Line
		bool isFirstWon = _victorIndex == 0;
		leftWinState.root.SetActive(isFirstWon);
		rightWinState.root.SetActive(!isFirstWon);
		
		// Opaque
		bool isLeftSelected = _choiceIndex == 0;

		Debug.Log("_leftWon " + isFirstWon);
		Debug.Log("_choiceIndex " + _choiceIndex);

		leftContent.choiceTF.enabled = isLeftSelected;
		leftContent.choiceTF.text = Localization.Instance.locale.UI.design.battle.yourChoice;
		// Each side's label is coloured by that side's result, but only the chosen side's label is
		// enabled, so the player sees their pick coloured by whether it won.
		leftContent.choiceTF.color = isFirstWon ? ColorConst.UI_TF_COMPLETE : Color.red;
		leftContent.rewardBlock.SetActive(isFirstWon);
		leftContent.rewardBlock.transform.GetChild(0).GetComponent<Text>().text = Localization.Instance.locale.UI.design.battle.reward;

		rightContent.choiceTF.enabled = !isLeftSelected;
		rightContent.choiceTF.text = Localization.Instance.locale.UI.design.battle.yourChoice;
		rightContent.choiceTF.color = !isFirstWon ? ColorConst.UI_TF_COMPLETE : Color.red;
		rightContent.rewardBlock.SetActive(!isFirstWon);
		rightContent.rewardBlock.transform.GetChild(0).GetComponent<Text>().text = Localization.Instance.locale.UI.design.battle.reward;

		// Tapes
		WinState choiceState = isFirstWon ? leftWinState : rightWinState;
		
		choiceState.leftOpaque.SetActive(isLeftSelected);
		choiceState.rightOpaque.SetActive(!isLeftSelected);
		choiceState.leftTransparent.SetActive(!isLeftSelected);
		choiceState.rightTransparent.SetActive(isLeftSelected);

		// True when winner and choice are the same side, for example victor 1 and choice 1 gives
		// false || (true && true) = true, showing winLineBG.
		bool choiceWasCorrect = (isFirstWon && isLeftSelected) || (!isFirstWon && !isLeftSelected);
		choiceState.winLineBG.SetActive(choiceWasCorrect);
		choiceState.loseLineBG.SetActive(!choiceWasCorrect);
	}

	public override void Close()
	{
		_canBeClosedByClick = false;
		if (_closeRoutine != null)
		{
			MainBehavior.Instance.StopCoroutine(_closeRoutine);
			_closeRoutine = null;
		}
		// The callback fires on every Close call.
		_callback?.Invoke();
		
		base.Close();
	}
	
	#region TypeDefs
	
	[Serializable]
	public class WinState
	{
		public GameObject root;
		public Text tapeText;
		public GameObject leftOpaque;
		public GameObject leftTransparent;
		public GameObject rightOpaque;
		public GameObject rightTransparent;
		public GameObject winLineBG, loseLineBG;
	}

	[Serializable]
	public class Content
	{
		public Text userNameTF, designNameTF, likesCountTF, choiceTF, hardCountTF;
		public GameObject rewardBlock;
		
		public void Load(BattleUserData contestant, int hardDropCount, int likeCount)
		{
			// Both sides receive the same hardDropCount; rewardBlock visibility set in LoadState
			// decides which side shows it.
			userNameTF.text = contestant.Name;
			designNameTF.text = contestant.PhotoTitle;
			hardCountTF.text = hardDropCount.ToString();
			likesCountTF.text = likeCount.ToString();
		}
	}
	
	#endregion
}

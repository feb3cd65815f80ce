/*
 * Shows one level condition as an icon with either a remaining-count label or a check mark. Load
 * binds the condition data, registers this item as its listener and draws the first state.
 * UpdateState runs again on each change and plays a short pulse before the new number appears.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.UI;

// ReSharper disable once CheckNamespace
public class ConditionPanelItem : MonoBehaviour, IConditionItem
{
    [SerializeField]
    private Text countTF;
    [SerializeField]
    private Image icon;
    [SerializeField]
    private Image checkMark;
    [SerializeField]
    private Animator animator;
	[SerializeField]
	private CanvasGroup iconCanvas;

    public BaseConditionData ConditionData { get; private set; }
    public bool IsDone { get; private set; }

    public void Load(BaseConditionData data)
    {
        ConditionData = data;
        // Registering as the data's listener lets the condition push later state changes to this
        // item.
        data.listener = this;
        LoadIcon();
        UpdateState();
    }

    public void UpdateState()
    {
        countTF.gameObject.SetActive(!ConditionData.IsDone);
        checkMark.gameObject.SetActive(ConditionData.IsDone);

        if (!ConditionData.IsDone)
        {
            var seq = DOTween.Sequence();
            // The label is scaled up at 0.9 s and back down at 1.0 s. The text changes only when
            // the sequence ends, about 1.1 s later. For example, a target of 10 with 7 collected
            // shows 3 after the pulse.
            seq.Insert(0.9f, countTF.transform.DOScale(1.2f, 0.1f));
            seq.Insert(1.0f, countTF.transform.DOScale(1f, 0.1f));
            
            seq.OnComplete(() =>
            {
                var val = ConditionData.TargetCount - ConditionData.currentCount;
                countTF.text = val.ToString();
            });
        }
        else
        {
            // A finished condition shows the check mark at once and plays the goal sound, without
            // the delayed count update.
            AudioManager.Instance.PlaySound("Level/goal_complete", idle: 0.05f);
        }
    }

    private void LoadIcon()
    {
        // Conditions with no colour pass -1; GetSprite ignores the colour id for every type except
        // COLOR.
        var color = ConditionData.Color != null ? 
            ConditionData.Color.id : -1;

        icon.sprite = ConditionGFX.Instance.GetSprite(ConditionData.Type, color);
    }

    public Vector3 BubblePosition()
    {
        return icon.transform.position;
    }

    public void Show()
    {
        animator.SetTrigger("needShow");
    }

    public void Hide()
    {
        animator.SetTrigger("needHide");
    }

	public void SetIconVisability(bool visible = true)
	{
		// Only the alpha changes; the icon keeps its layout, and BubblePosition stays valid.
		iconCanvas.alpha = visible ? 1 : 0;
	}
}

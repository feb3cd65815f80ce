/*
 * One star icon for level windows: the same object shows either the reward or the bonus sprite and
 * plays show or hide animations through Animator triggers.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class LevelStarWindowItem : MonoBehaviour
{
    [SerializeField]
    private Sprite rewardGFX;
    [SerializeField]
    private Sprite bonusGFX;
    [SerializeField]
    private Animator animator;
    [SerializeField]
    private Image iconDisplay;

    public void LoadRewardState()
    {
        iconDisplay.sprite = rewardGFX;
        
        // Resizes the Image to the newly assigned sprite, so reward and bonus sprites of different
        // sizes both show at their own size.
        iconDisplay.SetNativeSize();
    }

    public void LoadBonusState()
    {
        iconDisplay.sprite = bonusGFX;

        iconDisplay.SetNativeSize();
    }

    public void ShowForStartWindow()
    {
        // The Animator is optional; without one, the show and hide calls do nothing.
        if (animator != null)
        {
            animator.SetTrigger("needShowStart");
        }
    }

    public void ShowForCompleteWindow()
    {
        if (animator != null)
        {
            animator.SetTrigger("needShowVictory");
        }
    }

    public void Hide()
    {
        if (animator != null)
        {
            animator.SetTrigger("needHide");
        }
    }
}

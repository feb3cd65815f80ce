/*
 * A plain helper, not a component, that builds and reveals the star rows of the level start and
 * complete windows. The expected order is Init with the parents and labels, LoadItems to
 * instantiate the stars, ShowItems to start a staggered reveal, HideItems, and Clear to stop the
 * reveal and drop every reference. Coroutines run on MainBehavior.Instance because this class
 * cannot start them itself.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LevelWindowStarItemHelper
{
    private const float ITEM_SHOW_START_DELAY = 0.9f;
    private const float ITEM_SHOW_INDIVIDUAL_DELAY = 0.1f;

    /// <summary>
    /// Reward and bonus stars have same prefab.
    /// </summary>
    private LevelStarWindowItem _itemPrefab;

    /// <summary>
    /// Reward stars are added first and bonus stars after them, and the reveal coroutines walk the
    /// list in that order.
    /// </summary>
    private List<LevelStarWindowItem> _items;

    private RectTransform _rewardItemParent;
    private RectTransform _bonusItemParent;

    private Text _rewardTF;
    private Text _bonusTF;

    private Coroutine _showItemsRoutine;

    /// <summary>
    /// Take essential components from the parent.
    /// </summary>
    public void Init(RectTransform rewardParent, RectTransform bonusParent, Text rewardTF, Text bonusTF)
    {
        _rewardItemParent = rewardParent;
        _bonusItemParent = bonusParent;

        _rewardTF = rewardTF;
        _bonusTF = bonusTF;
    }

    public void LoadItems(int rewardCount, int bonusCount, LevelStarWindowItem itemPrefab)
    {
        // A new list each call; references from an earlier call are dropped here, not destroyed.
        _items = new List<LevelStarWindowItem>();

        _itemPrefab = itemPrefab;

        LoadRewardItems(rewardCount);

        // A bonus count of zero or less takes the bonusless layout instead of creating bonus
        // stars.
        if (bonusCount > 0)
        {
            LoadBonusItems(bonusCount);
        }
        else
        {
            LoadBonuslessState();
        }
    }

    private void LoadRewardItems(int count)
    {
        for (int i = 0; i < count; i++)
        {
            LevelStarWindowItem star = MonoBehaviour.Instantiate(_itemPrefab);
            star.transform.SetParent(_rewardItemParent);

            LevelStarWindowItem manager = star.GetComponent<LevelStarWindowItem>();

            _items.Add(manager);

            manager.LoadRewardState();
        }
    }

    private void LoadBonusItems(int count)
    {
        for (int i = 0; i < count; i++)
        {
            LevelStarWindowItem star = MonoBehaviour.Instantiate(_itemPrefab);
            star.transform.SetParent(_bonusItemParent);

            LevelStarWindowItem manager = star.GetComponent<LevelStarWindowItem>();

            _items.Add(manager);

            manager.LoadBonusState();
        }
    }

    private void LoadBonuslessState()
    {
        _bonusTF.gameObject.SetActive(false);
        // With no bonus row, the bonus label is hidden and the reward label and reward row move
        // down by 40 and 50 units of anchored position; the offsets add on each call.
        _rewardTF.GetComponent<RectTransform>().anchoredPosition += new Vector2(0, -40f);
        _rewardItemParent.anchoredPosition += new Vector2(0, -50.0f);
    }

    public void ShowItems(BaseWindow parent)
    {
        // Only a LevelStartWindow gets the start trigger; any other window gets the victory
        // trigger.
        if (parent is LevelStartWindow)
        {
            _showItemsRoutine = MainBehavior.Instance.StartCoroutine(ShowItemsForStartWindow());
        }
        else
        {
            _showItemsRoutine = MainBehavior.Instance.StartCoroutine(ShowItemsForCompleteWindow());
        }
    }

    private IEnumerator ShowItemsForStartWindow()
    {
        // Timing: 0.9 s before the first star, then 0.1 s between stars; with 3 reward and 2 bonus
        // stars the fifth one is triggered at 0.9 + 4 × 0.1 = 1.3 s.
        yield return new WaitForSeconds(ITEM_SHOW_START_DELAY);

        foreach (LevelStarWindowItem item in _items)
        {
            item.ShowForStartWindow();

            yield return new WaitForSeconds(ITEM_SHOW_INDIVIDUAL_DELAY);
        }
    }

    private IEnumerator ShowItemsForCompleteWindow()
    {
        yield return new WaitForSeconds(ITEM_SHOW_START_DELAY);

        foreach (LevelStarWindowItem item in _items)
        {
            item.ShowForCompleteWindow();

            yield return new WaitForSeconds(ITEM_SHOW_INDIVIDUAL_DELAY);
        }
    }

    public void HideItems()
    {
        foreach (LevelStarWindowItem item in _items)
        {
            item.Hide();
        }
    }

    /// <summary>
    /// Null until ShowItems has run; callers can yield on the handle to wait for the reveal.
    /// </summary>
    public Coroutine GetShowRoutine()
    {
        return _showItemsRoutine;
    }

    public void Clear()
    {
        // The reveal is stopped before the list is cleared, so the coroutine never walks a list
        // that is being emptied or set to null.
        MainBehavior.Instance.StopCoroutine(_showItemsRoutine);

        _itemPrefab = null;

        _items.Clear();
        _items = null;

        _rewardItemParent = null;
        _bonusItemParent = null;

        _rewardTF = null;
        _bonusTF = null;
    }
}

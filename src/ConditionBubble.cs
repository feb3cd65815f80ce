/*
 * Spawns a bubble under this object when a level condition makes progress and animates it onto the
 * matching item of the level progress panel. Create finds the panel item, skips finished items
 * and, for non-color conditions, items whose animation is still running, then branches on the
 * condition type. A color gem flies to the item along a DOTween sequence. A mechanics type places
 * a prefab animation over the item and hides the item's icon until the animator enters its "empty"
 * state. Start must run before Create, because it caches the prefabs from ConditionGFX.Instance.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class ConditionBubble : MonoBehaviour {

    private ConditionGFX _graphics;

    private GameObject _conditionBubblePrefab;
    
    private GameObject _paintDropAnimPrefab;
    private GameObject _shellAnimPrefab;
    private GameObject _icePrefab;
    private GameObject _hamsterPrefab;

    /// <summary>
    /// Panel items whose mechanics animation is running. Items are added in AnimateMechanics and
    /// removed by that animation's callback, so Create starts only one such animation per item at a
    /// time.
    /// </summary>
    private List<ConditionPanelItem> _animatedPanelItems = new List<ConditionPanelItem>();

    /// <summary>
    /// The first instance to run Awake becomes Instance, and any later instance leaves it
    /// unchanged.
    /// </summary>
    public static ConditionBubble Instance { get; private set; }

    /// <summary>
    /// With colorId -1 the item is looked up by condition type alone; any other colorId picks the
    /// item by both type and color. Create returns silently when the panel is missing, no item
    /// matches or the item is already done.
    /// </summary>
    public void Create(Vector3 worldPosition, int conditionType, int colorId = -1) {

        LevelProgressPanel progressPanel = SingletonBehavior<LevelScreen>.Instance.LevelProgressPanel;
        if (progressPanel == null) {
            return;
        }

        var panelItem = colorId == -1 ? progressPanel.GetItem(conditionType) : progressPanel.GetItemByColorId(conditionType, colorId);

        if (panelItem == null || panelItem.IsDone) {
            return;
        }

        // Color gems skip this check, and AnimateColorGem never records the item, so several gems
        // can fly to one item at once.
        if (conditionType != ConditionType.COLOR && 
            _animatedPanelItems.Contains(panelItem)) {
            return;
        }

        Transform mTransform = transform;

        // The bubble is parented to this object and then moved to the world position the caller
        // passed.
        GameObject instance = Instantiate(_conditionBubblePrefab, mTransform);
        instance.transform.position = worldPosition;

        switch (conditionType) {
            case ConditionType.COLOR:                
                AnimateColorGem(instance, colorId, panelItem);
                break;
            case ConditionType.SHELL:                
                AnimateMechanics(instance, _shellAnimPrefab, panelItem);
                break;
            case ConditionType.DROP:               
                AnimateMechanics(instance, _paintDropAnimPrefab, panelItem);
                break;
            case ConditionType.HAMSTER:                
                AnimateMechanics(instance, _hamsterPrefab, panelItem);
                break;
            case ConditionType.ICE:                
                AnimateMechanics(instance, _icePrefab, panelItem);
                break;
            // For an unlisted condition type the bubble is destroyed at once. RemoveFromAnimated
            // does nothing for an item that is not listed.
            default:
                RemoveFromAnimated(panelItem);
                Destroy(instance);
                break;
        }

    }

    /// <summary>
    /// When the effect prefab is null, this returns before recording the item or hiding its icon.
    /// </summary>
    private void AnimateMechanics(GameObject bubble, GameObject prefab, ConditionPanelItem panelItem) {
        if (prefab == null) {
            return;
        }

        _animatedPanelItems.Add(panelItem);

        // A mechanics bubble does not travel: it jumps straight to the panel item's bubble
        // position.
        bubble.transform.position = panelItem.BubblePosition();

        panelItem.SetIconVisability(false);

        GameObject anim = Instantiate(prefab, bubble.transform);

        AnimatorStateEvent animEvent = anim.GetComponent<AnimatorStateEvent>();

        // The key check stops a second "empty" callback from being added to the same
        // AnimatorStateEvent. The callback destroys the bubble, shows the icon again and frees the
        // item for later animations.
        if (!animEvent.statesEnterActions.ContainsKey("empty")) {
            animEvent.statesEnterActions.Add("empty", () => {
                Destroy(bubble);                
                panelItem.SetIconVisability(true);
                RemoveFromAnimated(panelItem);
            });
        }       
    }

    /// <summary>
    /// X and Y are tweened separately over 1 s with different easings, so the path curves, and
    /// InOutBack overshoots vertically. At 0.9 s the bubble shrinks to 0.8 over 0.1 s. At 1.0 s it
    /// grows back to 1 over 0.1 s. A 0.3 s tween at scale 1 then holds it until 1.4 s. The whole
    /// sequence's OnComplete then destroys the bubble.
    /// </summary>
    private void AnimateColorGem(GameObject bubble, int colorId, ConditionPanelItem panelItem) {
        Vector3 endPosition = panelItem.BubblePosition();
        
        var sprite = _graphics.GetSprite(10, colorId);
        bubble.GetComponent<Image>().sprite = sprite;

        Instantiate(_graphics.GetColorGemEffect(colorId), bubble.transform);

        var sequence = DOTween.Sequence();
        sequence.Insert(0f, bubble.transform.DOMoveX(endPosition.x, 1f).SetEase(Ease.InOutQuart));
        sequence.Insert(0f, bubble.transform.DOMoveY(endPosition.y, 1f).SetEase(Ease.InOutBack));
        sequence.Insert(0.9f, bubble.transform.DOScale(0.8f, 0.1f));
        sequence.Insert(1f, bubble.transform.DOScale(1f, 0.1f));
        sequence.Insert(1.1f, bubble.transform.DOScale(1f, 0.3f)).OnComplete(() => {
            Destroy(bubble);
        });
    }
    
    /// <summary>
    /// Removes one occurrence of the item if present; an item that is not listed is ignored.
    /// </summary>
    private void RemoveFromAnimated(ConditionPanelItem panelItem) {
        if (_animatedPanelItems.Contains(panelItem)) {
            _animatedPanelItems.Remove(panelItem);
        }
    }

    private void Awake() {
        if (Instance == null) {
            Instance = this;
        } else {
            return;
        }
    }

    /// <summary>
    /// The mechanics effects are looked up by name. An effect that is not found leaves its prefab
    /// null, and AnimateMechanics then skips that type.
    /// </summary>
    private void Start() {
        _graphics = ConditionGFX.Instance;
        _conditionBubblePrefab = _graphics.conditionBubblePrefab;
        _paintDropAnimPrefab = _graphics.GetMechanicsEffect("paint_drop_count");
        _shellAnimPrefab = _graphics.GetMechanicsEffect("shellCount");
        _icePrefab = _graphics.GetMechanicsEffect("IceCount");
        _hamsterPrefab = _graphics.GetMechanicsEffect("track_arrow_count");
    }

}

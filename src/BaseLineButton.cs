/*
 * Line-shaped button that reuses a Button already on its GameObject and adds DOTween press
 * animations plus a click flash effect. OnBaseAwake instantiates the flash prefab that the config
 * picks by buttonType and remembers the button's original size. It can also play an opening
 * animation. Pointer down first completes any flash sequences still running, then shrinks the
 * button and fades the flash in. Pointer up scales the button back and plays the flash burst.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class BaseLineButton : BaseButton
{
    public BaseLineButtonType buttonType;

    [SerializeField]
    private float _openDelay = 0.0f; // отложенная анимация
    [SerializeField]
    private bool _showOpenAnimation = false;

    /// <summary>
    /// Original sizeDelta captured in OnBaseAwake. The open animation ends on this size.
    /// </summary>
    private float _width;
    private float _height;

    private RectTransform _backGroundImage;
    private GameObject _clickFX;
    private RectTransform _clickFXTransform;
    private Image _clickFXImage;

    /// <summary>
    /// Only flash sequences are tracked, so the next press can complete them; scale sequences are
    /// not tracked.
    /// </summary>
    private List<Sequence> _lastSequences;

    protected override void OnBaseAwake()
    {
        BaseLineButtonConfig config = Main.Instance.UIConfig.buttons.baseLineButton;

        _lastSequences = new List<Sequence>();

        _clickFX = Instantiate(config.GetPrefab(buttonType), transform);
        _clickFX.name = config.clickFXName;

        // As first sibling, the flash is drawn behind the button's other children.
        _clickFX.transform.SetAsFirstSibling();

        _clickFXTransform = _clickFX.GetComponent<RectTransform>();
        _clickFXImage = _clickFX.GetComponent<Image>();
        // button comes from the CreateButton override, so a Button must already be on this
        // GameObject before Awake.
        _backGroundImage = button.GetComponent<RectTransform>();
        _width = _backGroundImage.sizeDelta.x;
        _height = _backGroundImage.sizeDelta.y;

        // With the open animation the button starts at scale 0.1 and square. For example, 200x60
        // starts as 60x60.
        _backGroundImage.localScale = _showOpenAnimation ? new Vector3(0.1f, 0.1f, 0.1f) : Vector3.one;
        _backGroundImage.sizeDelta = new Vector2(_showOpenAnimation ? _height : _width, _height);

        if (_showOpenAnimation)
        {
            ShowOpenAnim();
        }
    }

    /// <summary>
    /// After _openDelay the button scales to 1 over 0.3 s, then widens by 30 and settles back, 0.15
    /// s each. With a delay of 0.5 the widening runs from 0.8 to 0.95 s and the settle from 0.95 to
    /// 1.1 s.
    /// </summary>
    void ShowOpenAnim()
    {
        Sequence seq = DOTween.Sequence();
        seq.Insert(_openDelay, _backGroundImage.DOScale(Vector3.one, 0.3f));
        seq.Append(_backGroundImage.DOSizeDelta(
           new Vector2(_width + 30f, _height), 0.15f, false));
        seq.Append(_backGroundImage.DOSizeDelta(
           new Vector2(_width, _height), 0.15f, false));
        seq.Play();
    }

    void ShowPointerDownAnim()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(_backGroundImage.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.15f));
        seq.Play();
    }

    void ShowPointerUpAnim()
    {
        Sequence seq = DOTween.Sequence();
        seq.Append(_backGroundImage.DOScale(Vector3.one, 0.15f));
        seq.Play();
    }

    /// <summary>
    /// The flash grows to 1.8 over 0.35 s and fades out from 0.15 to 0.35 s. It then shrinks to
    /// 0.9, ending at 0.5 s.
    /// </summary>
    void ShowBlinkPointerUpAnim()
    {
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, _clickFXTransform.DOScale(new Vector3(1.8f, 1.8f, 1.8f), 0.35f));
        seq.Insert(0.15f, _clickFXImage.DOFade(0, 0.2f));
        seq.Append(_clickFXTransform.DOScale(new Vector3(0.9f, 0.9f, 0.9f), 0.15f));
        seq.Play();

        _lastSequences.Add(seq);
    }

    void ShowBlinkPointerDownAnim()
    {
        Sequence seq = DOTween.Sequence();
        seq.Insert(0, _clickFXImage.DOFade(1, 0.15f));
        seq.Play();

        _lastSequences.Add(seq);
    }

    protected override void CreateButton()
    {
        button = GetComponent<Button>();
    }

    protected override void ShowPointerUpAnimation()
    {
        ShowPointerUpAnim();
        ShowBlinkPointerUpAnim();
    }

    protected override void ShowPointerDownAnimation()
    {
        // Jumps earlier flash sequences to their end states so that rapid presses don't overlap.
        ClearAnimations();

        ShowPointerDownAnim();
        ShowBlinkPointerDownAnim();
    }

    void ClearAnimations()
    {
        foreach (var t in _lastSequences)
            t.Complete();

        _lastSequences.Clear();
    }

    public enum BaseLineButtonType
    {
        Settings,
        PlayGame
    }
}

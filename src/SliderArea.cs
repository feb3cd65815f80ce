/*
 * Animates the slider hint text in and out. Init sets its localized text and records its natural
 * size, HideTF shrinks and fades it away, and ShowTF restores it. Init must run first, since both
 * rely on that size.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;

[Serializable]
public class SliderArea
{
    private const float HIDE_TF_DURATION = 0.5f;

    public Slider slider;
    public Image line;
    public Image touchArea;
    public Text slideTF;
    public LayoutElement tfLayout;

    private Vector2 _defaultTFSize;

    private Sequence _tfTween;

    public void Init()
    {
        slideTF.text = Localization.Instance.locale.UI.design.battle.slider;
        _defaultTFSize = new Vector2(slideTF.preferredWidth, slideTF.preferredHeight);
    }

    private void SetDefaultState()
    {
        slideTF.gameObject.SetActive(true);
        slideTF.rectTransform.localScale = Vector3.one;
        tfLayout.enabled = true;
        tfLayout.preferredWidth = _defaultTFSize.x;
        tfLayout.preferredHeight = _defaultTFSize.y;
    }

    public void ShowTF()
    {
        TryKillTween();
        SetDefaultState();
        slideTF.DOFade(1, 0.01f);
    }

    public void HideTF()
    {
        TryKillTween();
        _tfTween = DOTween.Sequence();
        _tfTween.Insert(0f, slideTF.rectTransform.DOScaleX(0f, HIDE_TF_DURATION));
        // Width goes to zero while height stays, so the layout closes the gap. All three tweens
        // start together and run for 0.5 seconds.
        _tfTween.Insert(0f, tfLayout.DOPreferredSize(new Vector2(0f, _defaultTFSize.y), HIDE_TF_DURATION));
        _tfTween.Insert(0f, slideTF.DOFade(0, HIDE_TF_DURATION));
        _tfTween.OnComplete(OnHideTweenDone);
    }

    private void OnHideTweenDone()
    {
        slideTF.gameObject.SetActive(false);
        _tfTween = null;
    }

    public void TryKillTween()
    {
        if (_tfTween != null)
        {
            // Killing without completing skips OnHideTweenDone, so the text stays active for
            // ShowTF to restore.
            _tfTween.Kill(false);
            _tfTween = null;
        }
    }
}

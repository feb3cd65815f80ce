/*
 * Draws a cakeslice outline around one decor item at a time and colors it to signal a good or bad
 * state. Init configures the shared OutlineEffect from client settings, ShowOnDecor attaches
 * Outline components to the item's parts, SetPositiveStyle and SetNegativeStyle recolor them, and
 * Hide removes them and turns the effect off. The _style field lets a repeated style call return
 * without touching the outlines.
 */
using System.Collections.Generic;
using UnityEngine;

public class HighlightController
{
    private Style _style;
    private bool _isVisible;
    private cakeslice.OutlineEffect _outlineEffect;
    private List<cakeslice.Outline> _outlines;

    public void Init(WorldView worldView)
    {
        _style = Style.undefined;
        _outlines = new List<cakeslice.Outline>();
        _outlineEffect = worldView.OutlineEffect;

        ControlLibrary.ControlClient cc = SettingsLibrary.Instance.client;
        // Settings are clamped: thickness to 1..6, fill amount to 0..1 and alpha cutoff to
        // 0.1..0.9.
        _outlineEffect.lineThickness = Mathf.Clamp(cc.houseEditorOutline.lineThikness, 1, 6);
        _outlineEffect.fillAmount = Mathf.Clamp(cc.houseEditorOutline.fillAmount, 0, 1);
        _outlineEffect.lineColor0 = GetColorFromString(cc.houseEditorOutline.lineColor0);
        _outlineEffect.lineColor1 = GetColorFromString(cc.houseEditorOutline.lineColor1);
        _outlineEffect.cornerOutlines = cc.houseEditorOutline.cornerOutlines;
        _outlineEffect.alphaCutoff = Mathf.Clamp(cc.houseEditorOutline.alphaCutoff, 0.1f, 0.9f);
    }

    private Color GetColorFromString(string sourceString)
    {
        // Parses hex as RRGGBBAA; for example "FF0000FF" gives r=1, g=0, b=0, a=1.
        int colcode = System.Convert.ToInt32(sourceString, 16);
        float r = ((colcode & 0xff000000L) >> 24) / 255.0f;
        float g = ((colcode & 0x00ff0000) >> 16) / 255.0f;
        float b = ((colcode & 0x0000ff00) >> 8) / 255.0f;
        float a = (colcode & 0x000000ff) / 255.0f;
        return new Color(r, g, b, a);
    }

    public void ShowOnDecor(DecorItemView targetDecor)
    {
        if (_isVisible)
        {
            ClearOutlines();
            // Reset so the next style call is not skipped and also colors the newly added
            // outlines.
            _style = Style.undefined;
        }
        else
        {
            _outlineEffect.enabled = true;
        }

        Transform targetLitTransform = targetDecor.transform.Find("unlit");
        // Outlines go on each direct child of the item's unlit object, not on deeper descendants.
        foreach (Transform child in targetLitTransform)
        {
            var outline = child.gameObject.AddComponent<cakeslice.Outline>();
            _outlines.Add(outline);
        }

        _isVisible = true;
    }

    public void Hide()
    {
        if (!_isVisible) return;
        
        _isVisible = false;
        _style = Style.undefined;
        ClearOutlines();
        _outlineEffect.enabled = false;
    }

    public void SetPositiveStyle()
    {
        if (_style == Style.positive) return;

        _style = Style.positive;
        // Positive uses index 0 and negative index 1, paired with lineColor0 and lineColor1
        // configured in Init.
        SetOutlinesColor(0);
    }

    public void SetNegativeStyle()
    {
        if (_style == Style.negative) return;

        _style = Style.negative;
        SetOutlinesColor(1);
    }

    private void ClearOutlines()
    {
        foreach (var outline in _outlines)
        {
            Object.Destroy(outline);
        }

        _outlines.Clear();
    }

    private void SetOutlinesColor(int colorIndex)
    {
        foreach (var outline in _outlines)
        {
            outline.color = colorIndex;
        }
    }

    private enum Style
    {
        undefined = 0,
        positive = 1,
        negative = 2
    }
}

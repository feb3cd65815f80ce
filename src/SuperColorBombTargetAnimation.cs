/*
 * Marks the color bomb's target cells while greying out everything else. Init spawns a wave effect
 * at each highlighted cell's grid position under the field's animation layer and colours its
 * particles with that cell's brick color. It then tints the given brick views and field sprites to
 * 58% grey. In this class only ForceComplete undoes this: it restores the tint to white and
 * destroys the wave objects.
 */
using System.Collections.Generic;
using UnityEngine;

public class SuperColorBombTargetAnimation : BaseFieldAnimation
{
    private List<GameObject> _animations = new List<GameObject>();
    private List<BrickView> _tintedViews;
    private List<SpriteRenderer> _tintedFieldRenderers;
    private Color _tintColor = new Color(0.58f,0.58f,0.58f);
    private Color _normalColor = new Color(1,1,1);
    
    public void Init(
        List<CellData> highlightedCells, 
        List<BrickView> tintedViews, 
        List<SpriteRenderer> tintedFieldRenderers)
    {
        var animationPrefab = Resources.Load<GameObject>("under_item_wave");
        Transform layer = SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer;
        
        _tintedViews = tintedViews;
        _tintedFieldRenderers = tintedFieldRenderers;
        
        for (int i = 0; i < highlightedCells.Count; i++)
        {
            var position = new Vector3(1.1f * highlightedCells[i].col, -1.1f * highlightedCells[i].row);
            // This Instantiate overload treats position as world space, not as local to layer.
            var anim = Object.Instantiate(animationPrefab, position, Quaternion.identity, layer);
            var main = anim.GetComponentInChildren<ParticleSystem>().main;
            main.startColor = highlightedCells[i].fixedBrick.color.GetColor();
            _animations.Add(anim);
        }
        SetTint();
    }

    private void SetTint()
    {
        foreach (var view in _tintedViews)
        {
            view.SetTint(_tintColor);
        }

        foreach (var spriteRenderer in _tintedFieldRenderers)
        {
            spriteRenderer.color = _tintColor;
        }
    }

    private void ResetTint()
    {
        foreach (var view in _tintedViews)
        {
            view.ResetTint();
        }

        foreach (var spriteRenderer in _tintedFieldRenderers)
        {
            // Skips renderers that are null or have been destroyed since Init.
            if (spriteRenderer != null)
            {
                spriteRenderer.color = _normalColor;
            }
        }
    }

    public override void ForceComplete()
    {
        base.ForceComplete();
        // The tint is reset before Clear, because Clear empties and drops the lists that ResetTint
        // walks.
        ResetTint();
        Clear();
    }

    private void Clear()
    {
        foreach (var anim in _animations)
        {
            Object.Destroy(anim);
        }
        
        _animations.Clear();
        _animations = null;
        _tintedViews.Clear();
        _animations = null;
        _tintedFieldRenderers.Clear();
        _tintedFieldRenderers = null;
    }
}

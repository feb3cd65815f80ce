/*
 * An actor element that recolours the brick in its cell on each Play and always keeps the next
 * colour ready for its listener to show.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using DefaultNamespace;
using DefaultNamespace.Gameplay.Luck;
using UnityEngine.Serialization;

public class ChameleonCED : BaseCellElementData, IActor
{
    public IChameleonListener chameleonListener;

    public ColorLibItem nextColor;

    public ActorManager Manager { get; set; }

    /// <summary>
    /// Registers with the field's actor manager and defers the first colour choice to the end of
    /// the frame through a coroutine on MainBehavior, so it reads the cell's brick as it stands
    /// then.
    /// </summary>
    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _field.actorManager.Add(this);
        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(InitColor());
    }

    private IEnumerator InitColor()
    {
        yield return new WaitForEndOfFrame();
        nextColor = GetColor(_parentCell.fixedBrick != null ? _parentCell.fixedBrick.color : null);
        if (chameleonListener != null)
        {
            chameleonListener.OnColorize();
        }
    }

    /// <summary>
    /// Nonzero luck delegates to the luck manager with the sign passed as a bool; zero luck picks a
    /// random level colour. The given colour is passed on as the banned one.
    /// </summary>
    private ColorLibItem GetColor(ColorLibItem banndColor = null)
    {
        int luck = _field.level.luckManager.GetLuck(false);
        if (luck != 0)
        {
            return _field.level.luckManager.GetColorToFillCell(_parentCell, luck > 0, banndColor);
        }
        else
        {
            return _field.level.GetRandomColor(banndColor);
        }
    }

    /// <summary>
    /// Applies the prepared colour only to a coloured brick, then prepares the next one with the
    /// colour just applied as the banned argument.
    /// </summary>
    public void Play()
    {
        if (_parentCell.fixedBrick != null && _parentCell.fixedBrick.isColored && nextColor != null)
        {
            _parentCell.fixedBrick.ChangeColor(nextColor);
            nextColor = GetColor(nextColor);

            if (chameleonListener != null)
                chameleonListener.OnColorize();
        }
    }

    /// <summary>
    /// Leaves the actor manager before the base cleanup.
    /// </summary>
    public override void Clear()
    {
        _field.actorManager.Remove(this);
        base.Clear();
    }
    
    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id };
    }
}

/*
 * A levelled, coloured shell that absorbs hits aimed at its cell; each qualifying hit removes one
 * level, and the last one removes the shell, adds its points and counts toward the Shell
 * condition.
 */
using System;
using UnityEngine;

public sealed class ColorShellCED : BaseCellElementData
{
    public int level;
    public ColorLibItem color;

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
	{
		base.Init (parentCell, field, param);
		level = param.level;
		// A saved level of 0 or less becomes 1, so the shell still needs one hit.
		level = Math.Max(level, 1);
		// A colour ID of 0 means none was saved, so a random level colour is chosen.
		color = param.color != 0 ? ColorLibrary.Instance.GetItem(param.color) : field.level.GetRandomColor();
		_parentCell.hasColorShell = true;
	}

	public override bool TakeHit(int hitType, ColorLibItem hitColor)
	{
        if (hitType == HitType.MOVE)
        {
            return false;
        }

        // Force hits always count, and match hits count only with the same ColorLibItem instance.
        // A level 3 shell takes three such hits, and each returns true, which stops
        // CellData.TakeHit before the brick.
        if (hitType == HitType.FORCE || (hitType == HitType.MATCH && hitColor == color))
	    {
		    if(level > 1)
		    {
                level--;
                if (listener != null)
                    listener.OnElementSpecificDataChanged();
            }
	        else
            {
	            if (listener != null)
                    listener.OnDestroyed();

                _field.level.ChangeScore(_libItem.points);

		        _field.level.conditionManager.CountByType(ConditionType.Shell);
		        _parentCell.RemoveElement(this);
	        }
            return true;
        }
	    return false;
	}
	
	public override void OnRemovedFromCell()
	{
	    _parentCell.hasColorShell = false;
	}
	
	public override CEDParamStruct SaveToObject()
	{
		return new CEDParamStruct { id = _libItem.id, level = level,color= color.id };
	}
}

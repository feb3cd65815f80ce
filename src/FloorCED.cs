/*
 * A fall modifier that lets bricks enter freely but leave only diagonally, so a brick on a floor
 * cannot fall straight down.
 */
using UnityEngine;

public sealed class FloorCED : BaseCellElementData, ICellFallModifier
{
	public override void Init (CellData parentCell, FieldData field, CEDParamStruct param)
	{
		base.Init (parentCell, field, param);
		_parentCell.hasFloor = true;
	}

	public override void OnRemovedFromCell()
	{
		_parentCell.hasFloor = false;
	}
	
	public bool TestIsAllowsBrickFallOut(bool diagonalMode)
	{
	    return diagonalMode;
	}

	public bool TestIsAllowsBrickFallIn(bool diagonalMode)
	{
	    return true;
	}
	
	public override CEDParamStruct SaveToObject()
	{
		return new CEDParamStruct { id = _libItem.id };
	}
}

/// <summary>
/// Element placed on each cell a whale covers: Init marks the cell transparent and fall-through and
/// the element front and brick-blocking. It refuses every brick falling in or out and every swap.
/// Removal clears the two cell flags it set.
/// </summary>
public class WhaleBodyCED : BaseCellElementData, ICellFallModifier {
	public override void Init(CellData parentCell, FieldData field, CEDParamStruct param) {
		base.Init(parentCell, field, param);
		this.isFront = true;
		this.blocksBricks = true;
		parentCell.hasTransparentBody = true;
		parentCell.isFallThrough = true;
	}

	/// <summary>
	/// isFront and blocksBricks stay on the element; only the cell flags are reset.
	/// </summary>
	public override void OnRemovedFromCell() {
		this._parentCell.hasTransparentBody = false;
		this._parentCell.isFallThrough = false;
	}

	public bool TestIsAllowsBrickFallOut(bool diagonalMode)
	{
		return false;
	}

	public bool TestIsAllowsBrickFallIn(bool diagonalMode)
	{
		return false;
	}

	public override bool IsAllowSwap {
		get {
			return false;
		}
	}
}

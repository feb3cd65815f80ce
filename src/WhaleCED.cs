/*
 * Whale element spanning a 3 by 3 block whose lowest row and column is its own cell. Init spawns a
 * body element on each of the nine cells, relinks falls and registers with the whale manager. Feed
 * raises the fed count and tells the listener, while PromiseFeed raises a separate promised count
 * that IsPromisedFull checks. Both counts start at the saved count, and SaveToObject writes the
 * target and fed count back.
 */
using System.Collections.Generic;

public class WhaleCED : BaseCellElementData {
	List<WhaleBodyCED> _bodies;
	int _count;
	int _promisedCount;
	int _targetCount;

	public override void Init(CellData parentCell, FieldData field, CEDParamStruct param) {
		base.Init(parentCell, field, param);

		this._bodies = new List<WhaleBodyCED>();
		
		this._targetCount = param.conditionCount;
		// A target of 0 becomes 1, which keeps the FedRatio divisor nonzero.
		this._targetCount = this._targetCount == 0 ? 1 : this._targetCount;

		this._count = param.count;
		// The promised count starts equal to the fed count; only the fed count is saved, so
		// promises beyond it are not restored.
		this._promisedCount = _count;

		for(int i = 0; i < 9; i++) {
			// Example: i = 5 gives row +1, col +2.
			int row = i / 3 + this._parentCell.row;
			int col = i % 3 + this._parentCell.col;
			CellData cell = this._field.GetCell(row, col);

			WhaleBodyCED body = (WhaleBodyCED)this._field.SpawnCellElement(cell, new CEDParamStruct() {
				id = CellElementLibrary.ID_WHALE_BODY
			});
			this._bodies.Add(body);
		}

		// Runs after all nine bodies exist, since their Init changes the cells' fall flags.
		this._field.fallManager.UpdateCellsFallLinks();
		this._field.whaleManager.Register(this);
	}

	public void Feed() {
		this._count++;
		if(this.listener != null) {
			this.listener.OnElementSpecificDataChanged();
		}
	}

	public void PromiseFeed() {
		this._promisedCount++;
	}

	public bool IsPromisedFull {
		get {
			return this._promisedCount >= this._targetCount;
		}
	}

	public bool IsFull {
		get {
			return this._count >= this._targetCount;
		}
	}

	public float FedRatio {
		get {
			return (float)this._count / (float)this._targetCount;
		}
	}

	public CellData Cell {
		get {
			return this._parentCell;
		}
	}

	/// <summary>
	/// Saves the adjusted target, so a zero target comes back as 1.
	/// </summary>
	public override CEDParamStruct SaveToObject() {
		var param = new CEDParamStruct() {
			id = this._libItem.id,
			conditionCount = this._targetCount,
			count = this._count
		};

		return param;
	}
}

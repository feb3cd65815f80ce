/*
 * Decides what a swap of two neighboring cells sets off when special bricks are involved, working
 * through the field given to Init and its fall, effect, match and delayed-effect managers.
 * OnPreSwap runs the pie and boomerang effects of either cell toward the other and then pulls the
 * partner brick into the cell the effect emptied. OnSwap tests the brick pair against a fixed list
 * of combos and starts the first that applies. Both return whether something happened, so the
 * caller can tell an effect from a plain swap; Init must be called before either.
 */
using System.Collections.Generic;

public class ComboManager {
	/// <summary>
	/// Set only by Init; every method reaches the field's managers through it.
	/// </summary>
	FieldData _field;

	public void Init(FieldData field) {
		this._field = field;
	}

	public bool OnPreSwap(CellData sourceCell, CellData targetCell) {
		// An indestructible brick in either cell blocks all preswap effects for the pair, and the
		// result is false.
		if(sourceCell.fixedBrick != null && sourceCell.fixedBrick.isIndestructible ||
			targetCell.fixedBrick != null && targetCell.fixedBrick.isIndestructible) {
			return false;
		}

		bool hasEffect = false;

		// The direction passed to the effect is the offset from the special brick to its partner,
		// column first: source at col 2, target at col 3 on one row gives (1, 0).
		if(sourceCell.fixedBrick != null && sourceCell.fixedBrick.State is PieBrickState) {
			// The cell stays fall-locked across the effect and the half swap, and is unlocked
			// before TryFallInBrickToCell refills the cell the partner left.
			this._field.fallManager.AddCellFallLock(sourceCell);
			this._field.effectsManager.Pie(sourceCell,
				targetCell.col - sourceCell.col,
				targetCell.row - sourceCell.row
			);
			// Moves the partner brick into this cell only if the effect has emptied it; otherwise
			// nothing moves.
			this.ImitateHalfSwap(targetCell, sourceCell);
			this._field.fallManager.RemoveCellFallLock(sourceCell);
			this._field.fallManager.TryFallInBrickToCell(targetCell, true);
			hasEffect = true;
		}

		// The four checks are independent, so both cells can fire; each check reads fixedBrick
		// again after earlier ones may have moved or removed bricks.
		if(targetCell.fixedBrick != null && targetCell.fixedBrick.State is PieBrickState) {
			this._field.fallManager.AddCellFallLock(targetCell);
			this._field.effectsManager.Pie(targetCell,
				sourceCell.col - targetCell.col,
				sourceCell.row - targetCell.row
			);
			this.ImitateHalfSwap(sourceCell, targetCell);
			this._field.fallManager.RemoveCellFallLock(targetCell);
			this._field.fallManager.TryFallInBrickToCell(sourceCell, true);
			hasEffect = true;
		}

		// Same steps as the pie case, with the boomerang effect.
		if(sourceCell.fixedBrick != null && sourceCell.fixedBrick.State is BoomerangBrickState) {
			this._field.fallManager.AddCellFallLock(sourceCell);
			this._field.effectsManager.Boomerang(sourceCell,
				targetCell.col - sourceCell.col,
				targetCell.row - sourceCell.row
			);
			this.ImitateHalfSwap(targetCell, sourceCell);
			this._field.fallManager.RemoveCellFallLock(sourceCell);
			this._field.fallManager.TryFallInBrickToCell(targetCell, true);
			hasEffect = true;
		}

		if(targetCell.fixedBrick != null && targetCell.fixedBrick.State is BoomerangBrickState) {
			this._field.fallManager.AddCellFallLock(targetCell);
			this._field.effectsManager.Boomerang(targetCell,
				sourceCell.col - targetCell.col,
				sourceCell.row - targetCell.row
			);
			this.ImitateHalfSwap(sourceCell, targetCell);
			this._field.fallManager.RemoveCellFallLock(targetCell);
			this._field.fallManager.TryFallInBrickToCell(sourceCell, true);
			hasEffect = true;
		}

		// True when any of the four effects ran.
		return hasEffect;
	}

	public bool OnSwap(CellData sourceCell, CellData targetCell) {
		if(this.TryToCombo(sourceCell, targetCell)) {
			return true;
		}

		return false;
	}

	bool TryToCombo(CellData sourceCell, CellData targetCell) {
		// Every combo needs a brick in both cells; an empty cell means a plain swap.
		if(sourceCell.fixedBrick == null || targetCell.fixedBrick == null) {
			return false;
		}
		
		// A color bomb with an ordinary colored brick fires at that brick's color; bomb and line
		// bricks are left out so they reach their pair combos below, and a sprawler with a color
		// bomb matches no case at all.
		if(sourceCell.fixedBrick.State is ColorBombBrickState &&
		   targetCell.fixedBrick.isColored &&
		   !(targetCell.fixedBrick.State is BombBrickState) &&
		   !(targetCell.fixedBrick.State is LineBrickState) &&
		   !(targetCell.fixedBrick.State is SprawlerBrickState)) {
			sourceCell.fixedBrick.AddHitLock();
			ColorLibItem targetColor = targetCell.fixedBrick.color;
			this._field.effectsManager.ColorBomb(targetColor, sourceCell);

			return true;
		}

		if(sourceCell.fixedBrick.isColored &&
		   !(sourceCell.fixedBrick.State is BombBrickState) &&
		   !(sourceCell.fixedBrick.State is LineBrickState) &&
		   !(sourceCell.fixedBrick.State is SprawlerBrickState) &&
		   targetCell.fixedBrick.State is ColorBombBrickState) {
			targetCell.fixedBrick.AddHitLock();
			ColorLibItem targetColor = sourceCell.fixedBrick.color;
			this._field.effectsManager.ColorBomb(targetColor, targetCell);

			return true;
		}

		// A swissknife combos only with a simple brick, whose color picks the target.
		if(sourceCell.fixedBrick.State is SwissknifeBrickState &&
			(targetCell.fixedBrick.State is SimpleBrickState)) {
			// The hit lock is held across the effect and the 3 hits on the knife's own cell, then
			// dropped just before SimpleBlowBrick blows the knife.
			sourceCell.fixedBrick.AddHitLock();
			ColorLibItem color = targetCell.fixedBrick.color;
			this._field.effectsManager.Swissknife(color, sourceCell, null);
			sourceCell.TakeHit(3);
			sourceCell.fixedBrick.RemoveHitLock();
			this._field.SimpleBlowBrick(sourceCell.fixedBrick);
			// The partner cell is the parameter, and a landing match is checked there later
			// through the delayed-effect queue rather than at once.
			this._field.delayedEffectManager.Add(new DelayedEffect(param => {
				this._field.matchManager.MatchAtLanding((CellData)param[0]);
			}, targetCell));

			return true;
		}

		if(targetCell.fixedBrick.State is SwissknifeBrickState &&
			(sourceCell.fixedBrick.State is SimpleBrickState)) {
			targetCell.fixedBrick.AddHitLock();
			ColorLibItem color = sourceCell.fixedBrick.color;
			this._field.effectsManager.Swissknife(color, targetCell, null);
			targetCell.TakeHit(3);
			targetCell.fixedBrick.RemoveHitLock();
			this._field.SimpleBlowBrick(targetCell.fixedBrick);
			this._field.delayedEffectManager.Add(new DelayedEffect(param => {
				this._field.matchManager.MatchAtLanding((CellData)param[0]);
			}, sourceCell));

			return true;
		}

		// From here on each pair combo is wrapped in OnSpecialCombo with the target cell, and the
		// effect itself runs inside the callback.
		if(sourceCell.fixedBrick.State is LineBrickState &&
			targetCell.fixedBrick.State is LineBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				this._field.effectsManager.Crosshit(targetCell, new List<CellData>() { targetCell, sourceCell });
			}, targetCell);
			return true;
		}

		// && binds tighter than ||, so this reads as line plus bomb in either order, both giving a
		// large cross hit at the target cell.
		if(sourceCell.fixedBrick.State is LineBrickState &&
			targetCell.fixedBrick.State is BombBrickState ||
			sourceCell.fixedBrick.State is BombBrickState &&
			targetCell.fixedBrick.State is LineBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				this._field.effectsManager.LargeCrossHit(targetCell, new List<CellData>() { targetCell, sourceCell });
			}, targetCell);
			return true;
		}

		// The line brick's color is read inside the callback, when the effect runs, not at swap
		// time.
		if(sourceCell.fixedBrick.State is LineBrickState &&
			targetCell.fixedBrick.State is ColorBombBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				this._field.effectsManager.LineColorBomb(sourceCell.fixedBrick.color, targetCell, new List<CellData>() { sourceCell });
			}, targetCell);
			return true;
		}

		// Mirror case: the color bomb's cell is the origin, and the line brick's cell is the one
		// listed.
		if(sourceCell.fixedBrick.State is ColorBombBrickState &&
			targetCell.fixedBrick.State is LineBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				this._field.effectsManager.LineColorBomb(targetCell.fixedBrick.color, sourceCell, new List<CellData>() { targetCell });
			}, targetCell);
			return true;
		}

		if(sourceCell.fixedBrick.State is ColorBombBrickState &&
			targetCell.fixedBrick.State is ColorBombBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				this._field.effectsManager.HitEverything(sourceCell, targetCell);
			}, targetCell);
			return true;
		}

		// The second color is drawn from the level with the bomb's own color as the argument,
		// inside the callback.
		if(sourceCell.fixedBrick.State is BombBrickState &&
			targetCell.fixedBrick.State is ColorBombBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				var color = this._field.level.GetRandomColor(sourceCell.fixedBrick.color);
				this._field.effectsManager.BombColorBomb(sourceCell.fixedBrick.color, color, targetCell, new List<CellData>() { sourceCell });
			}, targetCell);
			return true;
		}

		if(sourceCell.fixedBrick.State is ColorBombBrickState &&
			targetCell.fixedBrick.State is BombBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				var color = this._field.level.GetRandomColor(targetCell.fixedBrick.color);
				this._field.effectsManager.BombColorBomb(targetCell.fixedBrick.color, color, sourceCell, new List<CellData>() { targetCell });
			}, targetCell);
			return true;
		}

		if(sourceCell.fixedBrick.State is BombBrickState &&
			targetCell.fixedBrick.State is BombBrickState) {
			this._field.effectsManager.OnSpecialCombo(() => {
				this._field.effectsManager.DoubleBomb(targetCell, sourceCell);
			}, targetCell);
			return true;
		}

		// No listed pair matched, so OnSwap returns false.
		return false;
	}

	/// <summary>
	/// Moves the brick from one cell into the other, which the effect has emptied, and tries a match
	/// there. If the same brick is still in place afterwards, meaning no match took it, it takes 3
	/// hits. Bricks that react to preswap, or whose way is taken, are left where they are.
	/// </summary>
	void ImitateHalfSwap(CellData from, CellData to) {
		if(from.fixedBrick == null || to.fixedBrick != null || from.fixedBrick.reactsToPreswap) {
			return;
		}

		// Kept so the check after the match can tell whether this brick left the cell.
		var fromBrick = from.fixedBrick;
		from.fixedBrick.FixToCell(to, false);
		to.fixedBrick = from.fixedBrick;
		from.LoseBrick();

		// Runs a match at the new cell as if the brick had been swapped there.
		this._field.matchManager.MatchSimple(to);

		if(to.fixedBrick == fromBrick) {
			to.TakeHit(3);
		}
	}
}

/*
 * Answers effect callbacks from the field's effects manager by pushing animations onto the
 * animation updater, scheduling impact pulses and completion callbacks on timelines, and playing
 * sounds; many callbacks do nothing. Load registers the view as the listener and caches the screen
 * corners in world space. A turn-driven tint darkens the field background for about half the
 * level's turns and then lightens it again. Shuffle, rotation and buff-highlight animations are
 * kept in fields so a later call can finish or clear them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using QuickPool;
using UnityEngine;

public class FieldView : BaseFieldView, IEffectsListener {
	/// <summary>
	/// Set in Load from the bottom-left and top-right screen pixels.
	/// </summary>
	public Vector3 ScreenMinInWorldSpace { get; private set; }
	public Vector3 ScreenMaxInWorldSpace { get; private set; }

	/// <summary>
	/// Bricks moved by the current shuffle, kept so OnShuffleComplete can turn their animators back
	/// on and reset their sorting layer.
	/// </summary>
	private List<BrickData> _shuffleBricks;
	private ShuffleAnimation _shuffleAnimation;
	private float _tintDeltaPerTurn;
	private Color _tintColor = Color.white;

	public override void Load() {
		base.Load();

		_field.effectsManager.listener = this;
		// A bomb that is already ready when the view loads gets the same state callback as one
		// that becomes ready later.
		if (_field.timerBombManager.HasReadyToBlowBomb) OnBombStateChange(true);
		ScreenMinInWorldSpace = camera.ScreenToWorldPoint(Vector2.zero);
		ScreenMaxInWorldSpace = camera.ScreenToWorldPoint(new Vector2(Screen.width, Screen.height));
	}

	private int _turnsToTintCount;


	public void InitFieldTint(int totalTurnsCount) {
		// Darkening is spread over half the turns by integer division: 30 turns give a step of 0.3
		// / 15 = 0.02 per channel. totalTurnsCount must be at least 2 for the step to be finite.
		_turnsToTintCount = totalTurnsCount / 2;
		_tintDeltaPerTurn = 0.3f / _turnsToTintCount;
		// Each call adds another handler to the static turn-end event, so every further call adds
		// one more step per turn.
		EndTurnManager.OnTurnEnd += OnTurnDone;
	}

	private void OnTurnDone() {
		// The counter runs from turns/2 down to −1, so darkening takes turns/2 + 1 steps, and
		// every later turn adds the delta back. With 30 turns, 16 steps take r, g and b from 1.0
		// to 0.68, and the turns after that brighten them.
		if (_turnsToTintCount >= 0) {			
			_tintColor.r -= _tintDeltaPerTurn;
			_tintColor.g -= _tintDeltaPerTurn;
			_tintColor.b -= _tintDeltaPerTurn;
			
			_turnsToTintCount--;
		} else {
			_tintColor.r += _tintDeltaPerTurn;
			_tintColor.g += _tintDeltaPerTurn;
			_tintColor.b += _tintDeltaPerTurn;	
		}

		// Only red is checked because all three channels move together; once it leaves 0..1 the
		// background keeps the last tint it was given while the stored color keeps changing.
		var val = _tintColor.r;
		if (val <= 1f && val >= 0f) {
			_fieldBGView.SetTintToChildren(_tintColor);
		}
	}

	public void OnBoostShuffle() {}

	public void OnShuffle(List<CellData> cells, Dictionary<BrickData, CellData> oldCellsByBricks, Action<object[]> onComplete) {
		_shuffleBricks = new List<BrickData>();

		Dictionary<CellData, GameObject> brickCopyByCell = new Dictionary<CellData, GameObject>();
		Dictionary<CellData, GameObject> realBrickByCell = new Dictionary<CellData, GameObject>();

		// Row-major order, so sibling indexes and the cell list follow the grid from top-left.
		cells.Sort((a, b) => a.row == b.row ? a.col.CompareTo(b.col) : a.row.CompareTo(b.row));

		for (int i = 0; i < cells.Count; i++) {
			var brick = cells[i].fixedBrick;
			_shuffleBricks.Add(brick);
			// The Animator is off for the whole shuffle and is turned back on in
			// OnShuffleComplete.
			_brickViewsByBrick[brick].GetComponent<Animator>().enabled = false;

			BrickView brickView = _brickViewsByBrick[brick];
			brickView.SetSortingLayer("shuffle");
			brickView.transform.SetSiblingIndex(i);
			realBrickByCell[cells[i]] = brickView.gameObject;
			GameObject copy = Instantiate(brickView.gameObject);
			copy.transform.SetParent(_brickLayer, false);
			// The copy sits right after the real view in sibling order; the copy is keyed by the
			// brick's old cell and the real view by its new cell, and both maps go to
			// ShuffleAnimation.Init.
			copy.transform.SetSiblingIndex(brickView.gameObject.transform.GetSiblingIndex() + 1);

			// Every shuffled brick needs an entry in oldCellsByBricks, or the indexer throws
			// KeyNotFoundException.
			CellData oldCell = oldCellsByBricks[brick];
			brickCopyByCell[oldCell] = copy;
		}

		// A shuffle that is still running is finished first and taken off the updater, so its
		// bricks end in their final place before a new one starts.
		if (_shuffleAnimation != null) _shuffleAnimation.ForceComplete();
		if (_shuffleAnimation != null && _shuffleAnimation.IsPlugedIn) animUpdater.Remove(_shuffleAnimation);
		_shuffleAnimation = new ShuffleAnimation();
		_shuffleAnimation.Init(_field, cells, realBrickByCell, brickCopyByCell);
		animUpdater.Push(_shuffleAnimation);

		// onComplete runs on the level timeline once the animation's duration has passed; it is
		// not tied to the animation reporting that it is complete.
		_field.level.timeLineManager.Add(_shuffleAnimation.duration, onComplete, null);

		AudioManager.Instance.PlaySound("Level/shuffle");
	}

	/// <summary>
	/// Must follow OnShuffle, because _shuffleBricks is only created there. Each brick gets its
	/// animator back and a position-change notice, any unfinished animation is forced to its end
	/// and taken off the updater, and only then do the views return to the Default sorting layer.
	/// </summary>
	public void OnShuffleComplete() {
		foreach (BrickData brick in _shuffleBricks) {
			_brickViewsByBrick[brick].GetComponent<Animator>().enabled = true;
			brick.listener.OnBrickPositionChange(false, false, false);
		}

		if (_shuffleAnimation != null && !_shuffleAnimation.IsComplete()) {
			_shuffleAnimation.ForceComplete();

			if (_shuffleAnimation.IsPlugedIn) animUpdater.Remove(_shuffleAnimation);
		}
		_shuffleAnimation = null;
		for (int i = 0; i < _shuffleBricks.Count; i++) {
			var view = _brickViewsByBrick[_shuffleBricks[i]];
			view.SetSortingLayer("Default");
		}
	}

	public void OnShovel() {}
	public void OnCutChains(List<PincerEffectData> pincersData) {}
	public void OnSwatter(List<CellData> cells, List<int> delays) {}

	/// <summary>
	/// Only lineHitType 0 gets a visual, but the sound plays for every type. Field positions are
	/// column × CELL_SIZE to the right and row × CELL_SIZE downward, hence the negated row.
	/// </summary>
	public void OnLineHit(bool isVertical, CellData epicenter, int duration, int lineHitType) {
		if (lineHitType == 0) {
			if (isVertical) {
				VerticalLineHitAnimation animation = new VerticalLineHitAnimation();
				animation.Init(duration, this);
				animation.SetPosition(epicenter.col * CELL_SIZE, -epicenter.row * CELL_SIZE);
				animation.SetRotation(-90);
				animUpdater.Push(animation);
			}
			else {
				HorizontalLineHitAnimation animation = new HorizontalLineHitAnimation();
				animation.Init(duration, this);
				animation.SetPosition(epicenter.col * CELL_SIZE, -epicenter.row * CELL_SIZE);
				animation.SetRotation(0);
				animUpdater.Push(animation);
			}
		}

		AudioManager.Instance.PlaySound("Level/line_bomb");
	}

	public void OnSuperLineHit(bool isVertical, CellData epicenter, int duration, int lineHitType) {
		if (lineHitType == 0) {
			SuperLineHitAnimation animation = new SuperLineHitAnimation();
			// The animation receives the epicenter brick's color id, so the epicenter must still
			// hold a fixed brick.
			animation.Init(duration, this, epicenter.fixedBrick.color.id);
			animation.SetPosition(epicenter.col * CELL_SIZE, -epicenter.row * CELL_SIZE);
			animation.SetRotation(isVertical ? 90 : 0);
			animUpdater.Push(animation);
		}

		AudioManager.Instance.PlaySound("Level/super_line_bomb");
	}

	public void OnLargeCrossHit(CellData epicenter) {}

	public void OnColorBombHit(List<CellData> cells, List<int> delays, CellData epicenter, ColorLibItem color, Action<object[]> onComplete = null) {
		ColorBombHitAnimation animation = new ColorBombHitAnimation();
		animation.Init(cells, delays, epicenter, color, animUpdater);
		animUpdater.Push(animation);

		// Each cell gets an ImpactFrom call at its own delay, with 1.25 and 4 as the extra
		// arguments; delays and cells are matched by index, so cells needs at least as many
		// entries as delays.
		for (int i = 0; i < delays.Count; i++) {
			timeLineManager.Add(delays[i], param => {
				ImpactFrom((CellData) param[0], (float) param[1], (float) param[2]);
			}, cells[i], 1.25f, 4f);
		}

		// Completion goes through the delayed effect manager here, while OnSuperColorBombHit
		// schedules it on the level timeline after the animation's duration.
		if (onComplete != null)
			_field.delayedEffectManager.Add(new DelayedEffect(onComplete));
	}

	public void OnSuperColorBombHit(List<CellData> cells, List<int> delays, CellData epicenter, Action<object[]> onComplete = null) {
		SuperColorBombHitAnimation animation = new SuperColorBombHitAnimation();
		animation.Init(cells, delays, epicenter);
		animUpdater.Push(animation);

		for (int i = 0; i < delays.Count; i++) {
			timeLineManager.Add(delays[i], param => {
				ImpactFrom((CellData)param[0], (float)param[1], (float)param[2]);
			}, cells[i], 1.25f, 4f);
		}

		if (onComplete != null) _field.level.timeLineManager.Add(animation.duration, onComplete, null);
	}

	public void OnSuperColorBomb(CellData cell) {
		AudioManager.Instance.PlaySound("Level/super_color_bomb");
	}
	public void OnPie(CellData epicenter, int horDirection, int verDirection, int maxDistance) {}
	public void OnBoomerang(CellData epicenter, List<CellData> bounceCells, List<int> bounceTimes) { }

	/// <summary>
	/// Running rotation animations keyed by the caller's id; Dictionary.Add throws if an id is
	/// reused before OnRotationComplete removes it.
	/// </summary>
	private readonly Dictionary<int, RotationAnimation> _rotationAnimations = new Dictionary<int, RotationAnimation>();

	public void OnRotation(CellData epicenter, List<int> indexes, List<CellData> targetCells, int id) {
		RotationAnimation animation = new RotationAnimation();
		_rotationAnimations.Add(id, animation);
		animation.Init(epicenter, indexes, targetCells, _brickViewsByBrick, _cellViewsByCell);
		animUpdater.Push(animation);
	}

	public void OnRotationComplete(int id) {
		_rotationAnimations.Remove(id);
	}

	public void OnFreeSwap(CellData fromCell, CellData toCell) {}
	public void OnMacheteTransform(CellData cell) {}
	public void OnRocket(bool isVertical, bool isReversed, CellData epicenter, CellData upToCell) { }

	public void OnBuffShow(CellData cell, BoostLibItem boost) {
		// Created on the first buff and reused afterwards; each buff id picks a different
		// highlight, and a boost id not in the switch shows nothing.
		if (_powerAreaAnim == null) _powerAreaAnim = new PowerAreaAnimation(_powerAreaLayer, _field.cells);

		switch (boost.id) {
			case BoostLibrary.ID_SUPER_BOMB_HIT:
				_powerAreaAnim.ShowSquare(cell);
				break;
			case BoostLibrary.ID_SUPER_CELL_HIT:
				_powerAreaAnim.ShowCross(cell, false);
				break;
			case BoostLibrary.ID_SUPER_LINE_BRICK_HIT:
				_powerAreaAnim.ShowSuperLine(cell);
				break;
			case BoostLibrary.ID_SUPER_COLOR_BOMB_HIT:
				// The first list holds the cells the bomb hits and the second the cells to tint;
				// both go to the target animation before the cross is shown.
				object[] ret = _field.effectsManager.GetColorBombBoostAffectedCells(cell);
				ShowSuperColorBombAffectedCells((List<CellData>)ret[0], (List<CellData>)ret[1]);
				_powerAreaAnim.ShowCross(cell, true);
				break;
		}
	}

	private SuperColorBombTargetAnimation _superColorBombAnimation;

	private void ShowSuperColorBombAffectedCells(List<CellData> targetCells, List<CellData> tintedCells) {
		_superColorBombAnimation = new SuperColorBombTargetAnimation();
		List<BrickView> tintingBirds = new List<BrickView>();
		List<SpriteRenderer> tintingCellViews = new List<SpriteRenderer>();
		// Tints every sprite under the shell layer and the trash view, plus the brick view of each
		// tinted cell that still holds a fixed brick.
		tintingCellViews.AddRange(_shellLayer.GetComponentsInChildren<SpriteRenderer>());
		tintingCellViews.AddRange(trashView.GetComponentsInChildren<SpriteRenderer>());

		foreach (CellData cellData in tintedCells) {
			if (cellData.fixedBrick != null) {
				BrickView brickView = GetBrickView(cellData.fixedBrick);
				if (brickView != null) {
					tintingBirds.Add(brickView);
				}
			}
		}

		_superColorBombAnimation.Init(targetCells, tintingBirds, tintingCellViews);
	}

	public void onSuperCellHit(CellData epicenter) {
		SuperCellHitAnimation animation = new SuperCellHitAnimation();
		animation.Init();
		animation.SetPosition(epicenter.col * CELL_SIZE, -epicenter.row * CELL_SIZE);
		animUpdater.Push(animation);
	}

	public void onSuperBombHit(CellData epicenter) {
		SuperBombHitAnimation animation = new SuperBombHitAnimation();
		animation.Init();
		animation.SetPosition(epicenter.col * CELL_SIZE, -epicenter.row * CELL_SIZE);
		animUpdater.Push(animation);

		AudioManager.Instance.PlaySound("Level/super_bomb");
	}

	public void OnBuffEnd() {
		// Expects a buff to have been shown first, since _powerAreaAnim is only created in
		// OnBuffShow.
		_powerAreaAnim.Hide();
		if (_superColorBombAnimation != null)
			_superColorBombAnimation.ForceComplete();
		_superColorBombAnimation = null;
	}

	public void OnSlingShot(CellData cell) {
		GameObject pref = Resources.Load<GameObject>("Level/stone");
		GameObject shot = Instantiate(pref, SingletonBehavior<LevelScreen>.Instance.GetFieldView().highlighter);
		// The stone sits on the target cell in the highlighter layer, and after 0.7 s the
		// coroutine applies the impact and destroys it.
		shot.transform.localScale = new Vector3(100f, 100f);
		shot.transform.localPosition = new Vector3(cell.col * CELL_SIZE, -cell.row * CELL_SIZE);
		StartCoroutine(OnSlingShotComplete(cell, shot));
	}

	IEnumerator OnSlingShotComplete(CellData cell, GameObject anim) {
		yield return new WaitForSeconds(0.7f);
		ImpactFrom(cell, 15, 2);
		Destroy(anim);
	}

	public void OnHitEverything(CellData epicenterCell) {
		GameObject pref = Resources.Load<GameObject>("color_bomb_combo");
		GameObject vfx = Instantiate(pref, SingletonBehavior<LevelScreen>.Instance.GetFieldView().animationLayer, false);
		vfx.transform.localPosition = new Vector3(epicenterCell.col * CELL_SIZE, -epicenterCell.row * CELL_SIZE);
		// The combo effect is destroyed by a coroutine after 2 s.
		StartCoroutine(DestroyAnim(vfx, 2));

		AudioManager.Instance.PlaySound("Level/super_color_bomb");
	}

	public void SetScoreRedirection(List<CellData> cells, CellData mainCell) { }

	public void OnFan(List<CellData> affectedCells) { }

	public void OnLocustReset() { }

	public void OnBombStateChange(bool hasReadyBomb) { }

	public void OnSprawlLine(List<CellData> affectedCells, List<int> timings) { }

	public void OnFeedWhale(WhaleCED targetWhale, List<CellData> matchCells, int whaleFeedDelay) { }

	public void OnDistillation(CellData cell, ColorLibItem color, int duration, int id) {}

	public void OnDistillationEnd(int id) {}

	public void OnRewind() {}

	public void OnSwissknifeHit(List<CellData> cells, List<int> delays, CellData epicenter, ColorLibItem color) {}

	public void OnDarts(List<CellData> cells, List<int> delays) { }

	public void OnLanternHit(CellData epicenterCell) {}

	public void OnCircleBoom(CellData epicenterCell, int radius) {
		// The first argument grows with the radius and a random 0.7–1.3 factor, and the second
		// falls by 0.32 per unit of radius: radius 2 gives 40 × factor (28 to 52) and 1.36.
		ImpactFrom(epicenterCell, 20 * radius * UnityEngine.Random.Range(0.7f, 1.3f), 2f - radius * 0.32f);

		AudioManager.Instance.PlaySound("Level/bomb");
	}

	public void OnLineHitCellBlast(CellData cell) {
		ImpactFrom(cell, 4, 2);
	}

	public void OnSpecialCombo(CellData targetCell) {}

	public void OnSpecialBrickCreate(CellData sourceCell, CellData targetCell, Action onFlyDone = null) {
		// In the same cell, a pooled effect plays there, onFlyDone runs at once and the effect
		// returns to the pool after 0.95 s. Otherwise the source brick's current visual moves to
		// the animation layer and flies to the target's world position with a (0.5, 0.5, 1)
		// vector, and onFlyDone goes to the fly animation.
		if (sourceCell == targetCell) {
			GameObject fx = PFPoolManager.Instance.Spawn("specialBrickVFX");
			fx.transform.SetParent(animationLayer, false);
			var curX = targetCell.col * CELL_SIZE;
			var curY = -targetCell.row * CELL_SIZE;
			fx.transform.localPosition = new Vector3(curX, curY, 1f);
			if (onFlyDone != null) {
				onFlyDone();
			}
			StartCoroutine(DespawnAnim(fx, 0.95f));
		} else {
			LevelUtility levelUtility = new LevelUtility();
			Vector3 targetPosition = levelUtility.CalculateCellWorldPosition(targetCell.row, targetCell.col);
			Transform child = this.GetBrickView(sourceCell.fixedBrick).GetCurrentBrick();
			child.SetParent(this.animationLayer);
			FieldItemFlyAnimation flyAnimation = new FieldItemFlyAnimation();
			flyAnimation.Init(child, targetPosition, new Vector3(0.5f, 0.5f, 1f), onFlyDone);
			this.animUpdater.Push(flyAnimation);
		}
	}

	/// <summary>
	/// Pooled objects go back with Despawn; DestroyAnim below is for objects created with
	/// Instantiate.
	/// </summary>
	private IEnumerator DespawnAnim(GameObject effect, float delay) {
		yield return new WaitForSeconds(delay);
		effect.Despawn();
	}

	private IEnumerator DestroyAnim(GameObject effect, float delay) {
		yield return new WaitForSeconds(delay);
		Destroy(effect);
	}
}

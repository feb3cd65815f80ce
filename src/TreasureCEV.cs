/*
 * Shows a treasure element as a pooled "IceCaviar2" animation in the cell's front layer, playing
 * the clip "level_N" for the level on screen. The view registers itself as the element's treasure
 * listener and unregisters in Clear. Each data change steps the shown clip down at most one level.
 * Destruction plays level_0, unlinks the view, reports a condition bubble after 0.05 s and clears
 * 0.31 s later.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using QuickPool;

public class TreasureCEV : BaseCellElementView, ITreasureListener {

    private const int MAX_LEVEL = 3;

    private TreasureCED _treasureElement;
    private int _currentLevel;
    private Animator _animator;

    public override void Load(CellView cellView, BaseCellElementData element) {
        base.Load(cellView, element);

        _treasureElement = (TreasureCED)element;
        _treasureElement.treasureListener = this;

        _baseAnim = PFPoolManager.Instance.Spawn("IceCaviar2", false);
        _baseAnim.transform.SetParent(_view.frontLayer, false);
        _baseAnim.transform.localPosition = Vector3.zero;
        _animator = _baseAnim.GetComponent<Animator>();

        _currentLevel = _treasureElement.Level;
        // Load throws for a level above MAX_LEVEL (3).
        if (_currentLevel > MAX_LEVEL) {
            throw new System.Exception("Лед-икринка-сокровище не поддерживает больше " + MAX_LEVEL + " уровней!");
        }

        PlayAnim();
    }

    private void PlayAnim() {
        _animator.Play("level_" + _currentLevel);
    }

    /// <summary>
    /// SyncLevel steps down at most one level per call.
    /// </summary>
    private void SyncLevel() {
        if (_currentLevel > _treasureElement.Level) {
            _currentLevel--;

            if (_currentLevel >= 0) {
                PlayAnim();
            }
        }
    }  
    
    /// <summary>
    /// After the single step, the counter snaps to the data's level. A drop from 3 to 1 therefore
    /// plays level_2 only and records 1.
    /// </summary>
    public override void OnElementSpecificDataChanged() {
        if (_currentLevel >= 0) {
            SyncLevel();
        }
        _currentLevel = _treasureElement.Level;
    }

    public override void Clear() {
        // Unregistering before dropping the element stops it from calling back into a cleared
        // view.
        _treasureElement.treasureListener = null;
        _treasureElement = null;
        _baseAnim.Despawn();
        base.Clear();
    }

    public override void OnDestroyed() {
        _currentLevel = 0;
        PlayAnim();    
        MainBehavior.Instance.StartCoroutine(OnRelease());
    }

    private IEnumerator OnRelease() {
        _view.UnlinkCellElementView(this, _element);
        yield return new WaitForSeconds(0.05f);

        ConditionBubble.Instance.Create(_view.frontLayer.localPosition, 8);

        yield return new WaitForSeconds(0.31f);

        Clear();
    }

    public void OnTreasureRelease(List<int> delays) {
        
    }

}

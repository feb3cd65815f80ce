/*
 * Shows a layered trash element as a stack of per-level objects loaded from Resources. When a
 * level is lost, the current layer plays its "blow" animation and the next lower layer is
 * instantiated. _shownLevel tracks the level on screen. SyncLevel lowers it one step at a time and
 * recurses until it matches the data's level or reaches 0. Blown layers are handed to a coroutine
 * on MainBehavior, which destroys them after their blow state ends.
 */
using UnityEngine;
using System.Collections;

public class TrashCEV : BaseCellElementView {

    private TrashCED _trashElement;
    private int _shownLevel;
    
    private Animator _lAnim;

    private SpriteRenderer _deathGlow;

    public override void Load(CellView cellView, BaseCellElementData element) {
        base.Load(cellView, element);

        _trashElement = element as TrashCED;
        
        _shownLevel = _trashElement.level;

        InitNextLevel();
    }

    private void InitNextLevel() {
        // The resource name is built from the shown level: level 3 loads "trash_l3". The instance
        // is parented to the field's trash view and then moved to the front layer's world
        // position.
        var levelAnim = Resources.Load<GameObject>("trash_l" + _shownLevel);
        var instance = Object.Instantiate(levelAnim);        
        _lAnim = instance.GetComponent<Animator>();        
        _lAnim.transform.SetParent(_view.fieldView.trashView, false);
        _lAnim.transform.position = _view.frontLayer.position;
        _deathGlow = instance.GetComponent<SpriteRenderer>();
        _deathGlow.enabled = false;
    }
        
        
    public override void OnElementSpecificDataChanged() {
        SyncLevel();
    }

    private void SyncLevel() {
        if (_shownLevel != _trashElement.level) {
            // With shown level 3 and data level 1: layer 3 blows, trash_l2 is created and the call
            // recurses. Layer 2 then blows, trash_l1 is created, and the levels match, so both
            // blows start in the same frame.
            _shownLevel--;

            if (_lAnim != null) {
                _deathGlow.enabled = true;
                _lAnim.GetComponent<Animator>().SetTrigger("blow");
                MainBehavior.Instance.StartCoroutine(OnSplash(_lAnim, _deathGlow));
                // The references are cleared so that only the coroutine holds the blown layer from
                // here on.
                _lAnim = null;
                _deathGlow = null;
            }

            if (_shownLevel > 0) {
                InitNextLevel();
                SyncLevel();
            }
        }
    }

    private IEnumerator OnSplash(Animator anim, SpriteRenderer deathGlow) {
        // Waits frame by frame until the animator enters a state tagged "blow", then waits that
        // state's length before hiding the glow and destroying the layer.
        while (!anim.GetCurrentAnimatorStateInfo(0).IsTag("blow")) {
            yield return null;
        }
        
        float time = anim.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(time);
        deathGlow.enabled = false;
        Object.Destroy(anim.gameObject);
    }

    public override void OnDestroyed() {
        _view.UnlinkCellElementView(this, _element);
        // One below the data's level makes SyncLevel blow the shown layer and make no new one, also
        // after a shovel hit (level 0).
        _shownLevel = _trashElement.level - 1;
        SyncLevel();
        _trashElement = null;
    }

    public override void OnUpdate() {

    }

    /// <summary>
    /// Clear destroys whichever layer is current.
    /// </summary>
    public override void Clear() {
        Object.Destroy(_lAnim.gameObject);
        _view = null;
        _trashElement = null;
        base.Clear();
    }
}

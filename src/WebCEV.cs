/*
 * Shows a web element with a "Chains" prefab instantiated from Resources into the cell's front
 * layer, starting in the "idle N" state for the element's level. Each level drop fires the
 * animator's "transform" trigger once. Destruction fires the trigger a final time, unlinks the
 * view and destroys the object 1 s later from a coroutine on MainBehavior.
 */
using System.Collections;
using UnityEngine;

public sealed class WebCEV : BaseCellElementView {

    private WebCED _webElement;
    private int _shownLevel;
    
    public override void Load(CellView cellView, BaseCellElementData element) {
        base.Load(cellView, element);

        _webElement = (WebCED)element;

        _shownLevel = _webElement.level;

        var asset = Resources.Load<GameObject>("Chains");

        _baseAnim = Object.Instantiate(asset, _view.frontLayer, false);
        _baseAnim.transform.localPosition = Vector3.zero;
        _baseAnim.GetComponent<Animator>().Play("idle " + _shownLevel);
    }

    private void InitNextAnim() {
        _baseAnim.GetComponent<Animator>().SetTrigger("transform");
    }

    /// <summary>
    /// Fires the trigger at most once per call, whatever the size of the drop.
    /// </summary>
    private void SyncLevel() {
        if (_shownLevel > _webElement.level) {
            _shownLevel--;
            if (_shownLevel >= 0) {
                InitNextAnim();        
            }
        }
    }

    public override void Clear() {
        _webElement = null;
        Object.Destroy(_baseAnim);
        base.Clear();
    }

    /// <summary>
    /// After one step, the shown level snaps to the data's level. A drop from 2 to 0 therefore
    /// fires one trigger and records 0.
    /// </summary>
    public override void OnElementSpecificDataChanged() {
        if (_shownLevel >= 0) {
            SyncLevel();
        }
        _shownLevel = _webElement.level;
    }

    public override void OnDestroyed() {
        // SyncLevel runs while _webElement is still set, because the element reference is dropped
        // a few lines later.
        SyncLevel();
        _view.UnlinkCellElementView(this, _element);
        _shownLevel = 0;
        InitNextAnim();
        _webElement = null;

        MainBehavior.Instance.StartCoroutine(OnDestroy());
    }

    private IEnumerator OnDestroy() {
        yield return new WaitForSeconds(1f);
        Object.Destroy(_baseAnim);
    }

    public override bool IsStatic {
        get {
            return true;
        }
    }
}

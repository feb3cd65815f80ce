/*
 * Shows a shell element in a cell as a pooled animation object chosen by the element's level. The
 * object is placed in the cell's back layer and registered with the field's shell layer. A data
 * change despawns the current object and spawns one for the new level. On destruction the view
 * re-enables the animator, unlinks itself, reports a condition bubble at the front layer's local
 * position, and 0.31 s later stops the animator and clears.
 */
using UnityEngine;
using System.Collections;
using QuickPool;

public class ShellCEV : BaseCellElementView {

    private ShellCED _shelElement;
    private CellView _cellView;

    public override void Load(CellView cellView, BaseCellElementData element) {
        base.Load(cellView, element);

        _shelElement = element as ShellCED;
        _cellView = cellView;

        AddIdleAnim();        
    }

    private void AddIdleAnim() {
        // The pool key is built from the level: level 2 gives "shellCrash2".
        _baseAnim = PFPoolManager.Instance.Spawn("shellCrash" + _shelElement.level, false);
        _baseAnim.transform.SetParent(_cellView.backLayer);

        _cellView.fieldView.AddFromCellToShellLayer(_baseAnim);   
    }

    public override void Clear() {

        // The "shell" sprite's alpha is reset to 1 before despawning, so the pooled object comes
        // back opaque for its next spawn.
        var shellSprite = _baseAnim.transform.Find("shell").GetComponent<SpriteRenderer>();
        Color spriteColor = shellSprite.color;
        spriteColor.a = 1f;
        shellSprite.color = spriteColor;

        _baseAnim.Despawn();

        _view = null;        
        _shelElement = null;
        
        base.Clear();
    }

    public override void OnElementSpecificDataChanged() {
        _baseAnim.Despawn();
        AddIdleAnim();
    }

    public override bool IsStatic {
        get {
            return true;
        }
    }

    public override void OnDestroyed() {
        _baseAnim.GetComponent<Animator>().enabled = true;
        _view.UnlinkCellElementView(this, _element);
        // The coroutine runs on MainBehavior.Instance, so its timing does not depend on this
        // view's own object.
        MainBehavior.Instance.StartCoroutine(OnBoom());
    }

    private IEnumerator OnBoom() {
        ConditionBubble.Instance.Create(_view.frontLayer.localPosition, 3);
        yield return new WaitForSeconds(0.31f);
        _baseAnim.GetComponent<Animator>().enabled = false;
        Clear();
    }
}

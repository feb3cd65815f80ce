/*
 * Shows a paint drop plate from resources on the cell, with its splash child hidden, and hands it
 * to the field's boss layer. Whenever the element's specific data changes, a coroutine shows the
 * splash for one second and then hides it again.
 */
using System.Collections;
using UnityEngine;

public class RuneReceiverCEV : BaseCellElementView
{
    private GameObject _anim;

    public RuneReceiverCEV()
    {
    }

    public override void Load(CellView cellView, BaseCellElementData element)
    {
        base.Load(cellView, element);

        var prefab = Resources.Load<GameObject>("paint_drop_plate");
        _anim = Object.Instantiate(prefab);
        _anim.transform.parent = _view.frontLayer;
        _anim.transform.localPosition = Vector3.zero;
        _anim.transform.Find("splash").gameObject.SetActive(false);

        _view.fieldView.AddFromCellToBossLayer(_anim);
    }

    public override void Clear()
    {
        base.Clear();
        Object.Destroy(_anim);
    }

    public override void OnElementSpecificDataChanged()
    {
        base.OnElementSpecificDataChanged();

        // Runs on MainBehavior because this view is not a MonoBehaviour and cannot start
        // coroutines itself.
        SingletonBehavior<MainBehavior>.Instance.StartCoroutine(ShowSplash());
    }

    private IEnumerator ShowSplash()
    {
        _anim.transform.Find("splash").gameObject.SetActive(true);

        float duration = 1.0f;

        yield return new WaitForSeconds(duration);

        _anim.transform.Find("splash").gameObject.SetActive(false);
    }
}

/*
 * Shows one highlighter object, loaded from the BrickHighlighter resource, over a chosen cell. It
 * is created hidden under the given layer; Highlight shows and moves it, and Hide turns it off
 * again.
 */
using UnityEngine;

public class BrickHighlighter : IBrickHighlighter
{
    private readonly Transform _layer;
    private readonly GameObject _highlighter;

    public BrickHighlighter(Transform layer)
    {
        _layer = layer;

        var prefab = Resources.Load<GameObject>("BrickHighlighter");
        _highlighter = Object.Instantiate(prefab);
        _highlighter.SetActive(false);
        _highlighter.transform.parent = _layer;
    }

    public void Highlight(CellData currentCell)
    {
        _highlighter.SetActive(true);
        // Cells sit 1.1 units apart, scaled by fieldScale, and rows grow downward, so y is
        // negated.
        _highlighter.transform.position = new Vector3(currentCell.col * 1.1f * BaseFieldView.fieldScale, -currentCell.row * 1.1f * BaseFieldView.fieldScale);
    }

    public void Hide()
    {
        _highlighter.SetActive(false);
    }
}

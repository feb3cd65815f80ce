/// <summary>
/// The view of a cell element (BaseCellElementData.listener), told when the element's state
/// changes; the cell view (CellView) loads, ticks and clears it.
/// </summary>
public interface ICellElementView
{
    void OnDestroyed();

    /// <summary>
    /// The element's own data changed (level, colour, countdown ...).
    /// </summary>
    void OnElementSpecificDataChanged();

    /// <summary>
    /// Something around the element changed (a neighbouring trash went away).
    /// </summary>
    void OnUpdate();

    /// <summary>
    /// Builds the element's drawing in the cell view (CellView.Load and OnCellElementAdded).
    /// </summary>
    void Load(CellView cellView, BaseCellElementData element);

    /// <summary>
    /// Takes the drawing off the board and unhooks it from the element.
    /// </summary>
    void Clear();

    /// <summary>
    /// One step of the board's frame tick, in ms.
    /// </summary>
    void Tick(int timePassed);

    /// <summary>
    /// The view was handed over to another cell view (CellView.TransferCellElementIn).
    /// </summary>
    void OnChangeParentCell(CellView newCell);
}

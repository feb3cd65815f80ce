/// <summary>
/// View of a cell: told when an element is put on or taken off the cell.
/// </summary>
public interface ICellDataListener
{
    void OnCellElementAdded(BaseCellElementData element);

    void OnCellElementRemoved(BaseCellElementData element);
}

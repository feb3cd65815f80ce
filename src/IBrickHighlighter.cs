/// <summary>
/// Marks the brick the player selected by a tap.
/// </summary>
public interface IBrickHighlighter
{
    void Highlight(CellData cell);

    void Hide();
}

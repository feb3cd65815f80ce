/// <summary>
/// The view of a cell element (BaseCellElementData.listener), told when the element's state
/// changes.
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
}

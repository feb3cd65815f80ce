/// <summary>
/// Something carried on a brick (marker 3, star 4). It lives as long as its brick, or less: the
/// brick hands on its blow and its clearing, and saves it with itself for the rewind.
/// </summary>
public interface IBrickElement
{
    int Id { get; }

    /// <summary>
    /// source.element, when set, is a snapshot from SaveToObject to resume from.
    /// </summary>
    void Init(BrickData brick, FieldData field, BrickParams source);

    /// <summary>
    /// The brick carrying the element has been blown.
    /// </summary>
    void OnBlow();

    /// <summary>
    /// The element leaves the board without being blown (brick removed or cleared, element taken
    /// off).
    /// </summary>
    void Clear();

    BrickElementSaveData SaveToObject();
}

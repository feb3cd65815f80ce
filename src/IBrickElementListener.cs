/// <summary>
/// View of a brick element, made by BrickElementViewFactory and bound to its brick view.
/// </summary>
public interface IBrickElementListener
{
    void Init(BrickView view, IBrickElement element);

    /// <summary>
    /// The element was blown together with its brick.
    /// </summary>
    void OnDestroyed();

    void Clear();
}

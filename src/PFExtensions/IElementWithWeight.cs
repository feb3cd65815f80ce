namespace PFExtensions
{
    /// <summary>
    /// An element picked at random in proportion to its weight.
    /// </summary>
    public interface IElementWithWeight
    {
        float Weight { get; }
    }
}

/// <summary>
/// Names of the brick colour ids (ColorLibItem.id).
/// </summary>
public enum Colors
{
    Yellow = 1,
    Red = 2,
    Blue = 3,
    Orange = 4,
    Green = 5,
    Purple = 6
}

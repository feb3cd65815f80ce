/// <summary>
/// Saved color, orientation, level, count and pregenerated flag of one brick.
/// </summary>
public class BrickStateSaveData
{
    public int color;
    public bool isVertical;
    public int level;
    public int count;
    public bool isPregenerated;
}

/// <summary>
/// Saved id, count and lifeTime of one brick element.
/// </summary>
public class BrickElementSaveData
{
    public int id;
    
    public int count;
    public int lifeTime;
}

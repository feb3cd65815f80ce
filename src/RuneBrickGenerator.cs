/// <summary>
/// Limits for runes (paint drops, brick id 7) that rune-making generator cells drop in. A rune
/// hidden in trash counts as made and alive from the start.
/// </summary>
public class RuneBrickGenerator : BaseGenerator
{
    private FieldData _field;

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Load()
    {
        LoadParams(_field.level.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_RUNE));
    }

    /// <summary>
    /// A trash holding a rune among its drops.
    /// </summary>
    public void RegisterHide(TrashCED trash)
    {
        totalGenerated++;
        currentAliveCount++;
    }

    /// <summary>
    /// A brick has left the board.
    /// </summary>
    public void Trigger(BrickData brick)
    {
        if (brick.isRune && currentAliveCount > 0)
        {
            currentAliveCount--;
        }
    }

    public void Clear()
    {
        totalGenerated = 0;
        currentAliveCount = 0;
    }
}

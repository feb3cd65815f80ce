/// <summary>
/// Limits for fish bricks (id 13) dropped in by generator cells; the cat manager tells it when a
/// fish leaves the board.
/// </summary>
public class FishBrickGenerator : BaseGenerator
{
    private FieldData _field;

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Load()
    {
        LoadParams(_field.level.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_FISH));
    }

    public void OnFishRemoved()
    {
        if (currentAliveCount > 0)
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

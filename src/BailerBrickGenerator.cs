/// <summary>
/// Limits for bailers (brick id 17) dropped in by generator cells, and the count of bailers
/// collected towards the flower pot being filled.
/// </summary>
public class BailerBrickGenerator : BaseGenerator
{
    /// <summary>
    /// Bailers that fill one flower pot.
    /// </summary>
    public const int BAILERS_PER_POT = 3;

    private FieldData _field;
    private int _collected;

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Load()
    {
        LoadParams(_field.level.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_BAILER));
        _collected = 0;
    }

    /// <summary>
    /// Bailers collected towards the current pot, 0 to BAILERS_PER_POT - 1.
    /// </summary>
    public int BailersCollected
    {
        get { return _collected; }
    }

    /// <summary>
    /// A bailer has been blown into the pot; it has left the board, and a full pot starts the
    /// next one.
    /// </summary>
    public void IncrementCollectedCount()
    {
        _collected = (_collected + 1) % BAILERS_PER_POT;
        if (currentAliveCount > 0)
        {
            currentAliveCount--;
        }
    }

    public void Clear()
    {
        totalGenerated = 0;
        currentAliveCount = 0;
        _collected = 0;
    }

    public override GeneratorSaveData SaveToObject()
    {
        GeneratorSaveData data = base.SaveToObject();
        data.extra = _collected;
        return data;
    }

    public override void LoadFromObject(GeneratorSaveData data)
    {
        base.LoadFromObject(data);
        if (data != null)
        {
            _collected = data.extra;
        }
    }
}

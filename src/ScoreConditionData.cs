/// <summary>
/// Score goal condition that only supplies its name; the parameterless constructor builds it from a
/// default Condition with no saved data.
/// </summary>
public class ScoreConditionData : BaseConditionData
{
    private bool _checkMarkShowed;

    public ScoreConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib = null) :
        base(item, savedData, levelLib)
    {
    }

    public ScoreConditionData() : this(default(Condition), null)
    {
    }

    public override string GetName()
    {
        return "Score";
    }
}

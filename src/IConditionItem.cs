/// <summary>
/// The goals panel item of a goal (BaseConditionData.listener): the goal's count changed.
/// </summary>
public interface IConditionItem
{
    void UpdateState();
}

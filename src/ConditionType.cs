/// <summary>
/// Event ids that cell elements send to ConditionDataManager.CountByType, and goal types the goal
/// bubbles fly to. They are the ids of ConditionDataType: the goal that counts an event checks the
/// same number.
/// </summary>
public static class ConditionType
{
    /// <summary>
    /// The paint drop led down to its receiver (rune goal).
    /// </summary>
    public const int DROP = ConditionDataType.GUIDE_VERT;
    /// <summary>
    /// The hamster walked along its road (caterpillar goal).
    /// </summary>
    public const int HAMSTER = ConditionDataType.GUIDE_HOR;
    public const int Shell = ConditionDataType.SHELL;
    public const int SHELL = ConditionDataType.SHELL;
    /// <summary>
    /// The ice of an opened treasure.
    /// </summary>
    public const int ICE = ConditionDataType.TREASURE;
    public const int Treasure = ConditionDataType.TREASURE;
    public const int Spider = ConditionDataType.SPIDER;
    public const int COLOR = ConditionDataType.COLOR;
    public const int SprawlerFull = ConditionDataType.SPRAWLER;
    /// <summary>
    /// A jug filled up (fountain goal).
    /// </summary>
    public const int ObjectiveFull = ConditionDataType.FOUNTAIN;
    public const int SpiderLeg = ConditionDataType.SPIDER_PARTIAL;
}

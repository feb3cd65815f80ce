public class RulesManager
{
    private LevelData _level;
    private LuckOptions[] _rule;

    public void Init(LevelData level)
    {
        _level = level;
    }

    /// <summary>
    /// Only the first rule's luck options are loaded; later rules are ignored.
    /// </summary>
    public void Load()
    {
        LevelRuleStruct[] rules = _level.LibItem.levelRules;

        if (rules == null)
        {
            return;
        }

        foreach (var r in rules)
        {
            _rule = LuckLibrary.Instance.GetItem(r.luck).options;
            break;
        }
    }

    public void Update(int timePassed)
    {
    }

    public void Clear()
    {
    }

    public void AddSquareRule()
    {
    }

    /// <summary>
    /// Square matches are disabled, so the square pattern search in SwapSearchManager never runs.
    /// </summary>
    public bool AllowSquareMatches => false;

    public LuckOptions[] Rule
    {
        get { return _rule; }
    }
}

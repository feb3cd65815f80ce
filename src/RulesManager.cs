public class RulesManager
{
    private LevelData _level;
    private LuckOptions[] _rule;
    private bool _allowSquareMatches;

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
        _allowSquareMatches = false;
    }

    public void AddSquareRule()
    {
        _allowSquareMatches = true;
    }

    /// <summary>
    /// Square matches (and the square pattern search in SwapSearchManager) are on once a whale has
    /// added the square rule.
    /// </summary>
    public bool AllowSquareMatches => _allowSquareMatches;

    public LuckOptions[] Rule
    {
        get { return _rule; }
    }
}

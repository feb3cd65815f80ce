/*
 * Describes playable levels and indexes them. A LevelLibItem keeps its serialized grading points,
 * restriction, colors, generators and map. It builds its generator wrappers in Init and works out
 * colors, boosts and condition counts lazily on first access, caching each result.
 * LevelGeneratorStruct pairs a special generator entry with a copy of its settings. LevelLibrary
 * looks levels up by id, by their order value and by difficulty, building each index once on first
 * request.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelLibItem : BaseLibItem
{
    /// <summary>
    /// IsTimeRestricted treats every restriction type other than this one as time-based, so an
    /// unset type of 0 counts as timed.
    /// </summary>
    const int RESTRICTION_TYPE_TURN = 1;
    
    public static class LevelType
    {
        public const string SIMPLE = "simple";
        public const string EVENT = "event";
    }

    [SerializeField]
    private GradingPoints points;
    [SerializeField]
    private Restriction restriction;
    [SerializeField]
    private int[] color;
    [SerializeField]
    private Generator[] generator;
    
    public LevelRuleStruct[] levelRules;
    
    public int order;
    public int dotId;
    public Condition[] condition;
    public int zoneId;
    public int[] boost;
    public Map map;
    public int retryTimeout;
    public bool useLives;
    public bool canAskFriendHelp;
    public bool canAskFriendHelpBomb;
    public int giftBoostScale;
    public string type;
    public bool priority;
    public string difficulty;
    public int tier;
    public long priorityStamp;

    /// <summary>
    /// These caches stay null or false until their property is first read; the three readonly lists
    /// are filled in place.
    /// </summary>
    List<ColorLibItem>                  _colors;
    Dictionary<int, int>                _conditionElementsCount;
    Dictionary<int, int>                _conditionGemsCount;
    int                                 _throughDotId;
    bool                                _boostsLoaded;
    readonly List<LevelGeneratorStruct> _specialGeneratorList = new List<LevelGeneratorStruct>();
    readonly List<BoostLibItem>         _levelBoostList = new List<BoostLibItem>();
    readonly List<BoostLibItem>         _startBoostList = new List<BoostLibItem>();
    
    /// <summary>
    /// Boost and color lookups are put off until first property access; LibraryData.Init fills
    /// SpecialGeneratorLibrary before LevelLibrary, but BoostLibrary and ColorLibrary after it.
    /// </summary>
    public override void Init()
    {
        CreateSpecialGeneratorList();
    }

    void LoadBoostLists()
    {
        // Requires a non-null boost array; ids the boost library cannot resolve are skipped, and
        // each resolved boost goes into exactly one list, chosen by IsStartBoost.
        foreach (int boostId in boost)
        {
            BoostLibItem item = BoostLibrary.Instance.GetItem(boostId);

            if (item == null)
                continue;

            if (!item.IsStartBoost)
                _levelBoostList.Add(item);
            else
                _startBoostList.Add(item);
        }

        // Marks both lists as filled so that neither boost property runs this loop again.
        _boostsLoaded = true;
    }
    
    public List<ColorLibItem> Colors
    {
        get
        {
            if(_colors == null)
            {
                _colors = new List<ColorLibItem>();

                // Each lookup result is added as returned, null included, in the order of the
                // color ids.
                foreach(int id in color)
                {
                    _colors.Add(ColorLibrary.Instance.GetItem(id));
                }
            }

            return _colors;
        }
    }
    
    public int[] GradingPoints
    {
        // Builds a new array of the three thresholds on each read: index 0 is for one star, up to
        // index 2 for three.
        get { return new int[] {points.point1, points.point2, points.point3}; }
    }

    public bool IsTimeRestricted
    {
        get { return restriction.type != RESTRICTION_TYPE_TURN; }
    }

    public int RestrictionCount
    {
        get { return restriction.count; }
    }
    
    public int GetCompleteStarsCount(int pointsValue)
    {
        // Tries the highest threshold first: with points 100, 200 and 300, a score of 250 fails
        // 300, passes 200 and returns 2; a score under 100 returns 0.
        for (int i = 2; i >= 0; i--)
        {
            if (pointsValue >= GradingPoints[i])
                return (i + 1);
        }

        return 0;
    }
    
    void CreateSpecialGeneratorList()
    {
        // Requires a non-null generator array; each entry becomes one wrapper, whose constructor
        // resolves the generator through SpecialGeneratorLibrary.
        if (generator.Length > 0)
        {
            foreach (Generator g in generator)
            {
                LevelGeneratorStruct l = new LevelGeneratorStruct(g);
                _specialGeneratorList.Add(l);
            }
        }
    }

    public int MinGradingPoints
    {
        get { return GradingPoints[0]; }
    }

    public int TopGradingPoints
    {
        // Because the array always has three elements, this is the three-star threshold.
        get { return GradingPoints[GradingPoints.Length - 1]; }
    }

    public bool MapIsNull()
    {
        // Counts as null only when all three arrays are null; empty arrays still count as a map.
        return map.cell == null && map.element == null && map.gem == null;
    }

    public LevelGeneratorStruct GetSpecialGeneratorById(int generatorId)
    {
        if (_specialGeneratorList == null)
            return null;

        // Scans the list in order and returns the first wrapper whose library item id matches, or
        // null.
        for (int i = 0; i < _specialGeneratorList.Count; i++)
        {
            if (_specialGeneratorList[i].SpecialGeneratorLibItem.id == generatorId)
                return _specialGeneratorList[i];
        }
        return null;
    }

    //calculate Dict<ElementID,TotalCountOnField> for each condition
    public Dictionary<int, int> ConditionElementsCount
    {
        get
        {
            // Only the element ids seeded here with 0 are counted; elements with other ids on the
            // map are ignored, and the result is cached for the life of the item.
            if(_conditionElementsCount == null)
            {
                _conditionElementsCount = new Dictionary<int, int>();
                _conditionElementsCount[CellElementLibrary.ID_SPIDER] = 0;
                _conditionElementsCount[CellElementLibrary.ID_TREASURE] = 0;
                _conditionElementsCount[CellElementLibrary.ID_MARKER] = 0;
                _conditionElementsCount[CellElementLibrary.ID_SHELL] = 0;
                _conditionElementsCount[CellElementLibrary.ID_CAT] = 0;
                _conditionElementsCount[CellElementLibrary.ID_COLOR_SHELL] = 0;
                _conditionElementsCount[CellElementLibrary.ID_SPRAWLER] = 0;
                _conditionElementsCount[CellElementLibrary.ID_WHALE] = 0;
                _conditionElementsCount[CellElementLibrary.ID_PREGNENERATED_NUT] = 0;
                _conditionElementsCount[CellElementLibrary.ID_BELKA] = 0;

                CalculateConditionByListElement(_conditionElementsCount, map.element);
            }

            return _conditionElementsCount;
        }
    }

    public Dictionary<int, int> ConditionGemsCount
    {
        get
        {
            if (_conditionGemsCount == null)
            {
                _conditionGemsCount = new Dictionary<int, int>();
                // Only gems with this one seeded id are counted.
                _conditionGemsCount[6] = 0;

                CalculateConditionByListGem(_conditionGemsCount, map.gem);
            }

            return _conditionGemsCount;
        }
    }

    void CalculateConditionByListElement(Dictionary<int, int> targetDict,Map.Element[] list)
    {
        foreach(Map.Element e in list)
        {
            int key = e.value.id;

            if(targetDict.ContainsKey(key))
            {
                // An element adds its conditionCount when that is positive and 1 otherwise: a
                // spider with count 0 and another with count 4 total 5.
                if(e.value.conditionCount > 0)
                    targetDict[key] += e.value.conditionCount;
                else
                    targetDict[key] += 1;
            }
                
        }
    }

    void CalculateConditionByListGem(Dictionary<int, int> targetDict, Map.Gem[] list)
    {
        foreach (Map.Gem g in list)
        {
            int key = g.value.id;

            // Every matching gem adds exactly 1.
            if (targetDict.ContainsKey(key))
                targetDict[key] += 1;

        }
    }

    public int ThroughDotId
    {
        get { return _throughDotId; }
    }

    /// <summary>
    /// Stored as given, with no checks; ThroughDotId reads 0 until this is called.
    /// </summary>
    public void ResolveThroughDotId(int throughDotId)
    {
        _throughDotId = throughDotId;
    }

    public List<BoostLibItem> LevelBoostList
    {
        get
        {
            // Both boost properties share one load, so reading either one fills the other list
            // too.
            if (!_boostsLoaded)
                LoadBoostLists();

            return _levelBoostList;
        }
    }

    public List<BoostLibItem> StartBoostList
    {
        get
        {
            if (!_boostsLoaded)
                LoadBoostLists();

            return _startBoostList;
        }
    }

    public List<LevelGeneratorStruct> SpecialGeneratorList
    {
        get { return _specialGeneratorList; }
    }

    public LevelLibItem GetNextLevel()
    {
        return null;
    }
}



public class LevelGeneratorStruct
{
    public LevelGeneratorStruct(Generator source)
    {
        // Resolves the library entry at construction, so SpecialGeneratorLibrary must already be
        // initialized, and copies every field of source.fields into its own struct.
        _specialGeneratorLibItem = SpecialGeneratorLibrary.Instance.GetItem(source.id);

        _props = new Fields()
        {
            colors = source.fields.colors,
            maxCount = source.fields.maxCount,
            overrideWithCondition = source.fields.overrideWithCondition,
            weight = source.fields.weight,
            probability = source.fields.probability,
            onFieldCount = source.fields.onFieldCount,
            count = source.fields.count,
            totalCount = source.fields.totalCount
        };
    }

    private readonly SpecialGeneratorLibItem _specialGeneratorLibItem;
    private readonly Fields _props;

    public SpecialGeneratorLibItem SpecialGeneratorLibItem
    {
        get { return _specialGeneratorLibItem; }
    }

    public Fields Props
    {
        get { return _props; }
    }

    /// <summary>
    /// Fields is a struct, so Props hands out a copy, and edits to that copy do not reach the
    /// stored settings.
    /// </summary>
    public struct Fields
    {
        public string colors;
        public int maxCount;
        public string overrideWithCondition;
        public float weight;
        public float probability;
        public int onFieldCount;
        public int count;
        public int totalCount;
    }
}

[Serializable]
public class LevelLibrary : BaseLibrary
{
    public const string DIFFICULTY_EASY = "easy";
    public const string DIFFICULTY_NORMAL = "normal";
    public const string DIFFICULTY_HARD = "hard";
    public const int GRADING_COUNT = 3;
    public const int FIELD_MAX_ROW_COUNT = 8;
    public const int FIELD_MAX_COL_COUNT = 12;
    public static readonly LevelLibrary Instance = new LevelLibrary();

    List<LevelLibItem> _easyLevels;
    List<LevelLibItem> _normalLevels;
    List<LevelLibItem> _hardLevels;
    
    Dictionary<int, LevelLibItem>   _orderedLevels;

    public LevelLibItem GetItem(int id)
    {
        return (LevelLibItem) GetBaseItem(id);
    }

    public LevelLibItem GetItemByOrder(int order)
    {
        // Built once from every stored item, keyed by its order value; when two levels share an
        // order, the last one enumerated is kept, and an unknown order returns null.
        if (_orderedLevels == null)
        {
            _orderedLevels = new Dictionary<int, LevelLibItem>();

            foreach (KeyValuePair<int, BaseLibItem> item in itemsDict)
            {
                LevelLibItem example = item.Value as LevelLibItem;
                _orderedLevels[example.order] = example;
            }
        }

        LevelLibItem result;
        _orderedLevels.TryGetValue(order, out result);
        return result;
    }

    public List<LevelLibItem> GetEasyLevels()
    {
        if (_easyLevels == null)
        {
            // Each difficulty list is filtered once by an exact, case-sensitive string match and
            // then returned from the cache; levels with any other difficulty string are in none of
            // the three lists.
            _easyLevels = GetItems<LevelLibItem>().FindAll(x => x.difficulty == DIFFICULTY_EASY);
        }
        return _easyLevels;
    }

    public List<LevelLibItem> GetNormalLevels()
    {
        if (_normalLevels == null)
        {
            _normalLevels = GetItems<LevelLibItem>().FindAll(x => x.difficulty == DIFFICULTY_NORMAL);
        }
        return _normalLevels;
    }

    public List<LevelLibItem> GetHardLevels()
    {
        if (_hardLevels == null)
        {
            _hardLevels = GetItems<LevelLibItem>().FindAll(x => x.difficulty == DIFFICULTY_HARD);
        }
        return _hardLevels;
    }
}

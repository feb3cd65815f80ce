/*
 * Stores named currencies behind one shared instance and fixes ids 1 and 2 as the soft and hard
 * currency that GetSoft and GetHard fetch; Drops uses the same two ids when it sums rewards.
 */
using System;

[Serializable]
public class CurrencyLibItem : BaseLibItem
{
    public string name;

    public override void Init()
    {
    }
}

[Serializable]
public class CurrencyLibrary : BaseLibrary
{
    public static readonly CurrencyLibrary Instance = new CurrencyLibrary();
    public const int SOFT_STARS_ID = 1;
    public const int HARD_CRYSTALS_ID = 2;

    public CurrencyLibItem GetItem(int id)
    {
        return (CurrencyLibItem) GetBaseItem(id);
    }

    public CurrencyLibItem GetSoft()
    {
        return GetItem(SOFT_STARS_ID);
    }

    public CurrencyLibItem GetHard()
    {
        return GetItem(HARD_CRYSTALS_ID);
    }
}

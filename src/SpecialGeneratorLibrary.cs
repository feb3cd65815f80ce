/*
 * Defines the special generator library item, which needs no setup after loading, and a shared
 * library that has numeric id constants and a typed lookup.
 */
using System;

[Serializable]
public class SpecialGeneratorLibItem : BaseLibItem
{
    public override void Init()
    {
    }
}

[Serializable]
public class SpecialGeneratorLibrary : BaseLibrary
{
    public static readonly SpecialGeneratorLibrary Instance = new SpecialGeneratorLibrary();

    public const int ID_TIME_BOMB = 1;
    public const int ID_GARBAGE = 2;
    public const int ID_ANTILINE = 3;
    public const int ID_RUNE = 4;
    public const int ID_STAR = 5;
    public const int ID_LOCUST = 6;
    public const int ID_FLY = 7;
    public const int ID_ADDITIONAL_TIME = 8;
    public const int ID_FISH = 9;
    public const int ID_NUTS = 14;
    public const int ID_BAILER = 15;

    public SpecialGeneratorLibItem GetItem(int id)
    {
        // A null result stays null; an item of another type makes the cast throw
        // InvalidCastException.
        return (SpecialGeneratorLibItem) this.GetBaseItem(id);
    }
}

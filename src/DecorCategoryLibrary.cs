/*
 * Stores decor categories, where IsPaint is true for exactly the three ids 7, 8 and 9, named Wall,
 * Floor and Curtain; every other category id reads as not paint.
 */
using System;
using UnityEngine;

[Serializable]
public class DecorCategoryLibItem : BaseLibItem
{
    public const int Wall = 7;
    public const int Floor = 8;
    public const int Curtain = 9;

    public bool IsPaint => id == Wall || id == Floor || id == Curtain;

    public override void Init() { }
}

[Serializable]
public class DecorCategoryLibrary : BaseLibrary
{
    public static readonly DecorCategoryLibrary Instance = new DecorCategoryLibrary();

    public DecorCategoryLibItem GetItem(int id)
    {
        return (DecorCategoryLibItem)GetBaseItem(id);
    }
}

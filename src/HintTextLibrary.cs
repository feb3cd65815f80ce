/*
 * Stores hint texts and picks one at random through a typed list of all items.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class HintTextLibItem : BaseLibItem
{
    public override void Init()
    {
    }
}

[Serializable]
public class HintTextLibrary : BaseLibrary
{
    public static readonly HintTextLibrary Instance = new HintTextLibrary();

    public HintTextLibItem GetItem(int id)
    {
        return (HintTextLibItem)GetBaseItem(id);
    }

    public List<HintTextLibItem> Items => GetItems<HintTextLibItem>();

    public HintTextLibItem GetRandomItem()
    {
        // Random.Range with ints excludes its maximum, so the index runs from 0 to Count-1; with
        // no items, the indexer throws ArgumentOutOfRangeException.
        return Items[UnityEngine.Random.Range(0, Items.Count)];
    }
}

/*
 * Provides typed lookup of tutorial items by id and by level. The item list is cached on first use
 * and dropped when the library is cleared.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class TutorialLibItem : BaseLibItem
{
    public int level;
    public string text;
    public int time;

    public override void Init()
    {
    }
}

[Serializable]
public class TutorialLibrary : BaseLibrary
{
    public static readonly TutorialLibrary Instance = new TutorialLibrary();

    /// <summary>
    /// Cached on first lookup until the library is cleared.
    /// </summary>
    private List<TutorialLibItem> _items;

    public override void Clear()
    {
        base.Clear();
        // Without this reset, the lookups below would keep returning items from before the clear.
        _items = null;
    }

    public TutorialLibItem GetItem(int id)
    {
        return (TutorialLibItem) this.GetBaseItem(id);
    }

    public TutorialLibItem GetItemByLevelID(int levelID)
    {
        if (this._items == null)
        {
            this._items = this.GetItems<TutorialLibItem>();
        }
        // A linear scan that returns the first item whose level matches, or null if none does.
        foreach (var item in this._items)
        {
            if (item.level == levelID)   
                return item;
        }
        return null;
    }

    public List<int> GetTutorialLevelsID()
    {
        if (this._items == null)
        {
            this._items = this.GetItems<TutorialLibItem>();
        }
        var list = new List<int>();
        foreach (var item in this._items)
        {
            // Collects each item's id, not its level, in the order of the cached list.
            list.Add(item.id);
        }
        return list;
    }

}

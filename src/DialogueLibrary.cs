using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DialogueLibItem : BaseLibItem
{
    public const string DIRECTION_LEFT = "left";
    public const string DIRECTION_RIGHT = "right";

    public int house;
    public Replica[] replica;

    public override void Init()
    {
        // Logs an empty line each time an item is initialised.
        Debug.Log(string.Empty);
    }

    [Serializable]
    public struct Replica
    {
        public string direction;
        public string header;
        public string text;
    }
}

[Serializable]
public class DialogueLibrary : BaseLibrary
{
    public static readonly DialogueLibrary Instance = new DialogueLibrary();

    private List<DialogueLibItem> _items;

    public override void Clear()
    {
        base.Clear();
        _items = null;
    }

    public DialogueLibItem GetItem(int id)
    {
        return (DialogueLibItem) GetBaseItem(id);
    }

    /// <summary>
    /// Returns the first dialogue whose house matches, or null if none does. The list is cached on
    /// first use until the library is cleared.
    /// </summary>
    public DialogueLibItem GetItemByHouseID(int id)
    {
        if (_items == null)
            _items = GetItems<DialogueLibItem>();

        foreach (DialogueLibItem d in _items)
        {
            if (d.house == id)
                return d;
        }

        return null;
    }
}

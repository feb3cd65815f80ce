using System;

[Serializable]
public class DecorStyleLibItem : BaseLibItem
{
    public override void Init()
    {
        
    }
}

[Serializable]
public class DecorStyleLibrary : BaseLibrary
{
    public static readonly DecorStyleLibrary Instance = new DecorStyleLibrary();

    /// <summary>
    /// Casts the base lookup to the style item type.
    /// </summary>
    public DecorStyleLibItem GetItem(int id)
    {
        return (DecorStyleLibItem)GetBaseItem(id);
    }
}

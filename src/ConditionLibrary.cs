/*
 * Registers a condition catalog whose items carry only the base fields, reached through one shared
 * instance and a typed lookup.
 */
using System;

[Serializable]
public class ConditionLibItem : BaseLibItem
{
    public override void Init()
    {
    }
}

[Serializable]
public class ConditionLibrary : BaseLibrary
{
    public static readonly ConditionLibrary Instance = new ConditionLibrary();

    public ConditionLibItem GetItem(int id)
    {
        return (ConditionLibItem) GetBaseItem(id);
    }
}

/*
 * Stores luck entries, each a list of options pairing an id with two float settings named
 * checkpoints and winRate, behind one shared instance and a typed lookup.
 */
using System;

[Serializable]
public class LuckLibItem : BaseLibItem
{
    public LuckOptions[] options;

    public override void Init()
    {
    }
}

[Serializable]
public class LuckOptions
{
    public int id;
    public LuckOptionsFields fields;
}

[Serializable]
public class LuckOptionsFields
{
    public float checkpoints;
    public float winRate;
}

[Serializable]
public class LuckLibrary : BaseLibrary
{
    public static readonly LuckLibrary Instance = new LuckLibrary();

    public LuckLibItem GetItem(int id)
    {
        return (LuckLibItem) GetBaseItem(id);
    }
}

/*
 * Stores notification templates with targeting, priority, interval and text entries, and names ids
 * 1 to 3 as LEVEL_RESPAWN, LEVELS_RESPAWN and RETENTION.
 */
using System;

[Serializable]
public class NotificationLibItem : BaseLibItem
{
    public int targeting;
    public int priority;
    public int interval;

    public Content[] text;

    public override void Init()
    {
        
    }
}

[Serializable]
public class NotificationLibrary : BaseLibrary
{
    public const int LEVEL_RESPAWN = 1;
    public const int LEVELS_RESPAWN = 2;
    public const int RETENTION = 3;

    public static readonly NotificationLibrary Instance = new NotificationLibrary();

    public NotificationLibItem GetItem(int id)
    {
        return (NotificationLibItem) GetBaseItem(id);
    }
}

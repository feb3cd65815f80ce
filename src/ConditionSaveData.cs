using System;
using System.Collections.Generic;

/// <summary>
/// Progress of all goals of a level in a rewind snapshot, keyed by goal type.
/// </summary>
[Serializable]
public class ConditionSaveData
{
    public Dictionary<int, ConditionItemSaveData> data;
}

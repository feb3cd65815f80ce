using System;

/// <summary>
/// Progress of one goal in a rewind snapshot.
/// </summary>
[Serializable]
public struct ConditionItemSaveData
{
    public int current;
    public int partialCount;
    public int totalPartialCount;
}

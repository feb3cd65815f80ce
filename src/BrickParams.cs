using System;

/// <summary>
/// What a brick is made from: its id in the brick library, its colour id (0 for a random colour),
/// and the counters its state reads. SaveToObject fills state and element, so a brick saved for
/// the rewind comes back as it was.
/// </summary>
[Serializable]
public class BrickParams
{
    public int id;
    public int color;
    public int count;
    public int level;
    /// <summary>
    /// Placed by the level map rather than dropped in by a generator.
    /// </summary>
    public bool isPregenerated;
    /// <summary>
    /// Spawned inside trash, out of sight until the trash breaks.
    /// </summary>
    public bool isHidden;
    /// <summary>
    /// The brick sits out its first turn (a locust just spawned).
    /// </summary>
    public bool skipTurn;
    public BrickStateSaveData state;
    public BrickElementSaveData element;
}

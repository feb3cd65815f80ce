using System;
using System.Collections.Generic;

/// <summary>
/// What a cell element is made from: the map element's fields (FieldData.LoadCellElements), a drop
/// inside trash, or an element's own snapshot for the rewind (SaveToObject). A class, since a
/// null snapshot means "nothing to spawn" (FieldData.SpawnCellElement).
/// </summary>
[Serializable]
public class CEDParamStruct
{
    public int id;
    public int level;
    /// <summary>
    /// Colour id; 0 means a random colour of the level.
    /// </summary>
    public int color;
    public int delay;
    public int period;
    public int generatesRunes;
    public int count;
    public int conditionCount;
    public int incomingTime;
    public int predefIndex;
    public int overrideDelay;
    public int index;
    public int Exit;
    public int Order;
    public int RoadId;
    /// <summary>
    /// Placed by the level map rather than spawned during play.
    /// </summary>
    public bool isPregenerated;
    public bool willGen;
    public bool isInitialDelay;
    public bool hasNut;
    public bool isOld;
    /// <summary>
    /// A trash drop that is a brick (its id is a brick id), not an element.
    /// </summary>
    public bool isBrick;
    /// <summary>
    /// Colour ids the generator hands out first, e.g. "3,5,1".
    /// </summary>
    public string predefinedColors;
    public bool[] aliveLegs;
    public List<CEDParamStruct> drop;
    /// <summary>
    /// The spider that owns a leg or body part.
    /// </summary>
    public SpiderCED parent;
}

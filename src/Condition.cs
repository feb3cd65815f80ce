using System;

/// <summary>
/// One goal of a level as the level data gives it (LevelLibItem.condition): the goal id
/// (ConditionDataType) and its fields, e.g. {"id":10,"fields":{"count":20,"color":3}} for
/// twenty bricks of colour 3. Zero fields are left unset.
/// </summary>
[Serializable]
public struct Condition
{
    public int id;
    public Fields fields;

    [Serializable]
    public struct Fields
    {
        public int count;
        public int color;
    }
}

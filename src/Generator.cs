using System;

/// <summary>
/// A special generator of a level as the level data gives it: the SpecialGeneratorLibrary id and
/// its settings, copied into LevelGeneratorStruct.Props.
/// </summary>
[Serializable]
public struct Generator
{
    public int id;
    public Fields fields;

    [Serializable]
    public struct Fields
    {
        /// <summary>
        /// Colour ids of the bricks it makes, e.g. "1,3"; empty for any colour.
        /// </summary>
        public string colors;
        public int maxCount;
        public string overrideWithCondition;
        public float weight;
        public float probability;
        public int onFieldCount;
        public int count;
        public int totalCount;
    }
}

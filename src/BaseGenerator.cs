using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Limits of one special generator of the level (generator[] of the level data): a chance per
/// try, a total to make over the level and a cap on how many may be alive at once. Without the
/// generator in the level data everything is 0 and nothing is ever made.
/// </summary>
public class BaseGenerator
{
    public float probability;
    public int totalGenerated;
    public int totalToGenerate;
    public int currentAliveCount;
    public int maxAliveCount;
    /// <summary>
    /// The generator's count: turns of a timer bomb, the lifetime of a star.
    /// </summary>
    public int count;
    /// <summary>
    /// Share of this generator when several special generators fire on the same refill.
    /// </summary>
    public float weight;

    private List<int> _colorIds = new List<int>();

    [Serializable]
    public class GeneratorSaveData
    {
        public int totalGenerated;
        public int currentAliveCount;
        /// <summary>
        /// A value of the generator's own (the bailers collected towards the current pot).
        /// </summary>
        public int extra;
    }

    public void LoadParams(LevelGeneratorStruct generator)
    {
        totalGenerated = 0;
        currentAliveCount = 0;
        _colorIds.Clear();
        if (generator == null)
        {
            probability = 0;
            totalToGenerate = 0;
            maxAliveCount = 0;
            count = 0;
            weight = 0;
            return;
        }

        LevelGeneratorStruct.Fields props = generator.Props;
        probability = props.probability;
        totalToGenerate = props.totalCount;
        maxAliveCount = props.onFieldCount;
        count = props.count;
        weight = props.weight;
        if (!string.IsNullOrEmpty(props.colors))
        {
            foreach (string id in props.colors.Split(','))
            {
                _colorIds.Add(int.Parse(id));
            }
        }
    }

    /// <summary>
    /// Within the limits, rolls the chance once.
    /// </summary>
    public bool IsReadyToGenerate()
    {
        return totalGenerated < totalToGenerate && currentAliveCount < maxAliveCount && UnityEngine.Random.value < probability;
    }

    public void OnGenerated()
    {
        totalGenerated++;
        currentAliveCount++;
    }

    /// <summary>
    /// One of the generator's own colours, or one of the level's when it names none.
    /// </summary>
    public ColorLibItem PickColor(LevelData level)
    {
        if (_colorIds.Count == 0)
        {
            return level.GetRandomColor(null);
        }

        return ColorLibrary.Instance.GetItem(_colorIds.GetRandomElement());
    }

    public virtual GeneratorSaveData SaveToObject()
    {
        return new GeneratorSaveData
        {
            totalGenerated = totalGenerated,
            currentAliveCount = currentAliveCount
        };
    }

    public virtual void LoadFromObject(GeneratorSaveData data)
    {
        if (data == null)
        {
            return;
        }

        totalGenerated = data.totalGenerated;
        currentAliveCount = data.currentAliveCount;
    }
}

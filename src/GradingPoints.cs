using System;

/// <summary>
/// Scores for one, two and three stars of a level (LevelLibItem.GradingPoints).
/// </summary>
[Serializable]
public struct GradingPoints
{
    public int point1;
    public int point2;
    public int point3;
}

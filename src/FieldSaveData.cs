using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Snapshot of the board for the rewind: bricks and cell elements with their cells as Vector2
/// (x = row, y = col), and the save objects of the board managers.
/// </summary>
[Serializable]
public class FieldSaveData
{
    public List<BrickParams> bricks;
    public List<Vector2> brickCells;
    public List<CEDParamStruct> elements;
    public List<Vector2> elementCells;
    public FogManager.FogSaveData fog;
    public BaseGenerator.GeneratorSaveData locust;
    public BaseGenerator.GeneratorSaveData fly;
    public BaseGenerator.GeneratorSaveData star;
    public BaseGenerator.GeneratorSaveData fish;
    public BaseGenerator.GeneratorSaveData bailer;
    public BaseGenerator.GeneratorSaveData additionalTime;
    public BaseGenerator.GeneratorSaveData rune;
    public BaseGenerator.GeneratorSaveData timerBombs;
}

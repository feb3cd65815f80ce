/*
 * Tracks a sprawler goal on an 8 by 12 board. The target is the number of cells a sprawler could
 * occupy: every cell except those in the map's cell entries, rotator cells and the 3 by 3 areas
 * under cats, minus the condition's own field count when that count is positive. SPRAWLER events
 * raise the current count, and blowing a brick in a sprawler state lowers it. Both happen only
 * while the goal is unfinished.
 */
using System.Collections.Generic;

public class SprawlerConditionData : BaseConditionData
{
    private int _targetCount;

    public SprawlerConditionData(Condition item, ConditionItemSaveData? savedData, LevelLibItem levelLib) : base(
        item, savedData, levelLib)
    {
        // Example: 10 distinct cell entries plus one cat at x 11, y 7 block 11 of the 96 cells,
        // because the cat is clipped to a single cell. That leaves 85.
        _targetCount = GetMaxPossibleCount(levelLib.map);

        // The guard means a zero or negative field count leaves the target unchanged.
        if (item.fields.count > 0)
        {
            _targetCount -= item.fields.count;
        }
    }
    
    public override float CompletePercentage
    {
        get { return (float) currentCount / (float) _targetCount; }
    }

    private int GetMaxPossibleCount(Map map)
    {
        // One flag per cell of an 8 by 12 board, indexed row by row as 12 * y + x (y is the row).
        List<bool> fieldsList = new List<bool>();

        //создаем список ячеек поля (8х12) все true
        for (int i = 0; i < 8; i++)
        {
            for (int j = 0; j < 12; j++)
            {
                fieldsList.Add(true);
            }
        }

        // присваиваем false ячейкам в которые нельзя сеять споровников
        if (map.cell != null)
        {
            foreach (var cel in map.cell)
            {
                // Duplicate or overlapping entries only rewrite false, so each cell is excluded at
                // most once.
                fieldsList[12 * cel.y + cel.x] = false;
            }
        }

        if (map.element != null)
        {
            foreach (var element in map.element)
            {
                switch (element.value.id)
                {
                    
                    case CellElementLibrary.ID_ROTATOR:
                    {
                        fieldsList[12 * element.y + element.x] = false;
                        break;
                    }
                    // A cat covers a 3 by 3 block starting at the element; the loop bounds clip it at
                    // the board edge.
                    case CellElementLibrary.ID_CAT:
                    {
                        // Example: a cat at x 10, y 6 marks rows 6 to 7 and columns 10 to 11,
                        // which is four cells.
                        for (int i = element.y; i < 8 && (i < element.y + 3); i++)
                        {
                            for (int j = element.x; j < 12 && (j < element.x + 3); j++)
                            {
                                fieldsList[12 * i + j] = false;
                            }
                        }
                        break;
                    }
                }
            }
        }

        int count = 0;
        // The cells still true are the ones a sprawler can occupy.
        for (int i = 0; i < fieldsList.Count; i++)
        {
            if (fieldsList[i])
            {
                count = count + 1;
            }
        }

        return count;
    }

    public override int TargetCount
    {
        get { return _targetCount; }
    }

    public override bool IsDone
    {
        get { return currentCount >= _targetCount; }
    }

    public override void CountByType(int typeId)
    {
        if (typeId == ConditionDataType.SPRAWLER)
        {
            if (!IsDone)
            {
                currentCount++;
            }
        }
    }

    public override void CountByBrickBlow(BrickData brick)
    {
        if (brick.State is SprawlerBrickState)
        {
            if (!IsDone)
            {
                // A blown sprawler brick takes one away from the progress, and the listener is
                // told so the display follows the lower count.
                currentCount--;

                if (listener != null)
                {
                    listener.UpdateState();
                }
            }
        }
    }
}

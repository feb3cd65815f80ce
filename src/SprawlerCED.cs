/*
 * A sprawler whose level is capped at 2. It counts one SprawlerFull condition whenever it reaches
 * full level, either on Init or through LevelUp.
 */
using System;

public class SprawlerCED : BaseCellElementData
{
    public const int MAX_LEVEL = 2;
    
    public int level;

    public SprawlerCED()
    {

    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        _parentCell.hasSprawler = true;

        level = param.level;

        // A level of 0 means full, 2.
        level = level == 0 ? 2 : level;

        // Only newly placed full sprawlers count; pregenerated ones, including restored ones,
        // don't.
        if (!param.isPregenerated && level == MAX_LEVEL)
        {
            _field.level.conditionManager.CountByType(ConditionType.SprawlerFull);
        }
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasSprawler = false;
    }

    public void LevelUp(int value)
    {
        // When already full, there is no count and no listener update.
        if (level == MAX_LEVEL)
        {
            return;
        }
        // E.g. level 1 with LevelUp(5) gives min(6, 2) = 2 and counts once.
        level = Math.Min(level + value, MAX_LEVEL);

        if (level == MAX_LEVEL)
        {
            _field.level.conditionManager.CountByType(ConditionType.SprawlerFull);
        }

        if (listener != null)
        {
            listener.OnElementSpecificDataChanged();
        }
    }

    /// <summary>
    /// Saved as pregenerated, so a rewind brings it back without counting a full sprawler again.
    /// </summary>
    public override CEDParamStruct SaveToObject()
    {
        return new CEDParamStruct { id = _libItem.id, level = level, isPregenerated = true };
    }
}

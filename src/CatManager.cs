using System.Collections.Generic;

/// <summary>
/// Cats eat the fish: every fish brick that leaves the board goes to the nearest cat, whose goal
/// counts it (CatConditionData), and the fish generator may bring another.
/// </summary>
public class CatManager
{
    private FieldData _field;
    /// <summary>
    /// Cats of the board, found on the first fish and kept until Clear.
    /// </summary>
    private List<CatCED> _cats;

    public void Init(FieldData field)
    {
        _field = field;
    }

    /// <summary>
    /// A brick has left the board.
    /// </summary>
    public void Trigger(BrickData brick)
    {
        FishBrickState fish = brick.State as FishBrickState;
        if (fish == null)
        {
            return;
        }

        _field.fishManager.OnFishRemoved();
        CatCED cat = FindNearestCat(brick.FixedCell);
        if (cat != null && fish.fishListener != null)
        {
            fish.fishListener.OnEatenByCat(cat);
        }
    }

    private CatCED FindNearestCat(CellData from)
    {
        if (_cats == null)
        {
            _cats = new List<CatCED>();
            foreach (CellData cell in _field.cells)
            {
                CatCED cat = cell.GetElementData(typeof(CatCED)) as CatCED;
                if (cat != null)
                {
                    _cats.Add(cat);
                }
            }
        }

        CatCED nearest = null;
        int minDistance = int.MaxValue;
        foreach (CatCED cat in _cats)
        {
            CellData catCell = cat.GetCell();
            int distance = from == null ? 0 : System.Math.Abs(catCell.row - from.row) + System.Math.Abs(catCell.col - from.col);
            if (distance < minDistance)
            {
                minDistance = distance;
                nearest = cat;
            }
        }
        return nearest;
    }

    public void Clear()
    {
        _cats = null;
    }
}

using System.Collections.Generic;

/// <summary>
/// Budget of the locust spawners (special generator 6): how many locusts may be announced and
/// spawned, and how many may be on the board at once. Also the path finder the locusts use to
/// reach a receiver.
/// </summary>
public class LocustManager : BaseGenerator
{
    private FieldData _field;
    /// <summary>
    /// Locusts announced by a spawner and not spawned yet.
    /// </summary>
    private int _pending;

    public IPathfinder Pathfinder { get; } = new BFSPathfinder();

    public void Init(FieldData field)
    {
        _field = field;
    }

    /// <summary>
    /// Called by the field and by every spawner as it is built; the limits are read afresh each
    /// time.
    /// </summary>
    public void Load()
    {
        LoadParams(_field.level.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_LOCUST));
        _pending = 0;
    }

    /// <summary>
    /// Whether a spawner may announce a locust this turn: within the total and the number on the
    /// board (announced ones included), and then by chance.
    /// </summary>
    public bool CanGenerate()
    {
        return totalGenerated + _pending < totalToGenerate
            && CountLocustsOnBoard() + _pending < maxAliveCount
            && UnityEngine.Random.value < probability;
    }

    public void OnPregeneratedLocust()
    {
        _pending++;
    }

    public void OnGeneratedLocust()
    {
        if (_pending > 0)
        {
            _pending--;
        }
        OnGenerated();
    }

    /// <summary>
    /// A brick has left the board.
    /// </summary>
    public void Trigger(BrickData brick)
    {
        if (brick.isLocust && currentAliveCount > 0)
        {
            currentAliveCount--;
        }
    }

    private int CountLocustsOnBoard()
    {
        int count = 0;
        for (LinkedListNode<BrickData> node = _field.brickList.First; node != null; node = node.Next)
        {
            if (node.Value.isLocust)
            {
                count++;
            }
        }
        return count;
    }

    /// <summary>
    /// Locusts play from the top of the board down, left to right, so the leading one moves
    /// first and does not wait behind the others.
    /// </summary>
    public static int LocustComparer(LocustBrickState x, LocustBrickState y)
    {
        CellData a = x.brick.FixedCell;
        CellData b = y.brick.FixedCell;
        if (a.row != b.row)
        {
            return a.row.CompareTo(b.row);
        }
        return a.col.CompareTo(b.col);
    }

    public void Clear()
    {
        totalGenerated = 0;
        currentAliveCount = 0;
        _pending = 0;
    }

    public override GeneratorSaveData SaveToObject()
    {
        GeneratorSaveData data = base.SaveToObject();
        data.extra = _pending;
        return data;
    }

    public override void LoadFromObject(GeneratorSaveData data)
    {
        base.LoadFromObject(data);
        if (data != null)
        {
            _pending = data.extra;
        }
    }
}

/*
 * Generator actor that, on each Play, may place a brick element with id 4 on a random cell holding
 * a simple brick with no element, within the total and alive limits it inherits. Init must come
 * before Load, which passes the level's star generator entry to LoadParams and registers with the
 * actor manager. Clear unregisters it.
 */
using System.Collections.Generic;
using PFExtensions;
using UnityEngine;

public class StarManager : BaseGenerator, IActor
{
    private FieldData _field;

    public StarManager()
    {
    }

    public ActorManager Manager { get; set; }

    public void Init(FieldData field)
    {
        _field = field;
    }

    public void Load()
    {
        LoadParams(_field.level.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_STAR));
        _field.actorManager.Add(this);
    }

    public void Play()
    {
        // Random.value lies in [0, 1], so a probability of 0.25 lets roughly one call in four try
        // to spawn while the limits allow.
        if (CanGenerate() && Random.value < probability)
        {
            List<CellData> emptyCells = new List<CellData>();
            for (int i = 0; i < _field.cells.Length; i++)
            {
                if (_field.cells[i].fixedBrick != null &&
                    _field.cells[i].fixedBrick.BrickElement == null &&
                    _field.cells[i].fixedBrick.State is SimpleBrickState)
                {
                    emptyCells.Add(_field.cells[i]);
                }
            }

            if (emptyCells.Count > 0)
            {
                CellData targetCell = emptyCells.GetRandomElement();
                _field.SpawnBrickElement(targetCell.fixedBrick, new BrickParams() {id = 4});
                currentAliveCount++;
                totalGenerated++;
            }
        }
    }

    public bool CanGenerate()
    {
        return totalGenerated < totalToGenerate && currentAliveCount < maxAliveCount;
    }

    /// <summary>
    /// Frees a slot under maxAliveCount. totalGenerated is unaffected, so the total limit still
    /// holds.
    /// </summary>
    public void OnStarBlown()
    {
        currentAliveCount--;
    }

    public void Clear()
    {
        _field.actorManager.Remove(this);
    }
}

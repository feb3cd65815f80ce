/*
 * Trash that blocks bricks, swaps and falls and carries a drop list of bricks, brick elements and
 * cell elements, which it releases on its cell when destroyed. Hits wear its level down. The last
 * hit tells the four orthogonal trash neighbours to update, spawns the drop under a fall lock,
 * locks the cell for a while, queues a landing match and adds score. A shovel hit destroys it at
 * once. Drop entries with id 7 register the trash with the rune manager.
 */
using System;
using System.Collections.Generic;

public class TrashCED : BaseCellElementData, ICellFallModifier
{
    private const int DEATH_LOCK_DURATION = 400;

    private List<CEDParamStruct> _drop;

    public int level;

    public TrashCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        
        _parentCell.hasTrash = true;

        level = param.level;
        level = Math.Max(1, level);
        
        // The saved list is copied, so later AddDrop or RemoveFromDrop calls leave the caller's
        // list alone; missing data becomes an empty list.
        _drop = param.drop != null ? new List<CEDParamStruct>(param.drop) : new List<CEDParamStruct>(1);

        blocksBricks = true;

        for (int i = 0; i < _drop.Count; i++)
        {
            // This registers once per matching entry, so two such entries register twice.
            if (_drop[i].id == 7)
            {
                _field.runeManager.RegisterHide(this);
            }
        }
    }

    public override void OnRemovedFromCell()
    {
        _parentCell.hasTrash = false;
    }
    
    public override bool IsAllowSwap
    {
        get { return false; }
    }

    #region ICellFallModifier     

    public bool TestIsAllowsBrickFallOut(bool diagonalMode)
    {
        return false;        
    }

    public bool TestIsAllowsBrickFallIn(bool diagonalMode)
    {
        return false;
    }

    #endregion ICellFallModifier
    
    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        // Every hit type counts here, wrong swaps included.
        if (level > 1)
        {
            level--;

            if (listener != null)
            {
                listener.OnElementSpecificDataChanged();
            }
        }
        else
        {
            // The flag is cleared before the neighbours are told, so their OnUpdate already sees
            // this cell without trash.
            _parentCell.hasTrash = false;
            if (listener != null)
            {
                listener.OnDestroyed();
            }
            if (_parentCell.topCell != null && _parentCell.topCell.hasTrash)
            {
                BaseCellElementData topCellElement = _parentCell.topCell.GetElementData(typeof(TrashCED));
                if (topCellElement.listener != null)
                {
                    topCellElement.listener.OnUpdate();
                }
            }
            if (_parentCell.bottomCell != null && _parentCell.bottomCell.hasTrash)
            {
                BaseCellElementData bottomCellElement = _parentCell.bottomCell.GetElementData(typeof(TrashCED));
                if (bottomCellElement.listener != null)
                {
                    bottomCellElement.listener.OnUpdate();
                }
            }
            if (_parentCell.leftCell != null && _parentCell.leftCell.hasTrash)
            {
                BaseCellElementData leftCellElement = _parentCell.leftCell.GetElementData(typeof(TrashCED));
                if (leftCellElement.listener != null)
                {
                    leftCellElement.listener.OnUpdate();
                }
            }
            if (_parentCell.rightCell != null && _parentCell.rightCell.hasTrash)
            {
                BaseCellElementData rightCellElement = _parentCell.rightCell.GetElementData(typeof(TrashCED));
                if (rightCellElement.listener != null)
                {
                    rightCellElement.listener.OnUpdate();
                }
            }

            DropDrop();
            // Locks the cell for 400 after the drop, with a label naming the reason.
            _parentCell.field.fallManager.SetCellLockTimeout(_parentCell, DEATH_LOCK_DURATION, "trash after blow lock");

            _field.level.ChangeScore(_libItem.points);
            _parentCell.RemoveElement(this);
        }

        return true;
    }
    
    private void DropDrop()
    {
        // The lock covers only the spawning; DelayedDrop releases it at its end.
        _field.fallManager.AddCellFallLock(_parentCell);

        DelayedDrop(_parentCell, _drop);
        
        // Copied to a local, so the queued effect captures the field itself rather than this
        // element.
        FieldData field = _field;
        _field.delayedEffectManager.Add(new DelayedEffect((param) =>
        {
            // The cell arrives as param[0], the value passed alongside the delegate.
            field.matchManager.MatchAtLanding((CellData)param[0]);
        }, _parentCell));
    }
    
    /// <summary>
    /// Spawns every entry right away, in list order; brick entries come out hidden, with their
    /// color, level and count.
    /// </summary>
    private void DelayedDrop(CellData cell, List<CEDParamStruct> dropContent)
    {
        for (int idxDrop = 0; idxDrop < dropContent.Count; idxDrop++)
        {
            if(dropContent[idxDrop].isBrick)
            {
                cell.field.SpawnBrick(cell, new BrickParams
                {
                    color = dropContent[idxDrop].color,
                    id = dropContent[idxDrop].id,
                    level = dropContent[idxDrop].level,
                    count = dropContent[idxDrop].count,
                    isHidden = true
                });                
            }
            else
            {
                if (BrickElementFactory.IsBrickElement(dropContent[idxDrop].id))
                {
                    // Attaches to whatever fixedBrick the cell holds at that moment, which may be
                    // one spawned earlier in this loop.
                    cell.field.SpawnBrickElement(cell.fixedBrick, new BrickParams
                    {
                        id = dropContent[idxDrop].id
                    });
                }
                else
                {
                    // Other entries are spawned as cell elements with their stored parameters
                    // unchanged.
                    cell.field.SpawnCellElement(
                        cell, 
                        dropContent[idxDrop]);
                }
            }
        }
        
        cell.field.fallManager.RemoveCellFallLock(cell);
    }
    
    public void AddDrop(CEDParamStruct drop, bool isBrick)
    {
        // The isBrick flag set here is what HasDrop and RemoveFromDrop match on.
        drop.isBrick = isBrick;
        _drop.Add(drop);

        if (drop.id == 7)
        {
            _field.runeManager.RegisterHide(this);
        }
    }
    
    public void TakeShovelHit()
    {
        // Unlike the last regular hit, this sets the level to 0 and adds no score, neighbour
        // update or lock timeout.
        level = 0;       
        _parentCell.hasTrash = false;
        if (listener != null)
        {
            listener.OnDestroyed();
        }
        DropDrop();
        _parentCell.RemoveElement(this);
    }
    
    public void RemoveFromDrop(int elementId, bool isBrick)
    {
        for (int idxDrop = 0; idxDrop < _drop.Count; idxDrop++)
        {
            var currentDrop = _drop[idxDrop];
            if (currentDrop.id == elementId && currentDrop.isBrick == isBrick)
            {
                // Only the first matching entry is removed; any duplicate stays.
                _drop.Remove(_drop[idxDrop]);
                break;
            }
        }
    }
    
    /// <summary>
    /// isBrick defaults to false, so a plain call looks for non-brick entries.
    /// </summary>
    public bool HasDrop(int elementId, bool isBrick = false)
    {
        for (int idxDrop = 0; idxDrop < _drop.Count; idxDrop++)
        {
            var currentDrop = _drop[idxDrop];
            if (currentDrop.id == elementId && currentDrop.isBrick == isBrick)
            {
                return true;
            }
        }

        return false;
    }
    
    public override CEDParamStruct SaveToObject()
    {
        // An empty drop is saved as null, which Init turns back into an empty list.
        List<CEDParamStruct> drop = _drop.Count > 0 ? new List<CEDParamStruct>(_drop) : null;
        var result = new CEDParamStruct
        {
            id = _libItem.id,
            level = level,
            drop = drop
        };
        return result;
    }
}

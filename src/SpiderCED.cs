/*
 * A spider spanning its cell and the cell below, with a body part on each and eight legs spawned
 * as separate elements on the columns to the left and right. Each leg reports its destruction
 * here. When the live-leg count reaches zero, the spider removes its bodies and itself, counts a
 * Spider condition and adds score. Saved data records which legs are alive, so a reload spawns
 * only those.
 */
using System;
using System.Collections.Generic;

public class SpiderCED : BaseCellElementData
{
    public const int BLOCK_TIME_ON_SPAWN = 832;    

    public List<SpiderLegCED> legs;
    public ISpiderListener spiderListener;
    public bool isOld;
    
    private List<SpiderBodyCED> _bodies;
    private int _aliveLegs;

    public Action OnDie;

    public SpiderCED()
    {
      
    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);

        _bodies = new List<SpiderBodyCED>();
        legs = new List<SpiderLegCED>();

        bool[] aliveLegs = param.aliveLegs;
        isOld = param.isOld;

        // body
        var body = new SpiderBodyCED();
        // Bodies are built and added to their cells directly, not through SpawnCellElement.
        body.Init(parentCell, field, new CEDParamStruct { parent = this });
        parentCell.AddElement(body);
        _bodies.Add(body);
        
        // This needs a cell below, and the leg layout also needs cells two rows down on both
        // sides.
        CellData cellBottom =  parentCell.bottomCell;
        body =  new SpiderBodyCED();
        body.Init(cellBottom, field, new CEDParamStruct { parent = this });
        cellBottom.AddElement(body);
        _bodies.Add(body);
        
        
        // legs
        CellData[] cells = new CellData[8];
        // Indices 0–3 run down the left column from the upper-left neighbour, and 4–7 run down the
        // right column.
        cells[0] = parentCell.topLeftCell;
        cells[1] = parentCell.leftCell;
        cells[2] = parentCell.bottomLeftCell;
        cells[3] = parentCell.bottomLeftCell.bottomCell;
        cells[4] = parentCell.topRightCell;
        cells[5] = parentCell.rightCell;
        cells[6] = parentCell.bottomRightCell;
        cells[7] = parentCell.bottomRightCell.bottomCell;

        _aliveLegs = 0;
        for (int idx = 0; idx < cells.Length; idx++)
        {
            SpiderLegCED leg = null;
            // Null saved data means a fresh spider with all eight legs.
            bool isAliveLeg = aliveLegs == null || aliveLegs[idx];

            if (isAliveLeg)
            {
                _aliveLegs++;
                leg = (SpiderLegCED) _field.SpawnCellElement(cells[idx], new CEDParamStruct { id = CellElementLibrary.ID_SPIDER_LEG, parent = this, index = idx });    
            }                
            
            // Dead legs stay in the list as null entries, so a leg's list position equals its
            // index.
            legs.Add(leg);
        }

        // Fall links are rebuilt once bodies and legs are in place, and again after Die removes
        // them.
        _field.fallManager.UpdateCellsFallLinks();
        
        _field.level.AddBlockEvent(BLOCK_TIME_ON_SPAWN);
    }

    public void OnLegDestroyed(SpiderLegCED spiderLegCED)
    {
        _aliveLegs--;
        _field.level.conditionManager.CountByType(ConditionType.SpiderLeg);
        
        if (spiderListener != null)
        {
            // IndexOf finds the leg's slot, 0–7, for the listener.
            spiderListener.OnLegDestroyed(legs.IndexOf(spiderLegCED));
        }
        
        if (_aliveLegs == 0)
        {
            Die();
        }
    }

    private void Die()
    {
        if (OnDie != null)
        {
            OnDie();
        }
        
        for (int idx = 0; idx < _bodies.Count; idx++)
        {
            _bodies[idx].Die();
        }
        
        if (listener != null)
        {
            listener.OnDestroyed();
        }

        // The fall manager is read before this element is removed from its cell and is used to
        // rebuild fall links afterwards.
        FallManager fallManager = _field.fallManager;
        
        _field.level.conditionManager.CountByType(ConditionType.Spider);
        _field.level.ChangeScore(_libItem.points);
        
        _parentCell.RemoveElement(this);

        fallManager.UpdateCellsFallLinks();
    }

    public override void Clear()
    {
        _bodies = null;
        legs = null;

        base.Clear();
    }

    public override CEDParamStruct SaveToObject()
    {
        // This needs legs, so it must run before Clear sets the list to null.
        bool[] aliveLegs = new bool[legs.Count];
        for (int idx = 0; idx < legs.Count; idx++)
        {
            aliveLegs[idx] = (legs[idx] != null && !legs[idx].destroyed);
        }
        
        // isOld is always saved as true, whatever value was loaded.
        var result = new CEDParamStruct
        {
            id = _libItem.id,
            aliveLegs = aliveLegs,
            isOld = true
        };
        return result;
    }
}

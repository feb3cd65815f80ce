/// <summary>
/// A jug that blocks bricks and swaps and must be hit three times to fill. Each fill tells its
/// listener, resets the counter and counts one ObjectiveFull condition, so one jug can fill
/// repeatedly. Once the Fountain condition is done, hits go straight to the base handling and no
/// longer count.
/// </summary>
public class JugCED : BaseCellElementData, ICellFallModifier
{
    private const int HIT_COUNT = 3;
    
    private int _hitCount;
    private IJugListener _listener;

    public JugCED()
    {

    }

    public override void Init(CellData parentCell, FieldData field, CEDParamStruct param)
    {
        base.Init(parentCell, field, param);
        blocksBricks = true;
        _isPregenerated = true;

        parentCell.hasJug = true;
        Reset();
    }

    internal void AddListener(IJugListener listener)
    {
        _listener = listener;
    }
    
    private void Reset()
    {
        _hitCount = HIT_COUNT;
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
    
    public override bool IsAllowSwap
    {
        get { return false; }
    }

    public override bool TakeHit(int hitType, ColorLibItem hitColor)
    {
        if (_field.level.conditionManager.ConditionByType(typeof(FountainConditionData)).IsDone)
        {
            return base.TakeHit(hitType, hitColor);
        }
            
        _hitCount--;
        if (_listener != null)
        {
            // Reports the hits taken in the current round: 1, 2, then 3, as _hitCount goes 2, 1,
            // 0.
            _listener.OnHit(HIT_COUNT - _hitCount);
        }

        if (_hitCount == 0)
        {
            if (_listener != null)
            {
                _listener.OnFilled();
            }
            // The counter is reset before the condition is counted, so the next hit starts a new
            // round of three.
            Reset();
            _field.level.conditionManager.CountByType(ConditionType.ObjectiveFull);
        }
        return base.TakeHit(hitType, hitColor);
    }
}

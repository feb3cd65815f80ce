/// <summary>
/// An ordinary coloured brick (also the bailer, which fills the flower pot when blown). Matches of
/// four and five and L/T shapes turn it into a line, bomb or colour bomb; the machete turns it into
/// a line.
/// </summary>
public class SimpleBrickState : BaseBrickState, ITransformableBrick
{
    public ITransformableBrickListener listener;

    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (!IsDestroyingHit(hitType))
        {
            return;
        }

        if (_brick.isBailer)
        {
            _brick.field.BailerBlowBrick(_brick);
        }
        else
        {
            Blow();
        }
    }

    public void TransformToColorBomb()
    {
        _brick.ChangeState(new ColorBombBrickState(), BrickLibrary.ID_COLOR_BOMB);
        if (listener != null)
        {
            listener.OnBrickStateTransformedToColorBomb();
        }
    }

    public void TransformToBomb()
    {
        _brick.ChangeState(new BombBrickState(), BrickLibrary.ID_BOMB);
        if (listener != null)
        {
            listener.OnBrickStateTransformedToBomb();
        }
    }

    public void TransformToHorLine()
    {
        TransformToLine(false);
    }

    public void TransformToVerLine()
    {
        TransformToLine(true);
    }

    private void TransformToLine(bool isVertical)
    {
        _brick.ChangeState(new LineBrickState { isVertical = isVertical }, BrickLibrary.ID_LINE);
        if (listener != null)
        {
            listener.OnBrickStateTransformedToLine();
        }
    }

    /// <summary>
    /// The line runs either way at random.
    /// </summary>
    public void TransformByMachete()
    {
        TransformToLine(UnityEngine.Random.value < 0.5f);
    }

    /// <summary>
    /// The brick is taken into a special brick made at targetCell by the same match.
    /// </summary>
    public void OnConsumedBySpecial(CellData targetCell)
    {
        if (listener != null)
        {
            listener.OnTransformAnimation(targetCell);
        }
    }
}

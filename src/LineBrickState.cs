/// <summary>
/// Line brick (striped): when hit it blows and hits its whole column (vertical) or row. The
/// machete turns it into a bomb.
/// </summary>
public class LineBrickState : BaseBrickState, ITransformableBrick
{
    public bool isVertical;
    public ITransformableBrickListener listener;

    public override void Load(BrickData brick, BrickParams param)
    {
        base.Load(brick, param);
        if (param == null)
        {
            return;
        }

        // Saved lines keep their direction; lines placed by the level map get a random one.
        isVertical = param.state != null ? param.state.isVertical : UnityEngine.Random.value < 0.5f;
    }

    public override void TakeHit(int hitType, ColorLibItem hitColor, BaseMatchData fromMatch)
    {
        if (!IsDestroyingHit(hitType))
        {
            return;
        }

        CellData cell = BrickCell;
        FieldData field = _brick.field;
        Blow();
        field.effectsManager.LineHit(isVertical, cell);
    }

    public void TransformByMachete()
    {
        _brick.ChangeState(new BombBrickState(), BrickLibrary.ID_BOMB);
        if (listener != null)
        {
            listener.OnBrickStateTransformedToBomb();
        }
    }

    public override BrickStateSaveData SaveToObject()
    {
        BrickStateSaveData data = base.SaveToObject();
        data.isVertical = isVertical;
        return data;
    }
}

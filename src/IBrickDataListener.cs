/// <summary>
/// View of a brick (BrickView): told of every change of the brick's place, state and look.
/// </summary>
public interface IBrickDataListener
{
    void OnBrickPositionChange(bool fromGenerator = false, bool fromFixToCell = false, bool fromStartFalling = false);

    void OnBrickBlow(bool isForcedSimple);

    void OnBrickHit();

    void OnBrickLand(int passedCellCount);

    void OnBrickIsPrimaryInSwap();

    void OnStateSpecificDataChanged();

    void OnColorChanged();

    void ShowHint(HintType type, bool needAdditive);

    void ShowFailSwap(CellData targetCell);

    void OnBrickElementAdded(IBrickElement element);

    void OnBrickElementRemoved(IBrickElement element);
}

/// <summary>
/// The drawing of one kind of brick on a BrickView (BrickViewStateFactory picks it by the brick's
/// state); BrickView hands each brick event on to it.
/// </summary>
public interface IBrickViewState
{
    void Load(BrickData brick, BrickView view);

    void Clear();

    /// <summary>
    /// Gives the state back for reuse; the view keeps what it returns as its state.
    /// </summary>
    IBrickViewState PushToPool();

    void OnBrickBlow(bool isForcedSimple);

    void OnBrickHit();

    void OnBrickLand();

    /// <summary>
    /// isFalling: the brick starts falling (from a generator or its cell); false: it was fixed to
    /// a cell.
    /// </summary>
    void OnBrickPositionChange(bool isFalling);

    void OnStateSpecificDataChanged();

    void OnColorChanged();

    void OnHintStart(HintType type, bool needAdditive);

    void OnHintEnd();

    void OnFailSwap(CellData targetCell);

    /// <summary>
    /// Returns the pooled object the state shows to its pool.
    /// </summary>
    void DespawnStateObject();
}

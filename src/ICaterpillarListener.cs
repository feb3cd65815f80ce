/// <summary>
/// View of a caterpillar brick (CaterpillarBrickState.caterpillarListener): a step along its road
/// starts and ends, and the caterpillar leaves the board at the end of its road.
/// </summary>
public interface ICaterpillarListener
{
    void OnMoveStart(CellData targetCell);

    void OnMoveEnd();

    void OnWin();
}

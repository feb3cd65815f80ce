/// <summary>
/// Fish (13): a coloured brick that, when it leaves the board, goes to the nearest cat
/// (CatManager tells fishListener).
/// </summary>
public class FishBrickState : BaseBrickState
{
    public IFishListener fishListener;
}

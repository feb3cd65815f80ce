/// <summary>
/// Picks a new view state class by the type of the brick's logic state, testing simple, line, bomb,
/// colour bomb, rune and caterpillar in that order; any other state type yields null.
/// </summary>
public sealed class BrickViewStateFactory
{
    public static IBrickViewState PopBrickViewState(BrickData brick)
    {
        if(brick.State is SimpleBrickState) return new SimpleBrickViewState();
        if(brick.State is LineBrickState) return new LineBrickViewState();
        if(brick.State is BombBrickState) return new BombBrickViewState();
        if(brick.State is ColorBombBrickState) return new ColorBombBrickViewState();
        if(brick.State is RuneBrickState) return new RuneBrickViewState();
        if(brick.State is CaterpillarBrickState) return new CaterpillarBrickViewState();

        return null;
    }
}

/// <summary>
/// One cell of a cat's 3x3 block: no brick lies there, bricks fall past it, and it cannot be
/// swapped.
/// </summary>
public class CatBodyCED : WhaleBodyCED
{
}

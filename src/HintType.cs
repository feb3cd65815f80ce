/// <summary>
/// Hint animation a brick plays for a suggested move: Blink for combo and swipe moves, Secondary*
/// on the bricks of a line pointing at the swap target, Primary* on the bricks across it.
/// </summary>
public enum HintType
{
    Blink,
    SecondaryLeft,
    SecondaryTop,
    SecondaryRight,
    SecondaryBottom,
    SecondaryCenterV,
    SecondaryCenterH,
    PrimaryLeft,
    PrimaryTop,
    PrimaryRight,
    PrimaryBottom
}

/// <summary>
/// Holds one shared constant: the largest allowed time delta.
/// </summary>
public class EngineTimeManager
{
	public const int MAX_TIME_DELTA = 80;
}

/// <summary>
/// Kind of a console line; the values are those of UnityEngine.LogType, so a LogType casts to it.
/// </summary>
public enum EConsoleType
{
	Error = 0,
	Assert = 1,
	Warning = 2,
	Log = 3,
	Exception = 4
}

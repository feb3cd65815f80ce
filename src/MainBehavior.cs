using System;

/// <summary>
/// Global coroutine runner that lives across scenes; plain classes hook their per-frame work on
/// updateDelegate.
/// </summary>
public class MainBehavior : SingletonBehavior<MainBehavior>
{
	public Action updateDelegate;

	private void Update()
	{
		if (updateDelegate != null)
		{
			updateDelegate();
		}
	}
}

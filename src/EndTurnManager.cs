/*
 * Decides when a player turn ends. OnUserMadeSwap and OnUserUsedBoost set flags, and TryToEndTurn
 * does nothing until one of them is set. It refreshes the move search, and if no move exists it
 * shuffles the field and retries from the shuffle callback. A swap turn runs the end-of-turn hooks
 * and raises the after-swap event. A boost turn only lets the fall manager reopen portals.
 */
using System;
using Mat3;

public class EndTurnManager
{
	/// <summary>
	/// Static, so the latest Init sets it for every instance; it is 999 when no client settings
	/// exist.
	/// </summary>
	private static int MAX_SHUFFLE_RETRY_COUNT;

	public bool userMadeSwap;

	public int boostsUsed;

	public int shufflesCount = 0;

	public static event Action OnSwapMade;

	public static event Action OnTurnEndAfterSwap;

	public static event Action OnTurnEnd;

	private LevelData _level;

	private bool _userUsedBoost;

    public void Init(LevelData level)
	{
		_level = level;
		MAX_SHUFFLE_RETRY_COUNT = ((SettingsLibrary.Instance.client != null) ? SettingsLibrary.Instance.client.reshufflesBeforeDeadLock : 999);
	}

	public void Load()
	{
		userMadeSwap = false;
		_userUsedBoost = false;
		boostsUsed = 0;
		shufflesCount = 0;
    }

	public void TryToEndTurn(int retryCount = 0)
	{
		if (!userMadeSwap && !_userUsedBoost)
		{
			return;
		}
		_level.field.swapManager.swapSearchManager.RefreshMoves();
		if (!_level.field.swapManager.swapSearchManager.HasAvailableMoves())
		{
			if (retryCount >= MAX_SHUFFLE_RETRY_COUNT)
			{
				_level.SetFailedRestrictionType(FailType.EmptyMoves);
			}
			else
			{
				shufflesCount++;
				_level.field.effectsManager.Shuffle(delegate(bool causeMatches)
				{
					// Only a shuffle that made no matches re-checks moves. With a limit of 3,
					// checks at retry 0, 1 and 2 each shuffle, and the check at retry 3 fails the
					// level with EmptyMoves.
					if (!causeMatches)
					{
						TryToEndTurn(retryCount + 1);
					}
				});
			}
		}
		else
		{
			if (userMadeSwap)
			{
				EndTurn();
				if (EndTurnManager.OnTurnEndAfterSwap != null)
				{
					EndTurnManager.OnTurnEndAfterSwap();
				}
			}
			else
			{
				_level.field.fallManager.OnAfterBoostUsed();
				_userUsedBoost = false;
			}
			if (EndTurnManager.OnTurnEnd != null)
			{
				EndTurnManager.OnTurnEnd();
			}
		}
	}

	private void EndTurn()
	{
		_level.field.actorManager.OnEndTurnAfterSwap();
		_level.field.fogManager.OnEndTurnAfterSwap();
		_level.field.fallManager.OnEndTurnAfterSwap();
		_level.OnEndTurnAfterSwap();
		userMadeSwap = false;
		_userUsedBoost = false;
		_level.turnsPassed++;
		_level.matchesDoneOnTurn = 0;
	}

	public void OnUserMadeSwap()
	{
		userMadeSwap = true;
		// Time-restricted levels keep their turn count; only turn-limited levels spend a turn per
		// swap.
		if (!_level.isTimeRestricted)
		{
			_level.DecrementTurnCount(1);
		}
		if (EndTurnManager.OnSwapMade != null)
		{
			EndTurnManager.OnSwapMade();
		}
	}

	public void OnUserUsedBoost()
	{
		_userUsedBoost = true;
		boostsUsed++;
    }
}

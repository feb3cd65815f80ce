/*
 * Logs each analytics event to AppsFlyer as a rich event whose parameters are all strings. Each
 * Log method builds its name and parameters and passes them to Track, which wraps the send in a
 * closure. Send runs that closure at once after Init, or else queues it. Init runs queued closures
 * in the order they were logged. Level wins also send two dedicated AppsFlyer level events through
 * the same queue.
 */
using System;
using System.Collections.Generic;
using Garmerel.Native.Crossplatform;
using UnityEngine;

/// <summary>
/// Sends the game's analytics events to the external back-ends (AppsFlyer through AppsFlyerHelper).
/// Events logged before Init (the first comes from LoadScene.Awake) are kept and sent once the
/// back-ends are initialised.
/// </summary>
public class ExternalLoggerManager : IExternalLogger
{
	private static ExternalLoggerManager _instance;

	public static ExternalLoggerManager Instance
	{
		get { return _instance ?? (_instance = new ExternalLoggerManager()); }
	}

	private readonly List<Action> _pendingEvents = new List<Action>();
	private bool _isInited;

	public void Init()
	{
		// A repeated Init returns here, so AppsFlyer is initialised and the unique-id event is
		// sent at most once.
		if (_isInited)
		{
			return;
		}

		AppsFlyerHelper.TryInitialize();
		if (SharedPrefs.isNewRegister)
		{
			AppsFlyerHelper.SendUniqueIdGenerated();
		}

		// The flag is set before the flush, so an event logged while a queued action runs is sent
		// directly. It is not added to the list being enumerated, which would throw.
		_isInited = true;

		foreach (Action pendingEvent in _pendingEvents)
		{
			pendingEvent();
		}
		_pendingEvents.Clear();
	}

	public void LogGameInit()
	{
		Track("game_init", null);
	}

	public void LogGameStartDone(float loadTime)
	{
		// The "0.00" format rounds to two decimals, so 1.5 becomes "1.50". It uses the current
		// culture's decimal separator.
		Track("game_start_done", Params("load_time", loadTime.ToString("0.00")));
	}

	public void LogGameStart(int sessionId, float loadTime)
	{
		Track("game_start", Params("session_id", sessionId.ToString(), "load_time", loadTime.ToString("0.00")));
	}

	public void LogHouseEnd(int id)
	{
		Track("house_end", Params("house_id", id.ToString()));
	}

	public void LogLevelFail(int id)
	{
		Track("level_fail", Params("level_id", id.ToString()));
	}

	public void LogLevelStart(int id)
	{
		Track("level_start", Params("level_id", id.ToString()));
	}

	public void LogLevelWin(int id, int order, PlayerData.Currency playerCurrency)
	{
		Send(() =>
		{
			// These two events carry the level's order, while level_win below carries its id.
			AppsFlyerHelper.SendLevelAchieved(order.ToString());
			AppsFlyerHelper.SendLevelCompleted(order.ToString());
		});
		Track("level_win", Params("level_id", id.ToString(), "soft", playerCurrency.soft.ToString(), "hard", playerCurrency.hard.ToString()));
	}

	public void LogTutorStep(string id, int order)
	{
		Track("tutor_step", Params("tutor_id", id, "order", order.ToString()));
	}

	public void LogAllTutorsCompleted()
	{
		Track("tutors_completed", null);
	}

	public void LogBankOpen()
	{
		Track("bank_open", null);
	}

	public void LogBankItemClick(BankLibItem item)
	{
		Track("bank_item_click", Params("item_id", item.id.ToString(), "product_id", item.StoreIdentifier));
	}

	public void LogActionOpen()
	{
		Track("action_open", null);
	}

	public void LogActionItemClick(BankLibItem item)
	{
		Track("action_item_click", Params("item_id", item.id.ToString(), "product_id", item.StoreIdentifier));
	}

	/// <summary>
	/// The revenue itself reaches AppsFlyer through the purchase hook of LoadScene.
	/// </summary>
	public void LogBillingPurchase(ExternalLogTransaction transaction)
	{
		Track("billing_purchase", Params("transaction_id", transaction.id, "product_id", transaction.productId,
			"price", transaction.price.ToString("0.00"), "currency", transaction.currencyCode));
	}

	public void LogCurrencyAcquired(CurrencyLibItem currency, int amount, bool saveAsEarned = true, string source = null)
	{
		// A null source becomes an empty string, so the key is always present. saveAsEarned is
		// sent as "1" or "0".
		Track("currency_acquired", Params("currency", currency.name, "amount", amount.ToString(),
			"earned", saveAsEarned ? "1" : "0", "source", source ?? string.Empty));
	}

	public void LogBoostPurchased(BoostLibItem boost)
	{
		Track("boost_purchased", Params("boost_id", boost.id.ToString()));
	}

	public void LogDecorPurchased(DecorLibItem decor)
	{
		Track("decor_purchased", Params("decor_id", decor.id.ToString()));
	}

	private void Track(string eventName, Dictionary<string, string> parameters)
	{
		Send(() =>
		{
			// Enable is read when the action runs, not when the event was logged, so a queued
			// event is dropped if AppsFlyer is disabled at flush time.
			if (!AppsFlyerHelper.Enable)
			{
				return;
			}

			// Events without parameters, such as game_init, are sent with an empty dictionary.
			AppsFlyer.trackRichEvent(eventName, parameters ?? new Dictionary<string, string>());
		});
	}

	private void Send(Action sendEvent)
	{
		if (_isInited)
		{
			sendEvent();
		}
		else
		{
			_pendingEvents.Add(sendEvent);
		}
	}

	private static Dictionary<string, string> Params(params string[] keysAndValues)
	{
		var parameters = new Dictionary<string, string>();
		// Arguments are read as key, value pairs. A trailing key without a value is dropped, so
		// ("a","1","b") gives {a:"1"}, and a repeated key keeps its last value.
		for (int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			parameters[keysAndValues[i]] = keysAndValues[i + 1];
		}
		return parameters;
	}
}

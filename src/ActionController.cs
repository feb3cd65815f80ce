using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// The first-payment sale: it runs for settings duration seconds, and after it ends the next one
/// may start once the cooldown has passed. The state lives in PlayerData.actions (end stamp, and
/// whether the offer was bought, which ends the sales for good).
/// </summary>
public class ActionController
{
	public static ActionController Instance { get; private set; }

	/// <summary>
	/// Raised when a sale starts.
	/// </summary>
	public event Action OnStart;

	/// <summary>
	/// Raised every second after Init.
	/// </summary>
	public event Action OnTick;

	private Coroutine _tickCoroutine;

	public ActionController()
	{
		Instance = this;
	}

	public void Init()
	{
		if (_tickCoroutine != null)
		{
			MainBehavior.Instance.StopCoroutine(_tickCoroutine);
		}
		_tickCoroutine = MainBehavior.Instance.StartCoroutine(TickCoroutine());
	}

	/// <summary>
	/// Seconds until the running sale ends; negative when none is running.
	/// </summary>
	public int GetTimeLeft()
	{
		PlayerData.Actions data = Main.Instance.player.currentData.actions;
		if (data.finishedWithPurchase)
		{
			return -1;
		}

		return data.finishStamp - PFExtension.GetTimestamp();
	}

	/// <summary>
	/// Starts a sale if none runs, the offer was not bought, the bank has a first-payment item and
	/// the cooldown after the last sale has passed.
	/// </summary>
	public bool TryStartAction()
	{
		PlayerData.Actions data = Main.Instance.player.currentData.actions;
		if (GetTimeLeft() >= 0 || data.finishedWithPurchase || BankLibrary.Instance.GetFirstPaymentActionItem() == null)
		{
			return false;
		}

		ControlLibrary.ControlClient.ActionSettings.FirstPaymentSettings settings = SettingsLibrary.Instance.client.action.firstPayment;
		int now = PFExtension.GetTimestamp();
		if (data.finishStamp > 0 && now < data.finishStamp + settings.cooldown)
		{
			return false;
		}

		data.finishStamp = now + settings.duration;
		Main.Instance.player.LocalSave();

		if (OnStart != null)
		{
			OnStart();
		}
		return true;
	}

	/// <summary>
	/// The offer was bought: the running sale ends and no other starts.
	/// </summary>
	public void FinishWithPurchase()
	{
		PlayerData.Actions data = Main.Instance.player.currentData.actions;
		data.finishedWithPurchase = true;
		data.finishStamp = PFExtension.GetTimestamp();
		Main.Instance.player.LocalSave();
	}

	private IEnumerator TickCoroutine()
	{
		var wait = new WaitForSeconds(1f);
		while (true)
		{
			yield return wait;

			// A sale starts by itself only while someone waits for it (the house editor).
			if (OnStart != null && GetTimeLeft() < 0)
			{
				TryStartAction();
			}

			if (OnTick != null)
			{
				OnTick();
			}
		}
	}
}

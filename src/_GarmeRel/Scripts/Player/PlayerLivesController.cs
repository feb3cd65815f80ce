using System;
using UnityEngine;

namespace _GarmeRel.Scripts.Player
{
	/// <summary>
	/// Lives kept in PlayerData.lives: up to client.health.max, and respawnCount lives come back every
	/// respawnTime seconds while short, counted from lastAutoIncrementTime (UTC seconds). A new
	/// save starts full.
	/// </summary>
	public class PlayerLivesController
	{
		public event Action onLivesChange;

		private readonly PlayerModel _model;

		public PlayerLivesController(PlayerModel model)
		{
			_model = model;
		}

		private PlayerData.Lives Data
		{
			get { return _model.currentData.lives; }
		}

		private static ControlLibrary.ControlClient.HealthSettings Health
		{
			get { return SettingsLibrary.Instance.client.health; }
		}

		public void Prepare()
		{
			if (Data.lastAutoIncrementTime == 0)
			{
				Data.count = Health.max;
				Data.lastAutoIncrementTime = PFExtension.GetTimestamp();
				_model.LocalSave();
			}
			Update();
		}

		/// <summary>
		/// Adds the lives earned since lastAutoIncrementTime; the part of an interval already run
		/// is kept, and the clock restarts once the lives are full.
		/// </summary>
		public void Update()
		{
			int now = PFExtension.GetTimestamp();
			if (Data.count >= Health.max || Health.respawnTime <= 0)
			{
				return;
			}

			int steps = (now - Data.lastAutoIncrementTime) / Health.respawnTime;
			if (steps <= 0)
			{
				return;
			}

			Data.count = Mathf.Min(Health.max, Data.count + steps * Health.respawnCount);
			Data.lastAutoIncrementTime = Data.count >= Health.max ? now : Data.lastAutoIncrementTime + steps * Health.respawnTime;
			_model.LocalSave();
			DispatchChange();
		}

		public int GetCount()
		{
			return Data.count;
		}

		public int CountToFull()
		{
			return Mathf.Max(0, Health.max - Data.count);
		}

		/// <summary>
		/// Seconds until the next life comes back; 0 while full.
		/// </summary>
		public int GetTimeToNextAutoIncrement()
		{
			if (Data.count >= Health.max)
			{
				return 0;
			}
			return Mathf.Max(0, Data.lastAutoIncrementTime + Health.respawnTime - PFExtension.GetTimestamp());
		}

		/// <summary>
		/// Losing a life from full starts the refill clock. The count stays within 0..max.
		/// </summary>
		public void ChangeCount(int delta)
		{
			if (Data.count >= Health.max && delta < 0)
			{
				Data.lastAutoIncrementTime = PFExtension.GetTimestamp();
			}
			Data.count = Mathf.Clamp(Data.count + delta, 0, Health.max);
			DispatchChange();
		}

		public void RestoreFully()
		{
			Data.count = Health.max;
			Data.lastAutoIncrementTime = PFExtension.GetTimestamp();
			_model.LocalSave();
			DispatchChange();
		}

		private void DispatchChange()
		{
			if (onLivesChange != null)
			{
				onLivesChange();
			}
		}
	}
}

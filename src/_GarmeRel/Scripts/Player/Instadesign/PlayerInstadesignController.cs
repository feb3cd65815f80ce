using System;
using System.Collections.Generic;
using _GarmeRel.Scripts.Server.Requests;
using UnityEngine;

namespace _GarmeRel.Scripts.Player.Instadesign
{
	/// <summary>
	/// The design feed: the player's own published designs, and the tops: the newest designs
	/// (global and local) and the most liked of the day, week and month. The screen never asks for
	/// the popular ones, so both tops are fetched together, at start and when the newest are asked
	/// for, at most once per client.top.newTopDelay seconds (errorRefreshDelay after a failure).
	/// Lists are replaced, never null.
	/// </summary>
	public class PlayerInstadesignController
	{
		public event Action<InstadesignTopNewData> OnTopNewChange;
		public event Action<InstadesignUsersData> OnPlayerInstadesignChange;

		public InstadesignUsersData PlayerInstadesignData { get; private set; }
		public InstadesignTopNewData InstadesignTopNew { get; private set; }
		public InstadesignTopPopularData InstadesignTopPopular { get; private set; }

		private readonly PlayerModel _model;
		private int _nextTopNewStamp;

		public PlayerInstadesignController(PlayerModel model)
		{
			_model = model;
			PlayerInstadesignData = new InstadesignUsersData();
			InstadesignTopNew = new InstadesignTopNewData();
			InstadesignTopPopular = new InstadesignTopPopularData();
		}

		private static ControlLibrary.ControlClient.TopSettings Top
		{
			get { return SettingsLibrary.Instance.client.top; }
		}

		private static int ErrorRefreshDelay
		{
			get { return SettingsLibrary.Instance.client.instadesign.errorRefreshDelay; }
		}

		public void Prepare()
		{
			UpdatePlayerInstadesign();
			UpdateTopNew();
		}

		public void UpdatePlayerInstadesign()
		{
			RequestInstadesignGet.Send(_model.id, items =>
			{
				var data = new InstadesignUsersData();
				if (items != null)
				{
					foreach (var item in items)
					{
						data.works.Add(new UserWork(item.userId, item.name, item.level, item.title, item.photos, item.preview, item.likes));
					}
				}
				PlayerInstadesignData = data;
				if (OnPlayerInstadesignChange != null)
				{
					OnPlayerInstadesignChange(data);
				}
			}, () => Debug.LogWarning("PlayerInstadesignController: own designs not loaded"));
		}

		public void UpdateTopNew()
		{
			int now = PFExtension.GetTimestamp();
			if (now < _nextTopNewStamp)
			{
				return;
			}
			_nextTopNewStamp = now + Top.newTopDelay;

			RequestTopNew(RequestInstadesignTopNewFilter.global, list => InstadesignTopNew.global = list);
			RequestTopNew(RequestInstadesignTopNewFilter.local, list => InstadesignTopNew.local = list);
			RequestTopPopular(RequestInstadesignTopPopPeriod.day, Top.dailyTopItems, list => InstadesignTopPopular.dayly = list);
			RequestTopPopular(RequestInstadesignTopPopPeriod.week, Top.weeklyTopItems, list => InstadesignTopPopular.weekly = list);
			RequestTopPopular(RequestInstadesignTopPopPeriod.month, Top.monthlyTopItems, list => InstadesignTopPopular.monthly = list);
		}

		private void RequestTopNew(RequestInstadesignTopNewFilter filter, Action<List<UserWork>> store)
		{
			RequestInstadesignTopNew.Send(0, Top.newTopItems, filter, items =>
			{
				var list = new List<UserWork>();
				if (items != null)
				{
					foreach (var item in items)
					{
						list.Add(new UserWork(item.userId, item.name, item.level, item.title, item.photos, item.preview, item.likes));
					}
				}
				store(list);
				if (OnTopNewChange != null)
				{
					OnTopNewChange(InstadesignTopNew);
				}
			}, () => _nextTopNewStamp = PFExtension.GetTimestamp() + ErrorRefreshDelay);
		}

		private void RequestTopPopular(RequestInstadesignTopPopPeriod period, int count, Action<List<UserWork>> store)
		{
			RequestInstadesignTopPop.Send(period, 0, count, items =>
			{
				var list = new List<UserWork>();
				if (items != null)
				{
					foreach (var item in items)
					{
						list.Add(new UserWork(item.userId, item.name, item.level, item.title, item.photos, item.preview, item.likes));
					}
				}
				store(list);
			}, () => _nextTopNewStamp = PFExtension.GetTimestamp() + ErrorRefreshDelay);
		}

		/// <summary>
		/// Name of the player's design of that house, or the house's own title when none is
		/// published.
		/// </summary>
		public string GetHouseName(int houseIndex)
		{
			foreach (var work in PlayerInstadesignData.works)
			{
				if (work.HouseId == houseIndex && !string.IsNullOrEmpty(work.WorkName))
				{
					return work.WorkName;
				}
			}

			var house = HouseLibrary.Instance.GetItem(houseIndex);
			return house != null ? house.title : string.Empty;
		}

		/// <summary>
		/// Publishes the design; previews are sent as JPEG of client.instadesign.previewQuality. A
		/// published design refreshes the own list and the newest designs.
		/// </summary>
		public void CreateInstadesign(int houseId, string title, List<byte[]> photos, Texture2D[] previews,
			Action<RequestInstadesignCreateResponse> onSuccess, Action onFail)
		{
			int quality = SettingsLibrary.Instance.client.instadesign.previewQuality;
			var previewBytes = new List<byte[]>();
			foreach (var preview in previews)
			{
				previewBytes.Add(preview.EncodeToJPG(quality));
			}

			RequestInstadesignCreate.Send(houseId, title, photos, previewBytes, response =>
			{
				if (response != null && response.status)
				{
					_nextTopNewStamp = 0;
					UpdatePlayerInstadesign();
					UpdateTopNew();
				}
				if (response == null)
				{
					response = new RequestInstadesignCreateResponse();
				}
				if (onSuccess != null)
				{
					onSuccess(response);
				}
			}, onFail);
		}
	}
}

using System;
using System.Collections;
using _GarmeRel.Scripts.Server.Requests;
using UnityEngine;

namespace _GarmeRel.Scripts.Player.Instadesign.Battles
{
	/// <summary>
	/// Design battles timed by client.battle: a battle is asked for every interval seconds until
	/// the server has one, lasts duration seconds, and after a pick the next one comes cooldown
	/// seconds later. A right pick earns dropCount hard, shown by a coin flight
	/// (needShowBattleWin). The previews of both sides are loaded in advance. The tutorial battle
	/// is made on the device from the fake users of the settings and locale and is answered
	/// without the server.
	/// </summary>
	public class PlayerBattleController
	{
		public event Action<BattleData> OnBattleEnded;

		private readonly PlayerModel _model;
		private readonly Sprite[] _sprites = new Sprite[2];
		private readonly Coroutine[] _spriteLoads = new Coroutine[2];
		private BattleData _currentBattle;
		private bool _prepared;
		private bool _isRequesting;
		private bool _isChoosing;
		private int _battleEndStamp;
		private int _nextBattleStamp;

		public PlayerBattleController(PlayerModel model)
		{
			_model = model;
		}

		private static ControlLibrary.ControlClient.BattleSettings Settings
		{
			get { return SettingsLibrary.Instance.client.battle; }
		}

		public void Prepare()
		{
			_prepared = true;
		}

		public void Update()
		{
			if (!_prepared || _isChoosing)
			{
				return;
			}

			int now = PFExtension.GetTimestamp();
			if (_currentBattle != null)
			{
				if (!_currentBattle.IsTutorial && now >= _battleEndStamp)
				{
					EndBattle(Settings.interval);
				}
				return;
			}

			if (!_isRequesting && now >= _nextBattleStamp)
			{
				RequestBattle();
			}
		}

		public BattleData GetCurrentBattle()
		{
			return _currentBattle;
		}

		public Sprite GetSprite(int index)
		{
			return index >= 0 && index < _sprites.Length ? _sprites[index] : null;
		}

		public void SetTutorialBattle()
		{
			var locale = Localization.Instance.locale.UI.design.battle;
			var user1 = new BattleUserData(0, locale.fake1Name, locale.fake1DesignName, Settings.user1FakePhoto, Settings.user1FakePhoto, string.Empty);
			var user2 = new BattleUserData(1, locale.fake2Name, locale.fake2DesignName, Settings.user2FakePhoto, Settings.user2FakePhoto, string.Empty);
			StartBattle(new BattleData(user1, user2, _model.GetHouse().id, 0, PFExtension.GetTimestampInMilliseconds(), true));
		}

		/// <summary>
		/// Sends the pick; done gets null when the server does not answer. The battle ends either
		/// way.
		/// </summary>
		public void ChooseBattlePlayer(int selectedIndex, Action<BattleResultData> done)
		{
			BattleData battle = _currentBattle;
			if (battle == null || _isChoosing)
			{
				if (done != null)
				{
					done(null);
				}
				return;
			}

			battle.SelectedIndex = selectedIndex;
			_isChoosing = true;

			if (battle.IsTutorial)
			{
				OnChooseDone(selectedIndex, BattleChooseResponse.GetHackedResponse(), done);
				return;
			}

			RequestBattleChoose.Send(battle.HouseId, battle.PhotoIndex, battle.Stamp, selectedIndex,
				response => OnChooseDone(selectedIndex, response, done),
				() => OnChooseDone(selectedIndex, null, done));
		}

		private void OnChooseDone(int selectedIndex, BattleChooseResponse response, Action<BattleResultData> done)
		{
			_isChoosing = false;
			if (response == null)
			{
				EndBattle(Settings.interval);
				if (done != null)
				{
					done(null);
				}
				return;
			}

			var result = new BattleResultData(selectedIndex, response, Settings.dropCount);
			if (response.win && Settings.dropCount > 0)
			{
				// The counter keeps the old balance until the coin flight lands.
				_model.SetFakeHardCount(_model.Hard);
				_model.ChangeHard(Settings.dropCount);
				_model.needShowBattleWin = true;
			}

			EndBattle(Settings.cooldown);
			if (done != null)
			{
				done(result);
			}
		}

		private void RequestBattle()
		{
			_isRequesting = true;
			RequestBattleGet.Send(response =>
			{
				_isRequesting = false;
				// A tutorial battle set meanwhile stays.
				if (_currentBattle != null)
				{
					return;
				}
				if (response == null || response.items == null || response.items.Count < 2)
				{
					_nextBattleStamp = PFExtension.GetTimestamp() + Settings.interval;
					return;
				}
				StartBattle(new BattleData(CreateUser(0, response.items[0]), CreateUser(1, response.items[1]),
					response.houseId, response.photoIndex, response.stamp, false));
			}, () =>
			{
				_isRequesting = false;
				_nextBattleStamp = PFExtension.GetTimestamp() + Settings.interval;
			});
		}

		private static BattleUserData CreateUser(int index, BattleItem item)
		{
			string name = item.user != null ? item.user.name : string.Empty;
			string title = item.photo != null ? item.photo.title : string.Empty;
			string url = item.photo != null ? item.photo.url : string.Empty;
			string preview = item.photo != null && !string.IsNullOrEmpty(item.photo.preview) ? item.photo.preview : url;
			// The battle reply carries no avatar.
			return new BattleUserData(index, name, title, url, preview, string.Empty);
		}

		private void StartBattle(BattleData battle)
		{
			_currentBattle = battle;
			_battleEndStamp = PFExtension.GetTimestamp() + Settings.duration;
			for (int i = 0; i < _sprites.Length; i++)
			{
				if (_spriteLoads[i] != null)
				{
					MainBehavior.Instance.StopCoroutine(_spriteLoads[i]);
				}
				_sprites[i] = null;
				_spriteLoads[i] = MainBehavior.Instance.StartCoroutine(LoadSprite(i, battle.GetUser(i).PreviewUrl));
			}
		}

		private IEnumerator LoadSprite(int index, string url)
		{
			if (string.IsNullOrEmpty(url))
			{
				yield break;
			}
			if (!url.Contains("file://"))
			{
				url = Main.staticUrl + url;
			}

			var www = new WWW(url);
			yield return www;
			Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
			if (texture != null)
			{
				_sprites[index] = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
			}
			www.Dispose();
			_spriteLoads[index] = null;
		}

		private void EndBattle(int nextDelay)
		{
			BattleData ended = _currentBattle;
			_currentBattle = null;
			_nextBattleStamp = PFExtension.GetTimestamp() + nextDelay;
			if (ended != null && OnBattleEnded != null)
			{
				OnBattleEnded(ended);
			}
		}
	}
}

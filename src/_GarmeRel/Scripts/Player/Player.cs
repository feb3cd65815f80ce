using System.Collections;
using _GarmeRel.Scripts.Player.Instadesign;
using _GarmeRel.Scripts.Player.Instadesign.Battles;
using _GarmeRel.Scripts.Player.Instadesign.Likes;
using UnityEngine.SceneManagement;

namespace _GarmeRel.Scripts.Player
{
	/// <summary>
	/// The player's side of the game beyond the saved data: lives, likes, published designs and
	/// design battles. Main runs Update as a coroutine; the controllers start their work in
	/// PrepareControllers, once the library (settings) is loaded.
	/// </summary>
	public class Player
	{
		public static Player Instance { get; private set; }

		/// <summary>
		/// Where a purchase is started, sent with the billing sync: the active scene.
		/// </summary>
		public static string CurrentPlace
		{
			get { return SceneManager.GetActiveScene().name; }
		}

		public PlayerModel PlayerModel { get; private set; }
		public PlayerLivesController Lives { get; private set; }
		public PlayerLikesController Likes { get; private set; }
		public PlayerInstadesignController Instadesign { get; private set; }
		public PlayerBattleController Battles { get; private set; }

		private bool _controllersPrepared;

		public Player(PlayerModel model)
		{
			Instance = this;
			PlayerModel = model;

			Lives = new PlayerLivesController(model);
			Instadesign = new PlayerInstadesignController(model);
			Likes = new PlayerLikesController(model);
			Battles = new PlayerBattleController(model);
		}

		public void PrepareControllers()
		{
			Lives.Prepare();
			Instadesign.Prepare();
			Likes.Prepare();
			Battles.Prepare();
			_controllersPrepared = true;
		}

		/// <summary>
		/// Endless; ticks every frame once the controllers are prepared.
		/// </summary>
		public IEnumerator Update()
		{
			while (true)
			{
				if (_controllersPrepared)
				{
					Lives.Update();
					Likes.Update();
					Battles.Update();
				}
				yield return null;
			}
		}
	}
}

/*
 * Shown only in the Level scene. A click shuffles the current level's field through its effects
 * manager with a null argument, then closes the HUD.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Garmerel.Log.Node {

	public class ShuffleNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();
			SingletonBehavior<LevelScreen>.Instance.Level.field.effectsManager.Shuffle (null);
			HUDDelegate.Instance.CloseHUD ();
		}

		public override bool IsVisible () {
			return SceneManager.GetActiveScene ().name == "Level";
		}
	}
}

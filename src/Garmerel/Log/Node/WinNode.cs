/*
 * Shown only in the Level scene. A click forces the running level to complete and then closes the
 * HUD.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Garmerel.Log.Node {

	public class WinNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();
			LevelRoundFlow.Instance.ForceCompleteLevel ();
			HUDDelegate.Instance.CloseHUD ();
		}

		public override bool IsVisible () {
			return SceneManager.GetActiveScene ().name == "Level";
		}
	}
}

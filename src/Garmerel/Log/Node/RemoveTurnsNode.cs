/*
 * Shown only in the Level scene. A click passes LeftTurnCount minus one to DecrementTurnCount, so
 * with 5 left it asks for 4, then closes the HUD.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Garmerel.Log.Node {

	public class RemoveTurnsNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();
			LevelRoundFlow.Instance.LevelData.DecrementTurnCount (LevelRoundFlow.Instance.LevelData.LeftTurnCount - 1);
			HUDDelegate.Instance.CloseHUD ();
		}

		public override bool IsVisible () {
			return SceneManager.GetActiveScene ().name == "Level";
		}
	}
}

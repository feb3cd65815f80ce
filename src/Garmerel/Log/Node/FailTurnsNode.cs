/*
 * Shown only in the Level scene. A click passes all of LeftTurnCount to DecrementTurnCount, then
 * closes the HUD.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Garmerel.Log.Node {

	public class FailTurnsNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();
			LevelRoundFlow.Instance.LevelData.DecrementTurnCount (LevelRoundFlow.Instance.LevelData.LeftTurnCount);
			HUDDelegate.Instance.CloseHUD ();
		}

		public override bool IsVisible () {
			return SceneManager.GetActiveScene ().name == "Level";
		}
	}
}

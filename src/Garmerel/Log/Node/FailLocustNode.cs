/*
 * Offered only in the Level scene when the level's library item has the locust special generator.
 * A click marks restriction type 0 as failed, then closes the HUD.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Garmerel.Log.Node {

	public class FailLocustNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();
			LevelRoundFlow.Instance.LevelData.SetFailedRestrictionType (0);
			HUDDelegate.Instance.CloseHUD ();
		}

		public override bool IsVisible () {
			return SceneManager.GetActiveScene().name == "Level" && LevelRoundFlow.Instance.LevelData.LibItem.GetSpecialGeneratorById(SpecialGeneratorLibrary.ID_LOCUST) != null;
		}
	}
}

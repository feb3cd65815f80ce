/*
 * Passes toggles straight to HUDNode and reports itself visible only while the active scene is
 * named house or HouseEditor.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Garmerel.Log.Node {

	public class CameraPositionNode : HUDNode {
		public override void OnToggle (bool isOn) {
			base.OnToggle (isOn);
		}

		public override bool IsVisible () {
			string sceneName = SceneManager.GetActiveScene ().name;
			return sceneName == "house" || sceneName == "HouseEditor";
		}
	}
}

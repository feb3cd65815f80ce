/*
 * Adds nothing of its own, because the toggle override only forwards to HUDNode.
 */
namespace Garmerel.Log.Node {

	public class HeapNode : HUDNode {
		public override void OnToggle (bool isOn) {
			base.OnToggle (isOn);
		}
	}
}

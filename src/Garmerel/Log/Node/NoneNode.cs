/*
 * Overrides visibility to return false, so this node never reports itself visible.
 */
namespace Garmerel.Log.Node {

	public class NoneNode : HUDNode {
		public override bool IsVisible () {
			return false;
		}
	}
}

/*
 * Declares no members, so it behaves exactly as HUDNode does.
 */
namespace Garmerel.Log.Node {

	public class MoneyNode : HUDNode {
	}
}

/*
 * On click, calls the player's soft-currency debug change with 20 and true.
 */
namespace Garmerel.Log.Node {

	public class IncSoftMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeSoftForDebug (20, true);
		}
	}
}

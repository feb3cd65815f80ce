/*
 * On click, calls the player's soft-currency debug change with 10000000 and false.
 */
namespace Garmerel.Log.Node {

	public class FillSoftMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeSoftForDebug (10000000, false);
		}
	}
}

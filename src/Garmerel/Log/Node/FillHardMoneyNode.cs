/*
 * On click, calls the player's hard-currency debug change with 10000000 and false.
 */
namespace Garmerel.Log.Node {

	public class FillHardMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeHardForDebug (10000000, false);
		}
	}
}

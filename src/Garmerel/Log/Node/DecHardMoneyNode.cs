/*
 * On click, calls the player's hard-currency debug change with -20 and true.
 */
namespace Garmerel.Log.Node {

	public class DecHardMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeHardForDebug (-20, true);
		}
	}
}

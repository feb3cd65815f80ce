/*
 * On click, calls the player's hard-currency debug change with 0 and false.
 */
namespace Garmerel.Log.Node {

	public class ClearHardMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeHardForDebug (0, false);
		}
	}
}

/*
 * On click, calls the player's soft-currency debug change with 0 and false.
 */
namespace Garmerel.Log.Node {

	public class ClearSoftMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeSoftForDebug (0, false);
		}
	}
}

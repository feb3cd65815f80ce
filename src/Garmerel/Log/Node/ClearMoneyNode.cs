/*
 * On click, calls both the soft and hard currency debug changes with 0 and false.
 */
namespace Garmerel.Log.Node {

	public class ClearMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeSoftForDebug (0, false);
			Main.Instance.player.ChangeHardForDebug (0, false);
		}
	}
}

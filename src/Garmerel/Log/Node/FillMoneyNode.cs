/*
 * On click, calls both the soft and hard currency debug changes with 10000000 and false.
 */
namespace Garmerel.Log.Node {

	public class FillMoneyNode : HUDNode {

		public override void OnClick () {
			base.OnClick ();

			Main.Instance.player.ChangeSoftForDebug (10000000, false);
			Main.Instance.player.ChangeHardForDebug (10000000, false);
		}
	}
}

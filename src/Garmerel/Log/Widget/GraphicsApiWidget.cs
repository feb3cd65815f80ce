/*
 * On Initialize, writes SystemInfo's graphics device version into the label once; Draw does
 * nothing.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Garmerel.Log.Widget {

	public class GraphicsApiWidget : HUDWidget {

		[SerializeField]
		Text _apiLabel;

		#region Life Cycle Functions

		public override void Initialize () {
			_apiLabel.text = SystemInfo.graphicsDeviceVersion;
		}

		public override void Draw () {

		}

		#endregion
	}
}

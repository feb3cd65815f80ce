/*
 * Finds the build scene's camera at Initialize and starts a coroutine. Every frequency seconds,
 * the coroutine writes the camera's x and z position and its field of view into three labels with
 * two decimals.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

namespace Garmerel.Log.Widget {

	public class CameraPositionWidget : HUDWidget {

		public float frequency = 0.5f;

		[SerializeField]
		Text _x;

		[SerializeField]
		Text _z;

		[SerializeField]
		Text _angle;

		Camera _camera;

		#region Life Cycle Functions

		public override void Initialize () {
			var buildScene = FindObjectOfType<UI.BuildSceneGUI> ();
			_camera = buildScene.World.RenderManager.SimpleCamera;

			StartCoroutine (CalculateCoroutine ());
		}

		public override void Draw () {

		}

		#endregion

		private IEnumerator CalculateCoroutine () {
			while (true) {
				var cameraPos = _camera.transform.position;

				_x.text = cameraPos.x.ToString ("N2");
				_z.text = cameraPos.z.ToString ("N2");
				_angle.text = _camera.fieldOfView.ToString ("N2");
				// The loop never ends by itself; frequency is read on each pass, so a change
				// applies from the next wait.
				yield return new WaitForSeconds (frequency);
			}
		}
	}
}

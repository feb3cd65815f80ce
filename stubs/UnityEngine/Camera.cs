// Stand-in for UnityEngine.Camera (Unity engine): nothing is rendered; the projections use a pinhole
// (perspective) or orthographic model over Screen.width x Screen.height and the camera's Transform.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView { get; set; } = 60f;
		public bool orthographic { get; set; }
		public float orthographicSize { get; set; } = 5f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public bool allowHDR { get; set; }
		public bool allowMSAA { get; set; }
		public RenderTexture targetTexture { get; set; }
		public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

		public int pixelWidth => targetTexture != null ? targetTexture.width : (int)(Screen.width * rect.width);
		public int pixelHeight => targetTexture != null ? targetTexture.height : (int)(Screen.height * rect.height);
		public float aspect => pixelHeight == 0 ? 1f : (float)pixelWidth / pixelHeight;

		// The enabled camera tagged "MainCamera".
		public static Camera main => allCameras.FirstOrDefault(c => c.CompareTag("MainCamera"));

		public static Camera[] allCameras =>
			Object.FindObjectsOfType<Camera>().Where(c => c.isActiveAndEnabled).OrderBy(c => c.depth).ToArray();

		/// <summary>
		/// Render does nothing in this stub, unlike Unity, where it renders the camera's view into
		/// its target.
		/// </summary>
		public void Render() { }

		// Half extents of the view at distance 1 (perspective) or in world units (orthographic).
		private Vector2 HalfView
		{
			get
			{
				float halfH = orthographic ? orthographicSize : Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
				return new Vector2(halfH * aspect, halfH);
			}
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Transform t = transform;
			Vector3 local = Quaternion.Inverse(t.rotation) * (position - t.position);
			Vector2 half = HalfView;
			float d = orthographic ? 1f : (local.z != 0f ? local.z : 1e-6f);
			return new Vector3(0.5f + local.x / d / half.x * 0.5f, 0.5f + local.y / d / half.y * 0.5f, local.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Transform t = transform;
			Vector2 half = HalfView;
			float d = orthographic ? 1f : position.z;
			var local = new Vector3((position.x - 0.5f) * 2f * half.x * d, (position.y - 0.5f) * 2f * half.y * d, position.z);
			return t.position + t.rotation * local;
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(v.x * pixelWidth, v.y * pixelHeight, v.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 position) =>
			ViewportToWorldPoint(new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z));

		public Ray ViewportPointToRay(Vector3 position)
		{
			Transform t = transform;
			if (orthographic)
			{
				Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
				return new Ray(origin, t.forward);
			}
			Vector3 far = ViewportToWorldPoint(new Vector3(position.x, position.y, 1f));
			// The perspective ray starts at the camera's own position in this stub, unlike Unity,
			// whose ray starts on the near clip plane.
			return new Ray(t.position, far - t.position);
		}

		public Ray ScreenPointToRay(Vector3 position) =>
			ViewportPointToRay(new Vector3(position.x / pixelWidth, position.y / pixelHeight, 0f));
	}
}

// Stand-in for Unity's physics (Unity engine): Physics, Collider, BoxCollider2D, Rigidbody,
// LayerMask. No physics world is simulated: raycasts hit nothing; components keep their state.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Physics
	{
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance) => new RaycastHit[0];
		public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask) => new RaycastHit[0];

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			return false;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) =>
			Raycast(ray, out hitInfo, maxDistance);
	}

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
	}

	public sealed class BoxCollider2D : Collider2D
	{
		public Vector2 size { get; set; } = Vector2.one;
	}

	public sealed class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
	}

	public struct LayerMask
	{
		private static readonly Dictionary<string, int> s_Layers = new Dictionary<string, int>
		{
			{ "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 }
		};

		private int m_Mask;

		public int value { get => m_Mask; set => m_Mask = value; }

		public static implicit operator int(LayerMask mask) => mask.m_Mask;
		public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

		/// <summary>
		/// Only the built-in layer names are known, so a project's own layer name gives -1 here,
		/// unlike Unity.
		/// </summary>
		public static int NameToLayer(string layerName) => s_Layers.TryGetValue(layerName, out int l) ? l : -1;
	}
}

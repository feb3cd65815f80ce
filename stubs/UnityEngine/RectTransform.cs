// Stand-in for UnityEngine.RectTransform and RectTransformUtility (Unity engine): a Transform laid out by
// anchors, pivot, anchoredPosition and sizeDelta inside its parent's rect, with Unity's formulas.
using System;

namespace UnityEngine
{
	public sealed class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }

		[SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
		[SerializeField] private Vector2 m_AnchoredPosition = Vector2.zero;
		[SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
		[SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

		public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
		public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
		public Vector2 anchoredPosition { get => m_AnchoredPosition; set => m_AnchoredPosition = value; }
		public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

		public Vector2 pivot
		{
			get => m_Pivot;
			set
			{
				// Unity keeps the rect in place: the anchored position moves with the pivot.
				Vector2 d = value - m_Pivot;
				Vector2 size = rect.size;
				m_Pivot = value;
				m_AnchoredPosition += Vector2.Scale(d, size);
			}
		}

		public Vector3 anchoredPosition3D
		{
			get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
			set { m_AnchoredPosition = new Vector2(value.x, value.y); m_LocalPosition.z = value.z; }
		}

		public Vector2 offsetMin
		{
			get => m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
			set
			{
				Vector2 offset = value - (m_AnchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot));
				m_SizeDelta -= offset;
				m_AnchoredPosition += Vector2.Scale(offset, Vector2.one - m_Pivot);
			}
		}

		public Vector2 offsetMax
		{
			get => m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
			set
			{
				Vector2 offset = value - (m_AnchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot));
				m_SizeDelta += offset;
				m_AnchoredPosition += Vector2.Scale(offset, m_Pivot);
			}
		}

		private Rect ParentRect => m_Parent is RectTransform p ? p.rect : new Rect(0f, 0f, 0f, 0f);

		public Rect rect
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 size = Vector2.Scale(pr.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
				return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
			}
		}

		// Point in the parent's space that anchoredPosition is measured from.
		private Vector2 AnchorReference
		{
			get
			{
				Rect pr = ParentRect;
				Vector2 anchor = new Vector2(
					m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x,
					m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y);
				return pr.min + Vector2.Scale(pr.size, anchor);
			}
		}

		public override Vector3 localPosition
		{
			get
			{
				Vector2 p = AnchorReference + m_AnchoredPosition;
				return new Vector3(p.x, p.y, m_LocalPosition.z);
			}
			set
			{
				m_AnchoredPosition = new Vector2(value.x, value.y) - AnchorReference;
				m_LocalPosition = value;
			}
		}

		public void SetSizeWithCurrentAnchors(Axis axis, float size)
		{
			Vector2 parentSize = ParentRect.size;
			if (axis == Axis.Horizontal)
				m_SizeDelta.x = size - parentSize.x * (m_AnchorMax.x - m_AnchorMin.x);
			else
				m_SizeDelta.y = size - parentSize.y * (m_AnchorMax.y - m_AnchorMin.y);
		}
	}

	public static class RectTransformUtility
	{
		// The rect is taken in world space; with a camera the screen point is first put on the rect's plane.
		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) =>
			RectangleContainsScreenPoint(rect, screenPoint, null);

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			if (rect == null) return false;
			Vector3 local;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out Vector2 lp)) return false;
			local = lp;
			return rect.rect.Contains(local);
		}

		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Vector3 world;
			if (cam == null)
			{
				// With no camera, the screen point is just moved to the rect's z, which lies on
				// the rect's plane only when the rect faces straight along z. Unity instead casts
				// a forward ray from the screen point onto the rect's plane. A rotated rect
				// therefore gives a different local point here, and a rect edge-on to that ray
				// never returns false.
				world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
			}
			else
			{
				Ray ray = cam.ScreenPointToRay(screenPoint);
				var plane = new Plane(rect.rotation * Vector3.back, rect.position);
				if (!plane.Raycast(ray, out float enter)) return false;
				world = ray.GetPoint(enter);
			}
			localPoint = rect.InverseTransformPoint(world);
			return true;
		}
	}
}

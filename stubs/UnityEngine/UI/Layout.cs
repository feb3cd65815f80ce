// Stand-in for UnityEngine.UI layout components (Unity engine): LayoutElement, LayoutGroup,
// HorizontalLayoutGroup, GridLayoutGroup, ContentSizeFitter, AspectRatioFitter and
// LayoutUtility. They keep their settings; LayoutUtility reports preferred sizes from the layout
// elements on an object (a LayoutElement's own value wins, else the largest graphic/group value), and
// ContentSizeFitter.SetLayout* sizes its rect to them.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public interface ILayoutElement
	{
		float preferredWidth { get; }
		float preferredHeight { get; }
	}

	public class LayoutElement : UIBehaviour, ILayoutElement
	{
		[SerializeField] private bool m_IgnoreLayout;
		[SerializeField] private float m_PreferredWidth = -1f;
		[SerializeField] private float m_PreferredHeight = -1f;

		public bool ignoreLayout { get => m_IgnoreLayout; set => m_IgnoreLayout = value; }
		public float preferredWidth { get => m_PreferredWidth; set => m_PreferredWidth = value; }
		public float preferredHeight { get => m_PreferredHeight; set => m_PreferredHeight = value; }
	}

	public class RectOffset
	{
		public RectOffset() { }
		public RectOffset(int left, int right, int top, int bottom) { this.left = left; this.right = right; this.top = top; this.bottom = bottom; }
		public int left { get; set; }
		public int right { get; set; }
		public int top { get; set; }
		public int bottom { get; set; }
		public int horizontal => left + right;
		public int vertical => top + bottom;
	}

	[RequireComponent(typeof(RectTransform))]
	public abstract class LayoutGroup : UIBehaviour, ILayoutElement
	{
		[SerializeField] protected RectOffset m_Padding = new RectOffset();
		[SerializeField] protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

		public RectOffset padding { get => m_Padding; set => m_Padding = value; }
		public TextAnchor childAlignment { get => m_ChildAlignment; set => m_ChildAlignment = value; }

		protected List<RectTransform> Children
		{
			get
			{
				var list = new List<RectTransform>();
				foreach (Transform c in transform)
				{
					if (!(c is RectTransform rt) || !c.gameObject.activeInHierarchy) continue;
					LayoutElement le = c.GetComponent<LayoutElement>();
					if (le != null && le.enabled && le.ignoreLayout) continue;
					list.Add(rt);
				}
				return list;
			}
		}

		/// <summary>
		/// Only sizes are reported here: unlike Unity's layout groups, nothing positions or resizes
		/// the children.
		/// </summary>
		public abstract float preferredWidth { get; }
		public abstract float preferredHeight { get; }
	}

	public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
	{
		[SerializeField] protected float m_Spacing;
		/// <summary>
		/// The force-expand and child-control flags are kept but never read. In Unity, when a group
		/// does not control a child's size, it counts that child's current rect size instead of its
		/// preferred size.
		/// </summary>
		[SerializeField] protected bool m_ChildForceExpandWidth = true;
		[SerializeField] protected bool m_ChildForceExpandHeight = true;
		[SerializeField] protected bool m_ChildControlWidth = true;
		[SerializeField] protected bool m_ChildControlHeight = true;

		public float spacing { get => m_Spacing; set => m_Spacing = value; }
		public bool childForceExpandWidth { get => m_ChildForceExpandWidth; set => m_ChildForceExpandWidth = value; }
		public bool childForceExpandHeight { get => m_ChildForceExpandHeight; set => m_ChildForceExpandHeight = value; }
		public bool childControlWidth { get => m_ChildControlWidth; set => m_ChildControlWidth = value; }
		public bool childControlHeight { get => m_ChildControlHeight; set => m_ChildControlHeight = value; }

		protected float Along(bool vertical)
		{
			List<RectTransform> children = Children;
			float sum = 0f;
			foreach (RectTransform c in children)
				sum += vertical ? LayoutUtility.GetPreferredHeight(c) : LayoutUtility.GetPreferredWidth(c);
			return sum + m_Spacing * System.Math.Max(0, children.Count - 1) + (vertical ? m_Padding.vertical : m_Padding.horizontal);
		}

		protected float Across(bool vertical)
		{
			float max = 0f;
			foreach (RectTransform c in Children)
				max = Mathf.Max(max, vertical ? LayoutUtility.GetPreferredHeight(c) : LayoutUtility.GetPreferredWidth(c));
			return max + (vertical ? m_Padding.vertical : m_Padding.horizontal);
		}
	}

	public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
	{
		public override float preferredWidth => Along(false);
		public override float preferredHeight => Across(true);
	}

	public class GridLayoutGroup : LayoutGroup
	{
		public enum Constraint { Flexible, FixedColumnCount, FixedRowCount }

		[SerializeField] private Vector2 m_CellSize = new Vector2(100f, 100f);
		[SerializeField] private Vector2 m_Spacing = Vector2.zero;
		[SerializeField] private Constraint m_Constraint;
		[SerializeField] private int m_ConstraintCount = 2;

		public Vector2 cellSize { get => m_CellSize; set => m_CellSize = value; }
		public Vector2 spacing { get => m_Spacing; set => m_Spacing = value; }
		public Constraint constraint { get => m_Constraint; set => m_Constraint = value; }
		public int constraintCount { get => m_ConstraintCount; set => m_ConstraintCount = Mathf.Max(1, value); }

		private int Columns
		{
			get
			{
				int n = Children.Count;
				if (m_Constraint == Constraint.FixedColumnCount) return m_ConstraintCount;
				if (m_Constraint == Constraint.FixedRowCount) return Mathf.Max(1, Mathf.CeilToInt(n / (float)m_ConstraintCount));
				return Mathf.Max(1, Mathf.CeilToInt(Mathf.Sqrt(n)));
			}
		}

		public override float preferredWidth
		{
			get
			{
				int cols = Mathf.Min(Columns, Mathf.Max(1, Children.Count));
				return m_Padding.horizontal + cols * m_CellSize.x + (cols - 1) * m_Spacing.x;
			}
		}

		public override float preferredHeight
		{
			get
			{
				int rows = Mathf.CeilToInt(Children.Count / (float)Columns);
				return m_Padding.vertical + rows * m_CellSize.y + Mathf.Max(0, rows - 1) * m_Spacing.y;
			}
		}
	}

	public class ContentSizeFitter : UIBehaviour
	{
		public enum FitMode { Unconstrained, MinSize, PreferredSize }

		[SerializeField] private FitMode m_HorizontalFit;
		[SerializeField] private FitMode m_VerticalFit;

		public FitMode horizontalFit { get => m_HorizontalFit; set => m_HorizontalFit = value; }
		public FitMode verticalFit { get => m_VerticalFit; set => m_VerticalFit = value; }

		public void SetLayoutHorizontal()
		{
			// This runs only when called, while Unity runs it on layout rebuilds. MinSize does
			// nothing here; Unity sizes the rect to its minimum size.
			if (m_HorizontalFit == FitMode.PreferredSize && transform is RectTransform rt)
				rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, LayoutUtility.GetPreferredWidth(rt));
		}
	}

	public class AspectRatioFitter : UIBehaviour
	{
		public enum AspectMode { None, WidthControlsHeight, HeightControlsWidth, FitInParent, EnvelopeParent }

		[SerializeField] private AspectMode m_AspectMode;
		[SerializeField] private float m_AspectRatio = 1f;

		public AspectMode aspectMode { get => m_AspectMode; set { m_AspectMode = value; Apply(); } }
		public float aspectRatio { get => m_AspectRatio; set { m_AspectRatio = value; Apply(); } }

		private void Apply()
		{
			if (!(transform is RectTransform rt) || m_AspectRatio <= 0f) return;
			Rect r = rt.rect;
			// FitInParent and EnvelopeParent change nothing here, while Unity sizes the rect to
			// fit inside or cover its parent. The ratio is applied only when a property is set,
			// not when the rect changes.
			if (m_AspectMode == AspectMode.WidthControlsHeight)
				rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, r.width / m_AspectRatio);
			else if (m_AspectMode == AspectMode.HeightControlsWidth)
				rt.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, r.height * m_AspectRatio);
		}
	}

	public static class LayoutUtility
	{
		public static float GetPreferredWidth(RectTransform rect) => GetPreferred(rect, false);

		public static float GetPreferredHeight(RectTransform rect) => GetPreferred(rect, true);

		private static float GetPreferred(RectTransform rect, bool vertical)
		{
			if (rect == null) return 0f;
			float best = 0f;
			foreach (ILayoutElement e in rect.GetComponents<ILayoutElement>())
			{
				if (e is Behaviour b && !b.isActiveAndEnabled) continue;
				float v = vertical ? e.preferredHeight : e.preferredWidth;
				if (e is LayoutElement)
				{
					if (v >= 0f) return v;
					continue;
				}
				best = Mathf.Max(best, v);
			}
			return best;
		}
	}
}

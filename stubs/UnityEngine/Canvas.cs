// Stand-in for UnityEngine.Canvas, CanvasGroup, CanvasRenderer and RenderMode (Unity engine): UI roots
// and groups that keep their state; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay, ScreenSpaceCamera, WorldSpace }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour
	{
		public RenderMode renderMode { get; set; }
		public float scaleFactor { get; set; } = 1f;
		public Camera worldCamera { get; set; }
		public int sortingOrder { get; set; }
	}

	public sealed class CanvasGroup : Behaviour
	{
		[SerializeField] private float m_Alpha = 1f;
		[SerializeField] private bool m_Interactable = true;
		[SerializeField] private bool m_BlocksRaycasts = true;

		public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
		public bool interactable { get => m_Interactable; set => m_Interactable = value; }
		public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }
	}

	public sealed class CanvasRenderer : Component
	{
		private float m_Alpha = 1f;
		private Color m_Color = Color.white;

		public void SetAlpha(float alpha) => m_Alpha = alpha;
		public float GetAlpha() => m_Alpha;
		/// <summary>
		/// SetColor and SetAlpha only store the value here, unlike Unity, where they tint what this
		/// renderer draws.
		/// </summary>
		public void SetColor(Color color) => m_Color = color;
		public Color GetColor() => m_Color;
	}
}

namespace UnityEngine
{
	public interface ICanvasRaycastFilter
	{
		bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
	}
}

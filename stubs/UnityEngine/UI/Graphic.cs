// Stand-in for UnityEngine.UI graphics (Unity engine): Graphic, Image, RawImage, Text.
// Nothing is drawn: they keep state (colour, sprite, text ...). Image.fillAmount is clamped to [0,1] like
// Unity; preferred sizes come from the sprite/texture size or, for Text, from a fixed glyph-size model
// (0.5 x fontSize per character, lineSpacing x fontSize per line).
using System;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour, ILayoutElement
	{
		[SerializeField] protected Color m_Color = Color.white;
		[SerializeField] private bool m_RaycastTarget = true;
		[SerializeField] protected Material m_Material;

		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
		/// <summary>
		/// With no material set, this returns null; Unity's getter falls back to the graphic's
		/// default material.
		/// </summary>
		public virtual Material material { get => m_Material; set => m_Material = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public Canvas canvas => GetComponentInParent<Canvas>();

		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();

		// Nothing animates the alpha here: it is set to the target at once.
		public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => canvasRenderer.SetAlpha(alpha);

		public virtual void SetNativeSize() { }

		public virtual float preferredWidth => 0f;
		public virtual float preferredHeight => 0f;
	}

	public class Image : Graphic
	{
		public enum Type { Simple, Sliced, Tiled, Filled }

		[SerializeField] private Sprite m_Sprite;
		[SerializeField] private Type m_Type;
		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public Type type { get => m_Type; set => m_Type = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }

		public override float preferredWidth => m_Sprite != null ? m_Sprite.rect.width : 0f;
		public override float preferredHeight => m_Sprite != null ? m_Sprite.rect.height : 0f;

		public override void SetNativeSize()
		{
			if (m_Sprite == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(m_Sprite.rect.width, m_Sprite.rect.height);
		}
	}

	public class RawImage : Graphic
	{
		[SerializeField] private Texture m_Texture;
		[SerializeField] private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

		public Texture texture { get => m_Texture; set => m_Texture = value; }
		public Rect uvRect { get => m_UVRect; set => m_UVRect = value; }

		/// <summary>
		/// In Unity, RawImage is not a layout element and adds nothing to LayoutUtility; here it
		/// reports the texture size, and LayoutUtility.GetPreferred counts it.
		/// </summary>
		public override float preferredWidth => m_Texture != null ? m_Texture.width : 0f;
		public override float preferredHeight => m_Texture != null ? m_Texture.height : 0f;

		public override void SetNativeSize()
		{
			if (m_Texture == null || rectTransform == null) return;
			rectTransform.anchorMax = rectTransform.anchorMin;
			rectTransform.sizeDelta = new Vector2(m_Texture.width * m_UVRect.width, m_Texture.height * m_UVRect.height);
		}
	}

	public enum HorizontalWrapMode { Wrap, Overflow }

	public class Text : Graphic
	{
		[SerializeField] protected string m_Text = string.Empty;
		[SerializeField] private int m_FontSize = 14;
		[SerializeField] private TextAnchor m_Alignment = TextAnchor.UpperLeft;
		[SerializeField] private float m_LineSpacing = 1f;
		[SerializeField] private bool m_SupportRichText = true;
		[SerializeField] private HorizontalWrapMode m_HorizontalOverflow;

		public virtual string text { get => m_Text; set => m_Text = value ?? string.Empty; }
		public int fontSize { get => m_FontSize; set => m_FontSize = value; }
		public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }
		public float lineSpacing { get => m_LineSpacing; set => m_LineSpacing = value; }
		public bool supportRichText { get => m_SupportRichText; set => m_SupportRichText = value; }
		public HorizontalWrapMode horizontalOverflow { get => m_HorizontalOverflow; set => m_HorizontalOverflow = value; }

		private string[] Lines => StripTags(m_Text).Split('\n');

		public override float preferredWidth
		{
			get
			{
				int longest = 0;
				foreach (string line in Lines) longest = Math.Max(longest, line.Length);
				return longest * m_FontSize * 0.5f;
			}
		}

		public override float preferredHeight
		{
			get
			{
				int lines = 0;
				float width = rectTransform != null ? rectTransform.rect.width : 0f;
				foreach (string line in Lines)
				{
					float w = line.Length * m_FontSize * 0.5f;
					lines += m_HorizontalOverflow == HorizontalWrapMode.Wrap && width > 0f ? Math.Max(1, (int)Math.Ceiling(w / width)) : 1;
				}
				return lines * m_FontSize * m_LineSpacing;
			}
		}

		private string StripTags(string s)
		{
			if (!m_SupportRichText || s.IndexOf('<') < 0) return s;
			return System.Text.RegularExpressions.Regex.Replace(s, "</?(b|i|size|color|material|quad)(=[^>]*)?>", string.Empty);
		}
	}
}

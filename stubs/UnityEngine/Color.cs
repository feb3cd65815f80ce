// Stand-in for UnityEngine.Color, Color32 and ColorUtility (Unity engine): colour values and html parsing.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Color : IEquatable<Color>
	{
		public float r;
		public float g;
		public float b;
		public float a;

		public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public Color(float r, float g, float b) : this(r, g, b, 1f) { }

		public static Color red => new Color(1f, 0f, 0f, 1f);
		public static Color green => new Color(0f, 1f, 0f, 1f);
		public static Color blue => new Color(0f, 0f, 1f, 1f);
		public static Color white => new Color(1f, 1f, 1f, 1f);
		public static Color yellow => new Color(1f, 0.921568632f, 0.0156862754f, 1f);
		public static Color clear => new Color(0f, 0f, 0f, 0f);

		public static Color Lerp(Color a, Color b, float t)
		{
			t = Mathf.Clamp01(t);
			return LerpUnclamped(a, b, t);
		}
		public static Color LerpUnclamped(Color a, Color b, float t) =>
			new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

		public static Color operator *(Color a, float b) => new Color(a.r * b, a.g * b, a.b * b, a.a * b);
		/// <summary>
		/// Equality here requires each of the four channels to differ by under 1e-5, unlike Unity,
		/// which compares the length of the four-channel difference against 1e-5.
		/// </summary>
		public static bool operator ==(Color lhs, Color rhs) =>
			Math.Abs(lhs.r - rhs.r) < 1E-05f && Math.Abs(lhs.g - rhs.g) < 1E-05f && Math.Abs(lhs.b - rhs.b) < 1E-05f && Math.Abs(lhs.a - rhs.a) < 1E-05f;
		public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);

		public bool Equals(Color other) => r == other.r && g == other.g && b == other.b && a == other.a;
		public override bool Equals(object other) => other is Color c && Equals(c);
		public override int GetHashCode() => r.GetHashCode() ^ (g.GetHashCode() << 2) ^ (b.GetHashCode() >> 2) ^ (a.GetHashCode() >> 1);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
	}

	[Serializable]
	public struct Color32
	{
		public byte r;
		public byte g;
		public byte b;
		public byte a;

		public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static implicit operator Color(Color32 c) => new Color(c.r / 255f, c.g / 255f, c.b / 255f, c.a / 255f);
		public static implicit operator Color32(Color c) => new Color32(
			(byte)Math.Round(Mathf.Clamp01(c.r) * 255f), (byte)Math.Round(Mathf.Clamp01(c.g) * 255f),
			(byte)Math.Round(Mathf.Clamp01(c.b) * 255f), (byte)Math.Round(Mathf.Clamp01(c.a) * 255f));

		public override string ToString() => string.Format("RGBA({0}, {1}, {2}, {3})", r, g, b, a);
	}

	public static class ColorUtility
	{
		private static readonly System.Collections.Generic.Dictionary<string, Color> Named =
			new System.Collections.Generic.Dictionary<string, Color>(StringComparer.OrdinalIgnoreCase)
			{
				{ "red", Color.red }, { "cyan", new Color(0f, 1f, 1f) }, { "blue", Color.blue }, { "darkblue", new Color(0f, 0f, 160f / 255f) },
				{ "lightblue", new Color(173f / 255f, 216f / 255f, 230f / 255f) }, { "purple", new Color(128f / 255f, 0f, 128f / 255f) },
				{ "yellow", new Color(1f, 1f, 0f) }, { "lime", new Color(0f, 1f, 0f) }, { "fuchsia", new Color(1f, 0f, 1f) },
				{ "white", Color.white }, { "silver", new Color(192f / 255f, 192f / 255f, 192f / 255f) },
				{ "grey", new Color(128f / 255f, 128f / 255f, 128f / 255f) }, { "black", new Color(0f, 0f, 0f) },
				{ "orange", new Color(1f, 165f / 255f, 0f) }, { "brown", new Color(165f / 255f, 42f / 255f, 42f / 255f) },
				{ "maroon", new Color(128f / 255f, 0f, 0f) }, { "green", new Color(0f, 128f / 255f, 0f) },
				{ "olive", new Color(128f / 255f, 128f / 255f, 0f) }, { "navy", new Color(0f, 0f, 128f / 255f) },
				{ "teal", new Color(0f, 128f / 255f, 128f / 255f) }, { "aqua", new Color(0f, 1f, 1f) }, { "magenta", new Color(1f, 0f, 1f) },
			};

		// Accepts "#RGB", "#RGBA", "#RRGGBB", "#RRGGBBAA" and the html colour names Unity knows.
		public static bool TryParseHtmlString(string htmlString, out Color color)
		{
			color = new Color(1f, 1f, 1f, 1f);
			if (string.IsNullOrEmpty(htmlString)) return false;
			if (htmlString[0] != '#')
			{
				if (Named.TryGetValue(htmlString, out var named)) { color = named; return true; }
				return false;
			}
			string hex = htmlString.Substring(1);
			foreach (char c in hex)
				if (!Uri.IsHexDigit(c)) return false;
			if (hex.Length == 3 || hex.Length == 4)
			{
				var parts = new byte[4] { 255, 255, 255, 255 };
				for (int i = 0; i < hex.Length; i++) parts[i] = (byte)(Convert.ToInt32(hex.Substring(i, 1), 16) * 17);
				color = new Color32(parts[0], parts[1], parts[2], parts[3]);
				return true;
			}
			if (hex.Length == 6 || hex.Length == 8)
			{
				var parts = new byte[4] { 255, 255, 255, 255 };
				for (int i = 0; i < hex.Length / 2; i++) parts[i] = Convert.ToByte(hex.Substring(i * 2, 2), 16);
				color = new Color32(parts[0], parts[1], parts[2], parts[3]);
				return true;
			}
			return false;
		}
	}
}

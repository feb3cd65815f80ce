// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and Graphics (Unity engine): nothing
// is drawn. A Texture2D keeps the bytes LoadImage got (size read from the PNG/JPEG header) or its own
// pixel array; EncodeToPNG encodes the pixels (or hands back loaded PNG bytes). There is no JPEG
// encoder: EncodeToJPG hands back loaded JPEG bytes, else PNG bytes.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, BGRA32 = 14 }

	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public sealed class Texture2D : Texture
	{
		private Color32[] m_Pixels;
		private byte[] m_Encoded;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

		/// <summary>
		/// mipChain is ignored and no mipmaps exist; in Unity it decides whether the texture gets a
		/// mipmap chain.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			format = textureFormat;
			m_Pixels = new Color32[Math.Max(0, width * height)];
		}

		public TextureFormat format { get; }

		/// <summary>
		/// Unlike Unity, which decodes the image into the texture's pixels, this keeps only the
		/// bytes and the size from the header, and fails on any data that is not a PNG or JPEG with
		/// a positive size in its header.
		/// </summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || !TryReadSize(data, out int w, out int h)) return false;
			width = w;
			height = h;
			m_Encoded = data;
			m_Pixels = null;
			return true;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			Pixels[y * width + x] = color;
			m_Encoded = null;
		}

		/// <summary>
		/// This is empty here, while Unity uses it to upload pixel changes to the GPU; the encoders
		/// here read the pixel array directly, so calling it or not changes nothing.
		/// </summary>
		public void Apply() { }

		// Reads from RenderTexture.active, which the stand-in never draws into: the pixels become blank.
		public void ReadPixels(Rect source, int destX, int destY)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, new Color(0f, 0f, 0f, 1f));
		}

		internal void Blank()
		{
			m_Pixels = new Color32[width * height];
			for (int i = 0; i < m_Pixels.Length; i++) m_Pixels[i] = new Color32(0, 0, 0, 255);
			m_Encoded = null;
		}

		// Pixels of a loaded image are not decoded: they read as blank.
		private Color32[] Pixels => m_Pixels ?? (m_Pixels = new Color32[width * height]);

		public byte[] EncodeToPNG()
		{
			if (m_Encoded != null && IsPng(m_Encoded)) return (byte[])m_Encoded.Clone();
			return Png.Encode(Pixels, width, height);
		}

		/// <summary>
		/// quality is ignored here; Unity uses it, from 1 to 100, to set the JPEG compression.
		/// </summary>
		public byte[] EncodeToJPG(int quality)
		{
			if (m_Encoded != null && IsJpeg(m_Encoded)) return (byte[])m_Encoded.Clone();
			return EncodeToPNG();
		}

		private static bool IsPng(byte[] d) => d.Length > 24 && d[0] == 0x89 && d[1] == 0x50 && d[2] == 0x4E && d[3] == 0x47;

		private static bool IsJpeg(byte[] d) => d.Length > 4 && d[0] == 0xFF && d[1] == 0xD8;

		private static bool TryReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (IsPng(d))
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (IsJpeg(d))
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) return false;
					byte marker = d[i + 1];
					int len = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + len;
				}
			}
			return false;
		}

		private static class Png
		{
			private static readonly uint[] CrcTable = MakeCrcTable();

			private static uint[] MakeCrcTable()
			{
				var t = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				return t;
			}

			public static byte[] Encode(Color32[] pixels, int w, int h)
			{
				var raw = new MemoryStream();
				// PNG rows run top to bottom; Unity's pixel rows run bottom to top.
				for (int y = h - 1; y >= 0; y--)
				{
					raw.WriteByte(0);
					for (int x = 0; x < w; x++)
					{
						Color32 c = pixels[y * w + x];
						raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a);
					}
				}
				var z = new MemoryStream();
				using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) raw.WriteTo(zs);
				var png = new MemoryStream();
				png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);
				var ihdr = new byte[13];
				WriteBE(ihdr, 0, (uint)w);
				WriteBE(ihdr, 4, (uint)h);
				ihdr[8] = 8; ihdr[9] = 6;
				Chunk(png, "IHDR", ihdr);
				Chunk(png, "IDAT", z.ToArray());
				Chunk(png, "IEND", new byte[0]);
				return png.ToArray();
			}

			private static void WriteBE(byte[] b, int o, uint v)
			{
				b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v;
			}

			private static void Chunk(Stream s, string type, byte[] data)
			{
				var head = new byte[8];
				WriteBE(head, 0, (uint)data.Length);
				for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
				s.Write(head, 0, 8);
				s.Write(data, 0, data.Length);
				uint crc = 0xFFFFFFFFu;
				for (int i = 4; i < 8; i++) crc = CrcTable[(crc ^ head[i]) & 0xFF] ^ (crc >> 8);
				foreach (byte b in data) crc = CrcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
				var tail = new byte[4];
				WriteBE(tail, 0, crc ^ 0xFFFFFFFFu);
				s.Write(tail, 0, 4);
			}
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }

		public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
			this.format = format;
		}

		public static RenderTexture active { get; set; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		/// <summary>
		/// Both do nothing here; in Unity, Release frees the GPU memory and DiscardContents marks
		/// the contents as discardable.
		/// </summary>
		public void Release() { }
		public void DiscardContents() { }
	}

	public sealed class Sprite : Object
	{
		// A sprite without a texture: a blank placeholder.
		public Sprite() { }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };

		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		// In pixels from the rect's bottom-left corner, like Unity.
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Bounds bounds => new Bounds(
			new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f),
			new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));
	}

	public static class Graphics
	{
		// Nothing is rendered: the copy makes the destination blank at its size.
		public static void CopyTexture(Texture src, Texture dst)
		{
			if (dst is Texture2D t) t.Blank();
		}
	}
}

// Stand-in for Unity's rendering components and assets (Unity engine): Renderer, SpriteRenderer,
// MeshRenderer, TrailRenderer, Material, Shader, Light, ParticleSystem. Nothing is drawn: members keep their
// state. Shader.Find gives a shader of any name (the engine's shaders are not rebuilt), one per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum LightShadows { None, Hard, Soft }

	public class Renderer : Component
	{
		private Material m_Material;

		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
		public Material sharedMaterial { get; set; }

		// Like Unity, reading material gives this renderer its own copy of the shared material.
		public Material material
		{
			get
			{
				// The copy keeps the shared material's name; Unity's instance gets " (Instance)"
				// appended to it.
				if (m_Material == null && sharedMaterial != null) m_Material = new Material(sharedMaterial);
				return m_Material ?? sharedMaterial;
			}
			set
			{
				m_Material = value;
				sharedMaterial = value;
			}
		}
	}

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
	}

	public class MeshRenderer : Renderer { }

	public sealed class TrailRenderer : Renderer
	{
		/// <summary>
		/// Empty because this stub keeps no trail points; Unity's Clear removes every point of the
		/// trail.
		/// </summary>
		public void Clear() { }
	}

	public class Material : Object
	{
		private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();
		private readonly Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

		public Material(Shader shader)
		{
			this.shader = shader;
			name = shader != null ? shader.name : string.Empty;
		}

		public Material(Material source)
		{
			name = source.name;
			shader = source.shader;
			foreach (var p in source.m_Colors) m_Colors[p.Key] = p.Value;
			foreach (var p in source.m_Textures) m_Textures[p.Key] = p.Value;
			foreach (var p in source.m_Offsets) m_Offsets[p.Key] = p.Value;
		}

		public Shader shader { get; set; }

		public Vector2 mainTextureOffset { get => GetTextureOffset("_MainTex"); set => SetTextureOffset("_MainTex", value); }

		public void SetColor(string name, Color value) => m_Colors[name] = value;
		public Color GetColor(string name) => m_Colors.TryGetValue(name, out Color c) ? c : Color.white;
		public void SetTexture(string name, Texture value) => m_Textures[name] = value;
		public Texture GetTexture(string name) => m_Textures.TryGetValue(name, out Texture t) ? t : null;
		public void SetTextureOffset(string name, Vector2 value) => m_Offsets[name] = value;
		public Vector2 GetTextureOffset(string name) => m_Offsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero;
	}

	public sealed class Shader : Object
	{
		private static readonly Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

		private Shader() { }

		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			lock (s_Shaders)
			{
				if (!s_Shaders.TryGetValue(name, out Shader shader) || !shader)
					s_Shaders[name] = shader = new Shader { name = name };
				return shader;
			}
		}
	}

	public sealed class Light : Behaviour
	{
		public LightShadows shadows { get; set; }
	}

	public sealed class ParticleSystem : Component
	{
		public struct MinMaxGradient
		{
			public MinMaxGradient(Color color) { this.color = color; }
			public Color color { get; set; }
			public static implicit operator MinMaxGradient(Color color) => new MinMaxGradient(color);
		}

		public struct MainModule
		{
			private readonly ParticleSystem m_System;

			internal MainModule(ParticleSystem system) { m_System = system; }

			public MinMaxGradient startColor
			{
				get => m_System.m_StartColor;
				set => m_System.m_StartColor = value;
			}
		}

		private MinMaxGradient m_StartColor = new MinMaxGradient(Color.white);
		private bool m_Playing;

		public MainModule main => new MainModule(this);
		public bool isPlaying => m_Playing;
		public void Play() => m_Playing = true;
		public void Stop() => m_Playing = false;
		/// <summary>
		/// Empty because no particles are kept here; Unity's Clear removes all live particles of
		/// the system.
		/// </summary>
		public void Clear() { }
	}

	public sealed class ParticleSystemRenderer : Renderer { }
}

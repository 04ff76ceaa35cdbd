// Stand-in for the Unity engine's Material: keeps its shader, colour, main texture and the named properties that are set on it; renders nothing.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Material : Object
	{
		private readonly Dictionary<string, float> m_Floats = new Dictionary<string, float>();
		private readonly Dictionary<string, Color> m_Colors = new Dictionary<string, Color>();
		private readonly Dictionary<string, Texture> m_Textures = new Dictionary<string, Texture>();

		public Shader shader { get; set; }

		public Material()
		{
		}

		public Material(Shader shader)
		{
			this.shader = shader;
			if (shader != null)
			{
				name = shader.name;
			}
		}

		/// A copy of another material's shader and properties (an empty material when source is null).
		public Material(Material source)
		{
			if (source == null)
			{
				return;
			}
			name = source.name;
			shader = source.shader;
			foreach (KeyValuePair<string, float> kv in source.m_Floats) { m_Floats[kv.Key] = kv.Value; }
			foreach (KeyValuePair<string, Color> kv in source.m_Colors) { m_Colors[kv.Key] = kv.Value; }
			foreach (KeyValuePair<string, Texture> kv in source.m_Textures) { m_Textures[kv.Key] = kv.Value; }
		}

		public Color color
		{
			get { return GetColor("_Color"); }
			set { SetColor("_Color", value); }
		}

		public Texture mainTexture
		{
			get { return GetTexture("_MainTex"); }
			set { SetTexture("_MainTex", value); }
		}

		public bool HasProperty(string name)
		{
			return m_Floats.ContainsKey(name) || m_Colors.ContainsKey(name) || m_Textures.ContainsKey(name);
		}

		public void SetFloat(string name, float value) { m_Floats[name] = value; }
		public float GetFloat(string name) { float v; return m_Floats.TryGetValue(name, out v) ? v : 0f; }
		public void SetInt(string name, int value) { m_Floats[name] = value; }
		public int GetInt(string name) { return (int)GetFloat(name); }

		/// Colours read back white until set, as a fresh material's tint is.
		public void SetColor(string name, Color value) { m_Colors[name] = value; }
		public Color GetColor(string name) { Color c; return m_Colors.TryGetValue(name, out c) ? c : Color.white; }

		public void SetTexture(string name, Texture value) { m_Textures[name] = value; }
		public Texture GetTexture(string name) { Texture t; return m_Textures.TryGetValue(name, out t) ? t : null; }
	}
}

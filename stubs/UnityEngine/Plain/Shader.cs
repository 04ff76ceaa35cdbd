// Stand-in for the Unity engine's Shader: a named asset; Find hands back one shader object per name.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Shader : Object
	{
		private static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();

		public Shader()
		{
		}

		public static Shader Find(string name)
		{
			Shader shader;
			if (!found.TryGetValue(name, out shader))
			{
				shader = new Shader();
				shader.name = name;
				found[name] = shader;
			}
			return shader;
		}
	}
}

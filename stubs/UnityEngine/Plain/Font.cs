// Stand-in for the Unity engine's Font: a named font asset; glyphs are neither loaded nor drawn.
namespace UnityEngine
{
	public class Font : Object
	{
		public Font()
		{
		}

		public Font(string name)
		{
			this.name = name;
		}
	}
}

// Stand-in for the Unity engine's Texture and Texture2D: image assets with a size and no pixels drawn.
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }

		public Texture()
		{
		}
	}

	public class Texture2D : Texture
	{
		private static Texture2D s_White;
		private static Texture2D s_Black;

		/// A blank placeholder texture: 4 by 4 pixels, as Unity's default new texture of no given size.
		public Texture2D()
		{
			width = 4;
			height = 4;
		}

		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public static Texture2D whiteTexture
		{
			get
			{
				if (s_White == null) { s_White = new Texture2D(4, 4); s_White.name = "white"; }
				return s_White;
			}
		}

		public static Texture2D blackTexture
		{
			get
			{
				if (s_Black == null) { s_Black = new Texture2D(4, 4); s_Black.name = "black"; }
				return s_Black;
			}
		}
	}
}

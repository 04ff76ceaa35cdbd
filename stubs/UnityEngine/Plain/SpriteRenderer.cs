// Stand-in for the Unity engine's SpriteRenderer: keeps the sprite, colour, flips, draw mode and size that the game sets; draws nothing.
namespace UnityEngine
{
	public enum SpriteDrawMode
	{
		Simple = 0,
		Sliced = 1,
		Tiled = 2
	}

	public class SpriteRenderer : Renderer
	{
		private Sprite m_Sprite;
		private Vector2 m_Size = Vector2.one;

		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }

		/// Setting a sprite also takes its size, as Unity does for the sliced and tiled size.
		public Sprite sprite
		{
			get { return m_Sprite; }
			set
			{
				m_Sprite = value;
				if (value != null)
				{
					Vector3 s = value.bounds.size;
					m_Size = new Vector2(s.x, s.y);
				}
			}
		}

		public Vector2 size
		{
			get { return m_Size; }
			set { m_Size = value; }
		}

		internal override Bounds GetLocalBounds()
		{
			if (m_Sprite == null)
			{
				return base.GetLocalBounds();
			}
			if (drawMode != SpriteDrawMode.Simple)
			{
				return new Bounds(Vector3.zero, new Vector3(m_Size.x, m_Size.y, 0f));
			}
			return m_Sprite.bounds;
		}
	}
}

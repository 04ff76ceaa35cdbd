// Stand-in for the Unity engine's UI Image: keeps the sprite, fill amount (0 to 1) and colour that the game gives it; draws nothing.
namespace UnityEngine.UI
{
	public class Image : Graphic
	{
		[SerializeField] private Sprite m_Sprite;

		[SerializeField] private float m_FillAmount = 1f;

		public Sprite sprite
		{
			get { return m_Sprite; }
			set { m_Sprite = value; }
		}

		public float fillAmount
		{
			get { return m_FillAmount; }
			set { m_FillAmount = Mathf.Clamp01(value); }
		}
	}
}

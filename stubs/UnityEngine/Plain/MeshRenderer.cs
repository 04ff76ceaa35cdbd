// Stand-in for the Unity engine's MeshRenderer: the renderer of a TextMesh here; its bounds follow the text's estimated layout.
namespace UnityEngine
{
	public class MeshRenderer : Renderer
	{
		internal override Bounds GetLocalBounds()
		{
			TextMesh textMesh = gameObject != null ? gameObject.GetComponent<TextMesh>() : null;
			if (textMesh != null)
			{
				return textMesh.GetLocalBounds();
			}
			return base.GetLocalBounds();
		}
	}
}

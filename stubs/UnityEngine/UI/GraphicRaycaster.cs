// Stand-in for the Unity engine's GraphicRaycaster: a canvas component that the game only enables or disables (pointer clicks reach UI objects through EventSystem.ClickAsPointer).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour
	{
	}
}

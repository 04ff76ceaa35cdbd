// Stand-in for the Unity engine's GraphicRaycaster: a canvas component that the game only enables or disables; where it is enabled, EventSystem sends mouse presses to the canvas's UI objects.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	public class GraphicRaycaster : UIBehaviour
	{
	}
}

// Stand-in for the Standard Assets image effect ScreenOverlay: keeps the overlay intensity that the
// game sets and renders nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ScreenOverlay : MonoBehaviour
	{
		public float intensity = 1f;
	}
}

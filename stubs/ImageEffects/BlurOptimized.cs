// Stand-in for the Standard Assets image effect BlurOptimized: keeps the blur size that the game
// sets and renders nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BlurOptimized : MonoBehaviour
	{
		public float blurSize = 3f;
	}
}

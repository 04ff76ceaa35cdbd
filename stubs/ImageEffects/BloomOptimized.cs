// Stand-in for the Standard Assets image effect BloomOptimized: keeps the bloom settings that the
// game sets and renders nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class BloomOptimized : MonoBehaviour
	{
		public float threshold = 0.25f;
		public float intensity = 0.75f;
		public float blurSize = 1f;
	}
}

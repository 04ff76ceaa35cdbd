// Stand-in for the Standard Assets image effect Fisheye: keeps the distortion strengths that the
// game sets and renders nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class Fisheye : MonoBehaviour
	{
		public float strengthX = 0.05f;
		public float strengthY = 0.05f;
	}
}

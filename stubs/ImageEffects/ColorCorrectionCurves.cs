// Stand-in for the Standard Assets image effect ColorCorrectionCurves: keeps the colour curves and
// saturation that the game sets and renders nothing.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
	public class ColorCorrectionCurves : MonoBehaviour
	{
		// Identity curves with a middle key, as the game's camera expects (it moves the middle key).
		public AnimationCurve redChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.5f), new Keyframe(1f, 1f));
		public AnimationCurve greenChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.5f), new Keyframe(1f, 1f));
		public AnimationCurve blueChannel = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 0.5f), new Keyframe(1f, 1f));

		public float saturation = 1f;

		public void UpdateParameters()
		{
			// The curves would be baked into lookup textures here; nothing is rendered.
		}
	}
}

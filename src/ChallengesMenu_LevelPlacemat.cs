/*
 * Draws one level's footprint as an image, sized to the level's bounds and placed relative to the
 * centre of the world's playable levels. SetColor stores a base colour and a brighter, more
 * saturated highlight derived from it. While oscillation is on, Update blends between the two
 * every frame along a sine wave whose phase depends on the placemat's position.
 */
using UnityEngine;


public class ChallengesMenu_LevelPlacemat : MonoBehaviour
{
	[SerializeField] private UnityEngine.UI.Image i_placemat;
	bool doOscillateHighlight;
	Color c_placemat;
	Color c_placematHighlight;


	Color GetPlacematHighlightColor(Color _sourceColor)
	{
		HSBColor hsbColor = new HSBColor(_sourceColor);
		// Saturation rises by 0.1 and brightness by 0.12, with brightness capped at 1.
		return new HSBColor(hsbColor.h, Mathf.Max(0, hsbColor.s + 0.1f), Mathf.Min(1f, hsbColor.b + 0.12f)).ToColor();
	}

	public void Initialize(Transform parentTransform, LevelData ld, Vector2 levelsRectCenter)
	{
		this.gameObject.name = "Placemat_" + ld.LevelKey;
		this.gameObject.transform.SetParent(parentTransform);
		this.gameObject.transform.localScale = Vector3.one;

		// Subtracting the bounds centre puts the container's origin at the middle of the playable
		// levels, which is the rect that the map preview scales to fit.
		this.i_placemat.rectTransform.localPosition = ld.BoundsGlobalFlush.center - levelsRectCenter;
		this.i_placemat.rectTransform.sizeDelta = ld.BoundsGlobalFlush.size;
	}

	public void SetColor(Color _color, bool _doOscillateHighlight = false)
	{
		this.c_placemat = _color;
		this.c_placematHighlight = GetPlacematHighlightColor(this.c_placemat);
		this.doOscillateHighlight = _doOscillateHighlight;

		ApplyPlacematColor();
	}

	void ApplyPlacematColor()
	{
		if (this.doOscillateHighlight)
		{
			// The sine runs from -1 to 1 and Color.Lerp clamps t to 0..1, so for half of each
			// cycle the base colour is held. The position term offsets the phase diagonally, so
			// neighbouring placemats pulse slightly out of step.
			float loc = Mathf.Sin((-transform.localPosition.x + transform.localPosition.y)/3000f + Time.unscaledTime * 2.7f);
			this.i_placemat.color = Color.Lerp(this.c_placemat, this.c_placematHighlight, loc);
		}
		else
			this.i_placemat.color = this.c_placemat;
	}

	private void Update()
	{
		if (this.doOscillateHighlight)
			ApplyPlacematColor();
	}
}

using UnityEngine;

public class LengtherBodySpiral : MonoBehaviour
{
	private const float LINE_THICKNESS = 3f;

	private Color lineColor;
	private SpriteLines spriteLines;

	public void Initialize(bool isSpiralBack)
	{
		spriteLines = new GameObject().AddComponent<SpriteLines>();
		spriteLines.Initialize(transform);
		spriteLines.gameObject.name = "SpiralSpriteLines";
		spriteLines.SetThickness(LINE_THICKNESS);
	}

	public void SetLineColor(Color _lineColor)
	{
		lineColor = _lineColor;
		spriteLines.SetColor(lineColor);
	}

	public void UpdateLine(float _radiusFull, float percentVisible)
	{
		float r = _radiusFull;
		int radiusFull = Mathf.CeilToInt(r);
		int radiusVisible = Mathf.CeilToInt(radiusFull * percentVisible);

		// Calculate theta
		float tcFull = LINE_THICKNESS;
		float c = r * tcFull;
		float theta = c / (2 * Mathf.PI);

		// Adjust number of points in spriteLines
		int safeLoop = 0;
		while (spriteLines.NumPoints > radiusVisible && safeLoop++ < 500)
			spriteLines.RemovePoint();
		if (safeLoop > 499) Debug.LogError("LENGTHER BODY SPIRAL WHILE-LOOP COUNT IS TOO BIG! It happened!");

		safeLoop = 0;
		while (spriteLines.NumPoints < radiusVisible && safeLoop++ < 500)
			spriteLines.AddPoint(default(Vector3));
		if (safeLoop > 499) Debug.LogError("LENGTHER BODY SPIRAL WHILE-LOOP COUNT IS TOO BIG! It happened!");

		// Color update
		spriteLines.SetColor(lineColor);

		// Rotate and offset the spiral so its outer end sits at the origin
		float thetaFirstStep = (float)radiusFull / (float)radiusFull * theta;
		transform.localEulerAngles = new Vector3(0, 0, thetaFirstStep * Mathf.Rad2Deg - 180);
		transform.localPosition = new Vector3(0, r, 0);

		// Operate the smallest n spiral points
		int i = 0;
		for (int j = radiusFull - radiusVisible, simplej = radiusFull; simplej > j; simplej--)
		{
			if (simplej > j + 1) // simplej is the rank of the number of spiral points from largest to smallest
			{
				float thetaThisStep = (float)simplej / (float)radiusFull * theta;
				spriteLines.SetPoint(i, new Vector2((float)simplej * Mathf.Sin(thetaThisStep), (float)simplej * Mathf.Cos(thetaThisStep)));
			}
			else
			{
				// the last point is interpolated between two spiral points, so the fill grows smoothly
				float thetaNextStep = (float)(simplej + 1) / (float)radiusFull * theta;
				float thetaThisStep = (float)simplej / (float)radiusFull * theta;
				float percentVisibleLast = radiusFull * percentVisible % 1f;
				Vector2 posNext = new Vector3((float)(simplej + 1) * Mathf.Sin(thetaNextStep), (float)(simplej + 1) * Mathf.Cos(thetaNextStep), 0);
				Vector2 posThis = new Vector3((float)simplej * Mathf.Sin(thetaThisStep), (float)simplej * Mathf.Cos(thetaThisStep), 0);
				spriteLines.SetPoint(i, Vector2.Lerp(posNext, posThis, percentVisibleLast));
			}
			i++;
		}
	}

	private void SetAllLinesActive(bool _isActive)
	{
		if (spriteLines != null)
			spriteLines.gameObject.SetActive(_isActive);
	}

	void OnEnable()
	{
		SetAllLinesActive(true);
	}

	void OnDisable()
	{
		SetAllLinesActive(false);
	}
}

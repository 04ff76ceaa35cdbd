/*
 * Draws a lengther's spiral body from four spirals: the two back spirals show full capacity in a
 * faint white, and the two fill spirals show the share of length left. Initialize must run first,
 * since it builds each spiral's lines and sets the starting colors. After that, capacity sets the
 * radius of all four spirals, facing mirrors the whole body, and the fill color follows whichever
 * cart is exchanging length.
 */
using UnityEngine;

public class LengtherBody : MonoBehaviour
{
	private const float bodyShrinkScale = 0.56f;
	private const float baseRadiusFull = 8f;
	private const float maxRadiusFull = 30f;
	private const float lengthCapacityToRadiusRatio = 0.1f;

	private float h;

	[SerializeField] LengtherBodySpiral spiralBackT;
	[SerializeField] LengtherBodySpiral spiralBackB;
	[SerializeField] LengtherBodySpiral spiralFillT;
	[SerializeField] LengtherBodySpiral spiralFillB;

	private Color FILL_COLOR_DEFAULT = new Color(1f, 1f, 1f, 0.76f);

	public void Initialize()
	{
		spiralBackT.Initialize(true);
		spiralBackB.Initialize(true);
		spiralFillT.Initialize(false);
		spiralFillB.Initialize(false);

		Color bgColor = new Color(1f, 1f, 1f, 0.13f);
		Color fillColor = FILL_COLOR_DEFAULT;
		spiralBackT.SetLineColor(bgColor);
		spiralBackB.SetLineColor(bgColor);
		UpdateFillColors(fillColor);
	}

	public void SetDirFacing(int _dirFacing)
	{
		// dirFacing 1 gives an x scale of -0.56 and dirFacing -1 gives 0.56, so the body is
		// mirrored by facing, while y always stays 0.56.
		transform.localScale = new Vector3(-_dirFacing * bodyShrinkScale, bodyShrinkScale, 1);
	}

	public void UpdateBackLines(float lengthCapacity)
	{
		// Radius is 8 plus a tenth of capacity, capped at 30: capacity 100 gives 18, and capacity
		// 300 would give 38 but clamps to 30, so any capacity of 220 or more looks the same size.
		float radiusFull = baseRadiusFull + (lengthCapacity * lengthCapacityToRadiusRatio);
		if (radiusFull > maxRadiusFull)
			radiusFull = maxRadiusFull;

		spiralBackT.UpdateLine(radiusFull, 1);
		spiralBackB.UpdateLine(radiusFull, 1);
	}

	public void UpdateFillLines(float lengthCapacity, float lengthLeft)
	{
		float radiusFull = baseRadiusFull + (lengthCapacity * lengthCapacityToRadiusRatio);
		if (radiusFull > maxRadiusFull)
			radiusFull = maxRadiusFull;


		// For example, 5 left of a capacity of 20 gives 0.25, so each fill spiral draws a quarter
		// of the back spiral's points.
		float percentVisible = lengthLeft / lengthCapacity;

		spiralFillT.UpdateLine(radiusFull, percentVisible);
		spiralFillB.UpdateLine(radiusFull, percentVisible);
	}

	private void UpdateFillColors(Color fillColor)
	{
		spiralFillT.SetLineColor(fillColor);
		spiralFillB.SetLineColor(fillColor);
	}

	public void OnSetCartOnMe(Cart cart)
	{
		// A null cart restores the default translucent white.
		Color fillColor = (cart == null) ? FILL_COLOR_DEFAULT : cart.BodyLineColor;
		UpdateFillColors(fillColor);
	}
}

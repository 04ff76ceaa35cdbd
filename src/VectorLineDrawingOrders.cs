/*
 * Integer drawing-order constants for vector line types, listed from lowest to highest.
 */
using UnityEngine;


public class VectorLineDrawingOrders 
{
	public const int MOVING_STREET_BODY_LINE_GHOSTS = 0;
	public const int MOVING_STREET_DASHED_LINES = 1;
	/// <summary>
	/// Shares order 1 with moving-street dashes, just as spiral fill lines and fast-travel borders
	/// share order 5.
	/// </summary>
	public const int ONE_WAY_STREET_DASHED_LINES = 1;
	public const int STREET_BODY_LINES = 2;
	public const int STREET_BODY_CONNECTION_HIGHLIGHT_LINES = 3;
	public const int LENGTHER_BODY_SPIRAL_BACK_LINES = 4;
	public const int LENGTHER_BODY_SPIRAL_FILL_LINES = 5;
	public const int FAST_TRAVEL_SPOT_BORDER_LINES = 5;
	public const int LOCKSTEP_TRAILS = 6;
	public const int CART_BODY_LINES = 7;
	public const int CART_BODY_END_LINES = 8;
	public const int ABSTRACTED_LEVEL_VIEW_LINES = 9;
	public const int ABSTRACTED_LEVEL_LINK_VIEW_LINES = 10;
}

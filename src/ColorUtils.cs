/*
 * Converts colors to and from six-digit RRGGBB hex strings, dropping alpha.
 */
using UnityEngine;

public class ColorUtils : MonoBehaviour
{
	public static string ColorToHex(Color32 color)
	{
		// X2 gives two uppercase digits per channel, so (255, 128, 0) becomes FF8000.
		string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
		
		return hex;
	}
	
	public static Color HexToColor(string hex)
	{
		// Strings under six characters throw.
		byte r = byte.Parse(hex.Substring(0,2), System.Globalization.NumberStyles.HexNumber);
		byte g = byte.Parse(hex.Substring(2,2), System.Globalization.NumberStyles.HexNumber);
		byte b = byte.Parse(hex.Substring(4,2), System.Globalization.NumberStyles.HexNumber);
		
		return new Color32(r, g, b, 255);
	}
}

/*
 * A colour as hue, saturation, brightness and alpha, each from 0 to 1, converted to and from
 * Unity's RGB Color. Hue wraps around: 0 and 1 are both red.
 */
using UnityEngine;

[System.Serializable]
public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;


	public HSBColor(float _h, float _s, float _b, float _a)
	{
		h = _h;
		s = _s;
		b = _b;
		a = _a;
	}

	public HSBColor(float _h, float _s, float _b) : this(_h, _s, _b, 1f)
	{
	}

	public HSBColor(Color _color)
	{
		HSBColor hsb = FromColor(_color);
		h = hsb.h;
		s = hsb.s;
		b = hsb.b;
		a = hsb.a;
	}


	public static HSBColor FromColor(Color _color)
	{
		float r = _color.r;
		float g = _color.g;
		float bl = _color.b;

		// Brightness is the largest channel. Saturation is the channel spread divided by that
		// largest channel.
		float max = Mathf.Max(r, Mathf.Max(g, bl));
		float min = Mathf.Min(r, Mathf.Min(g, bl));
		float delta = max - min;

		float hue = 0f;
		// For a grey (all channels equal) the hue has no meaning and stays 0.
		if (delta > 0f)
		{
			// Red is checked first, so ties go to it. Yellow (1,1,0) gives (1-0)/1 = 1, then 1/6.
			if (max == r)
			{
				hue = (g - bl) / delta;
			}
			else if (max == g)
			{
				// Pure green (0,1,0) gives 0 + 2 = 2, and 2/6 = 1/3.
				hue = (bl - r) / delta + 2f;
			}
			else
			{
				hue = (r - g) / delta + 4f;
			}
			hue /= 6f;
			// Only the red branch can go negative. For (1,0,0.5): -0.5/6 = -1/12, plus 1 gives
			// 11/12.
			if (hue < 0f)
			{
				hue += 1f;
			}
		}

		float saturation = max > 0f ? delta / max : 0f;

		return new HSBColor(hue, saturation, max, _color.a);
	}

	public static Color ToColor(HSBColor _hsb)
	{
		float brightness = Mathf.Clamp01(_hsb.b);
		float saturation = Mathf.Clamp01(_hsb.s);

		if (saturation <= 0f)
		{
			return new Color(brightness, brightness, brightness, _hsb.a);
		}

		// For example, 1.25 becomes 0.25 and -0.25 becomes 0.75.
		float hue = _hsb.h - Mathf.Floor(_hsb.h);	// wrap into [0, 1)
		float sector = hue * 6f;
		// The % 6 sends a sector of exactly 6 back to 0 (red), which happens if the wrapped hue
		// rounds up to 1.
		int sectorIndex = Mathf.FloorToInt(sector) % 6;
		float fraction = sector - Mathf.Floor(sector);

		float p = brightness * (1f - saturation);
		float q = brightness * (1f - saturation * fraction);
		float t = brightness * (1f - saturation * (1f - fraction));

		// Cyan, h 0.5 with s and b 1, falls in sector 3 with fraction 0, so p 0 and q 1 give
		// (0,1,1).
		switch (sectorIndex)
		{
			case 0: return new Color(brightness, t, p, _hsb.a);
			case 1: return new Color(q, brightness, p, _hsb.a);
			case 2: return new Color(p, brightness, t, _hsb.a);
			case 3: return new Color(p, q, brightness, _hsb.a);
			case 4: return new Color(t, p, brightness, _hsb.a);
			default: return new Color(brightness, p, q, _hsb.a);
		}
	}

	public Color ToColor()
	{
		return ToColor(this);
	}

	public override string ToString()
	{
		return "H:" + h + " S:" + s + " B:" + b + " A:" + a;
	}
}

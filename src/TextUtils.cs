/*
 * Reading and writing numbers as text: the lines of a text file, vectors and lists of floats
 * written as comma-separated numbers, whole numbers and decimals typed into fields, and times
 * shown as minutes and seconds with their hundredths apart. Numbers are read and written with a
 * '.' decimal point whatever the machine's culture.
 */
using System.Globalization;
using UnityEngine;

public static class TextUtils
{
	#region Reading

	/// <summary>
	/// The lines of a text file, each without its line break and surrounding spaces.
	/// </summary>
	public static string[] GetStringArrayFromTextAsset(TextAsset _textAsset)
	{
		string[] lines = _textAsset.text.Replace("\r\n", "\n").Replace('\r', '\n').Split('\n');
		for (int i = 0; i < lines.Length; i++)
		{
			lines[i] = lines[i].Trim();
		}
		return lines;
	}

	/// <summary>
	/// A vector written as two numbers separated by a comma, optionally in brackets: "120, -40"
	/// or "(120,-40)".
	/// </summary>
	public static Vector2 GetVector2FromString(string _string)
	{
		float[] values = GetFloatArrayFromString(_string.Trim().TrimStart('(').TrimEnd(')'), ',');
		return new Vector2(values[0], values[1]);
	}

	/// <summary>
	/// The numbers in a string, separated by _separator (spaces around them are ignored).
	/// </summary>
	public static float[] GetFloatArrayFromString(string _string, char _separator)
	{
		string[] parts = _string.Split(_separator);
		float[] values = new float[parts.Length];
		for (int i = 0; i < parts.Length; i++)
		{
			values[i] = ParseFloat(parts[i]);
		}
		return values;
	}

	/// <summary>Throws a FormatException when _string is not a number.</summary>
	public static float ParseFloat(string _string)
	{
		return float.Parse(_string.Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>Throws a FormatException when _string is not a whole number.</summary>
	public static int ParseInt(string _string)
	{
		return int.Parse(_string.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	#endregion


	#region Writing

	/// <summary>
	/// Whole seconds as "m:ss" (for example 83.4 gives "1:23"), or just the seconds under a minute
	/// unless _alwaysShowMinutes. The hundredths are left to DecimalPlaces.
	/// </summary>
	public static string ToTimeString_ms(float _seconds, bool _alwaysShowMinutes)
	{
		int totalSeconds = Mathf.Max(0, (int)_seconds);
		int minutes = totalSeconds / 60;
		int seconds = totalSeconds % 60;

		if (minutes > 0 || _alwaysShowMinutes)
		{
			return minutes.ToString(CultureInfo.InvariantCulture) + ":" + seconds.ToString("00", CultureInfo.InvariantCulture);
		}
		return seconds.ToString(CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The first two decimal places of a value, as two digits: 12.345 gives "34", 3.05 gives "05".
	/// </summary>
	public static string DecimalPlaces(float _value)
	{
		double hundredths = System.Math.Floor(System.Math.Round(System.Math.Abs((double)_value) * 100.0, 3));
		int decimalPlaces = (int)(hundredths % 100.0);
		return decimalPlaces.ToString("00", CultureInfo.InvariantCulture);
	}

	#endregion
}

using UnityEngine;

/// <summary>
/// 汎用関数
/// </summary>
public static partial class UtilFunc
{
	/// <summary>
	/// A number of any type (int, long, float, double or its text) as a long; 0 for anything else.
	/// Fractions are cut off.
	/// </summary>
	public static long ToLong(object value)
	{
		if (value is int) return (int)value;
		if (value is long) return (long)value;
		if (value is float) return (long)(float)value;
		if (value is double) return (long)(double)value;
		string text = value as string;
		long result;
		if (text != null && long.TryParse(text, out result))
		{
			return result;
		}
		return 0;
	}

	public static long ClampLong(long value, long min, long max)
	{
		if (value < min) return min;
		if (value > max) return max;
		return value;
	}

	/// <summary>
	/// Reads a number written as text: into intValue (isInt) when it fits an int, else into
	/// longValue. False when the text is not a whole number.
	/// </summary>
	public static bool getStringToIntOrLong(string text, out int intValue, out long longValue, out bool isInt)
	{
		isInt = int.TryParse(text, out intValue);
		if (isInt)
		{
			longValue = intValue;
			return true;
		}
		return long.TryParse(text, out longValue);
	}
}

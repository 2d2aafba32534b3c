using UnityEngine;

public static class MathHelper
{
	/// <summary>
	/// Wraps value into [min, max): with min 0 and max 10, 11 gives 1 and -1 gives 9. An empty range
	/// gives min.
	/// </summary>
	public static float Wrap(float value, float min, float max)
	{
		float range = max - min;
		if (range <= 0)
		{
			return min;
		}

		float offset = (value - min) % range;
		if (offset < 0)
		{
			offset += range;
		}
		return min + offset;
	}

	public static int Wrap(int value, int min, int max)
	{
		int range = max - min;
		if (range <= 0)
		{
			return min;
		}

		int offset = (value - min) % range;
		if (offset < 0)
		{
			offset += range;
		}
		return min + offset;
	}

	/// <summary>
	/// Moves from a toward b by t of the way, going the short way round the range.
	/// </summary>
	public static float WrapLerp(float a, float b, float min, float max, float t)
	{
		return Wrap(a + GetWrapDelta(a, b, min, max) * Mathf.Clamp01(t), min, max);
	}

	/// <summary>
	/// Distance between a and b the short way round the range: in [0, 10), 1 and 9 are 2 apart.
	/// </summary>
	public static float GetWrapDistance(float a, float b, float min, float max)
	{
		return Mathf.Abs(GetWrapDelta(a, b, min, max));
	}

	static float GetWrapDelta(float a, float b, float min, float max)
	{
		float halfRange = (max - min) / 2;
		return Wrap(b - a, -halfRange, halfRange);
	}
}

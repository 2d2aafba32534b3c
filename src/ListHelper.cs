using System.Collections.Generic;
using UnityEngine;

public static class ListHelper
{
	/// <summary>
	/// Shuffles in place (Fisher-Yates) with the engine's random numbers.
	/// </summary>
	public static void Shuffle<T>(IList<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T item = list[i];
			list[i] = list[j];
			list[j] = item;
		}
	}
}

/*
 * Picks distinct random indexes in [0, arrayLength) by drawing from a pool and removing each pick,
 * so no index repeats. A count of zero or less returns null, and a count above arrayLength is cut
 * to arrayLength: 5 of 3 gives all three in random order.
 */
using System.Collections.Generic;
using UnityEngine;

public static class RandomHelper
{
	public static int[] GetRandomArrayIndexes(int indexesCount, int arrayLength)
	{
		if (indexesCount <= 0)
		{
			return null;
		}

		int resultIndexesCount = Mathf.Clamp(indexesCount, 0, arrayLength);

		int[] resultArray = new int[resultIndexesCount];
		List<int> availableIndexesList = new List<int>();

		for (int i = 0; i < arrayLength; ++i)
		{
			availableIndexesList.Add(i);
		}

		for (int resultArrayIndex = 0; resultArrayIndex < resultArray.Length; ++resultArrayIndex)
		{
			int randomResultArrayIndex = Random.Range(0, availableIndexesList.Count);

			resultArray[resultArrayIndex] = availableIndexesList[randomResultArrayIndex];
			availableIndexesList.RemoveAt(randomResultArrayIndex);
		}

		return resultArray;
	}
}

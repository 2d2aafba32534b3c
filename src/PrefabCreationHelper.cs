/*
 * Resizes a list of spawned components to a required count. Missing ones are instantiated from the
 * prefab and parented under the given transform, and extra ones are taken off the end of the list
 * with their game objects destroyed. An equal count leaves the list untouched.
 */
using System.Collections.Generic;
using UnityEngine;

public static class PrefabCreationHelper
{
	public static void FillElementsList<T>(T elementPrefab, List<T> elementsList, int requiredAmount, Transform elementsParent) where T : Component
	{
		if (elementsList.Count < requiredAmount)
		{
			int elementsToAddCount = requiredAmount - elementsList.Count;

			for (int i = 0; i < elementsToAddCount; ++i)
			{
				T newElement = GameObject.Instantiate(elementPrefab);
                newElement.transform.parent = elementsParent;
				elementsList.Add(newElement);
			}
		}
		else if (elementsList.Count > requiredAmount)
		{
			int elementsToRemove = elementsList.Count - requiredAmount;

			for (int i = 0; i < elementsToRemove; ++i)
			{
                Component lastElement = elementsList[elementsList.Count - 1];
                Object.Destroy(lastElement.gameObject);
				elementsList.RemoveAt(elementsList.Count - 1);
			}
		}
	}
}

using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Reuses copies of prefabs: Recycle switches a copy off and keeps it, and the next Spawn of the
/// same prefab switches it on again instead of instantiating a new one.
/// </summary>
public static class ObjectPool
{
	static Dictionary<GameObject, List<GameObject>> recycled = new Dictionary<GameObject, List<GameObject>>();
	static Dictionary<GameObject, GameObject> prefabOfInstance = new Dictionary<GameObject, GameObject>();

	public static T Spawn<T>(T prefab) where T : Component
	{
		return Spawn(prefab, prefab.transform.position);
	}

	/// <summary>
	/// Returns an active copy placed at position.
	/// </summary>
	public static T Spawn<T>(T prefab, Vector3 position) where T : Component
	{
		GameObject instance = null;
		List<GameObject> copies;

		if (recycled.TryGetValue(prefab.gameObject, out copies))
		{
			// Copies destroyed along with their scene are dropped.
			copies.RemoveAll(copy => copy == null);
			if (copies.Count > 0)
			{
				instance = copies[copies.Count - 1];
				copies.RemoveAt(copies.Count - 1);
			}
		}

		if (instance == null)
		{
			instance = Object.Instantiate(prefab, position, prefab.transform.rotation).gameObject;
			prefabOfInstance[instance] = prefab.gameObject;
		}

		instance.transform.position = position;
		instance.SetActive(true);
		return instance.GetComponent<T>();
	}

	/// <summary>
	/// An object that did not come from Spawn is destroyed instead.
	/// </summary>
	public static void Recycle(GameObject instance)
	{
		GameObject prefab;
		if (!prefabOfInstance.TryGetValue(instance, out prefab))
		{
			Object.Destroy(instance);
			return;
		}

		instance.SetActive(false);
		if (!recycled.ContainsKey(prefab))
		{
			recycled[prefab] = new List<GameObject>();
		}
		if (!recycled[prefab].Contains(instance))
		{
			recycled[prefab].Add(instance);
		}
	}
}

/*
 * Tests whether a ray cast from the camera through a screen point hits the given collider at any
 * distance.
 */
using UnityEngine;

public static class ScreenInputHelper
{
	public static bool IsScreenPointHitCollider(Vector3 screenPoint, Collider collider, Camera renderCamera)
	{
		RaycastHit hit;
		Ray ray = renderCamera.ScreenPointToRay(screenPoint);

		return collider.Raycast(ray, out hit, Mathf.Infinity);
	}
}

using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TransformUtility
{
	// Sine-based approach came from: http://answers.unity3d.com/answers/1205615/view.html
	public static IEnumerator SineMoveTowards(Transform target, Vector3 to, float duration, float period, float amplitude, bool local = true)
	{
		// Advances x linearly by the distance to `to` over duration while y follows a sine offset.
		// Period 1 is one half-wave, so y is back at the start height at the end. Example:
		// amplitude 2 peaks 2 units up halfway.
		float elapsed = 0;
		Vector3 from = local ? target.localPosition : target.position;
		float distance = Vector3.Distance(from, to);

		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
		
			// The clamp makes the final frame land exactly at the end.
			if (elapsed > duration)
			{
				elapsed = duration;
			}
		
			float normalizedElapsed = elapsed / duration;

			Vector3 targetPosition = new Vector3();
			targetPosition.x = from.x + (distance * normalizedElapsed);
			targetPosition.y = from.y + Mathf.Sin(Mathf.PI * period * normalizedElapsed) * amplitude;
			
			if (local)
			{
				target.localPosition = targetPosition;
			}
			else
			{
				target.position = targetPosition;
			}
			
			yield return null;
		}
	}
}

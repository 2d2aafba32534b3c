using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public static class TransformUtility
{
	// Sine-based approach came from: http://answers.unity3d.com/answers/1205615/view.html
	public static IEnumerator SineMoveTowards(Transform target, Vector3 to, float duration, float period, float amplitude, bool local = true)
	{
		// Moves in a straight line to `to` over duration while y follows a sine offset on top.
		// Period 1 is one half-wave, so y is back on the line at the end. Example:
		// amplitude 2 peaks 2 units above the line halfway.
		float elapsed = 0;
		Vector3 from = local ? target.localPosition : target.position;

		while (elapsed < duration)
		{
			elapsed += Time.deltaTime;
		
			// The clamp makes the final frame land exactly at the end.
			if (elapsed > duration)
			{
				elapsed = duration;
			}
		
			float normalizedElapsed = elapsed / duration;

			Vector3 targetPosition = Vector3.Lerp(from, to, normalizedElapsed);
			targetPosition.y += Mathf.Sin(Mathf.PI * period * normalizedElapsed) * amplitude;
			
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

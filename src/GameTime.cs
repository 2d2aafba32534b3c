/*
 * Caps the frame delta at 1/30 s to prevent oversized steps.
 */
using UnityEngine;

public sealed class GameTime
{
	public const float MaxDeltaTime = 1.0f / 30.0f;
	
	public static float deltaTime
	{
		get
		{
			return Mathf.Min(Time.deltaTime, MaxDeltaTime);
		}
	}
}

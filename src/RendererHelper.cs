/*
 * Coroutine that crossfades a renderer's material toward another texture through the shader's
 * _Blend and _Texture2 properties. It then makes the target the main texture and resets _Blend to
 * 0, so the material shows the target without blending.
 */
using System.Collections;
using UnityEngine;

public static class RendererHelper
{
	public static IEnumerator Crossfade(Renderer renderer, Texture targetTexture, float duration)
	{
		if (!renderer.material.HasProperty("_Blend"))
		{
			Debug.LogError("Crossfade function requires shader which has the _Blend property.");

			yield break;
		}

		renderer.material.SetTexture("_Texture2", targetTexture);

		float time = 0;

		while (time < duration)
		{
			time += Time.deltaTime;

			// The clamp makes the last step write a blend of exactly 1.
			if (time >= duration)
			{
				time = duration;
			}

			renderer.material.SetFloat("_Blend", time / duration);

			yield return null;
		}

        Texture mainTexture = renderer.material.mainTexture;

		renderer.material.SetTexture("_MainTex", targetTexture);
		renderer.material.SetTexture("_Texture2", mainTexture);

		renderer.material.SetFloat("_Blend", 0);

		yield return null;
	}
}

/*
 * Coroutine that reports through completionHandler, exactly once, whether a request to the URL
 * finishes without error within the timeout. With no reachability it fails at once, and a request
 * still running after timeout seconds of Time.time is disposed and fails.
 */
using System;
using System.Collections;
using UnityEngine;

public static class WebUtility
{
	public const string TestUrl = "http://www.google.com";
	public const float DefaultConnectionCheckTimeout = 10.0f;

	public static IEnumerator CheckInternetConnection(System.Action<bool> completionHandler, string url = TestUrl, float timeout = DefaultConnectionCheckTimeout)
	{
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			completionHandler(false);

			yield break;
		}

		float timeStart = Time.time;
		WWW www = new WWW(url);

		while (!www.isDone)
		{
			if (Time.time - timeStart > timeout)
			{
				www.Dispose();
				completionHandler(false);

				yield break;
			}

			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			completionHandler(false);
		}
		else
		{
			completionHandler(true);
		}

		www.Dispose();
	}
}

/*
 * Runs one WWW request at a time to a fixed URL and reports its outcome. Start sends a GET, or a
 * POST when form data is given, polls each frame until done, and parses the body with
 * WebResponse.Parse. Results go first to the handlers passed to that call and then to the events.
 * Stop disposes the request and clears it, which ends a running Start without any callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WebRequestHandler
{
	public event Action<string> RequestFailedEvent;
	public event Action<string> RequestSucceededEvent;

	public bool allowInvalidResponse = false;

	#region Construction
	
	public WebRequestHandler(string url)
	{
		this.url = url;
	}
	
	public WebRequestHandler(string url, bool allowInvalidResponse) : this(url)
	{
		this.allowInvalidResponse = allowInvalidResponse;
	}

	#endregion

	#region Public

	public string url
	{
		get;
		private set;
	}

	public IEnumerator Start(WWWForm postData, Action<string> requestSucceededHandler = null, Action<string> requestFailedHandler = null)
	{
		// A Start made while a request is running ends at once and calls nothing.
		if (IsProcessing())
		{
			yield break;
		}

		if (postData != null)
		{
			www = new WWW(url, postData);
		}
		else
		{
			www = new WWW(url);
		}

		while (true)
		{
			// Stop clears www between frames, so the coroutine exits without any callback.
			if (www == null)
			{
				yield break;
			}

			if (www.isDone)
			{
				break;
			}

			yield return null;
		}

		if (!string.IsNullOrEmpty(www.error))
		{
			if (requestFailedHandler != null)
			{
				requestFailedHandler(www.error);
			}

			OnRequestFailed(www.error);
		}
		else
		{
			WebResponse response = WebResponse.Parse(www.text, allowInvalidResponse);

			if (!response.success)
			{
				if (requestFailedHandler != null)
				{
					requestFailedHandler(response.data);
				}

				OnRequestFailed(response.data);
			}
			else
			{
				if (requestSucceededHandler != null)
				{
					requestSucceededHandler(response.data);
				}

				OnRequestSucceeded(response.data);
			}
		}

		// Clearing the request lets IsProcessing return false and a later Start run.
		www.Dispose();
		www = null;
	}

	public void Stop()
	{
		if (www == null)
		{
			return;
		}

		www.Dispose();
		www = null;
	}

	public bool IsProcessing()
	{
		return (www != null && !www.isDone);
	}

	public float GetDownloadProgress()
	{
		if (!IsProcessing() || www == null)
		{
			return 0;
		}

		return www.progress;
	}

	public float GetUploadProgress()
	{
		if (!IsProcessing() || www == null)
		{
			return 0;
		}

		return www.uploadProgress;
	}

	#endregion

	#region Private

	private void OnRequestFailed(string data)
	{
		if (RequestFailedEvent != null)
		{
			RequestFailedEvent(data);
		}
	}

	private void OnRequestSucceeded(string data)
	{
		if (RequestSucceededEvent != null)
		{
			RequestSucceededEvent(data);
		}
	}

	#endregion

	#region Variables
	
	private WWW www;
	
	#endregion
}


// Standard WWW response
public class WebResponse
{
	#region Construction

	public WebResponse()
	{

	}

	public WebResponse(bool success, string data)
	{
		this.success = success;
		this.data = data;
	}

	#endregion

	#region Public

	public bool success
	{
		get; private set;
	}

	public string data
	{
		get; private set;
	}

	/// <summary>
	/// Expects a JSON object with both success and data keys. Otherwise the raw text counts as
	/// success when invalid responses are allowed, and as a failure with "Invalid data" when they
	/// are not.
	/// </summary>
	public static WebResponse Parse(string outputText, bool allowInvalidResponse)
	{
        var webResult = MiniJSON.Json.Deserialize(outputText) as Dictionary<string, object>;

        if (webResult == null || !webResult.ContainsKey("success") || !webResult.ContainsKey("data"))
		{
			if (allowInvalidResponse)
			{
				return new WebResponse(true, outputText);
			}
			else
			{
				return new WebResponse(false, "Invalid data");
			}
		}

		bool success = webResult.ContainsKey("success") ? Convert.ToBoolean(webResult["success"]) : false;
		// data is re-serialized to JSON, so a string value ok comes back quoted as "ok".
		string data = webResult.ContainsKey("data") ? MiniJSON.Json.Serialize(webResult["data"]) : null;

		return new WebResponse(success, data);
	}

	#endregion
}

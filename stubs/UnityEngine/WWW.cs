// Stand-in for the game engine's web requests (UnityEngine.WWW, WWWForm): real HTTP through the
// framework's HttpClient, GET or a POST of the form's fields, finished in the background while the
// frames run; progress counts the body's bytes as they arrive.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}

	public class WWW : IDisposable
	{
		static readonly HttpClient client = new HttpClient();

		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly Task request;
		volatile bool sent;
		volatile float received;
		string body = "", failure;
		Dictionary<string, string> headers;

		public WWW(string url) : this(url, null) { }

		public WWW(string url, WWWForm form)
		{
			this.url = url;
			request = Run(form);
		}

		async Task Run(WWWForm form)
		{
			try
			{
				var message = new HttpRequestMessage(form != null ? HttpMethod.Post : HttpMethod.Get, url);
				if (form != null) message.Content = new FormUrlEncodedContent(form.fields);
				using var response = await client.SendAsync(message, HttpCompletionOption.ResponseHeadersRead, cancel.Token);
				sent = true;
				headers = response.Headers.Concat(response.Content.Headers)
					.ToDictionary(h => h.Key.ToUpperInvariant(), h => string.Join(", ", h.Value));
				// The body is read in pieces so progress can count the bytes against Content-Length.
				using var stream = await response.Content.ReadAsStreamAsync(cancel.Token);
				long? length = response.Content.Headers.ContentLength;
				var data = new MemoryStream();
				var buffer = new byte[8192];
				for (int n; (n = await stream.ReadAsync(buffer, cancel.Token)) > 0;)
				{
					data.Write(buffer, 0, n);
					if (length > 0) received = (float)data.Length / length.Value;
				}
				body = Encoding.UTF8.GetString(data.ToArray());
				if (!response.IsSuccessStatusCode) failure = (int)response.StatusCode + " " + response.ReasonPhrase;
			}
			catch (Exception e)
			{
				failure = e.InnerException?.Message ?? e.Message;
			}
		}

		public string url { get; }
		public bool isDone => request.IsCompleted;
		public string text => isDone ? body : "";
		public string error => isDone ? failure : null;
		/// <summary>Header names in upper case, as the engine gives them.</summary>
		public Dictionary<string, string> responseHeaders => isDone && headers != null ? headers : new Dictionary<string, string>();
		public float progress => isDone ? 1 : received;
		public float uploadProgress => sent || isDone ? 1 : 0;

		public void Dispose() => cancel.Cancel();

		/// <summary>Escapes for a URL, with '+' for a space.</summary>
		public static string EscapeURL(string s) => System.Web.HttpUtility.UrlEncode(s);
	}
}

/*
 * Runs WebRequestHandler, WebUtility and the WWW helpers against an HttpListener on a loopback
 * port, which this class starts for each test and closes in Dispose. Answer serves paths chosen to
 * produce each case: JSON success or failure, plain text, a slow reply, a body sent in two halves,
 * and a dated header. Run pumps Engine.Step while the listener answers on pool threads, so the
 * coroutines advance as a frame loop would drive them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class WebTests : EngineTest, IDisposable
{
	/// <summary>
	/// An empty component whose only job is to host the coroutines under test.
	/// </summary>
	class Runner : MonoBehaviour { }

	readonly HttpListener server = new HttpListener();
	readonly string root, unreachable;
	readonly Runner runner;
	/// <summary>
	/// Counts requests answered, updated with Interlocked because Answer runs on pool threads.
	/// </summary>
	int hits;

	/// <summary>
	/// Binding to port 0 lets the system choose a free port, which is released at once, so
	/// unreachable names a port nothing listens on.
	/// </summary>
	static int FreePort()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		return port;
	}

	public WebTests()
	{
		runner = new GameObject("Runner").AddComponent<Runner>();
		root = $"http://127.0.0.1:{FreePort()}/";
		unreachable = $"http://127.0.0.1:{FreePort()}/";
		server.Prefixes.Add(root);
		server.Start();
		// Each request is answered on its own task, so a slow reply does not hold up accepting the
		// next one.
		Task.Run(async () =>
		{
			while (true)
			{
				var context = await server.GetContextAsync();
				_ = Task.Run(() => Answer(context));
			}
		});
	}

	async Task Answer(HttpListenerContext context)
	{
		Interlocked.Increment(ref hits);
		string path = context.Request.Url.AbsolutePath, body = new StreamReader(context.Request.InputStream).ReadToEnd();
		// Holds /slow for 300 ms, which is longer than the 0.05 s timeout given to
		// CheckInternetConnection.
		if (path == "/slow") Thread.Sleep(300);
		if (path == "/parts")
		{
			// Declares 8 bytes but sends only 4 and then pauses 400 ms, so the client sees half
			// the body (progress 0.5) before "efgh" completes it.
			context.Response.ContentLength64 = 8;
			context.Response.OutputStream.Write(Encoding.UTF8.GetBytes("abcd"));
			context.Response.OutputStream.Flush();
			await Task.Delay(400);
		}
		if (path == "/dated") context.Response.AddHeader("Last-Modified", "Tue, 15 Nov 1994 08:12:31 GMT");
		// The default reply echoes the method and request body inside a success envelope. /denied
		// fails with data "denied", and /text returns a body that is not JSON.
		string reply = path == "/denied" ? "{\"success\":false,\"data\":\"denied\"}"
			: path == "/text" ? "plain text"
			: path == "/parts" ? "efgh"
			: "{\"success\":true,\"data\":{\"method\":\"" + context.Request.HttpMethod + "\",\"body\":\"" + body + "\"}}";
		var bytes = Encoding.UTF8.GetBytes(reply);
		context.Response.OutputStream.Write(bytes, 0, bytes.Length);
		context.Response.Close();
	}

	public void Dispose() => server.Close();

	void Run(IEnumerator routine, Func<bool> done)
	{
		runner.StartCoroutine(routine);
		// Stops when done returns true or after 2000 steps of about 2 ms sleep each, so a request
		// that never finishes cannot hang the test.
		for (int i = 0; i < 2000 && !done(); i++)
		{
			Engine.Step();
			Thread.Sleep(2);
		}
	}

	List<string> Calls(WebRequestHandler handler, WWWForm form = null)
	{
		var calls = new List<string>();
		handler.RequestSucceededEvent += data => calls.Add("succeeded event " + data);
		handler.RequestFailedEvent += data => calls.Add("failed event " + data);
		// Two entries are expected: one from the callback passed to Start and one from the
		// matching event.
		Run(handler.Start(form, data => calls.Add("succeeded " + data), data => calls.Add("failed " + data)), () => calls.Count == 2);
		return calls;
	}

	[Fact]
	public void RequestsGetAndPostThenCallTheHandlerBeforeTheEvent()
	{
		string got = "{\"method\":\"GET\",\"body\":\"\"}", posted = "{\"method\":\"POST\",\"body\":\"name=ada&level=3\"}";
		// Handlers receive only the data field, serialized, and the callback runs before the
		// event.
		Assert.Equal(new[] { "succeeded " + got, "succeeded event " + got }, Calls(new WebRequestHandler(root + "get")));
		var form = new WWWForm();
		form.AddField("name", "ada");
		form.AddField("level", 3);
		Assert.Equal(new[] { "succeeded " + posted, "succeeded event " + posted }, Calls(new WebRequestHandler(root + "post"), form));
	}

	[Fact]
	public void FailuresInvalidBodiesAndTransportErrorsGoToTheFailedHandler()
	{
		Assert.Equal(new[] { "failed \"denied\"", "failed event \"denied\"" }, Calls(new WebRequestHandler(root + "denied")));
		Assert.Equal(new[] { "failed Invalid data", "failed event Invalid data" }, Calls(new WebRequestHandler(root + "text")));
		// The true argument returns the raw body and skips the check for a JSON envelope.
		Assert.Equal(new[] { "succeeded plain text", "succeeded event plain text" }, Calls(new WebRequestHandler(root + "text", true)));
		var calls = Calls(new WebRequestHandler(unreachable));
		Assert.Equal(2, calls.Count);
		Assert.Matches("^failed .+", calls[0]);
		Assert.Equal(calls[0].Replace("failed ", "failed event "), calls[1]);
	}

	[Fact]
	public void OneRequestRunsAtATimeAndStopDropsIt()
	{
		var handler = new WebRequestHandler(root + "slow");
		var calls = new List<string>();
		runner.StartCoroutine(handler.Start(null, calls.Add, calls.Add));
		Assert.True(handler.IsProcessing());
		// A Start made while a request is still processing sends nothing and never calls back,
		// giving one hit and one call in total.
		Run(handler.Start(null, calls.Add, calls.Add), () => calls.Count > 0);
		Assert.Equal(1, hits);
		Assert.Single(calls);
		Assert.False(handler.IsProcessing());
		runner.StartCoroutine(handler.Start(null, calls.Add, calls.Add));
		// Stop ends processing at once, and the dropped request never calls back.
		handler.Stop();
		Assert.False(handler.IsProcessing());
		for (int i = 0; i < 100; i++, Thread.Sleep(4)) Engine.Step();
		Assert.Single(calls);
	}

	[Fact]
	public void DownloadProgressCountsTheBytesReceived()
	{
		var handler = new WebRequestHandler(root + "parts", true);
		var calls = new List<string>();
		var seen = new List<float>();
		Run(handler.Start(null, calls.Add, calls.Add), () => { seen.Add(handler.GetDownloadProgress()); return calls.Count == 1; });
		// 0.5 is 4 of the 8 declared bytes, seen while the server pauses.
		Assert.Contains(0.5f, seen);
		Assert.Equal(new[] { "abcdefgh" }, calls);
	}

	[Fact]
	public void ConnectionCheckReportsSuccessErrorAndTimeout()
	{
		var results = new List<bool>();
		Run(WebUtility.CheckInternetConnection(results.Add, root + "get"), () => results.Count == 1);
		Run(WebUtility.CheckInternetConnection(results.Add, unreachable), () => results.Count == 2);
		Run(WebUtility.CheckInternetConnection(results.Add, root + "slow", 0.05f), () => results.Count == 3);
		Assert.Equal(new[] { true, false, false }, results);
	}

	[Fact]
	public void LastModifiedHeaderIsReadAndUrlsEscaped()
	{
		WWW dated = new WWW(root + "dated"), plain = new WWW(root + "get");
		// WWW completes here without any Engine.Step calls, and the wait is capped at 5 seconds.
		SpinWait.SpinUntil(() => dated.isDone && plain.isDone, 5000);
		// The header is compared in UTC, and a response without the header gives null.
		Assert.Equal(new DateTime(1994, 11, 15, 8, 12, 31), dated.GetLastModifiedDateTime()?.ToUniversalTime());
		Assert.Null(plain.GetLastModifiedDateTime());
		Assert.Equal("a%20b%26c", WWWHelper.EscapeURL("a b&c"));
	}
}

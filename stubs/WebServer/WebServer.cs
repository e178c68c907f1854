// Stand-in for the game's web servers (the feedback and contest forms under *.example): an HTTP server on
// 127.0.0.1 that takes any request, keeps the form fields it received in memory and, one JSON line each, in a
// file, and answers "OK".
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Text.Json;
using System.Threading;

public sealed class WebServer : IDisposable
{
	private readonly HttpListener m_listener = new HttpListener();
	private readonly string m_logFile;
	private readonly Thread m_thread;

	// Each request: its path and its form fields.
	public readonly List<KeyValuePair<string, Dictionary<string, string>>> Received = new List<KeyValuePair<string, Dictionary<string, string>>>();

	public string Url { get; private set; }

	public WebServer(int port, string logFile)
	{
		Url = "http://127.0.0.1:" + port;
		m_logFile = logFile;
		m_listener.Prefixes.Add(Url + "/");
		m_listener.Start();
		m_thread = new Thread(Serve) { IsBackground = true };
		m_thread.Start();
	}

	private void Serve()
	{
		while (m_listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = m_listener.GetContext();
			}
			catch (HttpListenerException)
			{
				return;
			}
			catch (ObjectDisposedException)
			{
				return;
			}
			string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
			Dictionary<string, string> fields = new Dictionary<string, string>();
			foreach (string pair in body.Split('&', StringSplitOptions.RemoveEmptyEntries))
			{
				string[] parts = pair.Split('=', 2);
				fields[WebUtility.UrlDecode(parts[0])] = parts.Length > 1 ? WebUtility.UrlDecode(parts[1]) : "";
			}
			lock (Received)
			{
				Received.Add(new KeyValuePair<string, Dictionary<string, string>>(context.Request.Url.AbsolutePath, fields));
				if (m_logFile != null)
				{
					File.AppendAllText(m_logFile, JsonSerializer.Serialize(new { path = context.Request.Url.AbsolutePath, fields }) + "\n");
				}
			}
			byte[] answer = Encoding.UTF8.GetBytes("OK");
			context.Response.OutputStream.Write(answer, 0, answer.Length);
			context.Response.Close();
		}
	}

	public void Dispose()
	{
		m_listener.Close();
	}

	// dotnet run --project stubs/WebServer [port] [file]: serves until stopped.
	public static void Main(string[] args)
	{
		int port = args.Length > 0 ? int.Parse(args[0]) : 8765;
		string logFile = args.Length > 1 ? args[1] : "webserver-received.jsonl";
		using (WebServer server = new WebServer(port, Path.GetFullPath(logFile)))
		{
			Console.WriteLine("Serving " + server.Url + ", keeping what it receives in " + Path.GetFullPath(logFile));
			Thread.Sleep(Timeout.Infinite);
		}
	}
}

// Stand-in for UnityEngine.WWW: a real HTTP GET or form POST (or a file:// read) run in the background; a coroutine
// that yields it resumes once it is done. UNITY_STANDIN_HTTP (e.g. http://127.0.0.1:8765) replaces the scheme, host
// and port of every http/https address.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : YieldInstruction
	{
		private const string HTTP_VARIABLE = "UNITY_STANDIN_HTTP";
		private const string FORM_TYPE = "application/x-www-form-urlencoded";

		private static readonly HttpClient sm_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
		private static readonly List<WWW> sm_pending = new List<WWW>();

		private string m_url;
		private byte[] m_bytes = new byte[0];
		private string m_error;
		private volatile bool m_done;

		public WWW(string url) : this(url, (byte[])null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form == null ? null : form.data)
		{
		}

		private WWW(string url, byte[] postData)
		{
			m_url = url;
			lock (sm_pending)
			{
				sm_pending.Add(this);
			}
			Task.Run(() => Fetch(postData));
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return m_done; }
		}

		// Null on success.
		public string error
		{
			get { return m_done ? m_error : null; }
		}

		public string text
		{
			get { return m_done ? Encoding.UTF8.GetString(m_bytes).TrimStart('\uFEFF') : ""; }
		}

		internal override bool KeepWaiting()
		{
			return !m_done;
		}

		// Host side: blocks until every request started since the last Reset is done; false on timeout.
		public static bool WaitPending(int millisecondsTimeout)
		{
			DateTime end = DateTime.UtcNow.AddMilliseconds(millisecondsTimeout);
			lock (sm_pending)
			{
				while (sm_pending.Count > 0)
				{
					int left = (int)(end - DateTime.UtcNow).TotalMilliseconds;
					if (left <= 0)
					{
						return false;
					}
					Monitor.Wait(sm_pending, left);
				}
			}
			return true;
		}

		// The address a request goes to: http/https addresses go to UNITY_STANDIN_HTTP when it is set.
		internal static string Redirect(string url)
		{
			string target = Environment.GetEnvironmentVariable(HTTP_VARIABLE);
			Uri uri;
			if (string.IsNullOrEmpty(target) || !Uri.TryCreate(url, UriKind.Absolute, out uri) || (uri.Scheme != Uri.UriSchemeHttp && uri.Scheme != Uri.UriSchemeHttps))
			{
				return url;
			}
			return target.TrimEnd('/') + uri.PathAndQuery;
		}

		private async Task Fetch(byte[] postData)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(Redirect(m_url), UriKind.Absolute, out uri))
				{
					m_error = "Malformed URL: " + m_url;
				}
				else if (uri.IsFile)
				{
					ReadFile(uri.LocalPath);
				}
				else if (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
				{
					await Request(uri, postData);
				}
				else
				{
					m_error = "Unsupported protocol: " + uri.Scheme;
				}
			}
			catch (Exception e)
			{
				m_error = e.GetBaseException().Message;
			}
			m_done = true;
			lock (sm_pending)
			{
				sm_pending.Remove(this);
				Monitor.PulseAll(sm_pending);
			}
		}

		private void ReadFile(string path)
		{
			if (!File.Exists(path))
			{
				m_error = "Couldn't open file " + path;
				return;
			}
			m_bytes = File.ReadAllBytes(path);
		}

		private async Task Request(Uri uri, byte[] postData)
		{
			HttpResponseMessage response;
			if (postData == null)
			{
				response = await sm_client.GetAsync(uri);
			}
			else
			{
				ByteArrayContent content = new ByteArrayContent(postData);
				content.Headers.ContentType = new MediaTypeHeaderValue(FORM_TYPE);
				response = await sm_client.PostAsync(uri, content);
			}
			using (response)
			{
				m_bytes = await response.Content.ReadAsByteArrayAsync();
				if (!response.IsSuccessStatusCode)
				{
					m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
		}

		internal static void Reset()
		{
			lock (sm_pending)
			{
				sm_pending.Clear();
				Monitor.PulseAll(sm_pending);
			}
		}
	}
}

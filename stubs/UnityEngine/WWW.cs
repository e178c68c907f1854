// Stand-in for UnityEngine.WWW: a real HTTP GET or form POST (or a file:// read) run in the background; a coroutine
// that yields it resumes once it is done. UNITY_STANDIN_HTTP (e.g. http://127.0.0.1:8765) replaces the scheme, host
// and port of every http/https address.
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public sealed class WWW : YieldInstruction
	{
		private const string HTTP_VARIABLE = "UNITY_STANDIN_HTTP";

		private static readonly HttpClient sm_client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };

		private byte[] m_bytes = new byte[0];
		private string m_error;
		private volatile bool m_done;

		public WWW(string url) : this(url, (byte[])null)
		{
		}

		public WWW(string url, WWWForm form) : this(url, form.data)
		{
		}

		private WWW(string url, byte[] postData)
		{
			Task.Run(() => Fetch(url, postData));
		}

		// Null on success.
		public string error
		{
			get { return m_done ? m_error : null; }
		}

		public string text
		{
			get { return m_done ? Encoding.UTF8.GetString(m_bytes) : ""; }
		}

		internal override bool KeepWaiting()
		{
			return !m_done;
		}

		private async Task Fetch(string url, byte[] postData)
		{
			try
			{
				Uri uri = new Uri(url);
				string target = Environment.GetEnvironmentVariable(HTTP_VARIABLE);
				if (uri.IsFile)
				{
					m_bytes = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					if (!string.IsNullOrEmpty(target))
					{
						uri = new Uri(target.TrimEnd('/') + uri.PathAndQuery);
					}
					await Request(uri, postData);
				}
			}
			catch (Exception e)
			{
				m_error = e.GetBaseException().Message;
			}
			m_done = true;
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
				content.Headers.ContentType = new MediaTypeHeaderValue("application/x-www-form-urlencoded");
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
	}
}

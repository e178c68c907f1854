// Stand-in for UnityEngine.WWWForm: form fields that WWW posts as application/x-www-form-urlencoded.
using System;
using System.Collections.Generic;
using System.Text;

namespace UnityEngine
{
	public sealed class WWWForm
	{
		private List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		/// <summary>
		/// Internal here, unlike Unity, where WWWForm.data is public.
		/// </summary>
		internal byte[] data
		{
			get
			{
				StringBuilder body = new StringBuilder();
				foreach (KeyValuePair<string, string> pair in m_fields)
				{
					if (body.Length > 0)
					{
						body.Append('&');
					}
					body.Append(Uri.EscapeDataString(pair.Key)).Append('=').Append(Uri.EscapeDataString(pair.Value));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}
	}
}

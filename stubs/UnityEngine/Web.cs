// Stand-in for UnityEngine's WWW, WWWForm and UnityWebRequest: real HTTP, done synchronously when the request starts (3 s time-out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using UnityEngine.Networking;

namespace UnityEngine
{
	public class WWW
	{
		public string text, error;
		public bool isDone = true;

		public WWW(string url) { (text, error, _) = Fetch(HttpMethod.Get, url, null); }

		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(3) };

		internal static (string text, string error, long code) Fetch(HttpMethod method, string url, WWWForm form)
		{
			try
			{
				var req = new HttpRequestMessage(method, url);
				if (form != null) req.Content = new FormUrlEncodedContent(form.fields);
				using var resp = client.Send(req);
				var body = new StreamReader(resp.Content.ReadAsStream()).ReadToEnd();
				int code = (int)resp.StatusCode;
				return (body, code >= 200 && code < 300 ? null : code + " " + resp.ReasonPhrase, code);
			}
			catch (System.Threading.Tasks.TaskCanceledException) { return ("", "Request timeout", 0); }
			catch (Exception) { return ("", "Cannot connect to destination host", 0); }
		}
	}

	public class WWWForm
	{
		internal List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value));
		public void AddField(string fieldName, int i) => AddField(fieldName, i.ToString());
	}
}

namespace UnityEngine.Networking
{
	/// <summary>
	/// Unlike Unity, where DownloadHandler.text is a read-only property, here text is a plain field
	/// that Send writes.
	/// </summary>
	public class DownloadHandler { public string text = ""; }

	public class UnityWebRequest
	{
		string url;
		WWWForm form;
		public string error;
		public DownloadHandler downloadHandler = new DownloadHandler();
		public bool isDone;
		public long responseCode;

		/// <summary>
		/// Unity's Post also attaches upload and download handlers; this stub only stores url and
		/// form until Send.
		/// </summary>
		public static UnityWebRequest Post(string url, WWWForm form) => new UnityWebRequest { url = url, form = form };

		public AsyncOperation Send()
		{
			(downloadHandler.text, error, responseCode) = WWW.Fetch(HttpMethod.Post, url, form);
			isDone = true;
			return new AsyncOperation { isDone = true };
		}
	}
}

namespace UnityEngine.UI
{
	class Placeholder { }
}

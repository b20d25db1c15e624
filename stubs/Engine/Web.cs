// Stand-in for Unity's WWW and WWWForm: real HTTP in the background (the system's http_proxy setting is used),
// with Unity's error wording. Unity can't be had here.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWWForm
	{
		internal readonly List<KeyValuePair<string, string>> Fields = new List<KeyValuePair<string, string>>();
		public void AddField(string fieldName, string value) { Fields.Add(new KeyValuePair<string, string>(fieldName, value)); }
		public void AddField(string fieldName, int i) { AddField(fieldName, i.ToString()); }
	}

	public class WWW
	{
		readonly Task _Request;
		public string text { get; private set; } = string.Empty;
		public string error { get; private set; }
		public bool isDone { get { return _Request.IsCompleted; } }

		public WWW(string url) : this(url, null) { }
		public WWW(string url, WWWForm form)
		{
			_Request = Task.Run(async () =>
			{
				try
				{
					// Requests give up after ten seconds here; Unity's WWW sets no such timeout.
					using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
					var response = form == null ? await client.GetAsync(url) : await client.PostAsync(url, new FormUrlEncodedContent(form.Fields));
					text = await response.Content.ReadAsStringAsync();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
				catch (Exception e)
				{
					var socket = e.InnerException as SocketException;
					error = socket != null && (socket.SocketErrorCode == SocketError.HostNotFound || socket.SocketErrorCode == SocketError.TryAgain || socket.SocketErrorCode == SocketError.NoData)
						? "Cannot resolve destination host" : socket != null ? "Cannot connect to destination host" : e.Message;
				}
			});
		}

		internal void WaitUntilDone() { _Request.Wait(); }
	}
}

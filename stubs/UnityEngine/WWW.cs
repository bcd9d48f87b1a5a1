// Engine stand-in: WWW (a real HTTP GET on a background thread, through the http_proxy setting if any).
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;

namespace UnityEngine
{
	public class WWW
	{
		readonly Thread thread;
		string result, failure;

		public string url { get; private set; }
		// Frames here run faster than real time, so asking waits for the request to end: a reply comes on the frame
		// it is first looked for, whatever the machine's speed.
		public bool isDone { get { thread.Join(); return true; } }
		public string error { get { return isDone ? failure : null; } }
		public string text { get { return isDone ? result ?? "" : ""; } }

		public WWW(string url)
		{
			this.url = url;
			thread = new Thread(Fetch) { IsBackground = true };
			thread.Start();
		}

		void Fetch()
		{
			try
			{
				HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
				string proxy = Environment.GetEnvironmentVariable("http_proxy") ?? Environment.GetEnvironmentVariable("HTTP_PROXY");
				string noProxy = Environment.GetEnvironmentVariable("no_proxy") ?? Environment.GetEnvironmentVariable("NO_PROXY") ?? "";
				bool direct = string.IsNullOrEmpty(proxy) || Array.IndexOf(noProxy.Split(','), request.RequestUri.Host) >= 0;
				request.Proxy = direct ? null : new WebProxy(new Uri(proxy), true);
				using (WebResponse response = request.GetResponse())
				using (StreamReader reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
				{
					result = reader.ReadToEnd();
				}
			}
			catch (Exception e)
			{
				failure = e.Message;
			}
		}
	}
}

// Stand-in for UnityEngine.WWW and WWWForm: a real HTTP request (or a file:// read) started at once on a thread of
// its own, as Unity downloads apart from the game's threads; a coroutine that yields it waits until it is done.
// Errors read as Unity's do ("couldn't connect to host", ...).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		static readonly HttpClient client = new HttpClient(new HttpClientHandler { UseProxy = false })
		{
			Timeout = TimeSpan.FromSeconds(10),
		};

		readonly string m_url;
		volatile bool done;
		byte[] m_bytes;
		string m_error;

		/// <summary>
		/// Stored only; Unity uses it as the priority of asset bundle decompression.
		/// </summary>
		public ThreadPriority threadPriority { get; set; } = ThreadPriority.Normal;

		public WWW(string url) : this(url, null)
		{
		}

		public WWW(string url, WWWForm form)
		{
			m_url = url;
			byte[] data = form == null ? null : form.data;
			new System.Threading.Thread(() => Fetch(url, data)) { IsBackground = true }.Start();
		}

		public string url
		{
			get { return m_url; }
		}

		public bool isDone
		{
			get { return done; }
		}

		public override bool keepWaiting
		{
			get { return !done; }
		}

		// Null until the request is done, and after it succeeds.
		public string error
		{
			get { return done ? m_error : null; }
		}

		public byte[] bytes
		{
			get { return done && m_bytes != null ? m_bytes : new byte[0]; }
		}

		public string text
		{
			get { return Encoding.UTF8.GetString(bytes); }
		}

		// The downloaded zip as a bundle of text assets.
		public AssetBundle assetBundle
		{
			get { return done && m_error == null ? AssetBundle.FromBytes(bytes) : null; }
		}

		public void LoadImageIntoTexture(Texture2D tex)
		{
			tex.LoadImageBytes(bytes);
		}

		public static string EscapeURL(string s)
		{
			return WebUtility.UrlEncode(s);
		}

		void Fetch(string url, byte[] form)
		{
			try
			{
				Uri uri;
				if (!Uri.TryCreate(url, UriKind.Absolute, out uri))
				{
					m_error = "<url> malformed";
				}
				else if (uri.IsFile)
				{
					m_bytes = File.ReadAllBytes(uri.LocalPath);
				}
				else
				{
					HttpRequestMessage request = new HttpRequestMessage(form == null ? HttpMethod.Get : HttpMethod.Post, uri);
					if (form != null)
					{
						request.Content = new ByteArrayContent(form);
						request.Content.Headers.TryAddWithoutValidation("Content-Type", "application/x-www-form-urlencoded");
					}
					using (HttpResponseMessage response = client.SendAsync(request).GetAwaiter().GetResult())
					{
						m_bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
						if (!response.IsSuccessStatusCode)
						{
							m_error = (int)response.StatusCode + " " + response.ReasonPhrase;
						}
					}
				}
			}
			catch (Exception e)
			{
				m_error = ErrorText(e);
			}
			finally
			{
				done = true;
			}
		}

		static string ErrorText(Exception e)
		{
			for (Exception inner = e; inner != null; inner = inner.InnerException)
			{
				SocketException socket = inner as SocketException;
				if (socket != null)
				{
					switch (socket.SocketErrorCode)
					{
						case SocketError.ConnectionRefused:
							return "couldn't connect to host";
						case SocketError.HostNotFound:
						case SocketError.NoData:
						case SocketError.TryAgain:
							return "couldn't resolve host";
					}
				}
				if (inner is TimeoutException || inner is TaskCanceledException)
				{
					return "timed out";
				}
				if (inner is FileNotFoundException || inner is DirectoryNotFoundException)
				{
					return "couldn't open file";
				}
			}
			return e.Message;
		}
	}

	public sealed class WWWForm
	{
		readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

		public void AddField(string fieldName, string value)
		{
			fields.Add(new KeyValuePair<string, string>(fieldName, value));
		}

		// The fields as a urlencoded body.
		internal byte[] data
		{
			get
			{
				StringBuilder body = new StringBuilder();
				foreach (KeyValuePair<string, string> field in fields)
				{
					if (body.Length > 0)
					{
						body.Append('&');
					}
					body.Append(WWW.EscapeURL(field.Key)).Append('=').Append(WWW.EscapeURL(field.Value));
				}
				return Encoding.UTF8.GetBytes(body.ToString());
			}
		}
	}
}

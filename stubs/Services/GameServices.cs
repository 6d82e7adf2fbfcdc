// Stand-in for the game's web services: one HTTP server on this machine. It answers its root with 200 (the connection
// checks), serves the files of the GameServices folder beside it (the more-games entries), answers any path under
// lexicon/ with a zip of the lexicon folder's text files (the asset bundle of the online word list, rules and phrase
// chat), takes the stats as a line each in services/stats of the data directory, and, as a licence server, refuses
// every product key.
using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;

public sealed class GameServices : IDisposable
{
	// The folder of the served files, copied beside the program.
	public static readonly string Folder = Path.Combine(AppContext.BaseDirectory, "Services", "GameServices");

	readonly HttpListener listener = new HttpListener();
	readonly string root;

	GameServices(Uri address)
	{
		root = address.AbsolutePath.TrimEnd('/') + "/";
		listener.Prefixes.Add(address.GetLeftPart(UriPartial.Authority) + root);
		listener.Start();
		new Thread(Serve) { IsBackground = true }.Start();
	}

	// Serves at the address unless something answers there already; then it returns null.
	public static GameServices StartIfNone(string address)
	{
		Uri uri = new Uri(address);
		using (TcpClient probe = new TcpClient())
		{
			try
			{
				probe.Connect(uri.Host, uri.Port);
				return null;
			}
			catch (SocketException)
			{
			}
		}
		try
		{
			return new GameServices(uri);
		}
		catch (HttpListenerException)
		{
			// Another start program began serving there meanwhile.
			return null;
		}
	}

	public void Dispose()
	{
		listener.Close();
	}

	void Serve()
	{
		while (listener.IsListening)
		{
			try
			{
				Answer(listener.GetContext());
			}
			catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException || e is IOException)
			{
			}
		}
	}

	void Answer(HttpListenerContext context)
	{
		HttpListenerResponse response = context.Response;
		string path = Uri.UnescapeDataString(context.Request.Url.AbsolutePath);
		path = path.Length < root.Length ? "" : path.Substring(root.Length);
		byte[] body = new byte[0];
		if (path == "register-key")
		{
			body = Encoding.UTF8.GetBytes("Key not valid.");
		}
		else if (path == "stats")
		{
			string file = Path.Combine(Engine.DataDirectory, "services", "stats");
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.AppendAllText(file, context.Request.Url.Query.TrimStart('?') + "\n");
		}
		else if (path.StartsWith("lexicon/"))
		{
			body = Bundle(Path.Combine(Folder, "lexicon"));
		}
		else if (path != "" && File.Exists(Path.Combine(Folder, path)))
		{
			body = File.ReadAllBytes(Path.Combine(Folder, path));
		}
		else if (path != "")
		{
			response.StatusCode = 404;
		}
		response.ContentLength64 = body.Length;
		response.OutputStream.Write(body, 0, body.Length);
		response.Close();
	}

	// A zip of the folder's files, each an asset named after its file.
	static byte[] Bundle(string folder)
	{
		using (MemoryStream zip = new MemoryStream())
		{
			using (ZipArchive archive = new ZipArchive(zip, ZipArchiveMode.Create))
			{
				foreach (string file in Directory.GetFiles(folder))
				{
					archive.CreateEntryFromFile(file, Path.GetFileName(file));
				}
			}
			return zip.ToArray();
		}
	}
}

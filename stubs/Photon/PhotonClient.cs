// Part of the Photon stand-in: a connection to the shared server (PhotonServer) at an address "host:port", which
// sends a request and waits for its answer, and the encoding of the values that RPCs, streams and properties carry.
// The first client that finds no server at the address serves it in its own process.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;

public class PhotonClient : IDisposable
{
	static PhotonServer served;

	readonly TcpClient tcp;
	readonly StreamReader reader;
	readonly StreamWriter writer;

	// Connects to the server at the address, serving it here when nothing answers there; null when that fails too.
	public static PhotonClient Connect(string address)
	{
		try
		{
			return new PhotonClient(address);
		}
		catch (SocketException)
		{
		}
		if (served == null)
		{
			served = PhotonServer.Start(EndPoint(address));
		}
		try
		{
			return new PhotonClient(address);
		}
		catch (SocketException)
		{
			return null;
		}
	}

	// Stops the server served here.
	internal static void StopServing()
	{
		if (served != null)
		{
			served.Stop();
			served = null;
		}
	}

	PhotonClient(string address)
	{
		tcp = new TcpClient();
		tcp.Connect(EndPoint(address));
		tcp.NoDelay = true;
		reader = new StreamReader(tcp.GetStream());
		writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
	}

	internal static IPEndPoint EndPoint(string address)
	{
		int colon = address.LastIndexOf(':');
		string host = address.Substring(0, colon);
		IPAddress ip;
		if (!IPAddress.TryParse(host, out ip))
		{
			ip = Dns.GetHostAddresses(host).First(a => a.AddressFamily == AddressFamily.InterNetwork);
		}
		return new IPEndPoint(ip, int.Parse(address.Substring(colon + 1)));
	}

	// Throws an IOException when the server has gone.
	public JsonObject Request(JsonObject request)
	{
		writer.WriteLine(request.ToJsonString());
		string line = reader.ReadLine();
		if (line == null)
		{
			throw new IOException("The server closed the connection.");
		}
		return JsonNode.Parse(line).AsObject();
	}

	public void Dispose()
	{
		tcp.Close();
	}

	// A value as [kind, data]: a string, number, bool, Vector3, Quaternion or player (by actor number).
	public static JsonNode Encode(object value)
	{
		if (value == null)
		{
			return null;
		}
		if (value is Vector3)
		{
			Vector3 v = (Vector3)value;
			return new JsonArray("v", v.x, v.y, v.z);
		}
		if (value is Quaternion)
		{
			Quaternion q = (Quaternion)value;
			return new JsonArray("q", q.x, q.y, q.z, q.w);
		}
		if (value is PhotonPlayer)
		{
			return new JsonArray("p", ((PhotonPlayer)value).ID);
		}
		if (value is string)
		{
			return new JsonArray("String", (string)value);
		}
		if (value is int)
		{
			return new JsonArray("Int32", (int)value);
		}
		if (value is float)
		{
			return new JsonArray("Single", (float)value);
		}
		if (value is bool)
		{
			return new JsonArray("Boolean", (bool)value);
		}
		throw new ArgumentException("Photon cannot send a " + value.GetType().Name);
	}

	public static object Decode(JsonNode node)
	{
		if (node == null)
		{
			return null;
		}
		JsonArray a = node.AsArray();
		switch ((string)a[0])
		{
			case "v":
				return new Vector3((float)a[1], (float)a[2], (float)a[3]);
			case "q":
				return new Quaternion((float)a[1], (float)a[2], (float)a[3], (float)a[4]);
			case "p":
				return PhotonNetwork.FindPlayer((int)a[1]) ?? new PhotonPlayer((int)a[1]);
			case "String":
				return (string)a[1];
			case "Int32":
				return (int)a[1];
			case "Single":
				return (float)a[1];
			default:
				return (bool)a[1];
		}
	}

	public static JsonArray EncodeAll(object[] values)
	{
		return new JsonArray((values ?? new object[0]).Select(Encode).ToArray());
	}

	public static object[] DecodeAll(JsonNode values)
	{
		return values.AsArray().Select(Decode).ToArray();
	}

	public static JsonObject Encode(Hashtable table)
	{
		JsonObject o = new JsonObject();
		foreach (System.Collections.Generic.KeyValuePair<object, object> entry in table)
		{
			o[entry.Key.ToString()] = Encode(entry.Value);
		}
		return o;
	}

	public static Hashtable DecodeTable(JsonNode node)
	{
		Hashtable table = new Hashtable();
		foreach (System.Collections.Generic.KeyValuePair<string, JsonNode> entry in node.AsObject())
		{
			table.Add(entry.Key, Decode(entry.Value));
		}
		return table;
	}
}

// Stand-in for the Photon cloud: one server on this machine that every start program shares. It keeps the rooms, their
// custom properties and players, and relays each player's events (instantiations, RPCs, serialized views) to the
// others in the room, keeping the buffered ones for players who join later. The protocol is one JSON object a line
// over TCP: every request gets one answer, and a client collects what was sent to it with "poll".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using System.Threading;

public class PhotonServer
{
	class Client
	{
		internal int actor;
		internal Hosted room;
		internal readonly List<JsonNode> outbox = new List<JsonNode>();
	}

	class Hosted
	{
		internal string name;
		internal int max;
		internal bool open;
		internal bool visible;
		internal JsonObject props;
		internal JsonArray lobby;
		internal readonly List<Client> players = new List<Client>();
		internal Client master;
		internal int lastActor;
		internal readonly List<JsonObject> buffer = new List<JsonObject>();
	}

	readonly TcpListener listener;
	readonly List<Hosted> rooms = new List<Hosted>();
	readonly List<TcpClient> connections = new List<TcpClient>();

	PhotonServer(TcpListener listener)
	{
		this.listener = listener;
	}

	// Serves at that address; null when the port is taken already (another start program serves it).
	internal static PhotonServer Start(IPEndPoint at)
	{
		TcpListener listener = new TcpListener(at);
		try
		{
			listener.Start();
		}
		catch (SocketException)
		{
			return null;
		}
		PhotonServer server = new PhotonServer(listener);
		new Thread(server.Accept) { IsBackground = true }.Start();
		return server;
	}

	internal void Stop()
	{
		listener.Stop();
		lock (rooms)
		{
			connections.ForEach(c => c.Close());
		}
	}

	void Accept()
	{
		try
		{
			while (true)
			{
				TcpClient tcp = listener.AcceptTcpClient();
				lock (rooms)
				{
					connections.Add(tcp);
				}
				new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
			}
		}
		catch (Exception)
		{
			// Stopped.
		}
	}

	// Answers the requests of one client until it goes (or sends what is no request); then it leaves its room.
	void Serve(TcpClient tcp)
	{
		Client client = new Client();
		try
		{
			StreamReader reader = new StreamReader(tcp.GetStream());
			StreamWriter writer = new StreamWriter(tcp.GetStream()) { AutoFlush = true };
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				JsonObject answer;
				lock (rooms)
				{
					answer = Handle(client, JsonNode.Parse(line).AsObject());
				}
				writer.WriteLine(answer.ToJsonString());
			}
		}
		catch (Exception)
		{
		}
		finally
		{
			lock (rooms)
			{
				Leave(client);
				connections.Remove(tcp);
			}
			tcp.Close();
		}
	}

	JsonObject Handle(Client client, JsonObject request)
	{
		JsonObject ok = new JsonObject { ["ok"] = true };
		Hosted room = rooms.Find(r => r.name == (string)request["room"]);
		switch ((string)request["op"])
		{
			case "list":
				JsonArray list = new JsonArray();
				foreach (Hosted r in rooms.Where(r => r.visible))
				{
					JsonObject listed = new JsonObject();
					foreach (KeyValuePair<string, JsonNode> p in r.props)
					{
						if (r.lobby == null || r.lobby.Any(key => (string)key == p.Key))
						{
							listed[p.Key] = p.Value == null ? null : p.Value.DeepClone();
						}
					}
					list.Add(new JsonObject { ["room"] = r.name, ["max"] = r.max, ["count"] = r.players.Count, ["props"] = listed });
				}
				ok["rooms"] = list;
				return ok;
			case "create":
				if (client.room != null || room != null)
				{
					return new JsonObject { ["ok"] = false };
				}
				room = new Hosted { name = (string)request["room"], max = (int)request["max"], open = (bool)request["open"],
					visible = (bool)request["visible"], props = request["props"].DeepClone().AsObject(),
					lobby = request["lobby"] == null ? null : request["lobby"].DeepClone().AsArray() };
				rooms.Add(room);
				return Enter(client, room);
			case "join":
				if (client.room != null || room == null || !room.open || room.players.Count >= room.max)
				{
					return new JsonObject { ["ok"] = false };
				}
				return Enter(client, room);
			case "leave":
				Leave(client);
				return ok;
			case "send":
				Send(client, request);
				return ok;
			case "poll":
				ok["events"] = new JsonArray(client.outbox.ToArray());
				client.outbox.Clear();
				return ok;
		}
		return new JsonObject { ["ok"] = false };
	}

	// The newcomer gets the room's buffered events; the others hear that it joined.
	JsonObject Enter(Client client, Hosted room)
	{
		client.room = room;
		client.actor = ++room.lastActor;
		room.players.ForEach(p => p.outbox.Add(new JsonObject { ["type"] = "join", ["actor"] = client.actor }));
		room.players.Add(client);
		if (room.master == null)
		{
			room.master = client;
		}
		room.buffer.ForEach(e => client.outbox.Add(e.DeepClone()));
		return new JsonObject { ["ok"] = true, ["room"] = room.name, ["max"] = room.max, ["props"] = room.props.DeepClone(),
			["actor"] = client.actor, ["master"] = room.master.actor,
			["players"] = new JsonArray(room.players.Select(p => (JsonNode)p.actor).ToArray()) };
	}

	// A player who leaves takes its buffered events along; when it was the master, the first who remains takes over.
	void Leave(Client client)
	{
		Hosted room = client.room;
		if (room == null)
		{
			return;
		}
		room.players.Remove(client);
		client.room = null;
		client.outbox.Clear();
		room.buffer.RemoveAll(e => (int)e["from"] == client.actor);
		room.players.ForEach(p => p.outbox.Add(new JsonObject { ["type"] = "leave", ["actor"] = client.actor }));
		if (room.master == client)
		{
			room.master = room.players.FirstOrDefault();
			room.players.ForEach(p => p.outbox.Add(new JsonObject { ["type"] = "master", ["actor"] = room.master.actor }));
		}
		if (room.players.Count == 0)
		{
			rooms.Remove(room);
		}
	}

	// Relays an event to "others", the "master" or one actor; a "destroy" drops the buffered events of its view.
	void Send(Client client, JsonObject request)
	{
		Hosted room = client.room;
		if (room == null)
		{
			return;
		}
		JsonObject e = request["event"].DeepClone().AsObject();
		e["from"] = client.actor;
		if ((string)e["type"] == "destroy")
		{
			room.buffer.RemoveAll(b => (int?)b["view"] == (int)e["view"]);
		}
		if ((bool?)request["buffered"] == true)
		{
			room.buffer.Add(e);
		}
		string to = request["to"].ToString();
		foreach (Client p in room.players)
		{
			if (p != client && (to == "others" || to == "master" && p == room.master || to == p.actor.ToString()))
			{
				p.outbox.Add(e.DeepClone());
			}
		}
	}
}

// Stand-in for PUN's PhotonNetwork: the client of the shared server (PhotonServer) at serverAddress, which the first
// start program that finds none there serves itself. Connecting succeeds at once and the lobby is joined on the
// next frame; rooms are created and joined on the server; each frame the client collects what the other players sent
// and sends its own views' streams. PUN's callbacks go by message name to every active script.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	// Where the shared server is, as "host:port".
	public static string serverAddress = "127.0.0.1:5055";

	static PhotonClient connection;
	static bool insideLobby;
	static RoomInfo[] lobbyRooms = new RoomInfo[0];
	static Room currentRoom;
	static PhotonPlayer localPlayer = new PhotonPlayer(-1);
	static bool messageQueueRunning = true;
	static readonly List<Action> answers = new List<Action>();
	static int frame;
	static int lastInstantiatedView;

	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	internal static void Reset()
	{
		if (connection != null)
		{
			connection.Dispose();
		}
		PhotonClient.StopServing();
		connection = null;
		serverAddress = "127.0.0.1:5055";
		insideLobby = false;
		lobbyRooms = new RoomInfo[0];
		currentRoom = null;
		localPlayer = new PhotonPlayer(-1);
		messageQueueRunning = true;
		answers.Clear();
		frame = 0;
		lastInstantiatedView = 0;
		sendRate = 20;
		sendRateOnSerialize = 10;
	}

	public static bool connected
	{
		get { return connection != null; }
	}

	// While false, the server's answers wait (the scripts stop it during a level load).
	public static bool isMessageQueueRunning
	{
		get { return messageQueueRunning; }
		set { messageQueueRunning = value; }
	}

	public static PhotonPlayer player
	{
		get { return localPlayer; }
	}

	public static Room room
	{
		get { return currentRoom; }
	}

	public static PhotonPlayer masterClient
	{
		get { return currentRoom == null ? null : currentRoom.master; }
	}

	public static bool isMasterClient
	{
		get { return currentRoom != null && currentRoom.master == localPlayer; }
	}

	public static bool isNonMasterClientInRoom
	{
		get { return currentRoom != null && currentRoom.master != localPlayer; }
	}

	public static PhotonPlayer[] playerList
	{
		get { return currentRoom == null ? new[] { localPlayer } : currentRoom.players.ToArray(); }
	}

	internal static PhotonPlayer FindPlayer(int id)
	{
		return currentRoom == null ? null : currentRoom.players.Find(p => p.id == id);
	}

	// Connects to the shared server, serving it here when nothing answers at its address.
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed: the client is connected already.");
			return false;
		}
		connection = PhotonClient.Connect(serverAddress);
		if (connection == null)
		{
			answers.Add(() => Engine.Broadcast("OnFailedToConnectToPhoton", NetworkConnectionError.ConnectionFailed));
			return false;
		}
		answers.Add(() =>
		{
			insideLobby = true;
			lobbyRooms = ListRooms();
			Engine.Broadcast("OnJoinedLobby");
		});
		return true;
	}

	// Leaves the room and the server at once and tells the scripts so.
	public static void Disconnect()
	{
		if (!connected)
		{
			return;
		}
		if (currentRoom != null)
		{
			Request(new JsonObject { ["op"] = "leave" });
		}
		Close();
		Engine.Broadcast("OnDisconnectedFromPhoton");
	}

	static void Close()
	{
		bool inRoom = currentRoom != null;
		if (connection != null)
		{
			connection.Dispose();
		}
		connection = null;
		currentRoom = null;
		localPlayer.id = -1;
		insideLobby = false;
		answers.Clear();
		if (inRoom)
		{
			Engine.Broadcast("OnLeftRoom");
		}
	}

	// The server's answer; null when the connection is lost, which the scripts hear on the next frame.
	static JsonObject Request(JsonObject request)
	{
		if (connection == null)
		{
			return null;
		}
		try
		{
			return connection.Request(request);
		}
		catch (IOException)
		{
			Close();
			answers.Add(() => Engine.Broadcast("OnDisconnectedFromPhoton"));
			return null;
		}
	}

	static RoomInfo[] ListRooms()
	{
		JsonObject answer = Request(new JsonObject { ["op"] = "list" });
		if (answer == null)
		{
			return new RoomInfo[0];
		}
		return answer["rooms"].AsArray().Select(r => new RoomInfo((string)r["room"], (int)r["max"], (int)r["count"],
			PhotonClient.DecodeTable(r["props"]))).ToArray();
	}

	// The visible rooms, as the lobby listed them when the frame began; empty outside the lobby.
	public static RoomInfo[] GetRoomList()
	{
		return insideLobby ? lobbyRooms : new RoomInfo[0];
	}

	static bool ReadyForRoom(string operation)
	{
		if (!connected || currentRoom != null)
		{
			Debug.LogError(operation + " failed: the client must be connected and out of a room.");
			return false;
		}
		return true;
	}

	// The room keeps a copy of the properties; the lobby lists those named in propsToListInLobby.
	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers, Hashtable customRoomProperties, string[] propsToListInLobby)
	{
		if (!ReadyForRoom("CreateRoom"))
		{
			return;
		}
		JsonObject answer = Request(new JsonObject { ["op"] = "create", ["room"] = roomName, ["visible"] = isVisible, ["open"] = isOpen,
			["max"] = maxPlayers, ["props"] = PhotonClient.Encode(customRoomProperties ?? new Hashtable()),
			["lobby"] = new JsonArray((propsToListInLobby ?? new string[0]).Select(p => (JsonNode)p).ToArray()) });
		if (answer != null)
		{
			answers.Add(() =>
			{
				if (!Enter(answer))
				{
					Engine.Broadcast("OnPhotonCreateRoomFailed");
					return;
				}
				Engine.Broadcast("OnCreatedRoom");
				Engine.Broadcast("OnJoinedRoom");
			});
		}
	}

	// Fails (OnPhotonJoinRoomFailed) when no room has that name, or it is closed or full.
	public static void JoinRoom(string roomName)
	{
		if (!ReadyForRoom("JoinRoom"))
		{
			return;
		}
		JsonObject answer = Request(new JsonObject { ["op"] = "join", ["room"] = roomName });
		if (answer != null)
		{
			answers.Add(() => Engine.Broadcast(Enter(answer) ? "OnJoinedRoom" : "OnPhotonJoinRoomFailed"));
		}
	}

	static bool Enter(JsonObject answer)
	{
		if (!(bool)answer["ok"])
		{
			return false;
		}
		currentRoom = new Room((string)answer["room"], (int)answer["max"], PhotonClient.DecodeTable(answer["props"]));
		localPlayer.id = (int)answer["actor"];
		foreach (JsonNode actor in answer["players"].AsArray())
		{
			currentRoom.players.Add((int)actor == localPlayer.id ? localPlayer : new PhotonPlayer((int)actor));
		}
		currentRoom.master = FindPlayer((int)answer["master"]);
		insideLobby = false;
		return true;
	}

	// Sends an event of the room to "others", "master" or one actor number.
	internal static void Send(JsonNode to, bool buffered, JsonObject e)
	{
		if (currentRoom != null)
		{
			Request(new JsonObject { ["op"] = "send", ["to"] = to, ["buffered"] = buffered, ["event"] = e });
		}
	}

	// Clones the prefab that Resources holds under that path; its PhotonViews get new view ids owned by the local
	// player, and its scripts get OnPhotonInstantiate. The other players of the room make it too.
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (currentRoom == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". The client is not in a room.");
			return null;
		}
		GameObject go = Make(prefabName, position, rotation, localPlayer.id, null);
		if (go != null)
		{
			int[] ids = go.GetComponentsInChildren<PhotonView>(true).Select(v => v.viewID).ToArray();
			Send("others", true, new JsonObject { ["type"] = "instantiate", ["prefab"] = prefabName, ["view"] = ids.Length > 0 ? ids[0] : 0,
				["views"] = new JsonArray(ids.Select(id => (JsonNode)id).ToArray()), ["position"] = PhotonClient.Encode(position),
				["rotation"] = PhotonClient.Encode(rotation) });
			go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(), SendMessageOptions.DontRequireReceiver);
		}
		return go;
	}

	// The views of an object made here get new ids; those of another player's object get the ids it sent. The caller
	// sends OnPhotonInstantiate once the others have been told, so the RPCs that it sends follow the instantiation.
	static GameObject Make(string prefabName, Vector3 position, Quaternion rotation, int owner, int[] ids)
	{
		GameObject prefab = Resources.Load(prefabName, typeof(GameObject)) as GameObject;
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". It is not in Resources.");
			return null;
		}
		GameObject go;
		PhotonView.instantiating = true;
		try
		{
			go = (GameObject)UnityEngine.Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			PhotonView.instantiating = false;
		}
		PhotonView[] views = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < views.Length; i++)
		{
			views[i].instantiatedObject = go;
			views[i].Register(ids == null ? owner * 1000 + ++lastInstantiatedView % 1000 : ids[i], owner);
		}
		return go;
	}

	// Only the owner of a networked object, or the master client, may remove it; it goes in every start program.
	public static void Destroy(GameObject go)
	{
		if (go == null)
		{
			return;
		}
		PhotonView view = go.GetComponent<PhotonView>();
		if (view != null && !view.isMine && !isMasterClient)
		{
			Debug.LogError("Failed to remove " + go.name + ": the client neither owns it nor is the master client.");
			return;
		}
		if (view != null)
		{
			Send("others", false, new JsonObject { ["type"] = "destroy", ["view"] = view.viewID });
		}
		UnityEngine.Object.Destroy(go);
	}

	public static void Destroy(PhotonView view)
	{
		if (view != null)
		{
			Destroy(view.gameObject);
		}
	}

	// Removes every object that the player instantiated here; each start program does the same when a player leaves.
	public static void DestroyPlayerObjects(PhotonPlayer owner)
	{
		foreach (PhotonView view in PhotonView.All())
		{
			if (view.ownerId == owner.id && view.instantiatedObject != null)
			{
				UnityEngine.Object.Destroy(view.instantiatedObject);
			}
		}
	}

	// The server drops a player's buffered RPCs when it leaves.
	public static void RemoveRPCs(PhotonPlayer owner)
	{
	}

	// Collects what the server sent (each room event reaches the scripts on the next frame, while the message queue
	// runs), sends the streams of the views owned here, and delivers the answers that were waiting when the frame began.
	internal static void Step()
	{
		frame++;
		if (insideLobby && messageQueueRunning)
		{
			lobbyRooms = ListRooms();
		}
		if (currentRoom != null)
		{
			JsonObject answer = Request(new JsonObject { ["op"] = "poll" });
			if (answer != null)
			{
				foreach (JsonNode e in answer["events"].AsArray())
				{
					JsonObject ev = e.AsObject();
					answers.Add(() => Receive(ev));
				}
			}
			if (currentRoom != null && currentRoom.players.Count > 1 && frame % Mathf.Max(1, 60 / Mathf.Max(1, sendRateOnSerialize)) == 0)
			{
				SendStreams();
			}
		}
		int waiting = answers.Count;
		while (waiting-- > 0 && answers.Count > 0 && messageQueueRunning)
		{
			Action answer = answers[0];
			answers.RemoveAt(0);
			answer();
		}
	}

	static void Receive(JsonObject e)
	{
		if (currentRoom == null)
		{
			return;
		}
		int from = (int?)e["from"] ?? 0;
		PhotonView view = PhotonView.Find((int?)e["view"] ?? 0);
		switch ((string)e["type"])
		{
			case "join":
				PhotonPlayer joined = new PhotonPlayer((int)e["actor"]);
				currentRoom.players.Add(joined);
				Engine.Broadcast("OnPhotonPlayerConnected", joined);
				break;
			case "leave":
				PhotonPlayer left = FindPlayer((int)e["actor"]);
				currentRoom.players.Remove(left);
				Engine.Broadcast("OnPhotonPlayerDisconnected", left);
				DestroyPlayerObjects(left);
				break;
			case "master":
				currentRoom.master = FindPlayer((int)e["actor"]);
				Engine.Broadcast("OnMasterClientSwitched", currentRoom.master);
				break;
			case "instantiate":
				GameObject made = Make((string)e["prefab"], (Vector3)PhotonClient.Decode(e["position"]), (Quaternion)PhotonClient.Decode(e["rotation"]),
					from, e["views"].AsArray().Select(id => (int)id).ToArray());
				if (made != null)
				{
					made.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(), SendMessageOptions.DontRequireReceiver);
				}
				break;
			case "destroy":
				if (view != null)
				{
					UnityEngine.Object.Destroy(view.instantiatedObject ?? view.gameObject);
				}
				break;
			case "rpc":
				if (view == null)
				{
					Debug.LogWarning("Received RPC \"" + (string)e["method"] + "\" for view ID " + (int)e["view"] + " but this PhotonView does not exist.");
					break;
				}
				view.Execute((string)e["method"], PhotonClient.DecodeAll(e["args"]));
				break;
			case "stream":
				if (view != null && !view.isMine)
				{
					view.Serialize(new PhotonStream(false, PhotonClient.DecodeAll(e["values"])));
				}
				break;
		}
	}

	// Each view owned here that has a script with OnPhotonSerializeView writes its stream to the other players.
	static void SendStreams()
	{
		foreach (PhotonView view in PhotonView.All())
		{
			if (view && view.isMine && view.gameObject.activeInHierarchy && view.Serializes())
			{
				PhotonStream stream = new PhotonStream(true);
				view.Serialize(stream);
				Send("others", false, new JsonObject { ["type"] = "stream", ["view"] = view.viewID, ["values"] = PhotonClient.EncodeAll(stream.ToArray()) });
			}
		}
	}
}

// Stand-in for PUN's PhotonNetwork: the client of the in-process server (PhotonServer). Connecting succeeds at once
// and the lobby is joined on the next frame; rooms are created and joined there; PUN's callbacks go by message name
// to every active script.
using System.Collections.Generic;
using ExitGames.Client.Photon;
using UnityEngine;

public static class PhotonNetwork
{
	static bool isConnected;
	static bool insideLobby;
	static Room currentRoom;
	static PhotonPlayer localPlayer = new PhotonPlayer(-1);
	static bool messageQueueRunning = true;

	public static int sendRate = 20;
	public static int sendRateOnSerialize = 10;

	internal static void Reset()
	{
		isConnected = false;
		insideLobby = false;
		currentRoom = null;
		localPlayer = new PhotonPlayer(-1);
		messageQueueRunning = true;
		sendRate = 20;
		sendRateOnSerialize = 10;
	}

	public static bool connected
	{
		get { return isConnected; }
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

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (isConnected)
		{
			Debug.LogWarning("ConnectUsingSettings() failed: the client is connected already.");
			return false;
		}
		isConnected = true;
		PhotonServer.Answer(() =>
		{
			insideLobby = true;
			Engine.Broadcast("OnJoinedLobby");
		});
		return true;
	}

	// Leaves the room and the server at once and tells the scripts so.
	public static void Disconnect()
	{
		if (!isConnected)
		{
			return;
		}
		if (currentRoom != null)
		{
			currentRoom.Leave(localPlayer);
			if (currentRoom.players.Count == 0)
			{
				PhotonServer.rooms.Remove(currentRoom);
			}
			currentRoom = null;
			localPlayer.id = -1;
		}
		isConnected = false;
		insideLobby = false;
		PhotonServer.DropAnswers();
		Engine.Broadcast("OnDisconnectedFromPhoton");
	}

	// The visible rooms, as the lobby lists them; empty outside the lobby.
	public static RoomInfo[] GetRoomList()
	{
		List<RoomInfo> list = new List<RoomInfo>();
		if (insideLobby)
		{
			foreach (Room r in PhotonServer.rooms)
			{
				if (r.visible)
				{
					list.Add(r.Listing());
				}
			}
		}
		return list.ToArray();
	}

	static bool ReadyForRoom(string operation)
	{
		if (!isConnected || currentRoom != null)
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
		Hashtable properties = new Hashtable();
		if (customRoomProperties != null)
		{
			foreach (KeyValuePair<object, object> entry in customRoomProperties)
			{
				properties.Add(entry.Key, entry.Value);
			}
		}
		PhotonServer.Answer(() =>
		{
			if (PhotonServer.Find(roomName) != null)
			{
				Engine.Broadcast("OnPhotonCreateRoomFailed");
				return;
			}
			Room created = new Room(roomName, maxPlayers, properties, propsToListInLobby ?? new string[0]);
			created.visible = isVisible;
			created.open = isOpen;
			PhotonServer.rooms.Add(created);
			Enter(created);
			Engine.Broadcast("OnCreatedRoom");
			Engine.Broadcast("OnJoinedRoom");
		});
	}

	// Fails (OnPhotonJoinRoomFailed) when no room has that name, or it is closed or full.
	public static void JoinRoom(string roomName)
	{
		if (!ReadyForRoom("JoinRoom"))
		{
			return;
		}
		PhotonServer.Answer(() =>
		{
			Room target = PhotonServer.Find(roomName);
			if (target == null || !target.open || target.playerCount >= target.maxPlayers)
			{
				Engine.Broadcast("OnPhotonJoinRoomFailed");
				return;
			}
			Enter(target);
			Engine.Broadcast("OnJoinedRoom");
		});
	}

	static void Enter(Room r)
	{
		r.Enter(localPlayer);
		currentRoom = r;
		insideLobby = false;
	}

	// Clones the prefab that Resources holds under that path; its PhotonViews get new view ids owned by the local
	// player, and its scripts get OnPhotonInstantiate.
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, int group)
	{
		if (currentRoom == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". The client is not in a room.");
			return null;
		}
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
			go = (GameObject)Object.Instantiate(prefab, position, rotation);
		}
		finally
		{
			PhotonView.instantiating = false;
		}
		foreach (PhotonView view in go.GetComponentsInChildren<PhotonView>(true))
		{
			view.instantiatedObject = go;
			view.Register(localPlayer.id);
		}
		go.SendMessage("OnPhotonInstantiate", new PhotonMessageInfo(), SendMessageOptions.DontRequireReceiver);
		return go;
	}

	// Only the owner of a networked object, or the master client, may remove it.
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
		Object.Destroy(go);
	}

	public static void Destroy(PhotonView view)
	{
		if (view != null)
		{
			Destroy(view.gameObject);
		}
	}

	// Removes every object that the player instantiated.
	public static void DestroyPlayerObjects(PhotonPlayer owner)
	{
		foreach (PhotonView view in PhotonView.All())
		{
			if (view.ownerId == owner.id && view.instantiatedObject != null)
			{
				Object.Destroy(view.instantiatedObject);
			}
		}
	}

	// The server keeps no buffered RPCs: no player joins this process later to receive them.
	public static void RemoveRPCs(PhotonPlayer owner)
	{
	}
}

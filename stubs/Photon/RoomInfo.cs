// Stand-in for PUN's RoomInfo and Room: a room as the lobby lists it, and the room the client is in.
using System.Collections.Generic;
using ExitGames.Client.Photon;

public class RoomInfo
{
	internal readonly string roomName;
	internal readonly int max;
	internal int count;
	internal readonly Hashtable properties;

	internal RoomInfo(string name, int maxPlayers, int playerCount, Hashtable customProperties)
	{
		roomName = name;
		max = maxPlayers;
		count = playerCount;
		properties = customProperties;
	}

	public string name
	{
		get { return roomName; }
	}

	public int playerCount
	{
		get { return count; }
	}

	public int maxPlayers
	{
		get { return max; }
	}

	public Hashtable customProperties
	{
		get { return properties; }
	}
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal readonly string[] listedInLobby;
	internal bool open = true;
	internal bool visible = true;
	internal PhotonPlayer master;
	internal int lastActor;

	// listedInLobby: the property keys that the lobby shows, or null for all of them.
	internal Room(string name, int maxPlayers, Hashtable customProperties, string[] listedInLobby)
		: base(name, maxPlayers, 0, customProperties)
	{
		this.listedInLobby = listedInLobby;
	}

	internal PhotonPlayer Enter(PhotonPlayer player)
	{
		player.id = ++lastActor;
		players.Add(player);
		count = players.Count;
		if (master == null)
		{
			master = player;
		}
		return player;
	}

	internal void Leave(PhotonPlayer player)
	{
		players.Remove(player);
		count = players.Count;
		if (master == player)
		{
			master = players.Count > 0 ? players[0] : null;
		}
	}

	// The room as the lobby lists it: a copy that carries only the properties listed in the lobby.
	internal RoomInfo Listing()
	{
		Hashtable listed = new Hashtable();
		foreach (KeyValuePair<object, object> entry in properties)
		{
			if (listedInLobby == null || System.Array.IndexOf(listedInLobby, entry.Key) >= 0)
			{
				listed.Add(entry.Key, entry.Value);
			}
		}
		return new RoomInfo(roomName, max, count, listed);
	}
}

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

	public virtual int playerCount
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
	internal PhotonPlayer master;

	internal Room(string name, int maxPlayers, Hashtable customProperties)
		: base(name, maxPlayers, 0, customProperties)
	{
	}

	public override int playerCount
	{
		get { return players.Count; }
	}
}

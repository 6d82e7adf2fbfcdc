// Stand-in for the Photon cloud: one in-process server. Its rooms live in memory for the process, and its answers
// to the client's operations reach the scripts on the next frame, while the message queue runs.
using System;
using System.Collections.Generic;
using ExitGames.Client.Photon;

public static class PhotonServer
{
	internal static readonly List<Room> rooms = new List<Room>();
	static readonly List<Action> answers = new List<Action>();

	// Lists a room that another host opened: `playerCount` players are in it already, the first of them its master.
	public static void AddRoom(string name, int maxPlayers, int playerCount, Hashtable customProperties)
	{
		Room room = new Room(name, maxPlayers, customProperties ?? new Hashtable(), null);
		for (int i = 0; i < playerCount; i++)
		{
			room.Enter(new PhotonPlayer(0));
		}
		rooms.Add(room);
	}

	internal static Room Find(string name)
	{
		return rooms.Find(r => r.roomName == name);
	}

	internal static void Answer(Action answer)
	{
		answers.Add(answer);
	}

	internal static void DropAnswers()
	{
		answers.Clear();
	}

	// Delivers the answers that were waiting when the frame began; those sent meanwhile wait for the next one.
	internal static void Step()
	{
		int waiting = answers.Count;
		while (waiting-- > 0 && answers.Count > 0 && PhotonNetwork.isMessageQueueRunning)
		{
			Action answer = answers[0];
			answers.RemoveAt(0);
			answer();
		}
	}

	internal static void Reset()
	{
		rooms.Clear();
		answers.Clear();
		PhotonNetwork.Reset();
		PhotonView.Reset();
	}
}

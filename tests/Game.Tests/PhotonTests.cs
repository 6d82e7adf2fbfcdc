using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text.Json.Nodes;
using Combu;
using ExitGames.Client.Photon;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;
using Xunit;

public class PhotonTests : EngineTest, IDisposable
{
	// The Photon server and the game's web services of these tests run in this process, each at a port of its own.
	readonly string servicesBefore = Environment.GetEnvironmentVariable("GAME_SERVICES");
	readonly GameServices services;

	public PhotonTests()
	{
		PhotonNetwork.serverAddress = "127.0.0.1:" + FreePort();
		string address = "http://127.0.0.1:" + FreePort();
		Environment.SetEnvironmentVariable("GAME_SERVICES", address);
		services = GameServices.StartIfNone(address);
	}

	public new void Dispose()
	{
		services.Dispose();
		Environment.SetEnvironmentVariable("GAME_SERVICES", servicesBefore);
		base.Dispose();
	}

	static int FreePort()
	{
		TcpListener free = new TcpListener(IPAddress.Loopback, 0);
		free.Start();
		int port = ((IPEndPoint)free.LocalEndpoint).Port;
		free.Stop();
		return port;
	}

	// Another start program's player on the same server, which creates or joins a room.
	static PhotonClient Other(string op, string room, int max, Hashtable props)
	{
		PhotonClient other = PhotonClient.Connect(PhotonNetwork.serverAddress);
		JsonObject answer = other.Request(new JsonObject { ["op"] = op, ["room"] = room, ["max"] = max, ["open"] = true, ["visible"] = true,
			["props"] = PhotonClient.Encode(props ?? new Hashtable()) });
		Assert.True((bool)answer["ok"]);
		return other;
	}

	// A client in another host's room leaves the wind to the master: it only follows the direction the master sends.
	[Fact]
	public void JoinedClientTakesTheWindFromTheMaster()
	{
		Other("create", "Pack", 4, null);
		PhotonNetwork.ConnectUsingSettings("v3.0");
		Engine.Frame();
		PhotonNetwork.JoinRoom("Pack");
		Engine.Frame();
		Assert.True(PhotonNetwork.isNonMasterClientInRoom);

		WindManager wind = new GameObject("Wind").AddComponent<WindManager>();
		wind.smallDirectionChangeMinAngle = wind.smallDirectionChangeMaxAngle = 90;
		wind.bigDirectionChangeMinAngle = wind.bigDirectionChangeMaxAngle = 90;
		wind.directionChangeDamping = 60;
		wind.OnPhotonSerializeView(new PhotonStream(false, Vector3.right), new PhotonMessageInfo());
		Engine.Frames(3);
		Assert.Equal(Vector3.right, WindManager.GetWindDirection());
		Assert.Empty(Engine.Exceptions);
	}

	// The title as the start program builds it, with the game's web services answering and two accounts on the
	// account server: logged in as Luna (after the age check), Multiplayer, the downloaded rules' "I agree" once the
	// words and phrases are in, then the button and the new wolf's "Continue".
	static void ChooseMultiplayerGame(string button)
	{
		Program.RegisterLevels();
		Engine.LoadLevelNow(0);
		foreach (string name in new[] { "Luna", "Sky" })
		{
			new User { userName = name, password = name + "-secret", email = name + "@example.com" }.Update((ok, error) => Assert.True(ok, error));
		}
		Engine.Frames(200);
		Assert.True(Engine.Click("Log In"));
		Engine.Frame();
		Assert.True(Engine.Click(Object.FindObjectOfType<AgeCheqScreens>().yearDropdown.allItems[30]));
		Engine.Type("dateField 14");
		Assert.True(Engine.Click("submitAgeButton"));
		Engine.Type("loginUsernameField Luna");
		Engine.Type("loginPasswordField Luna-secret");
		Assert.True(Engine.Click("loginButton"));
		Engine.Frames(5);
		Assert.True(Engine.Click("doneButton"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Multiplayer"));
		Wait(() => Lexicon.LexiconLoaded && ChatModes.IsPhraseChatInit && Engine.ScreenLines().Contains("Button: I agree [Multiplayer Games]"));
		foreach (string click in new[] { "I agree", button, "Continue" })
		{
			Assert.True(Engine.Click(click), click + "\n" + string.Join("\n", Engine.ScreenLines()));
			Engine.Frames(2);
		}
	}

	// The host's way into a game: "Start New Game", the set-up choices, the game's name, "Start Game"; the level
	// loads and its welcome dialog closes.
	static void HostGame(params string[] setup)
	{
		ChooseMultiplayerGame("Start New Game");
		foreach (string click in setup.Concat(new[] { "Create Game" }))
		{
			Assert.True(Engine.Click(click), click + "\n" + string.Join("\n", Engine.ScreenLines()));
			Engine.Frame();
		}
		Engine.Type("Howlers");
		Engine.Frames(2);
		Assert.True(Engine.Click("Start Game"));
		Engine.Frames(120);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(2);
	}

	// What the server sent the other player since it last asked.
	static List<JsonObject> Poll(PhotonClient other)
	{
		return other.Request(new JsonObject { ["op"] = "poll" })["events"].AsArray().Select(e => e.AsObject()).ToList();
	}

	// The set-up window's choices (Slough Creek at dusk, text chat) and the start window's name reach the room;
	// the level loads with the host's wolf, which a player who joins the room gets made in its own game.
	[Fact]
	public void HostCreatesTheRoomWithItsPropertiesAndLoadsItsLevelWithItsWolf()
	{
		HostGame("Slough Creek: Winter", "Dusk", "Text Chat");

		Assert.Equal("Howlers", PhotonNetwork.room.name);
		Hashtable props = PhotonNetwork.room.customProperties;
		Assert.Equal(CombuManager.localUser.userName, props["host_combu_username"]);
		Assert.Equal(new object[] { "", "2", "1", "0", "2", "1", "True", "" }, new[] { "password", "time_of_day", "chat_type",
			"game_type", "level_to_load", "location", "is_host_mobile", "kicked_players" }.Select(k => props[k]));
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal(2, Application.loadedLevel);
		GameObject wolf = GameObject.Find("WolfPlayer (Server)");
		Assert.True(wolf.GetPhotonView().isMine);

		PhotonClient other = Other("join", "Howlers", 0, null);
		JsonObject made = Poll(other).First(e => (string)e["type"] == "instantiate");
		Assert.Equal("Prefabs/Wolf", (string)made["prefab"]);
		Assert.Equal(wolf.GetPhotonView().viewID, (int)made["view"]);
		Assert.Empty(Engine.Exceptions);
	}

	static void Send(PhotonClient other, string to, bool buffered, JsonObject e)
	{
		other.Request(new JsonObject { ["op"] = "send", ["to"] = to, ["buffered"] = buffered, ["event"] = e });
	}

	static void Rpc(PhotonClient other, int view, string method, params object[] args)
	{
		Send(other, "others", false, new JsonObject { ["type"] = "rpc", ["view"] = view, ["method"] = method, ["args"] = PhotonClient.EncodeAll(args) });
	}

	// A host in another start program: its public room as the multiplayer windows make it, in Amethyst Mountain with
	// phrase chat, and its wolf (view 1001) at the level's spawn.
	static PhotonClient OtherHost(string room, int max)
	{
		Hashtable props = new Hashtable { { "host_combu_username", "Sky" }, { "password", "" }, { "time_of_day", "1" }, { "chat_type", "2" },
			{ "game_type", "0" }, { "level_to_load", "1" }, { "location", "0" }, { "is_host_mobile", "True" }, { "kicked_players", "" } };
		PhotonClient other = Other("create", room, max, props);
		Send(other, "others", true, new JsonObject { ["type"] = "instantiate", ["prefab"] = "Prefabs/Wolf", ["view"] = 1001,
			["views"] = new JsonArray(1001), ["position"] = PhotonClient.Encode(Vector3.zero), ["rotation"] = PhotonClient.Encode(Quaternion.identity) });
		return other;
	}

	// With no game listed, "Join Selected Game" does nothing; then the join window lists the other's game (not a
	// full one), reports it, and joins it: the level of the room loads with the host's wolf, which moves as the host
	// streams it, and the joining wolf is made in the host's game, whose phrase chat hears the wolf's and account's names.
	[Fact]
	public void JoinerListsReportsAndJoinsTheGameAndEachSeesTheOthersWolf()
	{
		ChooseMultiplayerGame("Join Game");
		Assert.True(Engine.Click("Join Selected Game"));
		Engine.Frames(2);
		Assert.Empty(Engine.Exceptions);
		Assert.Contains("Button: Join Selected Game [Join a Public Game]", Engine.ScreenLines());
		PhotonClient host = OtherHost("Howlers", 4);
		OtherHost("Full", 1);
		Engine.Frames(2);
		List<string> screen = Engine.ScreenLines();
		Assert.Contains("Label: 1/4 [Join a Public Game]", screen);
		Assert.DoesNotContain(screen, line => line.Contains("Full"));
		foreach (string click in new[] { "Howlers", "Report Game", "Yes" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(2);
		}
		Assert.Contains("Label: Thank you. Your report was sent. []", Engine.ScreenLines());
		Assert.Contains("Report about: Sky", System.IO.File.ReadAllText(System.IO.Directory.GetFiles(MailServer.Folder).Single()));
		Assert.True(Engine.Click("Close"));
		Engine.Frames(2);
		Assert.True(Engine.Click("Join Selected Game"));
		Engine.Frames(120);

		Assert.Equal(1, Application.loadedLevel);
		Assert.True(PhotonNetwork.isNonMasterClientInRoom);
		GameObject ghost = PhotonView.Find(1001).gameObject;
		Assert.EndsWith("-- ghost", ghost.name);
		GameObject wolf = GameObject.Find("WolfPlayer (Client)");
		List<JsonObject> heard = Poll(host);
		JsonObject made = heard.First(e => (string)e["type"] == "instantiate");
		Assert.Equal(wolf.GetPhotonView().viewID, (int)made["view"]);
		JsonObject names = heard.Single(e => (string)e["method"] == "ReceiveNameInfo");
		Assert.Equal(new object[] { "Wolf", "Luna" }, PhotonClient.DecodeAll(names["args"]));

		// The host's wolf as the host's game streams it, a few steps on; the joining wolf walks, and the host hears.
		PhotonStream stream = new PhotonStream(true);
		ghost.GetComponent<CreatureSynchronizer>().OnPhotonSerializeView(stream, new PhotonMessageInfo());
		object[] values = stream.ToArray();
		values[0] = new Vector3(3f, 0f, 4f);
		Send(host, "others", false, new JsonObject { ["type"] = "stream", ["view"] = 1001, ["values"] = PhotonClient.EncodeAll(values) });
		Vector3 start = wolf.transform.position;
		Engine.HoldAxis("Vertical", 1f, 60);
		Engine.Frames(60);
		Assert.Equal(new Vector3(3f, 0f, 4f), ghost.transform.position);
		JsonObject moved = Poll(host).Last(e => (string)e["type"] == "stream");
		Assert.NotEqual(start, (Vector3)PhotonClient.Decode(moved["values"][0]));
		Assert.Empty(Engine.Exceptions);
	}

	// Text chat between the host and a player who joined: a line with a bad word is not sent, a clean one reaches
	// the other's copy of the chat, and the other's line shows in the host's chat window.
	[Fact]
	public void TextChatLinesGoBetweenThePlayersButAFilteredOneIsNotSent()
	{
		HostGame("Amethyst Mountain", "Text Chat");
		PhotonClient other = Other("join", "Howlers", 0, null);
		Poll(other);
		Engine.HoldKey("Chat Toggle", 1);
		Engine.Frames(3);
		foreach (string line in new[] { "heck pack", "hello pack" })
		{
			Engine.Type(line);
			Engine.Frames(2);
			Assert.True(Engine.Click("Send"));
			Engine.Frames(2);
		}
		List<JsonObject> sent = Poll(other).Where(e => (string)e["method"] == "SendChatMessage").ToList();
		Assert.Equal(new object[] { NetworkController.localWolfName, "hello pack" }, PhotonClient.DecodeAll(Assert.Single(sent)["args"]));

		Rpc(other, (int)sent[0]["view"], "SendChatMessage", "Sky", "follow me");
		Engine.Frames(2);
		Assert.Contains("Sky: follow me", string.Join("\n", Engine.ScreenLines()));
		Assert.Empty(Engine.Exceptions);
	}

	// The other start program's player joins the host's game: its wolf (view 2001) is made beside the host's spawn,
	// named Skywolf, and its
	// chat sends its wolf's and account's names.
	static PhotonClient OtherJoins()
	{
		PhotonClient other = Other("join", "Howlers", 0, null);
		Vector3 beside = GameObject.Find("WolfPlayerSpawn").transform.position + new Vector3(3f, 0f, 0f);
		Send(other, "others", true, new JsonObject { ["type"] = "instantiate", ["prefab"] = "Prefabs/Wolf", ["view"] = 2001,
			["views"] = new JsonArray(2001), ["position"] = PhotonClient.Encode(beside), ["rotation"] = PhotonClient.Encode(Quaternion.identity) });
		Rpc(other, 2001, "RemoteSetProperName", "Skywolf");
		Rpc(other, Object.FindObjectOfType<PhraseChatController>().photonView.viewID, "ReceiveNameInfo", "Skywolf", "Sky");
		Engine.Frames(2);
		Poll(other);
		return other;
	}

	// Phrase chat: a phrase picked in the chat window reaches the other's copy of the chat; "Invite as Friend"
	// with the other's name sends a friend request to its account and tells the other in the chat.
	[Fact]
	public void PhraseChatSendsAPhraseAndInvitesTheOtherAsAFriend()
	{
		HostGame("Amethyst Mountain", "Phrase Chat");
		PhotonClient other = OtherJoins();
		foreach (string[] clicks in new[] { new[] { "Greetings", "Hello!" }, new[] { "Invite as Friend", "Skywolf@Sky" } })
		{
			Engine.HoldKey("Chat Toggle", 1);
			Engine.Frames(3);
			foreach (string click in clicks.Concat(new[] { "Send" }))
			{
				Assert.True(Engine.Click(click), click);
				Engine.Frames(2);
			}
		}
		Engine.Frames(5);

		List<object[]> lines = Poll(other).Where(e => (string)e["method"] == "SendChatMessage").Select(e => PhotonClient.DecodeAll(e["args"])).ToList();
		Assert.Equal(new object[] { NetworkController.localWolfName, "Hello! " }, lines[0]);
		Assert.Contains("invites Skywolf to be friends", (string)lines[1][1]);
		JsonNode server = JsonNode.Parse(System.IO.File.ReadAllText(System.IO.Path.Combine(Engine.DataDirectory, "Combu", "server.json")));
		long sky = (long)server["users"].AsArray().First(u => (string)u["userName"] == "Sky")["id"];
		Assert.Contains(server["contacts"].AsArray(), c => (long)c["idContact"] == sky && (int)c["type"] == (int)eContactType.Request);
		Assert.Empty(Engine.Exceptions);
	}

	// The host howls, which starts a rally in the other's game too; both wolves are near, so the rally begins,
	// and the host's bows with the other's gestures within the time give the host the bite bonus, which the other hears.
	[Fact]
	public void AHowlStartsARallyAndThePacksGesturesGiveTheBiteBonus()
	{
		HostGame("Amethyst Mountain", "Text Chat");
		PhotonClient other = OtherJoins();
		Rally rally = Object.FindObjectOfType<Rally>();
		float bite = WolfWalker.singleton.initialBiteDamage;
		Engine.HoldKey("Howl", 1);
		Engine.Frames(120);
		Assert.Contains(Poll(other), e => (string)e["method"] == "RemoteStartRally");
		for (int i = 0; i < 5; i++)
		{
			Rpc(other, rally.photonView.viewID, "RemoteRegisterAffiliativeBehavior", 2001);
			Engine.HoldKey("Bow", 1);
			Engine.Frames(70);
		}
		Engine.Frames(300);

		Assert.True(rally.GetBonusStatus());
		Assert.Equal(bite + rally.rallyBonus, WolfWalker.singleton.initialBiteDamage);
		Assert.Contains(Poll(other), e => (string)e["method"] == "RemoteEndRally" && (bool)PhotonClient.Decode(e["args"][0]));
		Assert.Empty(Engine.Exceptions);
	}

	// The joiner's way into the other's game: "Join Game", the listed game, "Join Selected Game"; the level loads and
	// its welcome dialog closes.
	static PhotonClient JoinOthersGame()
	{
		PhotonClient host = OtherHost("Howlers", 4);
		ChooseMultiplayerGame("Join Game");
		foreach (string click in new[] { "Howlers", "Join Selected Game" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(2);
		}
		Engine.Frames(120);
		Assert.True(Engine.Click("OK"));
		Engine.Frames(2);
		Poll(host);
		return host;
	}

	// The host kicks the player who joined: the kicked player is told so, and back on the title it has left the
	// game, which the host hears.
	[Fact]
	public void AKickedPlayerIsToldAndReturnsToTheTitle()
	{
		PhotonClient host = JoinOthersGame();
		PhotonView wolf = GameObject.Find("WolfPlayer (Client)").GetPhotonView();
		Send(host, PhotonNetwork.player.ID.ToString(), false, new JsonObject { ["type"] = "rpc", ["view"] = wolf.viewID, ["method"] = "KickedFromMP",
			["args"] = new JsonArray() });
		Engine.Frames(10);
		Assert.Contains(Engine.ScreenLines(), line => line.Contains("The pack leader has kicked you"));
		Engine.Frames(240);

		Assert.Equal(0, Application.loadedLevel);
		Assert.False(PhotonNetwork.connected);
		Assert.Contains(Poll(host), e => (string)e["type"] == "leave");
		Assert.Empty(Engine.Exceptions);
	}

	// When the host leaves, the player who joined becomes the room's master; the game tells it that the host
	// left, and closing that dialog returns to the title, from where it joins the host's next game (where its actor
	// number is the same as in the first).
	[Fact]
	public void WhenTheHostLeavesThePlayerIsToldAndReturnsToTheTitle()
	{
		PhotonClient host = JoinOthersGame();
		host.Request(new JsonObject { ["op"] = "leave" });
		Engine.Frames(2);
		Assert.Contains(Engine.ScreenLines(), line => line.Contains("has left the game."));
		Assert.True(Engine.Click("OK"));
		Engine.Frames(200);
		Assert.Equal(0, Application.loadedLevel);
		Assert.False(PhotonNetwork.connected);

		OtherHost("Howlers", 4);
		foreach (string click in new[] { "Multiplayer", "I agree", "Join Game", "Continue", "Howlers", "Join Selected Game" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(2);
		}
		Engine.Frames(120);
		Assert.Contains(Engine.ScreenLines(), line => line.Contains("@Luna has entered the game"));
		Assert.Empty(Engine.Exceptions);
	}

	// With a saved game: the host saves its multiplayer game from the options menu and goes back to the title;
	// the multiplayer menu's "Load Saved Game" loads it, and set up and started again, the game's room opens with the
	// wolf where it was saved.
	[Fact]
	public void AHostLoadsASavedMultiplayerGameFromTheMultiplayerMenu()
	{
		HostGame("Amethyst Mountain", "Text Chat");
		Engine.HoldAxis("Vertical", 1f, 60);
		Engine.Frames(60);
		Engine.HoldKey("Options", 1);
		Engine.Frames(2);
		Vector3 place = WolfWalker.singleton.transform.position;
		Assert.True(Engine.Click("Save Game"));
		Engine.Frames(2);
		Engine.Type("Pack on the ridge");
		Engine.Frames(2);
		foreach (string click in new[] { "Save", "Main Menu" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(200);
		}
		Assert.False(PhotonNetwork.connected);

		foreach (string click in new[] { "Multiplayer", "I agree", "Load Saved Game", "Pack on the ridge", "Load", "Create Game" })
		{
			Assert.True(Engine.Click(click), click);
			Engine.Frames(2);
		}
		Engine.Type("Howlers");
		Engine.Frames(2);
		Assert.True(Engine.Click("Start Game"));
		Engine.Frames(120);

		Assert.Equal(1, Application.loadedLevel);
		Assert.True(PhotonNetwork.isMasterClient);
		Assert.Equal("Howlers", PhotonNetwork.room.name);
		Assert.Equal(place, WolfWalker.singleton.transform.position);
		Assert.Empty(Engine.Exceptions);
	}
}

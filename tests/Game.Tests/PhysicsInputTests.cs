/*
 * Checks the game's physics and input hooks: an arena trigger reporting a player's entry upwards,
 * ground height from a layer-masked downward query, a key combination switching off a debug
 * object, axis buttons giving down, held and up like keys, and forum validation logging a refused
 * connection. The validation test swaps a private static field and the console writer, and puts
 * both back in finally.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class PhysicsInputTests : EngineTest
{
	// Stands for the social controller above an arena, which hears what the arena's trigger sends upwards.
	class EncounterListener : MonoBehaviour
	{
		public GameObject arena;
		public int encounters;

		void RegisterCollider(GameObject collider)
		{
			arena = collider;
		}

		void StartSocialEncounter()
		{
			encounters++;
		}
	}

	[Fact]
	public void PlayerWalkingIntoAnArenaStartsOneEncounter()
	{
		GameObject social = new GameObject("Social");
		EncounterListener listener = social.AddComponent<EncounterListener>();
		GameObject zone = new GameObject("Arena");
		zone.transform.parent = social.transform;
		zone.transform.position = new Vector3(10f, 0f, 0f);
		BoxCollider box = zone.AddComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(4f, 4f, 4f);
		zone.AddComponent<SocialArenaTrigger>();
		GameObject wolf = new GameObject("Wolf");
		wolf.tag = "Player";
		CharacterController controller = wolf.AddComponent<CharacterController>();

		Engine.Frame();
		Assert.Equal(0, listener.encounters);
		// The arena is centred at x 10 with a 4-unit box, so a 10-unit move puts the wolf at its
		// centre. After five frames inside, the trigger has still reported only one encounter.
		controller.Move(new Vector3(10f, 0f, 0f));
		Engine.Frames(5);
		Assert.Equal(1, listener.encounters);
		Assert.Same(zone, listener.arena);
		Assert.Empty(Engine.Exceptions);
	}

	[Fact]
	public void GroundHeightComesFromTheNearestColliderOnTheGroundLayers()
	{
		// Only the scape layer counts as ground, so the scent box above the rock is ignored.
		new GameObject("Ground").AddComponent<GroundHeightManager>().layerMask = 1 << Layers.scape;
		GameObject rock = new GameObject("Rock");
		rock.layer = Layers.scape;
		rock.transform.position = new Vector3(0f, 1f, 0f);
		rock.AddComponent<BoxCollider>().size = new Vector3(2f, 2f, 2f);
		GameObject scent = new GameObject("Scent");
		scent.layer = Layers.scent;
		scent.transform.position = new Vector3(0f, 3f, 0f);
		scent.AddComponent<BoxCollider>();
		Engine.Frame();

		// The rock is a 2-unit box centred at y 1, so its top is at 2. At x 5 nothing on the
		// ground layer lies below, and the query's own height, 10, comes back.
		Assert.Equal(2f, GroundHeightManager.GetGroundHeight(new Vector3(0.5f, 10f, 0f)), 4);
		Assert.Equal(10f, GroundHeightManager.GetGroundHeight(new Vector3(5f, 10f, 0f)), 4);
	}

	[Fact]
	public void DebugKeyComboTogglesItsTarget()
	{
		GameObject target = new GameObject("Debug Overlay");
		new GameObject("Debug").AddComponent<DebugDeactivator>().toDeactivate = target;
		// RightShift and L are held for three frames, with B pressed in the first of them, which
		// turns the target off. With the modifiers released, B alone leaves it off.
		Engine.HoldKey("RightShift", 3);
		Engine.HoldKey("L", 3);
		Engine.HoldKey("B", 1);
		Engine.Frame();
		Assert.False(target.activeSelf);
		Engine.Frames(3);
		Engine.HoldKey("B", 1);
		Engine.Frame();
		Assert.False(target.activeSelf);
	}

	[Fact]
	public void AxisPushIsDownThenHeldThenUp()
	{
		GameObject axes = new GameObject("Axes");
		AxisButtons buttons = axes.AddComponent<AxisButtons>();
		buttons.axisButtonNames = new[] { "Wag Tail" };
		buttons.axisButtonInversions = new[] { false };
		// Awake is called again because the names are set only after AddComponent.
		buttons.Awake();
		// Held for two frames, the axis reads as down on the first frame, held on the second and
		// up on the third.
		Engine.HoldAxis("Wag Tail", 0.5f, 2);
		Engine.Frame();
		Assert.True(AxisButtons.GetButtonDown("Wag Tail"));
		Engine.Frame();
		Assert.False(AxisButtons.GetButtonDown("Wag Tail"));
		Assert.True(AxisButtons.GetButton("Wag Tail"));
		Engine.Frame();
		Assert.True(AxisButtons.GetButtonUp("Wag Tail"));
	}

	[Fact]
	public void ForumValidationReportsARefusedConnection()
	{
		// Port 0 lets the system pick a free port. Stopping the listener leaves nothing listening
		// there, so the request is refused.
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		FieldInfo url = typeof(NetworkValidation_).GetField("url", BindingFlags.NonPublic | BindingFlags.Static);
		object original = url.GetValue(null);
		url.SetValue(null, "http://127.0.0.1:" + port + "/bb/vuser.php");
		TextWriter console = Console.Out;
		StringWriter log = new StringWriter();
		Console.SetOut(log);
		try
		{
			NetworkValidation_ validation = new GameObject("Validation").AddComponent<NetworkValidation_>();
			validation.Setup("Wolf", "secret");
			validation.StartCoroutine(validation.Validate());
			// Real time passes between frames so the request can end. Up to 300 frames of 10 ms
			// wait for the message.
			for (int i = 0; i < 300 && !log.ToString().Contains("couldn't connect to host"); i++)
			{
				Engine.Frame();
				Thread.Sleep(10);
			}
			Assert.Contains("couldn't connect to host", log.ToString());
			Assert.False(validation.HasValidated());
		}
		finally
		{
			Console.SetOut(console);
			url.SetValue(null, original);
		}
	}
}

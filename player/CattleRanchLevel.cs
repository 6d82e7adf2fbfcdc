// Level 4, the cattle ranch: the wolf that comes from Slough Creek, the herd with its calf, the jump areas by the fence
// and the ranch's dialog, from its own table.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	/// <summary>
	/// Each row is an object path followed by the types of the components it carries. A path with a
	/// slash sits under the object named before the slash, and the full path is the key later
	/// looked up in made, so these strings must match the lookups in RanchValues and
	/// BuildCattleRanch exactly.
	/// </summary>
	static readonly string[][] RanchScene =
	{
		new[] { "Main Camera", "Camera", "AudioListener" },
		new[] { "Terrain", "Terrain" },
		new[] { "GameVariantManager", "GameVariantManager" },
		new[] { "Axis Buttons", "AxisButtons" },
		new[] { "Cattle Ranch", "AudioSource", "CattleRanch" },
		new[] { "Info Dialog", "InfoDialog" },
		new[] { "Wolf", "CharacterController", "SimpleWolfController" },
		new[] { "Wolf/Wolf Body", "Animation", "WolfPelts" },
		new[] { "Wolf/Wolf Body/Mesh", "SkinnedMeshRenderer" },
		new[] { "Wolf Controls" },
		new[] { "Wolf Controls/Joystick", "VCAnalogJoystickGuiTexture" },
		new[] { "Wolf Controls/Action Button", "GUITexture", "VCButtonGuiTexture" },
		new[] { "Wolf Controls/Action Text", "GUIText", "TextSwapper" },
		new[] { "Calf", "Animation", "AudioSource", "RanchCalf" },
		new[] { "Calf/Outer Area", "SphereCollider", "MeshRenderer", "CowNotify" },
		new[] { "Cow 1", "Animation", "AudioSource", "RanchCow" },
		new[] { "Cow 1/Inner Area", "SphereCollider", "MeshRenderer", "CowNotify" },
		new[] { "Cow 1/Outer Area", "SphereCollider", "MeshRenderer", "CowNotify" },
		new[] { "Cow 2", "Animation", "AudioSource", "RanchCow" },
		new[] { "Cow 2/Inner Area", "SphereCollider", "MeshRenderer", "CowNotify" },
		new[] { "Cow 2/Outer Area", "SphereCollider", "MeshRenderer", "CowNotify" },
		new[] { "Jump Area", "BoxCollider", "CattleRanchJumpAreaTrigger" },
	};

	// The wolf comes in at the pasture's edge, facing the calf between its two cows; the fence to jump lies on the way.
	static readonly Dictionary<string, Vector3> RanchPlaces = new Dictionary<string, Vector3>
	{
		{ "Wolf", new Vector3(100f, 0f, 60f) },
		{ "Calf", new Vector3(100f, 0f, 100f) },
		{ "Cow 1", new Vector3(90f, 0f, 110f) },
		{ "Cow 2", new Vector3(112f, 0f, 108f) },
		{ "Jump Area", new Vector3(100f, 0f, 75f) },
	};

	/// <summary>
	/// Each row holds a component type, a field name and either a plain value or a
	/// Func&lt;Component, object&gt;. The lambdas read made only when they are called, so they rely
	/// on the RanchScene objects being built first. The one axis name "Stalk" is paired with one
	/// inversion flag, false by default. The TextSwapper list gives bite, eat and jump each a
	/// ButtonTextGroup whose text is the enum name, such as "bite".
	/// </summary>
	static List<object[]> RanchValues()
	{
		return new List<object[]>
		{
			new object[] { typeof(SimpleWolfController), "lqWolves", (Func<Component, object>)(s => new[] { made["Wolf/Wolf Body"] }) },
			new object[] { typeof(SimpleWolfController), "joystick", (Func<Component, object>)(s => made["Wolf Controls/Joystick"].GetComponent<VCAnalogJoystickGuiTexture>()) },
			new object[] { typeof(SimpleWolfController), "actionButton", (Func<Component, object>)(s => made["Wolf Controls/Action Button"].GetComponent<VCButtonGuiTexture>()) },
			new object[] { typeof(SimpleWolfController), "actionButtonTextSwapper", (Func<Component, object>)(s => made["Wolf Controls/Action Text"].GetComponent<TextSwapper>()) },
			new object[] { typeof(SimpleWolfController), "shakeMagnitude", 4f },
			new object[] { typeof(SimpleWolfController), "biteIcon", Blanks("Bite", 1)[0] },
			new object[] { typeof(SimpleWolfController), "eatIcon", Blanks("Eat", 1)[0] },
			new object[] { typeof(SimpleWolfController), "extraFoodBG", Blanks("Food meter", 1)[0] },
			new object[] { typeof(SimpleWolfController), "bgEmpty", Blanks("Food empty", 1)[0] },
			new object[] { typeof(SimpleWolfController), "bgFull", Blanks("Food full", 1)[0] },
			new object[] { typeof(VCButtonBase), "vcName", "action" },
			new object[] { typeof(TextSwapper), "actionTexts", (Func<Component, object>)(s => new[] { WolfAction.bite, WolfAction.eat, WolfAction.jump }
				.Select(a => new ButtonTextGroup { action = a, text = a.ToString() }).ToList()) },
			new object[] { typeof(WolfPelts), "packages", 1 },
			new object[] { typeof(AxisButtons), "axisButtonNames", new[] { "Stalk" } },
			new object[] { typeof(AxisButtons), "axisButtonInversions", new bool[1] },
			new object[] { typeof(InfoDialog), "skin", (Func<Component, object>)(s => GUIScaleManager.GetSkin()) },
		};
	}

	/// <summary>
	/// Clearing made and sceneScripts first keeps objects from an earlier build out of the lookups
	/// and the fill pass; inGameLevel is true only for the span of the build.
	/// </summary>
	static void BuildCattleRanch()
	{
		made.Clear();
		sceneScripts.Clear();
		inGameLevel = true;
		sceneScripts.AddRange(MakeObjects(RanchScene));
		// The MainCamera tag is what Unity's Camera.main looks for.
		made["Main Camera"].tag = "MainCamera";
		made["Wolf"].tag = "Player";
		// Every key of RanchPlaces must name a row of RanchScene, or the made lookup throws.
		foreach (KeyValuePair<string, Vector3> place in RanchPlaces)
		{
			made[place.Key].transform.position = place.Value;
		}
		// A cow kicks a wolf that comes within a few metres and moos when it comes within twenty; the calf lows sooner.
		foreach (string cow in new[] { "Cow 1", "Cow 2" })
		{
			Area(cow + "/Inner Area", 3f);
			Area(cow + "/Outer Area", 20f);
		}
		Area("Calf/Outer Area", 25f);
		made["Jump Area"].GetComponent<BoxCollider>().isTrigger = true;
		// The box is centred at (100, 0, 75) and is 30 wide, so it spans x 85 to 115 and z 73 to
		// 77, and a wolf heading straight from (100, 0, 60) to the calf at z 100 passes through
		// it.
		made["Jump Area"].GetComponent<BoxCollider>().size = new Vector3(30f, 4f, 4f);
		// The camera starts 4 up and 8 behind the wolf's start, at (100, 4, 52).
		made["Main Camera"].transform.position = RanchPlaces["Wolf"] + new Vector3(0f, 4f, -8f);
		values = RanchValues();
		// The loop walks a copy of the MonoBehaviours, so sceneScripts itself is not enumerated
		// while each script is filled from the values set just above.
		foreach (Component script in sceneScripts.OfType<MonoBehaviour>().ToList())
		{
			Fill(script, script.gameObject, true);
		}
		inGameLevel = false;
	}

	/// <summary>
	/// Every path passed here must carry a SphereCollider in RanchScene.
	/// </summary>
	static void Area(string path, float radius)
	{
		SphereCollider area = made[path].GetComponent<SphereCollider>();
		area.isTrigger = true;
		area.radius = radius;
	}
}

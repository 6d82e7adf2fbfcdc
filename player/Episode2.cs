// Episode 2's objects in the game levels: Slough Creek's den sites with their territories, the territory minimap, the
// rendezvous and ranch entry, the mission values and the map's legend; Amethyst Mountain's way to Slough Creek; the
// ground under each level; and the parts of the title's prefabs that the pups and scent marks need.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	// Slough Creek's den sites, by the names their saves keep, and where each lies. The last one opens to an
	// experienced wolf.
	static readonly string[] DenNames = { "DenMarker-SaddleMeadows", "DenMarker-CreekBank", "DenMarker-Cottonwoods", "DenMarker-GreatCaverns" };
	static readonly Vector3[] DenPlaces = { new Vector3(900f, 0f, 1180f), new Vector3(1150f, 0f, 1150f), new Vector3(700f, 0f, 950f),
		new Vector3(1050f, 0f, 700f) };

	// How far a den's territory reaches; its trigger is as wide until the den is chosen.
	const float TerritoryRadius = 60f;

	// How far from its den a den's hunting grounds lie.
	const float HuntingGroundsDistance = 70f;

	// The way to Slough Creek at Amethyst Mountain: a marker and a collider that show while the wolf has a mate.
	static readonly Vector3 ToSloughCreekPlace = new Vector3(1000f, 0f, 1060f);

	// The way into the cattle ranch at Slough Creek, which opens in spring.
	static readonly Vector3 CattleEntryPlace = new Vector3(1300f, 0f, 1250f);

	// The summer rendezvous site, the end of the final journey.
	static readonly Vector3 RendezvousPlace = new Vector3(1400f, 0f, 600f);

	static readonly string[] MapLegend = { "Wolf", "Mate", "Pack", "Pups" };
	static readonly Color[] MapColors = { new Color(1f, 0.9f, 0f), new Color(1f, 0f, 1f), new Color(0f, 1f, 1f), new Color(0f, 1f, 0f) };

	// The sites that the compass shows, with the level's other fixed missions.
	static IEnumerable<string> Episode2Sites
	{
		get { return DenNames.Select(d => "Dens/" + d).Concat(new[] { "To Slough Creek" }); }
	}

	// The objects of Episode 2 in a level: the territory minimap's parts and the ground everywhere; each den has its
	// trigger, the two markers that bound its territory and its map marker.
	static string[][] Episode2Scene(int level)
	{
		List<string[]> scene = new List<string[]>
		{
			new[] { "Territory/TerritoryMinimapMarker" },
			new[] { "Territory/TerritoryMinimapMarker/Icon", "MeshRenderer" },
			new[] { "Territory/Minimap Plane", "MeshRenderer" },
			new[] { "Territory Wedges", "TerritoryWedges" },
			new[] { "Ground", "BoxCollider" },
		};
		if (level == Loader.amethyst)
		{
			scene.Add(new[] { "To Slough Creek", "Rigidbody", "ToSloughCreek" });
			scene.Add(new[] { "To Slough Creek/MapMarker", "MeshRenderer" });
			scene.Add(new[] { "To Slough Creek/Collider", "SphereCollider" });
		}
		if (level == Loader.slough)
		{
			foreach (string den in DenNames)
			{
				scene.Add(new[] { "Dens/" + den, "Rigidbody", "DenDescriptor" });
				scene.Add(new[] { "Dens/" + den + "/Collider", "SphereCollider" });
				scene.Add(new[] { "Dens/" + den + "/Perimeter 1" });
				scene.Add(new[] { "Dens/" + den + "/Perimeter 2" });
				scene.Add(new[] { "Dens/" + den + "/Hunting Grounds" });
				scene.Add(new[] { "Dens/" + den + "/MapMarker", "MeshRenderer" });
			}
		}
		return scene.ToArray();
	}

	// Places Episode 2's objects and adds their inspector values to the level's.
	static void BuildEpisode2(int level)
	{
		for (int i = 0; i < 4; i++)
		{
			Child(made["Territory Wedges"], "Wedge " + (i + 1)).AddComponent<MeshRenderer>();
		}
		// The territory's minimap is shared with the pack in a networked game.
		made["Territory"].AddComponent<PhotonView>();
		// The land is solid: the ground under a point is found by a ray down to the terrain's collider, on the
		// landscape layer.
		BoxCollider ground = made["Ground"].GetComponent<BoxCollider>();
		ground.center = Middle + Vector3.down * 5f;
		ground.size = new Vector3(2000f, 10f, 2000f);
		made["Ground"].layer = Layers.scape;
		if (level == Loader.amethyst)
		{
			made["To Slough Creek"].transform.position = ToSloughCreekPlace;
			Trigger(made["To Slough Creek"], 15f);
		}
		if (level == Loader.slough)
		{
			made["Rendezvous"].transform.position = RendezvousPlace;
			made["Rendezvous"].AddComponent<Rigidbody>();
			Trigger(made["Rendezvous"], 25f);
			made["Cattle Entry Sphere"].transform.position = CattleEntryPlace;
			SphereCollider entry = made["Cattle Entry Sphere"].GetComponent<SphereCollider>();
			entry.isTrigger = true;
			entry.radius = 20f;
			for (int i = 0; i < DenNames.Length; i++)
			{
				GameObject den = made["Dens/" + DenNames[i]];
				den.transform.position = DenPlaces[i];
				Trigger(den, TerritoryRadius);
				// The territory spreads from the first marker's facing round to its back, four wedges of 45 degrees, on
				// the side that faces the spawn.
				Vector3 toSpawn = Spawns[level] - DenPlaces[i];
				den.transform.Find("Perimeter 1").rotation = Quaternion.Euler(0f, Mathf.Atan2(toSpawn.x, toSpawn.z) * Mathf.Rad2Deg - 90f, 0f);
				// The mate hunts out of sight of the pups, to the side of the den, clear of the elk ground ahead of the spawn.
				den.transform.Find("Hunting Grounds").position = DenPlaces[i] + Vector3.Cross(Vector3.up, toSpawn).normalized * HuntingGroundsDistance;
			}
		}
		values.AddRange(new List<object[]>
		{
			new object[] { typeof(TerritoryWedges), "wedges", (Func<Component, object>)(s => Enumerable.Range(1, 4).Select(i => made["Territory Wedges"].transform.Find("Wedge " + i).gameObject).ToArray()) },
			new object[] { typeof(TerritoryQuality), "mapPlane", (Func<Component, object>)(s => made["Territory/Minimap Plane"]) },
			new object[] { typeof(TerritoryQuality), "mapCamGO", (Func<Component, object>)(s => ((TerritoryQuality)s).mapCam.gameObject) },
			new object[] { typeof(GroundHeightManager), "layerMask", (LayerMask)(1 << Layers.scape) },
			new object[] { typeof(Den), "nearestStrangerFlockPrefab", (Func<Component, object>)(s => made["Stranger Flock"]) },
			new object[] { typeof(Den), "chooseDenExplanation", (Func<Component, object>)(s => DenExplanation(s.name)) },
			new object[] { typeof(Den), "unlockableDenSite", (Func<Component, object>)(s => s.name == DenNames[3]) },
			new object[] { typeof(Den), "huntingGrounds", (Func<Component, object>)(s => s.transform.Find("Hunting Grounds")) },
			new object[] { typeof(PupManager), "puppyButtons", 4 },
			new object[] { typeof(TimeOfDayManager), "dayTimes", (Func<Component, object>)AmbientSounds },
			// Defend Den: a wave after the first breather, then one after each breather, more of them the harder the
			// game. The predators' flocks and the eagle are the creatures' prefabs.
			new object[] { typeof(DefendDenMission), "numberOfPredatorsToDefeatByDifficulty", new[] { 2, 3, 4 } },
			new object[] { typeof(DefendDenMission), "attackSequenceByDifficulty", new[]
			{
				new DefendDenAttackSequence { sequence = new[] { DefendDenState.CoyoteRaid, DefendDenState.GrizzlyRaid } },
				new DefendDenAttackSequence { sequence = new[] { DefendDenState.CoyoteRaid, DefendDenState.CougarRaid, DefendDenState.GrizzlyRaid } },
				new DefendDenAttackSequence { sequence = new[] { DefendDenState.CoyoteRaid, DefendDenState.EagleRaid, DefendDenState.CougarRaid, DefendDenState.RandomRaid } },
			} },
			new object[] { typeof(DefendDenMission), "initialBreatherDuration", 90f },
			new object[] { typeof(DefendDenMission), "minBreatherDurationByDifficulty", new[] { 90f, 60f, 45f } },
			new object[] { typeof(DefendDenMission), "maxBreatherDurationByDifficulty", new[] { 150f, 120f, 90f } },
			new object[] { typeof(DefendDenMission), "predatorSpawnDistance", 60f },
			new object[] { typeof(DefendDenMission), "eagleSpawnDistance", 40f },
			new object[] { typeof(DefendDenMission), "eagleSpawnHeight", 30f },
			new object[] { typeof(GrowPupsMission), "predatorMinBreatherDurationByDifficulty", new[] { 180f, 120f, 90f } },
			new object[] { typeof(GrowPupsMission), "predatorMaxBreatherDurationByDifficulty", new[] { 300f, 240f, 180f } },
			// The final journey ends when the family stands together at the rendezvous.
			new object[] { typeof(WalkaboutState), "pickupGenerationIntervalJourneyByDifficulty", new[] { 150f, 120f, 90f } },
			new object[] { typeof(WalkaboutState), "eagleGenerationIntervalByDifficulty", new[] { 300f, 240f, 180f } },
			new object[] { typeof(FinalJourneyMission), "minDistanceForFinalHowl", 20f },
			new object[] { typeof(FinalJourneyMission), "zoneRadius", 15f },
			new object[] { typeof(FinalJourneyMission), "triumphVolume", 1f },
			new object[] { typeof(RendezvousGUI), "windowX", 20 },
			new object[] { typeof(RendezvousGUI), "windowY", 200 },
			new object[] { typeof(RendezvousGUI), "windowWidth", 220 },
			new object[] { typeof(RendezvousGUI), "windowMinHeight", 80 },
			new object[] { typeof(RendezvousGUI), "headingHeight", 30 },
			new object[] { typeof(RendezvousGUI), "entryHeight", 24 },
			new object[] { typeof(RendezvousGUI), "starWidth", 20 },
			new object[] { typeof(RendezvousGUI), "starHeight", 20 },
			// The map's legend, a marker and icon for each kind of wolf on it; in Episode 2 the map starts the journey.
			new object[] { typeof(WorldMap), "mapTitle", TerrainNames[level].Replace(' ', '\n') },
			new object[] { typeof(WorldMap), "legendStrings", MapLegend },
			new object[] { typeof(WorldMap), "markerTextures", Blanks("Map marker", MapLegend.Length) },
			new object[] { typeof(WorldMap), "markerIcons", Blanks("Map icon", MapLegend.Length) },
			new object[] { typeof(WorldMap), "legendColors", MapColors.Select((c, i) => MapColor("Map legend " + i, c)).ToArray() },
			new object[] { typeof(WorldMap), "colorsNoAlpha", new Color[MapLegend.Length] },
			new object[] { typeof(FinalJourneyMission), "cattleEntrySphere", (Func<Component, object>)(s => made["Cattle Entry Sphere"]) },
		});
	}

	// What the pups need beyond the wolves' parts: the state in which a pup backs off, a skinned body whose bounds
	// place its buttons, the turns it does when put down, and the food that a wolf brings up for it, which lands a
	// little ahead of its head. The wolves' scent marks too.
	static List<Component> PupParts()
	{
		Child(made["Wolf Pup/Wolf Body"], "Pup Mesh").AddComponent<SkinnedMeshRenderer>();
		FeedParticleEffect feed = new GameObject("Feed Effect").AddComponent<FeedParticleEffect>();
		feed.flowEmitter = Child(feed.gameObject, "Flow").AddComponent<ParticleEmitter>();
		feed.chunkEmitter = Child(feed.gameObject, "Chunks").AddComponent<ParticleEmitter>();
		feed.foodOnGround = Child(feed.gameObject, "Food").transform;
		feed.foodOnGround.localPosition = new Vector3(0f, 0f, 0.5f);
		Child(feed.foodOnGround.gameObject, "Food Mesh").AddComponent<MeshRenderer>();
		feed.delayBeforeStarting = 0.3f;
		feed.duration = 1f;
		feed.delayBeforeDestroying = 2f;
		made["Wolf"].GetComponent<WolfWalker>().feedParticleEffectPrefab = feed;
		made["Wolf Mate"].GetComponent<FeedPupState>().particleEffectPrefab = feed;
		// The scent marks that wolves leave on their territory.
		GameObject pee = new GameObject("Pee");
		Child(pee, "Drops").AddComponent<ParticleEmitter>();
		made["Wolf"].GetComponent<WolfFSM>().peeParticlesPrefab = pee;
		made["Wolf"].GetComponent<WolfFSM>().limpyPeeParticlesPrefab = pee;
		made["Wolf Mate"].GetComponent<MatePeeState>().peeParticlesPrefab = pee;
		// A pup put down does one of its idle turns.
		made["Wolf Pup"].GetComponent<RandomAnimationState>().animationNames = new[] { "Sit", "Shake", "Yawn" };
		return new List<Component> { made["Wolf Pup"].AddComponent<BackOffState>() };
	}

	// Each time of day has its ambient sounds, which fade out when winter gives way to spring.
	static TimesOfDay AmbientSounds(Component manager)
	{
		TimesOfDay times = ((TimeOfDayManager)manager).dayTimes;
		foreach (System.Reflection.FieldInfo time in typeof(TimesOfDay).GetFields())
		{
			((TimeOfDay)time.GetValue(times)).ambientAudioRoot = Child(manager.gameObject, "Ambient " + time.Name).AddComponent<AudioFader>();
		}
		return times;
	}

	static Material MapColor(string name, Color color)
	{
		Material material = (Material)Resources.Load(name, typeof(Material));
		material.color = color;
		return material;
	}

	// A trigger child named Collider, heard by the kinematic body of its parent.
	static void Trigger(GameObject site, float radius)
	{
		site.GetComponent<Rigidbody>().isKinematic = true;
		SphereCollider trigger = site.transform.Find("Collider").GetComponent<SphereCollider>();
		trigger.isTrigger = true;
		trigger.radius = radius;
	}

	static string DenExplanation(string den)
	{
		string place = den.Substring(den.IndexOf('-') + 1);
		return "This den lies at " + string.Concat(place.Select(c => char.IsUpper(c) && c != place[0] ? " " + c : c.ToString()))
			+ ". Make it your home, where you will raise your pups?";
	}
}

// The systems of a game level that the wolf's play needs: the fence's walls, the camera rig that the wolf's camera
// moves, the scene's baked lightmaps that each time of day replaces, the music's tracks, the weather's rain, wind and
// thunder, and the options windows' texts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Program
{
	// The cameras that ride on the wolf's camera rig; the others keep their own places.
	static readonly string[] RigCameras = { "Main Camera", "Near Camera", "Far Camera", "Scent Camera", "Scent Plume Camera" };

	// The music machine's tracks, each a state named as the game asks for it; each loops (a blip track plays once).
	static readonly string[] MusicTracks = { "Exploration-Woods", "Family Theme", "Freeplay", "Low Hunt", "High Hunt", "Chase", "Wary",
		"Forboding", "Major Danger", "Death", "Go to sleep", "wake up" };

	// The thunderstorm's bolt and the fire that a strike lights in a tree.
	static readonly string[][] StormPrefabs =
	{
		new[] { "Thunderbolt", "Thunderbolt" },
		new[] { "Fire", "AudioSource" },
	};

	static readonly TimeOfDayManager.Location[] Locations = { TimeOfDayManager.Location.AmethystMtn, TimeOfDayManager.Location.AmethystMtn,
		TimeOfDayManager.Location.SloughCreekSnow, TimeOfDayManager.Location.LostRiver };

	static void BuildLevelSystems(int level)
	{
		using (Engine.Prefabs())
		{
			MakeObjects(StormPrefabs);
		}
		// The fence's sides are walls 10 m high along the terrain's middle square.
		foreach (string side in new[] { "Back", "Front", "Left", "Right" })
		{
			GameObject wall = made["Outer fence 2k/" + side];
			wall.layer = Layers.obstacles;
			wall.AddComponent<BoxCollider>().size = side == "Back" || side == "Front" ? new Vector3(2f * FenceHalfSize, 10f, 1f)
				: new Vector3(1f, 10f, 2f * FenceHalfSize);
		}
		foreach (string track in MusicTracks.Concat(new[] { "Exploration-Open", "Final Journey" }))
		{
			string path = "MissionManager/MusicManager/" + track;
			if (!made.ContainsKey(path))
			{
				sceneScripts.AddRange(MakeObjects(new[] { new[] { path, "AudioSource", "MusicStateBase" } }));
			}
			AudioSource music = made[path].GetComponent<AudioSource>();
			music.clip = new AudioClip { name = track };
			music.loop = true;
		}
		GameObject rig = new GameObject("Cameras");
		foreach (string camera in RigCameras)
		{
			made[camera].transform.parent = rig.transform;
		}
		made["Cameras"] = rig;
		// Each time of day loads its own pair of lightmaps into the scene's slots.
		LightmapSettings.lightmaps = Enumerable.Range(0, 2).Select(i => new LightmapData { lightmapFar = Blanks("LightmapFar-" + i, 1)[0],
			lightmapNear = Blanks("LightmapNear-" + i, 1)[0] }).ToArray();
	}

	// Where the wolf's eyes are, which the head and scent views look from.
	static Transform Eyes(GameObject wolf)
	{
		Transform eyes = Child(wolf, "POV").transform;
		eyes.localPosition = new Vector3(0f, 0.8f, 0.6f);
		return eyes;
	}

	static IEnumerable<object[]> LevelSystemValues(int level)
	{
		string services = (Environment.GetEnvironmentVariable("GAME_SERVICES") ?? "http://127.0.0.1:8086").TrimEnd('/');
		return new List<object[]>
		{
			// The options menu's windows: their texts, and the pages that they open on this machine's services.
			new object[] { typeof(CreditsWindow), "creditRoll", new TextAsset("Design\nProgramming\nArt and animation\nMusic and sound\nTesting") },
			new object[] { typeof(HelpWindow), "creditRoll", new TextAsset("Controls & Interface Help\nMove with the arrow keys; press ? for the controls.") },
			new object[] { typeof(QuitWindow), "bodyText", new TextAsset("Thanks for playing! Visit the forum to share your stories.") },
			new object[] { typeof(QuitWindow), "webAddress", services + "/forum" },
			new object[] { typeof(KeyboardLegendWindow), "mobileManualUrl", services + "/manual" },
			new object[] { typeof(LevelData), "cameras", made["Cameras"].transform },
			// Every few minutes the weather may turn to rain (snow on snowy ground) for a few minutes.
			new object[] { typeof(MissionFSM), "weatherSettings.rainCheckIntervalInMinsMinMax", new Vector2(1f, 3f) },
			new object[] { typeof(MissionFSM), "weatherSettings.rainDurationInMinsMinMax", new Vector2(2f, 5f) },
			// Each season's skies and lightmaps are kept under its place's name.
			new object[] { typeof(TimeOfDayManager), "levelLocation", (Func<Component, object>)(s => s.name == "Spring" ? TimeOfDayManager.Location.SloughCreek
				: Locations[level]) },
			new object[] { typeof(ThunderController), "thunderbolt", made["Thunderbolt"].transform },
			new object[] { typeof(ThunderController), "firePrefab", made["Fire"] },
			new object[] { typeof(WeatherHelper), "renderers", (Func<Component, object>)(s => new[] { made["FX_Spit"].GetComponent<ParticleRenderer>() }) },
			// The wind veers a little every half minute or so, and swings round every few minutes.
			new object[] { typeof(WindManager), "smallDirectionChangeMinAngle", 5f },
			new object[] { typeof(WindManager), "smallDirectionChangeMaxAngle", 20f },
			new object[] { typeof(WindManager), "bigDirectionChangeMinAngle", 45f },
			new object[] { typeof(WindManager), "bigDirectionChangeMaxAngle", 120f },
			new object[] { typeof(WindManager), "minTimeBetweenSmallDirectionChanges", 10f },
			new object[] { typeof(WindManager), "maxTimeBetweenSmallDirectionChanges", 40f },
			new object[] { typeof(WindManager), "minTimeBetweenBigDirectionChanges", 120f },
			new object[] { typeof(WindManager), "maxTimeBetweenBigDirectionChanges", 300f },
			new object[] { typeof(WindManager), "directionChangeDamping", 0.5f },
		};
	}
}

// The start program: it plays the scene's part for the title scene (level 0), then runs frames on typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

static class Program
{
	// The title scene: each object's name, then the components it carries. A script that is not in the build yet is left out.
	static readonly string[][] TitleScene =
	{
		new[] { "Main Camera", "Camera", "AudioListener" },
		new[] { "Theme-Music", "AudioSource", "TitleSceneMusicEnforcer" },
		new[] { "Logo", "AudioSource", "Splash", "MultiplayerWindow", "StartMultiplayerWindow", "JoinMultiplayerWindow" },
		new[] { "Wolf Customization Window", "CustomizeWolfWindow", "WolfPreview" },
		new[] { "rules", "RulesGUI" },
		new[] { "Options", "QualityMenu", "AveragedFPS" },
		new[] { "Dialogs", "QuestAlert" },
		new[] { "Title Scene", "TitleSceneShadows", "OldDeviceDetector" },
		new[] { "Game Variant", "GameVariantManager" },
		new[] { "Shop", "IAPScreen", "BuyScreen", "MoreGamesScreen" },
		new[] { "AgeCheq", "AgeCheqScreens" },
		new[] { "CombuManager", "CombuManager", "SteamManager", "CombuAccountRoot", "CombuAccountInfo", "CombuLoginAndRegister",
			"CombuFriendsList", "CombuMessages", "CombuPacks", "CombuNews", "CombuFileSynchronization", "AchievementManager" },
		new[] { "NetworkController", "NetworkController" },
	};

	static readonly string[] LevelNames = { "Splash", "Amethyst Mountain", "Slough Creek", "Lost River", "Cattle Ranch" };

	static int Main(string[] args)
	{
		Assembly.Load("Game");
		Engine.DataDirectory = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
		Engine.RegisterLevel(0, LevelNames[0], BuildTitleScene);
		for (int i = 1; i < LevelNames.Length; i++)
		{
			Engine.RegisterLevel(i, LevelNames[i], null);
		}
		Engine.LoadLevelNow(0);

		string line;
		while (!Engine.QuitRequested && (line = Console.In.ReadLine()) != null)
		{
			string[] words = line.Trim().Split(new[] { ' ' }, 2);
			string rest = words.Length > 1 ? words[1] : "";
			switch (words[0])
			{
			case "":
				break;
			case "frames":
				Engine.Frames(int.Parse(rest));
				break;
			case "screen":
				Engine.ScreenLines().ForEach(Console.WriteLine);
				break;
			case "click":
				if (!Engine.Click(rest))
				{
					Console.WriteLine("No control named " + rest);
				}
				break;
			case "type":
				Engine.Type(rest);
				break;
			case "key":
				string[] key = rest.Split(' ');
				Engine.HoldKey(key[0], int.Parse(key[1]));
				break;
			case "axis":
				string[] axis = rest.Split(' ');
				Engine.HoldAxis(axis[0], float.Parse(axis[1], CultureInfo.InvariantCulture), int.Parse(axis[2]));
				break;
			case "quit":
				Application.Quit();
				break;
			default:
				Console.WriteLine("Unknown command: " + line);
				break;
			}
		}
		Application.Quit();
		return 0;
	}

	static void BuildTitleScene()
	{
		List<GameObject> built = new List<GameObject>();
		foreach (string[] entry in TitleScene)
		{
			GameObject go = new GameObject(entry[0]);
			if (entry[0] == "Main Camera")
			{
				go.tag = "MainCamera";
			}
			built.Add(go);
			for (int i = 1; i < entry.Length; i++)
			{
				Type type = FindType(entry[i]);
				if (type != null)
				{
					go.AddComponent(type);
				}
			}
		}
		// The inspector's part: a uGUI or GameObject field left empty gets a child object, named after the field,
		// that carries a component of the field's type.
		foreach (GameObject go in built)
		{
			foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
			{
				foreach (FieldInfo f in script.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
				{
					Type t = f.FieldType;
					if ((t == typeof(GameObject) || t == typeof(RectTransform) || t.Namespace == "UnityEngine.UI" && typeof(Component).IsAssignableFrom(t)) && f.GetValue(script) == null)
					{
						GameObject child = new GameObject(f.Name);
						child.transform.parent = go.transform;
						f.SetValue(script, t == typeof(GameObject) ? (object)child : child.AddComponent(t));
					}
				}
			}
		}
	}

	static Type FindType(string name)
	{
		foreach (Assembly a in AppDomain.CurrentDomain.GetAssemblies())
		{
			Type t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false) ?? a.GetType("Combu." + name, false);
			if (t != null && typeof(Component).IsAssignableFrom(t))
			{
				return t;
			}
		}
		return null;
	}
}

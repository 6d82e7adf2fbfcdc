/*
 * Turns a saved game into a tree of Hashtables and back. Each nested type pairs a GetJSONData,
 * which adds its fields under fixed string keys, with a static FromJSONData that reads the same
 * keys, so a key renamed on one side breaks loading. Persist builds the top table, has
 * MiniJsonExtensions write and indent it, passes the text through Encryption.ApplyXOR and writes
 * the file; ReadSave reverses this and DeserializeJSONData hands each part to its nested reader.
 * Vectors, quaternions and colours are flattened into one float per component, enums are stored as
 * ints, and ArrayLists of nested objects go through ToJSONList and FromJSONList.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// SaveGameFacade holds one saved game (a save file of its category): the player's wolf and mate, the other
/// players, carcasses, strangers, pups, story state, difficulty, location and time of day. Like its
/// sibling WolfDataFacade it is written as JSON through MiniJsonExtensions and Encryption.ApplyXOR, and
/// a file that is still plaintext is read as it is.
/// </summary>
[System.Serializable]
public class SaveGameFacade
{
	/// <summary>
	/// GetJSONData never writes path, so a loaded save always takes its path from where it was
	/// read.
	/// </summary>
	public string path;
	/// <summary>
	/// Persist writes this as DateTime.Now.Ticks, counted in 100-nanosecond ticks, in text form; on
	/// a new save it stays null until the first timestamped Persist.
	/// </summary>
	public string modified;
	public string fileName = "Not set";
	public SaveGameCategory category;
	/// <summary>
	/// combuId and combuUserId keep "-1" when the JSON lacks their keys.
	/// </summary>
	public string combuId = "-1";
	public string combuUserId = "-1";

	public PCData pcData;
	/// <summary>
	/// These lists hold Carcass, Wolf, StrangerWolf and Wolf items in that order of fields; a null
	/// list is saved as null and read back as null.
	/// </summary>
	public ArrayList carcasses;
	public ArrayList multiplayerOtherPlayers;
	public ArrayList strangerWolves;
	public ArrayList pups;

	public bool transitionToSloughCreek;
	public bool isCattleRanchAutosave;
	public bool easyDifficultyEagleSpent;

	// Episode 2 story state.
	public int defendDenProgress;
	public string den;
	public string missionStatus;

	public int difficulty;
	public int lowestDifficulty;
	public int timeOfDay;
	public int locationIndex;

	public int multiplayerGameType;
	public int multiplayerChatMode;
	public int multiplayerMaxPlayers;

	/// <summary>
	/// A wolf as a save stores it: the player, the mate, another player, or a pup.
	/// </summary>
	[System.Serializable]
	public class Wolf
	{
		public string name;
		public int id;
		public Vector3 location;
		public Quaternion rotation;
		public float health;
		public float energy;
		public float extraFood;
		public Sex sex;
		public float tintSelection;
		public float graySelection;
		public Color color;
		public int peltPackageIndex;
		public int peltIndexInPackage;
		public int howlIndex;
		public int bodyExtraIndex;
		public float speed;
		public float strength;
		public float stamina;
		public float speedModifier;
		public float strengthModifier;
		public float staminaModifier;
		public float size;
		// A pup's weight; 0 means none was saved.
		public float weight;
		public RiverCrossingStatus riverCrossingStatus;

		/// <summary>
		/// Health and ExtraFood only wrap their fields, so either name reaches the same value.
		/// </summary>
		public float Health
		{
			get { return health; }
			set { health = value; }
		}

		public float ExtraFood
		{
			get { return extraFood; }
			set { extraFood = value; }
		}

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			data.Add("Name", name);
			data.Add("ID", id);
			AddVector3(data, "Location", location);
			// The quaternion is saved as its raw x, y, z and w and is read back without
			// normalising.
			data.Add("Rotation.x", rotation.x);
			data.Add("Rotation.y", rotation.y);
			data.Add("Rotation.z", rotation.z);
			data.Add("Rotation.w", rotation.w);
			data.Add("Health", health);
			data.Add("Energy", energy);
			data.Add("Extra Food", extraFood);
			// Enums such as Sex go in as their int value and come back with a cast, so reordering
			// an enum's members changes what existing saves mean.
			data.Add("Sex", (int)sex);
			data.Add("Tint Selection", tintSelection);
			data.Add("Gray Selection", graySelection);
			data.Add("Color.r", color.r);
			data.Add("Color.g", color.g);
			data.Add("Color.b", color.b);
			data.Add("Color.a", color.a);
			data.Add("Pelt Package Index", peltPackageIndex);
			data.Add("Pelt Index In Package", peltIndexInPackage);
			data.Add("Howl Index", howlIndex);
			data.Add("Body Extra Index", bodyExtraIndex);
			data.Add("Speed", speed);
			data.Add("Strength", strength);
			data.Add("Stamina", stamina);
			data.Add("Speed Modifier", speedModifier);
			data.Add("Strength Modifier", strengthModifier);
			data.Add("Stamina Modifier", staminaModifier);
			data.Add("Size", size);
			data.Add("Weight", weight);
			// A null status is saved as null, and FromJSONData turns a null, missing or non-table
			// value back into null.
			data.Add("River Crossing Status", riverCrossingStatus == null ? null : riverCrossingStatus.GetJSONData());
			return data;
		}

		public static Wolf FromJSONData(Hashtable data)
		{
			Wolf wolf = new Wolf();
			// A missing Name reads as null instead of throwing, unlike the numeric fields.
			wolf.name = (string)data["Name"];
			wolf.id = ReadInt(data, "ID");
			wolf.location = ReadVector3(data, "Location");
			wolf.rotation = new Quaternion(ReadFloat(data, "Rotation.x"), ReadFloat(data, "Rotation.y"),
				ReadFloat(data, "Rotation.z"), ReadFloat(data, "Rotation.w"));
			wolf.health = ReadFloat(data, "Health");
			wolf.energy = ReadFloat(data, "Energy");
			wolf.extraFood = ReadFloat(data, "Extra Food");
			wolf.sex = (Sex)ReadInt(data, "Sex");
			wolf.tintSelection = ReadFloat(data, "Tint Selection");
			wolf.graySelection = ReadFloat(data, "Gray Selection");
			wolf.color = new Color(ReadFloat(data, "Color.r"), ReadFloat(data, "Color.g"),
				ReadFloat(data, "Color.b"), ReadFloat(data, "Color.a"));
			wolf.peltPackageIndex = ReadInt(data, "Pelt Package Index");
			wolf.peltIndexInPackage = ReadInt(data, "Pelt Index In Package");
			wolf.howlIndex = ReadInt(data, "Howl Index");
			wolf.bodyExtraIndex = ReadInt(data, "Body Extra Index");
			wolf.speed = ReadFloat(data, "Speed");
			wolf.strength = ReadFloat(data, "Strength");
			wolf.stamina = ReadFloat(data, "Stamina");
			wolf.speedModifier = ReadFloat(data, "Speed Modifier");
			wolf.strengthModifier = ReadFloat(data, "Strength Modifier");
			wolf.staminaModifier = ReadFloat(data, "Stamina Modifier");
			wolf.size = ReadFloat(data, "Size");
			wolf.weight = ReadFloat(data, "Weight");
			Hashtable river = data["River Crossing Status"] as Hashtable;
			wolf.riverCrossingStatus = river == null ? null : RiverCrossingStatus.FromJSONData(river);
			return wolf;
		}
	}

	/// <summary>
	/// The player character: its wolf, mate, experience, statistics, the strangers met at each
	/// trigger, and its episode 2 territory.
	/// </summary>
	[System.Serializable]
	public class PCData
	{
		public Wolf wolf;
		public MateData mate;
		public bool haveMate;
		public int experience;
		public WolfStats stats;
		// StrangerStatistics, one per stranger trigger.
		public ArrayList npcsMetData = new ArrayList();
		public Ep2Territory ep2Territory;

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			// wolf must be set here, while mate, stats and ep2Territory may be null.
			data.Add("Wolf", wolf.GetJSONData());
			data.Add("Mate", mate == null ? null : mate.GetJSONData());
			data.Add("Have Mate", haveMate);
			data.Add("Experience", experience);
			data.Add("Statistics", stats == null ? null : stats.GetJSONData());
			// Each entry is cast to StrangerStatistics, so any other kind of item in npcsMetData
			// throws.
			data.Add("NPCs Met", ToJSONList(npcsMetData, item => ((StrangerStatistics)item).GetJSONData()));
			data.Add("Ep2 Territory", ep2Territory == null ? null : ep2Territory.GetJSONData());
			return data;
		}

		public static PCData FromJSONData(Hashtable data)
		{
			PCData pc = new PCData();
			pc.wolf = Wolf.FromJSONData((Hashtable)data["Wolf"]);
			Hashtable mate = data["Mate"] as Hashtable;
			pc.mate = mate == null ? null : MateData.FromJSONData(mate);
			// A missing or null "Have Mate" throws here, since null cannot be unboxed to bool.
			pc.haveMate = (bool)data["Have Mate"];
			pc.experience = ReadInt(data, "Experience");
			Hashtable stats = data["Statistics"] as Hashtable;
			pc.stats = stats == null ? null : WolfStats.FromJSONData(stats);
			// Unlike the top-level lists, this one falls back to an empty list when the JSON holds
			// null, so npcsMetData is never null after loading.
			pc.npcsMetData = FromJSONList(data["NPCs Met"], StrangerStatistics.FromJSONData) ?? new ArrayList();
			Hashtable territory = data["Ep2 Territory"] as Hashtable;
			pc.ep2Territory = territory == null ? null : Ep2Territory.FromJSONData(territory);
			return pc;
		}
	}

	[System.Serializable]
	public class MateData
	{
		public Wolf wolf;
		public int howlIndex;

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			data.Add("Wolf", wolf.GetJSONData());
			data.Add("Howl Index", howlIndex);
			return data;
		}

		public static MateData FromJSONData(Hashtable data)
		{
			MateData mate = new MateData();
			mate.wolf = Wolf.FromJSONData((Hashtable)data["Wolf"]);
			mate.howlIndex = ReadInt(data, "Howl Index");
			return mate;
		}
	}

	/// <summary>
	/// How many strangers the player has met at one stranger trigger, and the experience at which
	/// they disperse.
	/// </summary>
	[System.Serializable]
	public class StrangerStatistics
	{
		public string triggerName;
		public int npcsMet;
		public int dispersalThreshold;

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			data.Add("Trigger Name", triggerName);
			data.Add("NPCs Met", npcsMet);
			data.Add("Dispersal Threshold", dispersalThreshold);
			return data;
		}

		public static StrangerStatistics FromJSONData(Hashtable data)
		{
			StrangerStatistics stats = new StrangerStatistics();
			stats.triggerName = (string)data["Trigger Name"];
			// Here "NPCs Met" is a count, while in PCData the same key holds a list; the two live
			// in different tables, so they do not clash.
			stats.npcsMet = ReadInt(data, "NPCs Met");
			stats.dispersalThreshold = ReadInt(data, "Dispersal Threshold");
			return stats;
		}
	}

	/// <summary>
	/// Whether one member of a stranger pack is still alive.
	/// </summary>
	[System.Serializable]
	public class StrangerWolf
	{
		public string packName;
		public string name;
		public bool isAlive;

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			data.Add("Pack Name", packName);
			data.Add("Name", name);
			data.Add("Is Alive", isAlive);
			return data;
		}

		public static StrangerWolf FromJSONData(Hashtable data)
		{
			StrangerWolf stranger = new StrangerWolf();
			stranger.packName = (string)data["Pack Name"];
			stranger.name = (string)data["Name"];
			stranger.isAlive = (bool)data["Is Alive"];
			return stranger;
		}
	}

	/// <summary>
	/// A carcass left in the world, placed again by MissionFSM.PlaceCarcass on load.
	/// </summary>
	[System.Serializable]
	public class Carcass
	{
		public Vector3 location;
		public float foodValue;
		public float maxFoodValue;
		public bool wasKilled;
		public bool isHare;
		public bool isBull;

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			AddVector3(data, "Location", location);
			data.Add("Food Value", foodValue);
			data.Add("Max Food Value", maxFoodValue);
			data.Add("Was Killed", wasKilled);
			data.Add("Is Hare", isHare);
			data.Add("Is Bull", isBull);
			return data;
		}

		public static Carcass FromJSONData(Hashtable data)
		{
			Carcass carcass = new Carcass();
			carcass.location = ReadVector3(data, "Location");
			carcass.foodValue = ReadFloat(data, "Food Value");
			carcass.maxFoodValue = ReadFloat(data, "Max Food Value");
			// Booleans are stored as JSON booleans and unboxed directly, so each of these keys
			// must be present.
			carcass.wasKilled = (bool)data["Was Killed"];
			carcass.isHare = (bool)data["Is Hare"];
			carcass.isBull = (bool)data["Is Bull"];
			return carcass;
		}
	}

	/// <summary>
	/// A copy of a creature's CreatureRiverStatus. The river trigger last touched is kept as its
	/// index in WaterBodyManager's list, since the trigger object itself cannot be saved.
	/// </summary>
	[System.Serializable]
	public class RiverCrossingStatus
	{
		public bool touchedRiverTriggerSinceFixedUpdate;
		/// <summary>
		/// -1 is only the starting value of the parameterless constructor, and FromJSONData
		/// overwrites it with the saved index.
		/// </summary>
		public int lastRiverTriggerTouched = -1;
		public bool ignoreWater;
		public RiverBank closerNonWaterBank;
		public RiverBank currentBank;
		public Vector3 waterEntrancePosition;
		public Vector3 lastInWaterPosition;

		public RiverCrossingStatus()
		{
		}

		/// <summary>
		/// Copies a live status for saving; the trigger object becomes its index through
		/// WaterBodyManager.GetRiverTriggerIndex, the only field not copied as it is.
		/// </summary>
		public RiverCrossingStatus(CreatureRiverStatus status)
		{
			touchedRiverTriggerSinceFixedUpdate = status.touchedRiverTriggerSinceFixedUpdate;
			lastRiverTriggerTouched = WaterBodyManager.GetRiverTriggerIndex(status.lastRiverTriggerTouched);
			ignoreWater = status.ignoreWater;
			closerNonWaterBank = status.closerNonWaterBank;
			currentBank = status.currentBank;
			waterEntrancePosition = status.waterEntrancePosition;
			lastInWaterPosition = status.lastInWaterPosition;
		}

		/// <summary>
		/// The reverse of the copying constructor: GetRiverTrigger turns the saved index back into
		/// a trigger, so the index only means something against the same WaterBodyManager trigger
		/// list.
		/// </summary>
		public void ApplyTo(CreatureRiverStatus status)
		{
			status.touchedRiverTriggerSinceFixedUpdate = touchedRiverTriggerSinceFixedUpdate;
			status.lastRiverTriggerTouched = WaterBodyManager.GetRiverTrigger(lastRiverTriggerTouched);
			status.ignoreWater = ignoreWater;
			status.closerNonWaterBank = closerNonWaterBank;
			status.currentBank = currentBank;
			status.waterEntrancePosition = waterEntrancePosition;
			status.lastInWaterPosition = lastInWaterPosition;
		}

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			data.Add("Touched River Trigger", touchedRiverTriggerSinceFixedUpdate);
			data.Add("Last River Trigger Touched", lastRiverTriggerTouched);
			data.Add("Ignore Water", ignoreWater);
			data.Add("Closer Non Water Bank", (int)closerNonWaterBank);
			data.Add("Current Bank", (int)currentBank);
			AddVector3(data, "Water Entrance Position", waterEntrancePosition);
			AddVector3(data, "Last In Water Position", lastInWaterPosition);
			return data;
		}

		public static RiverCrossingStatus FromJSONData(Hashtable data)
		{
			RiverCrossingStatus status = new RiverCrossingStatus();
			status.touchedRiverTriggerSinceFixedUpdate = (bool)data["Touched River Trigger"];
			status.lastRiverTriggerTouched = ReadInt(data, "Last River Trigger Touched");
			status.ignoreWater = (bool)data["Ignore Water"];
			status.closerNonWaterBank = (RiverBank)ReadInt(data, "Closer Non Water Bank");
			status.currentBank = (RiverBank)ReadInt(data, "Current Bank");
			status.waterEntrancePosition = ReadVector3(data, "Water Entrance Position");
			status.lastInWaterPosition = ReadVector3(data, "Last In Water Position");
			return status;
		}
	}

	/// <summary>
	/// The player's lifetime statistics, saved in both the game save and the wolf file.
	/// </summary>
	[System.Serializable]
	public class WolfStats
	{
		public int elkHunts;
		public int cowElkKilled;
		public int bullElkKilled;
		public int coyotesKilled;
		public int haresKilled;
		public int carcassesFed;
		public int deaths;
		public int grizzliesChasedAway;
		public int cougarsChasedAway;
		public int pupKillersDefeated;
		public int grizzliesKilled;
		public int cougarsKilled;
		public int strangerWolfSurvivals;
		public int dispersalMateEncounters;
		public float timeInGame;

		public Hashtable GetJSONData()
		{
			Hashtable data = new Hashtable();
			data.Add("Elk Hunts", elkHunts);
			data.Add("Cow Elk Killed", cowElkKilled);
			data.Add("Bull Elk Killed", bullElkKilled);
			data.Add("Coyotes Killed", coyotesKilled);
			data.Add("Hares Killed", haresKilled);
			data.Add("Carcasses Fed", carcassesFed);
			data.Add("Deaths", deaths);
			data.Add("Grizzlies Chased Away", grizzliesChasedAway);
			data.Add("Cougars Chased Away", cougarsChasedAway);
			data.Add("Pup Killers Defeated", pupKillersDefeated);
			data.Add("Grizzlies Killed", grizzliesKilled);
			data.Add("Cougars Killed", cougarsKilled);
			data.Add("Stranger Wolf Survivals", strangerWolfSurvivals);
			data.Add("Dispersal Mate Encounters", dispersalMateEncounters);
			data.Add("Time In Game", timeInGame);
			return data;
		}

		/// <summary>
		/// Parses a JSON string straight into stats; a missing key throws out of this method, since
		/// nothing here catches it.
		/// </summary>
		public static WolfStats DeserializeJSONData(string json)
		{
			return FromJSONData(MiniJsonExtensions.hashtableFromJson(json));
		}

		public static WolfStats FromJSONData(Hashtable data)
		{
			WolfStats stats = new WolfStats();
			stats.elkHunts = ReadInt(data, "Elk Hunts");
			stats.cowElkKilled = ReadInt(data, "Cow Elk Killed");
			stats.bullElkKilled = ReadInt(data, "Bull Elk Killed");
			stats.coyotesKilled = ReadInt(data, "Coyotes Killed");
			stats.haresKilled = ReadInt(data, "Hares Killed");
			stats.carcassesFed = ReadInt(data, "Carcasses Fed");
			stats.deaths = ReadInt(data, "Deaths");
			stats.grizzliesChasedAway = ReadInt(data, "Grizzlies Chased Away");
			stats.cougarsChasedAway = ReadInt(data, "Cougars Chased Away");
			stats.pupKillersDefeated = ReadInt(data, "Pup Killers Defeated");
			stats.grizzliesKilled = ReadInt(data, "Grizzlies Killed");
			stats.cougarsKilled = ReadInt(data, "Cougars Killed");
			stats.strangerWolfSurvivals = ReadInt(data, "Stranger Wolf Survivals");
			stats.dispersalMateEncounters = ReadInt(data, "Dispersal Mate Encounters");
			stats.timeInGame = ReadFloat(data, "Time In Game");
			return stats;
		}
	}

	/// <summary>
	/// The episode 2 pack's affinity and its territory markings. DenTerritory fills wedgeMarkings
	/// from the live marking objects; a save stores only their positions, which come back in
	/// markingPositions.
	/// </summary>
	[System.Serializable]
	public class Ep2Territory
	{
		public float affinity;
		public Dictionary<Transform, float> wedgeMarkings = new Dictionary<Transform, float>();
		public Dictionary<Vector3, float> markingPositions = new Dictionary<Vector3, float>();

		public Hashtable GetJSONData()
		{
			// Starts from the positions loaded from a save and lays the live markings over them,
			// so a live marking at the same position wins: a loaded {(1, 0, 2): 0.5} and a live
			// marking at (1, 0, 2) with value 0.8 save as 0.8.
			Dictionary<Vector3, float> positions = new Dictionary<Vector3, float>(markingPositions);
			foreach (KeyValuePair<Transform, float> marking in wedgeMarkings)
			{
				// Unity's null check also catches destroyed marking objects, so their positions
				// are skipped.
				if (marking.Key != null)
				{
					positions[marking.Key.position] = marking.Value;
				}
			}

			ArrayList markings = new ArrayList();
			// Each marking becomes a table of Position.x, Position.y, Position.z and Value inside
			// the Markings list.
			foreach (KeyValuePair<Vector3, float> position in positions)
			{
				Hashtable marking = new Hashtable();
				AddVector3(marking, "Position", position.Key);
				marking.Add("Value", position.Value);
				markings.Add(marking);
			}

			Hashtable data = new Hashtable();
			data.Add("Affinity", affinity);
			data.Add("Markings", markings);
			return data;
		}

		public static Ep2Territory FromJSONData(Hashtable data)
		{
			Ep2Territory territory = new Ep2Territory();
			territory.affinity = ReadFloat(data, "Affinity");
			// "Markings" must be present and be a list of tables. Only markingPositions is filled
			// here, and wedgeMarkings stays empty.
			foreach (Hashtable marking in (ArrayList)data["Markings"])
			{
				territory.markingPositions[ReadVector3(marking, "Position")] = ReadFloat(marking, "Value");
			}
			return territory;
		}
	}

	/// <summary>
	/// A new, empty save that Persist will write to the given path. Its category is the one the
	/// game is saving in now.
	/// </summary>
	public static SaveGameFacade NewSave(string path)
	{
		// pcData and the lists start null; pcData must be set before Persist, because GetJSONData
		// calls it without a check.
		SaveGameFacade save = new SaveGameFacade();
		save.path = path;
		save.fileName = Path.GetFileName(path);
		save.category = GlobalStated.CurrentSaveCategory;
		return save;
	}

	/// <summary>
	/// Reads a save file. A file that is missing or cannot be read as a save gives null, so the
	/// lists of saves leave it out.
	/// </summary>
	public static SaveGameFacade ReadSave(string path)
	{
		try
		{
			string text = File.ReadAllText(path);
			// The same test as CombuFileSynchronization: a plaintext save names its wolf, and
			// anything else was written through the XOR.
			if (!text.Contains("Speed") && !text.Contains("Wolf"))
			{
				// Plaintext JSON from Wolf.GetJSONData always holds the key Speed, so a plain save
				// passes this test unchanged.
				text = Encryption.ApplyXOR(text);
			}
			SaveGameFacade save = DeserializeJSONData(text);
			save.path = path;
			return save;
		}
		catch (Exception e)
		{
			// Only the message is logged here, without the stack trace that Persist's log
			// includes.
			Debug.LogError("Failed to read save " + path + ": " + e.Message);
			return null;
		}
	}

	/// <summary>
	/// Writes the save to its path. Like WolfDataFacade.Persist, a failed write is only logged and
	/// the list of saves is marked dirty either way.
	/// </summary>
	public void Persist(bool updateTimestamp = true)
	{
		try
		{
			if (updateTimestamp)
			{
				// With Persist(false), whatever value was loaded or set before is written back
				// unchanged.
				modified = DateTime.Now.Ticks.ToString();
			}
			// The order is toJson, then friendlyFormatJson for indentation, then ApplyXOR on the
			// whole text; ReadSave undoes only the last step before parsing.
			string json = MiniJsonExtensions.friendlyFormatJson(MiniJsonExtensions.toJson(GetJSONData()));
			File.WriteAllText(path, Encryption.ApplyXOR(json));
		}
		catch (Exception e)
		{
			// This catch also takes exceptions from GetJSONData, such as a null pcData, and not
			// only from the write.
			Debug.LogError("Failed to save game: " + e);
		}

		SaveUtil.UpdateCache();
	}

	public Hashtable GetJSONData()
	{
		// Key names here must match those read in DeserializeJSONData; Hashtable.Add would throw
		// on a repeated key.
		Hashtable data = new Hashtable();
		data.Add("Modified", modified);
		data.Add("File Name", fileName);
		data.Add("Category", (int)category);
		data.Add("Combu Id", combuId);
		data.Add("Combu User Id", combuUserId);

		data.Add("PC Data", pcData.GetJSONData());
		data.Add("Carcasses", ToJSONList(carcasses, item => ((Carcass)item).GetJSONData()));
		data.Add("Multiplayer Other Players", ToJSONList(multiplayerOtherPlayers, item => ((Wolf)item).GetJSONData()));
		data.Add("Stranger Wolves", ToJSONList(strangerWolves, item => ((StrangerWolf)item).GetJSONData()));
		data.Add("Pups", ToJSONList(pups, item => ((Wolf)item).GetJSONData()));

		data.Add("Transition To Slough Creek", transitionToSloughCreek);
		data.Add("Cattle Ranch Autosave", isCattleRanchAutosave);
		data.Add("Easy Difficulty Eagle Spent", easyDifficultyEagleSpent);
		data.Add("Defend Den Progress", defendDenProgress);
		data.Add("Den", den);
		data.Add("Mission Status", missionStatus);
		data.Add("Difficulty", difficulty);
		data.Add("Lowest Difficulty", lowestDifficulty);
		data.Add("Time Of Day", timeOfDay);
		data.Add("Location Index", locationIndex);
		data.Add("Multiplayer Game Type", multiplayerGameType);
		data.Add("Multiplayer Chat Mode", multiplayerChatMode);
		data.Add("Multiplayer Max Players", multiplayerMaxPlayers);
		return data;
	}

	/// <summary>
	/// A missing or unparsable required value throws; ReadSave turns that into null.
	/// </summary>
	public static SaveGameFacade DeserializeJSONData(string json)
	{
		Hashtable data = MiniJsonExtensions.hashtableFromJson(json);
		SaveGameFacade save = new SaveGameFacade();

		// Modified must be present and non-null, since ToString is called on it.
		save.modified = data["Modified"].ToString();
		// Combu sync may rewrite these, and older saves may lack them.
		if (data.ContainsKey("Combu Id"))
		{
			// File Name and Category are only read when "Combu Id" is present; otherwise fileName
			// stays "Not set" and category keeps the enum's zero value.
			save.fileName = data["File Name"].ToString();
			save.category = (SaveGameCategory)ReadInt(data, "Category");
			save.combuId = data["Combu Id"].ToString();
		}
		if (data.ContainsKey("Combu User Id"))
		{
			save.combuUserId = data["Combu User Id"].ToString();
		}

		save.pcData = PCData.FromJSONData((Hashtable)data["PC Data"]);
		// An absent or null top-level list loads as null, with no fallback to an empty list.
		save.carcasses = FromJSONList(data["Carcasses"], Carcass.FromJSONData);
		save.multiplayerOtherPlayers = FromJSONList(data["Multiplayer Other Players"], Wolf.FromJSONData);
		save.strangerWolves = FromJSONList(data["Stranger Wolves"], StrangerWolf.FromJSONData);
		save.pups = FromJSONList(data["Pups"], Wolf.FromJSONData);

		// These flags unbox straight to bool, so a save missing any of them fails to load.
		save.transitionToSloughCreek = (bool)data["Transition To Slough Creek"];
		save.isCattleRanchAutosave = (bool)data["Cattle Ranch Autosave"];
		save.easyDifficultyEagleSpent = (bool)data["Easy Difficulty Eagle Spent"];
		save.defendDenProgress = ReadInt(data, "Defend Den Progress");
		// Den and Mission Status may be null or absent without causing a failure.
		save.den = (string)data["Den"];
		save.missionStatus = (string)data["Mission Status"];
		save.difficulty = ReadInt(data, "Difficulty");
		save.lowestDifficulty = ReadInt(data, "Lowest Difficulty");
		save.timeOfDay = ReadInt(data, "Time Of Day");
		save.locationIndex = ReadInt(data, "Location Index");
		save.multiplayerGameType = ReadInt(data, "Multiplayer Game Type");
		save.multiplayerChatMode = ReadInt(data, "Multiplayer Chat Mode");
		save.multiplayerMaxPlayers = ReadInt(data, "Multiplayer Max Players");
		return save;
	}

	// MiniJSON gives numbers back boxed as long or double, so they go through their text as in
	// WolfDataFacade. A missing key throws.
	static int ReadInt(Hashtable data, string key)
	{
		// A boxed long 3 gives "3" and parses to 3, but a stored 2.5 read here throws
		// FormatException instead of rounding.
		return int.Parse(data[key].ToString());
	}

	static float ReadFloat(Hashtable data, string key)
	{
		// A boxed double is printed as text and parsed back as a float, which narrows it to float
		// precision.
		return float.Parse(data[key].ToString());
	}

	static void AddVector3(Hashtable data, string key, Vector3 v)
	{
		// "Location" becomes the keys Location.x, Location.y and Location.z, and ReadVector3 must
		// be given the same key.
		data.Add(key + ".x", v.x);
		data.Add(key + ".y", v.y);
		data.Add(key + ".z", v.z);
	}

	static Vector3 ReadVector3(Hashtable data, string key)
	{
		return new Vector3(ReadFloat(data, key + ".x"), ReadFloat(data, key + ".y"), ReadFloat(data, key + ".z"));
	}

	static ArrayList ToJSONList(ArrayList items, Func<object, Hashtable> pack)
	{
		// A null list stays null, so the JSON holds null and FromJSONList reads it back as null;
		// an empty list stays an empty array.
		if (items == null)
		{
			return null;
		}
		ArrayList list = new ArrayList();
		foreach (object item in items)
		{
			// Item order is kept, and each item goes through the caller's cast, so an item of the
			// wrong type throws InvalidCastException.
			list.Add(pack(item));
		}
		return list;
	}

	static ArrayList FromJSONList(object json, Func<Hashtable, object> unpack)
	{
		// Anything that is not an ArrayList, including null or a missing key, becomes a null list.
		ArrayList list = json as ArrayList;
		if (list == null)
		{
			return null;
		}
		ArrayList items = new ArrayList();
		// The foreach casts each element to Hashtable, so a list holding anything else throws.
		foreach (Hashtable item in list)
		{
			items.Add(unpack(item));
		}
		return items;
	}
}

/*
 * Declares shared enumeration types at the top level, next to an Enumerations class that has no
 * members. Every enum uses the default int backing, numbered from zero in declaration order. A
 * field left unassigned therefore holds the first member, and inserting or reordering members
 * renumbers every member after the change.
 */
using UnityEngine;

/// <summary>
/// Has no members; the enums below are referenced directly, not through this class.
/// </summary>
public class Enumerations
{
}

public enum Stance		{ Standing, Sitting, Laying };
public enum TerrainType	{ Tundra, Forest, PineForest, Grassland, RockyHighlands };
/// <summary>
/// NONE is first, so an unassigned IceFloe reads as NONE (0).
/// </summary>
public enum IceFloe		{ NONE, SMALL, MEDIUM, LARGE, ARCTICOCEAN };

/// <summary>
/// Hunger is member 0, so a default CreatureState is Hunger, not Unset or NULL, which both sit near
/// the end of the list.
/// </summary>
public enum CreatureState	{ Hunger, HighHunger, RabbitHunger, HeavyHunger, LowHunger, FindFood, Feeding, Watching, Patrolling, Meandering, Sniffing, TrackingCreature,
							  Walking, Following, CreatureHunting, CreatureSearching, CreatureFeeding, Echolocate, Excited, CreatureAttacking, Howling, Pissing, CreaturePanicGroup, CreaturePanicSolo,
							  PanicTree, RunningFromPredator, Healing, Resting, Meditation, Mourning, Dying, OtherCreatureDies, Submitting,
							  Thinking, Climbing, JoinRoost, WaitingToFly, Flying, Unset, SadCalf, HangingFromTree, Cache, NULL }
	
/// <summary>
/// Lurking is 0 and so is the default AI value.
/// </summary>
public enum AI			{ Lurking, Hiding, FallingAsleep, AsleepWasInPack, AsleepWasLone, LonelySeeking, PackSeeking, 
						  					LookAround, Patrol, PatrolGiveUp, Hunt, Follow, PowerSingPrepare, PowerSing, PowerSingAttack, PanicRepell,
						  					PanicSmell, PanicSit, PanicFollow, PanicRun, FindHiding, PanicTree, PanicTreeDown, 
						  					Walking, Pissing, WalkingTrackFootprintsExpectJumpScent, Sleeping, Wandering, WolfRelatedHighAlert,
						  					Searching, Tracking, Backtracking, LocalizeFromTracks, Stunned, Mourning, WhiteTail, Snorkling, TheyGetOrange, 
						  					TheyGetRed }
	
public enum Challenge		{ In, Out, Stighting };
public enum Set				{ High, Low };

/// <summary>
/// Lone is 0, so a new PackRole field starts as Lone.
/// </summary>
public enum PackRole		{ Lone, Kit, Yearling, Pup, Beta, Alpha, Captive };
public enum WhineState		{ Grieving, ReadyToAge, ReadyToLeave, Removal };

//Stats Enumerations
public enum Species 		{ Human, Male, Female, Bull, Cow, LoneWolf, Cub, DenWolf};

public enum Age				{ Egg, Infant, Cub, Subadult, Adult, Elder };
/// <summary>
/// NULL is 0 here, while Age starts at Egg. Casting by integer pairs members by position, for
/// example Age.Cub (2) with LifeStage.Pup (2), and Adult is 4 in both.
/// </summary>
public enum LifeStage		{ NULL, Infant, Pup, Yearling, Adult, Elder };
/// <summary>
/// Holds 28 members, numbered 0 to 27 in the order listed; ToString returns these exact codes.
/// </summary>
public enum WolfID			{ P1A, P1B, P2A, P2B, P3A, P3B, P4A, P5A, P6A, PCA, PCB, PCC, PCD, PWC, PWD, PWW, PWX, PWE,
						  						RWA, RWB, RWC, RWD, RWE, RWF, RWG, RWH, RWX, WE };
						  
public enum Heritage		{ Typical, Melas, Disolonii, Lucifer, Leucistic };
public enum WakeMethod		{ None, Weather, Howl, Smell, Listen, Touch };

public enum DetectionVerb	{ Smells, Hears, Sees };
public enum ComputerCommand	{ Next, Island, Back };
public enum QuestType		{ scents, locations, animals, omega, quest, sysop, boot };
public enum BootState		{ CheckUsers, Omega, Welcome, Menu, Look, Hunt };

/// <summary>
/// Live is 0, so an unassigned BioticState reads as Live.
/// </summary>
public enum BioticState		{ Live, ReadyToAge, Dead, Fertile, Gestation, GestationMale, Birthing, Weaned, Servicing, ServicingMale, Withdrawn };

public enum NameType 		{ Eng, Ger, Jpn, Eng_m, Eng_f, Ger_m, Ger_f, Jpn_m, Jpn_f, Anomaly, US_Prefix, US_Suffix, US_Tribal, US_Family }; 

public enum TrophyType		{ PORTRAIT,
							  MALE_PELT_OUTLINE,	 MALE_PELT_TEXTURE,	 MALE_PELT_SIZEREFERENCE, 	MALE_PACK_OUTLINE, 		MALE_PACK_TEXTURE,
							  FEMALE_PELT_OUTLINE,	 FEMALE_PELT_TEXTURE,	 FEMALE_PELT_SIZEREFERENCE,	FEMALE_PACK_OUTLINE, 	FEMALE_PACK_TEXTURE, 
							  							MALE_MESH,				FEMALE_MESH,				MESH_SIZEREFERENCE
							}


///SCENT SECTION
public enum ScentDetail		{ Egg, Infant, Pup, Yearling, Adult, ElderlyAdult, Male, Female, Alpha, Beta, Omega, Brothers, WolvesOfProposal,
						  						Case4031PackA, Case4031PackB, Case4167Explorers, Case2018WE, Case1004LoneWolf, lastLocations, Nest }

public enum ScentContentType { unknown, text, label, audio, video, dataObject, animal, bookTitle, computerList, computerMenu };

////MESSAGING SECTION
public enum MessageType		{ Instructions, Animal, Scent, Location, Close, OpenIntro, OpenScents, OpenLocations, OpenAnimals, OpenRecall, OpenGroup, Play, 
						  						Pause, Jump, Next, Back, DismissIntro, DismissSection, ShowRuler, ShowScentInvestigation, DismissRuler }
	
public enum SequenceType	{ OTHER, ONEOFF, PRIVATE, INDIVIDUAL, REPEAT, REPEAT_or_NEXTDAY, FIRST, FOLLOWSWITH, ONCEDAILY, REPEATDAILY, PADDED, CYCLE, GROUP };

public enum FromWho			{ Alpha, Beta, Omega, Brothers,	WolvesOfProposal, Case4031PackA, Case4031PackB, Girl, Omega_Daughter };
public enum WhichLetter		{ InitialGreeting, LocationIntro, AnimalIntro, ScentIntro, Recall, Thanks, OneQuestion, OneQuestionNow, Until };

//RANCH COSTUMES
public enum CostumeType		{ Wolf, Coyote, Grizzly, Cougar, Hare, Cow, Elk,
							  Person
							}

public enum ResourceType	{ Hare, Carrion, Caribou, Moose, Seal, Man, Otter, Salmon, Chicken, Domestic, Dog, Squirrel};
/// <summary>
/// Has 16 members, whose numbers follow the order written here.
/// </summary>
public enum MapPos			{ N, NE, NNE, ENE, E, ESE, SSE, SE, S, SSW, SWS, SW, WSW, WNW, NW, NNW };

/// <summary>
/// gray and grey, and blond and blonde, are separate members with different values, so a comparison
/// against one spelling never matches the other. The same holds in the coyote and wolf enums.
/// </summary>
public enum ElkVariation	{ none, brown, blond, blonde, grey, gray, chestnut, bay, white, blue, seafoam, ice, lavender, dark, teal, green, khaki, caramel, wave, sunset, glacier, black, dark_gray, cerulean, charcoal, tomato, mango, almond, rainbow };
public enum HareVariation	{ white, brown };
public enum CoyoteVariation	{ black, dark_gray, gray, grey, blue, brown, cerulean, white, tan, light_gray, charcoal };
public enum WolfVariation	{ black, dark_gray, gray, grey, blue, brown, blond, blonde, white, tan, light_gray, khaki, caramel };

public enum Sex				{ Male, Female };
/// <summary>
/// Sex and CreatureGender both map male to 0 and female to 1, but they are distinct types and need
/// an explicit cast to convert.
/// </summary>
public enum CreatureGender	{ M, F };

public enum PopulationMeasurementDataType { Total, Sites };

/// <summary>
/// UPDATE_ERROR is 0, so an UpdateStatus left unassigned reads as an error.
/// </summary>
public enum UpdateStatus { UPDATE_ERROR, SKU_MISMATCH, UPDATE_CORRUPT, UNKNOWN, NOTIFY_UPDATE, NEW_OFFICIAL_VERSION, NEW_INTERIM_VERSION, NO_NEW_VERSION };

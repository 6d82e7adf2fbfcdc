// The start program: it plays the scene's part for the title scene (level 0), then runs frames on typed commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static partial class Program
{
	// The title scene: each object's path (a parent is named before its children), then the components it carries.
	static readonly string[][] TitleScene =
	{
		new[] { "Main Camera", "Camera", "AudioListener" },
		new[] { "Theme-Music", "AudioSource", "MusicStateBase", "TitleSceneMusicEnforcer" },
		new[] { "Logo", "AudioSource", "Splash", "MultiplayerWindow", "StartMultiplayerWindow", "JoinMultiplayerWindow" },
		new[] { "Wolf Customization Window", "AudioSource", "CustomizeWolfWindow" },
		new[] { "Wolf Customization Window/Wolf Preview", "AudioSource", "WolfPelts", "WolfPreview" },
		new[] { "Wolf Customization Window/Wolf Preview/Wolf Body", "Animation" },
		new[] { "rules", "RulesGUI" },
		new[] { "Quality Menu", "QualityMenu", "AveragedFPS" },
		new[] { "Dialogs", "QuestAlert" },
		new[] { "Title Scene", "TitleSceneShadows", "OldDeviceDetector" },
		new[] { "GameVariantManager", "GameVariantManager" },
		new[] { "CombuManager", "AudioSource", "CombuManager", "CombuAccountRoot", "CombuAccountInfo", "CombuLoginAndRegister", "CombuFriendsList",
			"CombuMessages", "CombuPacks", "CombuNews", "CombuFileSynchronization", "AchievementManager" },
		new[] { "CombuManager/Shop", "IAPScreen", "BuyScreen" },
		new[] { "CombuManager/AgeCheq", "AudioSource", "AgeCheqScreens", "AgeCheqBridge" },
		new[] { "More Games", "MoreGamesScreen" },
		new[] { "NetworkController", "PhotonView", "NetworkController" },
		new[] { "Want To Sleep Dialog", "WantToSleepDialog", "WindowManager" },
	};

	// The prefabs that the scene's fields refer to.
	static readonly string[][] TitlePrefabs =
	{
		new[] { "Wolf", "AudioSource", "Rigidbody", "BoxCollider", "PhotonView", "WolfPelts", "WolfWalker", "WolfFSM", "CreatureMover",
			"CreatureAnimator", "CreatureSenses", "Boid", "PlayerControlState", "IdleState", "SocialEncounterState", "LeaveSocialEncounterState",
			"TurnAwayState", "Physiology", "WolfCamera", "PlayerNameDisplay", "AnimalQualityController", "CreatureSynchronizer" },
		new[] { "Wolf/Wolf Body", "Animation", "AudioSource" },
		new[] { "Wolf/Wolf Body/head" },
		new[] { "Wolf/WolfBite", "BoxCollider" },
		new[] { "Wolf/WolfBitePoint" },
		new[] { "Wolf/CameraTarget" },
		new[] { "Wolf/CompassDirection" },
		new[] { "Wolf/MapMarker" },
		new[] { "Wolf/MapMarker/pack" },
		new[] { "Wolf/MapMarker/player" },
		new[] { "Wolf Mate", "AudioSource", "Rigidbody", "CapsuleCollider", "PhotonView", "WolfPelts", "MateFSM", "CreatureMover", "CreatureAnimator",
			"CreatureSenses", "Boid", "Physiology", "PlayerNameDisplay", "MateHealthUpdate", "HowlState", "WagState", "GrinState", "MatePlayBowState",
			"HuntElkState", "GuardCarcassState", "MatePeeState", "CarryPupState", "GuardPupState", "EatCarcassState", "FeedPupState", "FakeHuntState",
			"WagWithPupsState", "PlayBowWithPupsState", "MateRestState", "IdleState", "FollowPlayerState", "MateRestWithPlayerState", "MoveAwayState" },
		new[] { "Wolf Mate/Wolf Body", "Animation", "AudioSource" },
		new[] { "Wolf Mate/Wolf Body/head" },
		new[] { "Wolf Pup", "AudioSource", "Rigidbody", "CapsuleCollider", "PhotonView", "WolfPelts", "PupFSM", "CreatureMover", "CreatureAnimator",
			"CreatureSenses", "Boid", "Physiology", "PlayerNameDisplay", "HangState", "ReturnToDenState", "EatFromParentState", "HowlState",
			"WagWithParentState", "PlayBowWithParentState", "BegState", "PounceState", "BowAndTailState", "WrestleState", "WanderState",
			"PupLeaveRiverState", "LeaveWaterBodyState", "IdleState", "PupRestState", "RandomAnimationState", "BackOffState" },
		new[] { "Wolf Pup/Wolf Body", "Animation", "AudioSource" },
		new[] { "Name Tag", "GUIText" },
	};

	// Where the objects made for a script's fields go: under the panel named last before them in the script's
	// field order; a panel that is not a field of the script holds them from the first field on. A path puts a
	// panel under an object made before it; a dialog `path:field` holds them up to that field, and those after it go
	// back to the dialog's parent. Without a panel they go on the script's own object.
	static readonly string[][] Panels =
	{
		new[] { "AveragedFPS", "fpsDisplayRoot" },
		new[] { "OldDeviceDetector", "alert" },
		new[] { "IAPScreen", "rootPanel" },
		new[] { "BuyScreen", "rootPanel" },
		new[] { "MoreGamesScreen", "rootPanel" },
		new[] { "AgeCheqScreens", "ageCheqRoot", "ageCheqRoot/ageInputScreen", "ageCheqRoot/under13Screen", "ageCheqRoot/emailSentDialog",
			"ageCheqRoot/enterPinScreen", "ageCheqRoot/waitingForParentScreen", "ageCheqRoot/pinNotRecognizedScreen:pinNotRecognizedSubmitButton" },
		new[] { "CombuAccountRoot", "accountGUIRoot", "noInternetErrorDialog", "connectionErrorDialog", "steamErrorDialog", "unknownErrorDialog" },
		new[] { "CombuAccountInfo", "accountGUIRoot/accountScreen", "accountScreen/passwordConfirmationDialog:passwordConfirmationCloseButton" },
		new[] { "CombuLoginAndRegister", "loginScreen", "registerScreen", "registerScreen/keyPanel", "registerScreen/registerSteamPanel",
			"registerScreen/registerBottomPanelStandalone", "registerScreen/registerBottomPanelMobile", "alreadyRegisteredPanel",
			"registrationCompletedScreen", "registrationFailedScreen", "manualActivationScreen", "recoverPasswordScreen",
			"recoverPasswordScreen/recoverRequestSection", "recoverPasswordScreen/recoverConfirmationSection", "resetPasswordScreen",
			"fullVersionNeeded", "whereIsKeyDialog:whereIsKeyCloseButton" },
		new[] { "CombuFriendsList", "accountGUIRoot", "friendRequestRoot", "friendRequestRoot/friendRequestConfirmation",
			"friendRequestRoot/friendRequestNotFound", "friendRequestRoot/friendRequestDialog", "accountGUIRoot/messageDialog:sendMessageButton" },
		new[] { "CombuMessages", "accountGUIRoot", "accountGUIRoot/blockDialog:blockNoButton", "accountGUIRoot/recipientSelfDialog:recipientSelfCloseButton",
			"accountGUIRoot/recipientNotFoundDialog:recipientNotFoundCloseButton" },
		new[] { "CombuPacks", "accountGUIRoot/dialogRoot", "dialogRoot/createPackDialog:createPackBackButton",
			"dialogRoot/packCreatedDialog:packCreatedManageButton", "dialogRoot/packJoinedDialog:joinedPackViewButton", "dialogRoot/managePackDialog",
			"managePackDialog/memberAddedDialog:memberAddedCloseButton", "managePackDialog/memberNotFoundDialog:memberNotFoundCloseButton",
			"managePackDialog/memberRemovedDialog:memberRemovedCloseButton", "dialogRoot/viewPackDialog:viewCloseButton" },
		new[] { "CombuNews", "accountGUIRoot/newsRoot" },
		new[] { "CombuFileSynchronization", "dialogRoot", "synchingAlert" },
		new[] { "AchievementManager", "accountGUIRoot", "achievementAlert" },
	};

	// The toggles that a script uses as one choice: script, its toggle fields. They share a group on the first one's
	// parent, and the first is on (a tab switcher's own tab shows its screen alone).
	static readonly string[][] OneChoice =
	{
		new[] { "uGUITabSwitcher", "toggles" },
		new[] { "CombuMessages", "receivedToggle", "sentToggle" },
	};

	// Marks a field that the scene leaves empty.
	static readonly object Unset = new object();

	// The inspector values that the rules below cannot give: script, field (a dotted path sets a member of what the
	// field holds), value. The value is an object, a number of entries for a list, or a function of the script run
	// when the field is filled. URLs point at this machine: the game's services at GAME_SERVICES, the server time at
	// a file.
	static List<object[]> FieldValues()
	{
		string services = (Environment.GetEnvironmentVariable("GAME_SERVICES") ?? "http://127.0.0.1:8086").TrimEnd('/');
		int year = DateTime.Now.Year;
		// The game's own mail (the join window's abuse report) goes to the mail server too.
		HelperFunctions.smtpPort = MailServer.Start();
		return new List<object[]>
		{
			new object[] { typeof(Splash), "publicVersionString", "1.0" },
			new object[] { typeof(Splash), "buildDate", "2016-01-01" },
			// Single player filters names by the game's own word list, the one that the services' lexicon serves.
			new object[] { typeof(Splash), "builtinBadWords", new TextAsset(File.ReadAllText(Path.Combine(GameServices.Folder, "lexicon", "badwords.txt"))) },
			new object[] { typeof(Splash), "lexiconURL", services + "/lexicon/" },
			// The standalone variant: not Steam, no in-app purchases; multiplayer needs an account, and registering one a key.
			new object[] { typeof(GameVariantManager), "multiplayerRequiresLogin", true },
			new object[] { typeof(GameVariantManager), "standaloneBuyUrl", services + "/buy" },
			new object[] { typeof(GameVariantManager), "steamBuyUrl", services + "/steam-store" },
			new object[] { typeof(GameVariantManager), "supportUrl", services + "/support" },
			new object[] { typeof(MoreGamesScreen), "urlBase", services + "/more-games/" },
			new object[] { typeof(MoreGamesScreen), "countUrlSuffix", "count" },
			new object[] { typeof(MoreGamesScreen), "imageUrlSuffix", "/image" },
			new object[] { typeof(MoreGamesScreen), "titleUrlSuffix", "/title" },
			new object[] { typeof(MoreGamesScreen), "descriptionUrlSuffix", "/description" },
			new object[] { typeof(MoreGamesScreen), "buyLinkUrlSuffix", "/buy-link" },
			new object[] { typeof(AgeCheqScreens), "ageCheqWebsiteUrl", services + "/agecheq" },
			new object[] { typeof(AgeCheqScreens), "ageCheqCheckUrl", services + "/" },
			new object[] { typeof(AgeCheqScreens), "emailCheckUrl", services + "/" },
			// The parent's e-mail goes to the mail server that the start program runs.
			new object[] { typeof(AgeCheqScreens), "smtpHost", MailServer.Host },
			new object[] { typeof(AgeCheqScreens), "smtpPort", MailServer.Start() },
			new object[] { typeof(AgeCheqScreens), "monthDropdown.allItems", CultureInfo.InvariantCulture.DateTimeFormat.MonthNames.Take(12).ToList() },
			new object[] { typeof(AgeCheqScreens), "yearDropdown.allItems", Enumerable.Range(0, 100).Select(i => (year - i).ToString()).ToList() },
			new object[] { typeof(CombuLoginAndRegister), "registerKeyUrl", services + "/register-key" },
			new object[] { typeof(CombuLoginAndRegister), "manualActivationUrl", services + "/manual-activation" },
			new object[] { typeof(CombuLoginAndRegister), "steamApiUrl", services + "/steam" },
			new object[] { typeof(CombuLoginAndRegister), "internetCheckUrl", services + "/" },
			new object[] { typeof(CombuLoginAndRegister), "alreadyRegisteredText.text", "[username]" },
			new object[] { typeof(CombuMessages), "timeCheckUrl", ServerTimeUrl() },
			// A field that the account screens refuse turns red.
			new object[] { typeof(CombuAccountRoot), "errorInputFieldColors", Colors(new Color(1f, 0.4f, 0.4f)) },
			new object[] { typeof(CombuAccountRoot), "normalInputFieldColors", Colors(Color.white) },
			// The accounts' polls and alerts, in seconds.
			new object[] { typeof(CombuFriendsList), "timeBetweenPolls", 5f },
			new object[] { typeof(CombuFriendsList), "timeBetweenPollsDuringPlay", 20f },
			new object[] { typeof(CombuMessages), "timeBetweenPolls", 5f },
			new object[] { typeof(CombuMessages), "timeBetweenPollsDuringPlay", 20f },
			new object[] { typeof(CombuMessages), "newMessageAlertDuration", 3f },
			new object[] { typeof(CombuNews), "timeBetweenPolls", 30f },
			new object[] { typeof(CombuPacks), "timeBetweenPolls", 5f },
			// The texts that the multiplayer windows draw.
			new object[] { typeof(MultiplayerWindow), "headingText", "Multiplayer" },
			new object[] { typeof(MultiplayerWindow), "descriptionText", "Play with other players online: start a game of your own or join one." },
			new object[] { typeof(MultiplayerWindow), "openGameDescriptionText", "Anyone online can join a public game." },
			new object[] { typeof(MultiplayerWindow), "privateGameDescriptionText", "Only players who know its password can join a private game." },
			new object[] { typeof(JoinMultiplayerWindow), "abuseReportAreYouSure", "Report this game as abusive?" },
			new object[] { typeof(JoinMultiplayerWindow), "abuseReportSent", "Thank you. Your report was sent." },
			new object[] { typeof(CombuFriendsList), "tabSwitcher", (Func<Component, object>)(s => s.GetComponent<CombuAccountRoot>().tabSwitcher) },
			new object[] { typeof(CombuPacks), "tabSwitcher", (Func<Component, object>)(s => s.GetComponent<CombuAccountRoot>().tabSwitcher) },
			new object[] { typeof(CombuPacks), "packJoinedReadout.text", "[packname] [packleader]" },
			new object[] { typeof(CombuPacks), "memberAddedReadout.text", "[playername]" },
			new object[] { typeof(CombuPacks), "memberRemovedReadout.text", "[playername]" },
			new object[] { typeof(IAPScreen), "fullGamePriceReadout.text", "[PRICE]" },
			new object[] { typeof(IAPScreen), "coatsPriceReadout.text", "[PRICE]" },
			new object[] { typeof(IAPScreen), "bodiesPriceReadout.text", "[PRICE]" },
			new object[] { typeof(IAPScreen), "comboPriceReadout.text", "[PRICE]" },
			new object[] { typeof(uGUITabSwitcher), "toggles", 3 },
			new object[] { typeof(uGUITabSwitcher), "screens", 3 },
			new object[] { typeof(AchievementManager), "finishedWithOnePupByDifficulty", 3 },
			new object[] { typeof(AchievementManager), "finishedWithFourPupsByDifficulty", 3 },
			new object[] { typeof(WolfPreview), "wolfPeltsOnPrefab", made["Wolf"].GetComponent<WolfPelts>() },
			new object[] { typeof(WolfPreview), "wolfWalkerOnPrefab", made["Wolf"].GetComponent<WolfWalker>() },
			new object[] { typeof(WolfWalker), "howlSounds", new[] { new AudioClip { name = "Howl 1" }, new AudioClip { name = "Howl 2" } } },
			new object[] { typeof(WolfWalker), "lqWolves", new[] { made["Wolf/Wolf Body"] } },
			new object[] { typeof(WolfWalker), "hqWolves", new[] { made["Wolf/Wolf Body"] } },
			new object[] { typeof(WolfWalker), "mate", Unset },
			new object[] { typeof(Physiology), "deathMessageBroadcaster", Unset },
			new object[] { typeof(PlayerNameDisplay), "nameTextPrefab", made["Name Tag"].GetComponent<GUIText>() },
			// A creature walks, trots and gallops (which costs energy) on its own model, whose sounds come from the model.
			new object[] { typeof(CreatureAnimator), "animationComponent", (Func<Component, object>)(s => s.transform.Find("Wolf Body").GetComponent<Animation>()) },
			new object[] { typeof(CreatureAnimator), "generalAudio", (Func<Component, object>)(s => s.GetComponent<AudioSource>()) },
			new object[] { typeof(CreatureAnimator), "mouthAudio", (Func<Component, object>)(s => s.transform.Find("Wolf Body").GetComponent<AudioSource>()) },
			new object[] { typeof(CreatureAnimator), "gaitsFromSlowToFast", (Func<Component, object>)(s => new[] { Gait("Walk", 2f), Gait("Trot", 5f),
				new Gait { animationName = "Gallop", maxSpeed = 12f, animationSpeedMultiplier = 1f, soundVolume = 1f, energyLossPerSecond = 8f } }) },
			new object[] { typeof(CreatureMover), "defaultMaxSpeed", 12f },
			new object[] { typeof(CreatureMover), "defaultRotationSpeed", 180f },
			new object[] { typeof(CreatureMover), "speedMultiplierAt90DegreeSlope", 1f },
			new object[] { typeof(CreatureMover), "swimmingSpeed", 2f },
			new object[] { typeof(CreatureMover), "constrainToGround", true },
			new object[] { typeof(WolfCamera), "cameraTarget", (Func<Component, object>)(s => s.transform.Find("CameraTarget")) },
			// The wolf's camera moves the level's camera rig; the head and scent views look from its eyes.
			new object[] { typeof(WolfCamera), "camerasRoot", Unset },
			new object[] { typeof(WolfCamera), "POV", (Func<Component, object>)(s => Eyes(s.gameObject)) },
			new object[] { typeof(PlayerNameDisplay), "anchor", (Func<Component, object>)(s => s.transform) },
			new object[] { typeof(WolfPelts), "packages", 1 },
			new object[] { typeof(NetworkController), "wolfGhost", made["Wolf"] },
			new object[] { typeof(NetworkController), "wolfMate", made["Wolf Mate"] },
			new object[] { typeof(NetworkController), "wolfPup", made["Wolf Pup"].GetComponent<PupFSM>() },
			// PUN's own send rates, per second.
			new object[] { typeof(NetworkController), "sendRateOnRPCs", 20 },
			new object[] { typeof(NetworkController), "sendRateOnSerialize", 10 },
			new object[] { typeof(NetworkController), "statsURL", services + "/stats" },
			new object[] { typeof(JoinMultiplayerWindow), "abuseReportSize", new Vector2(400f, 200f) },
			// No game of the join window's list is chosen until one is clicked.
			new object[] { typeof(JoinMultiplayerWindow), "selectedGame", -1 },
		};
	}

	// The settings menu and the dialogs, which the title and every game level hold alike.
	static List<object[]> MenuValues()
	{
		return new List<object[]>
		{
			new object[] { typeof(QualityMenu), "rememberSettings", true },
			new object[] { typeof(QualityMenu), "androidQualityLevels", new QualityLevelSet { fastQuality = QualityLevel.Fast,
				goodQuality = QualityLevel.Good, beautifulQuality = QualityLevel.Beautiful, fantasticQuality = QualityLevel.Fantastic } },
			new object[] { typeof(QualityMenu), "difficultyNames", new[] { "Easy", "Normal", "Hard" } },
			// The dialogs that src shows by number, up to 41, and the difficulty choice.
			new object[] { typeof(QuestAlert), "content", (Func<Component, object>)(s => Enumerable.Range(0, 42).Select(Dialog).ToArray()) },
			new object[] { typeof(DifficultyDialog), "heading", "Difficulty Level" },
			new object[] { typeof(DifficultyDialog), "bigText", "How hard should the game be?" },
			new object[] { typeof(DifficultyDialog), "smallText", "On a harder level hunger does more harm and more predators come. The options menu changes the level later." },
		};
	}

	// The words of the dialogs, alerts and tutorials, by the number that src shows each by: heading, body, then the OK
	// button's text and the cancel button's where the caller offers one. A number that src never shows stays blank.
	static readonly Dictionary<int, string[]> DialogWords = new Dictionary<int, string[]>
	{
		// The openings of a single player game: Amethyst Mountain's while the wolf has no mate, Lost River's, and Slough
		// Creek's on every load there. OK flies the camera in to the wolf.
		{ 0, new[] { "Amethyst Mountain", "Your wolf lives on Amethyst Mountain and has no mate yet. OK flies the camera in to your wolf." } },
		{ 29, new[] { "Lost River", "Your wolf is at Lost River. OK flies the camera in to your wolf." } },
		{ 14, new[] { "Slough Creek", "Your wolf is at Slough Creek. OK flies the camera in to your wolf, and the game goes on." } },
		{ 19, new[] { "The Journey", "Your family is on its way to the summer rendezvous site. Keep the pups close." } },
		// The loading alert, without buttons, while a level loads or a multiplayer game connects.
		{ 4, new[] { "Loading", "The game is loading. Please wait." } },
		{ 32, new[] { "Your Wolf Has Died", "Your wolf is dead. OK goes back to the title screen; Load Game chooses a saved game to load.", "OK", "Load Game" } },
		// The tutorials: the compass and rest hints, the first elk herd, the emotes (alone, or with other players).
		{ 8, new[] { "Compass", "The compass shows where the places of your missions lie, where the wind blows from and where your mate is." } },
		{ 18, new[] { "Rest", "Sitting and lying down bring back your wolf's energy and some of its health. Rest sits your wolf down; Sleep lies it down." } },
		{ 35, new[] { "Elk Herd", "Your wolf has found an elk herd. Chase the elk until one tires and turns, then bite it to bring it down." } },
		{ 40, new[] { "Emotes", "Your wolf can show its mate how it feels. The emote panel plays an emote: wag its tail, bow, roll over and more." } },
		{ 39, new[] { "Emotes", "Your wolf can show the other wolves how it feels. The emote panel plays an emote: wag its tail, bow, roll over and more." } },
		// Strangers and mates: at Amethyst Mountain (1, 2) and Lost River (36, 37); in Episode 2 (15).
		{ 1, new[] { "Ready for a Mate", "Your wolf has the experience to find a mate. One may now wait in a stranger territory: win it over in an encounter." } },
		{ 36, new[] { "Ready for a Mate", "Your wolf has the experience to find a mate. One may now wait in a stranger territory: win it over in an encounter." } },
		{ 2, new[] { "A Mate", "The stranger has become your mate and follows your wolf. The way to Slough Creek now shows on your compass." } },
		{ 37, new[] { "A Mate", "The stranger has become your mate and follows your wolf." } },
		{ 15, new[] { "The Stranger Has Gone", "The encounter is over, and the stranger wolf has left." } },
		// Episode 2: the way to Slough Creek from Amethyst Mountain (Yes saves and goes), the territory's reminder and
		// the final journey's.
		{ 6, new[] { "Slough Creek", "Spring is coming. Lead your mate over the pass to Slough Creek, to find a den and raise your pups there?", "Yes", "No" } },
		{ 17, new[] { "Territory", "Your territory is weak. Scent-mark and howl around your den to keep strangers away." } },
		{ 20, new[] { "Stranger Territory", "This is another pack's land. Turn back and lead your family around it." } },
		{ 21, new[] { "Rendezvous", "You have reached the rendezvous site. Go back and bring the rest of your family here." } },
		{ 22, new[] { "Rendezvous", "Your pups are here. Gather the whole family in the circle and howl." } },
		{ 24, new[] { "Rendezvous", "playername has reached the rendezvous site." } },
		// Multiplayer: the welcome (a Pack Life game, at Lost River, a Raise Pups game), voice chat, and what ends or
		// refuses a game.
		{ 3, new[] { "Pack Life", "Your wolf is in a Pack Life game with the other players' wolves. OK starts the game." } },
		{ 30, new[] { "Pack Life", "Your wolf is in a Pack Life game at Lost River with the other players' wolves. OK starts the game." } },
		{ 23, new[] { "Raise Pups", "In this Raise Pups game the pack raises pups together at Slough Creek. OK starts the game; the host chooses its difficulty." } },
		{ 34, new[] { "Voice Chat", "This game uses voice chat, so the text chat window stays closed." } },
		{ 5, new[] { "Connection Problem", "The multiplayer game could not finish starting. OK goes back to the title screen." } },
		{ 11, new[] { "The Host Has Left", "The player who hosted this game has left, so the game has ended. OK goes back to the title screen." } },
		{ 25, new[] { "Disconnected", "The connection to the multiplayer game was lost. OK goes back to the title screen." } },
		{ 27, new[] { "Game Not Created", "The multiplayer game could not be created. OK opens the window to start a game again." } },
		{ 28, new[] { "Cannot Join", "No game has that name and password, or you were removed from it. OK opens the join window again." } },
		{ 38, new[] { "Cannot Join", "That game uses voice chat and cannot be joined from here. OK opens the join window again." } },
		{ 41, new[] { "Game Full", "That game already has all the players it takes. OK opens the join window again." } },
	};

	static DialogContent Dialog(int number)
	{
		string[] words;
		DialogWords.TryGetValue(number, out words);
		words = words ?? new[] { "" };
		return new DialogContent { headingText = words[0], bodyText = words.Length > 1 ? new TextAsset(words[1]) : null,
			buttonText = words.Length > 2 ? words[2] : "OK", cancelButtonText = words.Length > 3 ? words[3] : "" };
	}

	// How an entry of the scripts' data lists is made, under the panel of its list. An achievement's check mark sits
	// in a row whose "Achievement description" text the manager finds from it; a multipart achievement is made of
	// the achievements numbered before it (with none it would be granted at once).
	static readonly Dictionary<Type, Func<GameObject, object>> Entries = new Dictionary<Type, Func<GameObject, object>>
	{
		{ typeof(WolfPeltPackage), p => new WolfPeltPackage { name = "Pelts", purchased = true, pelts = Blanks("Pelt", 2),
			thumbs = Blanks("Pelt thumb", 2), useScarCamera = new bool[2] } },
		{ typeof(BodyExtraEntry), p => new BodyExtraEntry { name = "Standard", lopolyModelName = "Wolf Body", icon = Blanks("Body", 1)[0], purchased = true } },
		{ typeof(SimpleAchievement), p => new SimpleAchievement { achievementId = NextAchievementId(), checkMark = CheckMark(p) } },
		{ typeof(CountAchievement), p => new CountAchievement { achievementId = NextAchievementId(), checkMark = CheckMark(p), repetitionsRequired = 1 } },
		{ typeof(TriggerAchievement), p => new TriggerAchievement { achievementId = NextAchievementId(), checkMark = CheckMark(p), mpAchievementId = "" } },
		{ typeof(MultipartAchievement), p => new MultipartAchievement { achievementId = NextAchievementId(), checkMark = CheckMark(p),
			partIds = Enumerable.Range(1, achievements - 1).Select(i => i.ToString(CultureInfo.InvariantCulture)).ToArray() } },
	};

	static readonly string[] LevelNames = { "Splash", "Amethyst Mountain", "Slough Creek", "Lost River", "Cattle Ranch" };

	static readonly Dictionary<string, GameObject> made = new Dictionary<string, GameObject>();
	static readonly List<Component> sceneScripts = new List<Component>();
	static List<object[]> values;
	// A game level makes no game script for a field: what its fields refer to is in the level or comes at run time.
	static bool inGameLevel;
	static bool inPrefab;
	static int achievements;

	static int Main(string[] args)
	{
		Engine.DataDirectory = Environment.GetEnvironmentVariable("GAME_DATA") ?? "data";
		GameServices.StartIfNone(Environment.GetEnvironmentVariable("GAME_SERVICES") ?? "http://127.0.0.1:8086");
		PhotonNetwork.serverAddress = Environment.GetEnvironmentVariable("PHOTON_SERVER") ?? PhotonNetwork.serverAddress;
		RegisterLevels();
		Engine.LoadLevelNow(Loader.splash);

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
			case "slider":
				if (!Engine.Slide(rest))
				{
					Console.WriteLine("No slider after " + rest);
				}
				break;
			case "key":
				int space = rest.LastIndexOf(' ');
				Engine.HoldKey(rest.Substring(0, space), int.Parse(rest.Substring(space + 1)));
				break;
			case "axis":
				string[] axis = rest.Split(' ');
				Engine.HoldAxis(string.Join(" ", axis.Take(axis.Length - 2)), float.Parse(axis[axis.Length - 2], CultureInfo.InvariantCulture),
					int.Parse(axis[axis.Length - 1]));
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

	// The levels of the build: the title scene and the game levels.
	public static void RegisterLevels()
	{
		Engine.RegisterLevel(Loader.splash, LevelNames[Loader.splash], BuildTitleScene);
		for (int i = 1; i < LevelNames.Length; i++)
		{
			int level = i;
			Engine.RegisterLevel(i, LevelNames[i], level < Loader.ranch ? (Action)(() => BuildGameLevel(level)) : BuildCattleRanch);
		}
	}

	// Builds the title scene's objects and prefabs and sets their fields; level 0 runs it when it loads.
	public static void BuildTitleScene()
	{
		made.Clear();
		sceneScripts.Clear();
		achievements = 0;
		List<Component> prefabScripts;
		using (Engine.Prefabs())
		{
			prefabScripts = MakeObjects(TitlePrefabs);
			prefabScripts.AddRange(PupParts());
		}
		// A carried pup hangs from the head, at the front of the model.
		made["Wolf/Wolf Body/head"].transform.localPosition = new Vector3(0f, 0.7f, 0.8f);
		made["Wolf Mate/Wolf Body/head"].transform.localPosition = new Vector3(0f, 0.7f, 0.8f);
		made["Wolf"].tag = "Player";
		made["Wolf Mate"].tag = "Mate";
		made["Wolf Pup"].tag = "Puppy";
		foreach (string prefab in TitlePrefabs.Select(p => p[0]).Where(p => !p.Contains("/")))
		{
			Engine.RegisterResource("Prefabs/" + prefab, made[prefab]);
		}
		sceneScripts.AddRange(MakeObjects(TitleScene));
		made["Main Camera"].tag = "MainCamera";
		// The title music plays on into the game levels, where the music machine takes it in.
		Object.DontDestroyOnLoad(made["Theme-Music"]);
		values = FieldValues();
		values.AddRange(MenuValues());
		values.AddRange(CreatureRows(MateFields));
		FillPrefabs(prefabScripts);
		foreach (Component script in sceneScripts.OfType<MonoBehaviour>())
		{
			Fill(script, script.gameObject, true);
		}
		// Logging out goes back to the title, closing the account screens and the age check (filled after them).
		made["CombuManager"].GetComponent<CombuAccountInfo>().toCloseOnLogout = new[] { made["accountGUIRoot"], made["ageCheqRoot"], made["loginScreen"] };
		// The account server defines the achievements that the title lists.
		for (int i = 1; i <= achievements; i++)
		{
			Combu.CombuServer.DefineAchievement(i.ToString(CultureInfo.InvariantCulture), "Achievement " + i, "");
		}
	}

	// A prefab's fields refer to what it holds itself; the objects made for them are part of it.
	static void FillPrefabs(List<Component> scripts)
	{
		using (Engine.Prefabs())
		{
			inPrefab = true;
			foreach (Component script in scripts.OfType<MonoBehaviour>())
			{
				Fill(script, script.gameObject, true);
			}
			inPrefab = false;
		}
	}

	static List<Component> MakeObjects(string[][] table)
	{
		List<Component> scripts = new List<Component>();
		foreach (string[] entry in table)
		{
			int slash = entry[0].LastIndexOf('/');
			GameObject go = new GameObject(entry[0].Substring(slash + 1));
			if (slash > 0)
			{
				go.transform.parent = made[entry[0].Substring(0, slash)].transform;
			}
			made[entry[0]] = go;
			scripts.AddRange(entry.Skip(1).Select(name => go.AddComponent(FindType(name))));
		}
		return scripts;
	}

	// Sets a script's fields as the inspector would: from the table first, else (in the scene) by the rules of Value.
	static void Fill(Component script, GameObject home, bool rules)
	{
		Type type = script.GetType();
		string[] entries = Panels.Where(p => p[0] == type.Name).SelectMany(p => p.Skip(1)).ToArray();
		string[] panels = entries.Select(p => p.Split(':')[0]).ToArray();
		string[] ends = entries.Where(p => p.Contains(":")).Select(p => p.Split(':')[1]).ToArray();
		GameObject container = home;
		foreach (string panel in panels.Where(p => type.GetField(Last(p)) == null))
		{
			container = Panel(panel, home, false);
		}
		List<object[]> rows = values.Where(v => ((Type)v[0]).IsAssignableFrom(type)).ToList();
		IEnumerable<FieldInfo> named = rows.Select(v => type.GetField((string)v[1], BindingFlags.NonPublic | BindingFlags.Instance)).Where(f => f != null);
		foreach (FieldInfo f in type.GetFields(BindingFlags.Public | BindingFlags.Instance).Where(Serialized).Concat(named))
		{
			string panel = panels.FirstOrDefault(p => Last(p) == f.Name);
			object[] row = rows.FirstOrDefault(v => (string)v[1] == f.Name);
			object value = row == null ? null : row[2] is Func<Component, object> ? ((Func<Component, object>)row[2])(script) : row[2];
			if (panel != null)
			{
				container = Panel(panel, home, true);
				f.SetValue(script, container);
			}
			else if (value != null && value != Unset && !(f.FieldType.IsArray && value is int))
			{
				f.SetValue(script, value);
			}
			else if (value == null && rules || value is int)
			{
				f.SetValue(script, Value(script, f, container, value as int?));
			}
			object inner = f.GetValue(script);
			if (rules && inner != null && IsGame(inner.GetType()) && !(inner is Object) && inner.GetType().IsDefined(typeof(SerializableAttribute), false))
			{
				// A serializable class of the script's holds controls of its own, made as the script's are: under the
				// panel (a GameObject field) before them.
				GameObject holder = container;
				foreach (FieldInfo g in inner.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance).Where(Serialized))
				{
					if (g.GetValue(inner) == null && (g.FieldType == typeof(GameObject) || typeof(Component).IsAssignableFrom(g.FieldType) && !IsGame(g.FieldType)))
					{
						object control = Make(g.FieldType, f.Name + " " + g.Name, g.Name.EndsWith("Panel") ? container : holder);
						g.SetValue(inner, control);
						holder = g.Name.EndsWith("Panel") ? (GameObject)control : holder;
					}
				}
			}
			foreach (object[] sub in rows.Where(v => ((string)v[1]).StartsWith(f.Name + ".")))
			{
				object target = f.GetValue(script);
				string member = ((string)sub[1]).Substring(f.Name.Length + 1);
				if (target.GetType().GetField(member) != null)
				{
					target.GetType().GetField(member).SetValue(target, sub[2]);
				}
				else
				{
					target.GetType().GetProperty(member).SetValue(target, sub[2]);
				}
			}
			if (ends.Contains(f.Name))
			{
				container = container.transform.parent.gameObject;
			}
		}
		foreach (string[] choice in OneChoice.Where(c => c[0] == type.Name))
		{
			Toggle[] toggles = choice.Skip(1).Select(n => type.GetField(n).GetValue(script)).SelectMany(v => v as Toggle[] ?? new[] { (Toggle)v }).ToArray();
			ToggleGroup group = toggles[0].transform.parent.gameObject.AddComponent<ToggleGroup>();
			Array.ForEach(toggles, t => t.group = group);
			toggles[0].isOn = true;
			(script as uGUITabSwitcher)?.Reset();
		}
	}

	// The generic rules. A list of entries gets `count` of them (the table's, else two example rows, one data entry,
	// none of anything else). A field of one of the scene's own scripts refers to it; a uGUI, GameObject or other
	// component field gets a new object of its type named after the field; art gets a blank placeholder.
	static object Value(Component script, FieldInfo f, GameObject parent, int? count)
	{
		Type t = f.FieldType;
		object current = f.GetValue(script);
		if (t.IsArray)
		{
			Type e = t.GetElementType();
			int n = count ?? (((Array)current).Length > 0 ? 0 : IsRow(e) ? 2 : Entries.ContainsKey(e) ? 1 : 0);
			if (n == 0)
			{
				return current;
			}
			Array list = Array.CreateInstance(e, n);
			for (int i = 0; i < n; i++)
			{
				object entry = Make(e, f.Name + " " + i, parent);
				// Example rows stand a line apart: the lists take their spacing from the first two.
				if (entry is Component)
				{
					((Component)entry).transform.localPosition = new Vector3(0f, -30f * i, 0f);
				}
				list.SetValue(entry, i);
			}
			return list;
		}
		if (!Entries.ContainsKey(t) && current != null && (!(current is Object) || (Object)current))
		{
			return current;
		}
		if (IsGame(t) && !IsRow(t))
		{
			Component linked = script.GetComponent(t) ?? (inPrefab ? null : sceneScripts.FirstOrDefault(t.IsInstanceOfType));
			if (linked != null || inGameLevel || inPrefab)
			{
				return linked;
			}
		}
		return Make(t, f.Name, parent);
	}

	static object Make(Type t, string name, GameObject parent)
	{
		Func<GameObject, object> entry;
		if (Entries.TryGetValue(t, out entry))
		{
			return entry(parent);
		}
		if (t == typeof(Texture2D))
		{
			return Blanks(name, 1)[0];
		}
		if (t == typeof(AudioClip))
		{
			return new AudioClip { name = name };
		}
		if (t != typeof(GameObject) && !typeof(Component).IsAssignableFrom(t))
		{
			return null;
		}
		// An abstract type's field gets the plainest kind of it.
		if (t.IsAbstract)
		{
			t = t.Assembly.GetTypes().Where(k => t.IsAssignableFrom(k) && !k.IsAbstract).OrderBy(k => k.BaseType == t ? 0 : 1).FirstOrDefault();
			if (t == null)
			{
				return null;
			}
		}
		GameObject go = Child(parent, name);
		if (t == typeof(GameObject))
		{
			return go;
		}
		Component c = go.AddComponent(t);
		if (IsGame(t))
		{
			Fill(c, go, true);
			go.SetActive(!IsRow(t));
		}
		return c;
	}

	// The inspector shows and keeps a public field unless it is hidden or not serialized.
	static bool Serialized(FieldInfo f)
	{
		return !f.IsDefined(typeof(NonSerializedAttribute), false) && !f.IsDefined(typeof(HideInInspector), true);
	}

	static bool IsGame(Type t)
	{
		return t.Assembly == typeof(Splash).Assembly;
	}

	// A row of a list (a friend, a message, a pack...): a script of the game that only holds its controls. Its
	// examples are inactive; the list clones them.
	static bool IsRow(Type t)
	{
		return IsGame(t) && typeof(MonoBehaviour).IsAssignableFrom(t)
			&& t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.DeclaredOnly).Length == 0;
	}

	// A panel that is a field is made for the script; another is looked up among those made before it.
	static GameObject Panel(string path, GameObject home, bool isField)
	{
		GameObject panel;
		if (!isField && made.TryGetValue(path, out panel))
		{
			return panel;
		}
		int slash = path.LastIndexOf('/');
		panel = Child(slash < 0 ? home : made[path.Substring(0, slash)], Last(path));
		made[Last(path)] = panel;
		return panel;
	}

	// A new child sits at its parent, as one made in the scene does.
	static GameObject Child(GameObject parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.parent = parent.transform;
		go.transform.localPosition = Vector3.zero;
		return go;
	}


	static string Last(string path)
	{
		return path.Substring(path.LastIndexOf('/') + 1);
	}

	static Texture2D[] Blanks(string name, int count)
	{
		return Enumerable.Range(1, count).Select(i => new Texture2D(64, 64) { name = count == 1 ? name : name + " " + i }).ToArray();
	}

	static ColorBlock Colors(Color color)
	{
		return new ColorBlock { normalColor = color, highlightedColor = color, pressedColor = color };
	}

	static Gait Gait(string name, float maxSpeed)
	{
		return new Gait { animationName = name, maxSpeed = maxSpeed, animationSpeedMultiplier = 1f, soundVolume = 1f };
	}

	static string NextAchievementId()
	{
		return (++achievements).ToString(CultureInfo.InvariantCulture);
	}

	static Image CheckMark(GameObject panel)
	{
		GameObject row = Child(panel, "Achievement " + achievements);
		Child(row, "Achievement description").AddComponent<Text>();
		return Child(Child(row, "Check box"), "checkMark").AddComponent<Image>();
	}

	// The server's time, which the messages use for the time zone, is a file written when the scene is built.
	static string ServerTimeUrl()
	{
		string file = Path.Combine(Engine.DataDirectory, "services", "time");
		Directory.CreateDirectory(Path.GetDirectoryName(file));
		File.WriteAllText(file, DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture));
		return "file://" + file;
	}

	static Type FindType(string name)
	{
		foreach (Assembly a in new[] { typeof(Splash).Assembly, typeof(GameObject).Assembly })
		{
			Type t = a.GetType(name, false) ?? a.GetType("UnityEngine." + name, false) ?? a.GetType("Combu." + name, false);
			if (t != null && typeof(Component).IsAssignableFrom(t))
			{
				return t;
			}
		}
		throw new ArgumentException("No component named " + name);
	}
}

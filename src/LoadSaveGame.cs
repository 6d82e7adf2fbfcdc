/*
 * Saves, loads and deletes game files and applies a loaded save to the scene. WindowFunction draws
 * the file list for the current save category; the static flags selectLoadFile, selectSaveFile and
 * areYouSure pick which buttons it offers, and fileChoice indexes the choices array that it and
 * AreYouSureWindow share. Loading goes through ExecuteLoadBeforeLevelLoad, which fills
 * saveGameFacade and wolfDataFacade before any level load. PreLoad then moves the spawn point and
 * places carcasses, and Load positions the player at that spawn and restores mate, strangers,
 * story and physiology, so PreLoad must run first. Save and Autosave do the reverse, gathering
 * scene state into a new SaveGameFacade and persisting it.
 */
using System;
using System.Collections;
using UnityEngine;

public class LoadSaveGame : MonoBehaviour
{
    public static string PSC = "/";
    /// <summary>
    /// The fileChoice whose name was last copied into saveField. -1 means none, so the next
    /// selection in save mode is always copied; deleting a file resets it.
    /// </summary>
    public static int lastFileChoice = -1;
    /// <summary>
    /// Text of the save-name field. The window caps it at 23 characters and replaces slashes before
    /// the .wolfquest extension is appended on save.
    /// </summary>
    public static string saveField = string.Empty;
    public static int lowerScrollInset = 120;
    /// <summary>
    /// Scene index recorded by CacheLoadedLevel. Save and Autosave read this snapshot rather than
    /// the current level. The initial -1 matches neither 1 nor 3, so it falls through to the later
    /// locationIndex cases.
    /// </summary>
    private static int cachedLoadedLevel = -1;

    /// <summary>
    /// Descriptor of the save being loaded. It is set by the Load button or InitEp2 and read by
    /// ExecuteLoadBeforeLevelLoad.
    /// </summary>
    public static SaveDescriptor saveDescriptor;
    /// <summary>
    /// Parsed contents of the last loaded save; Init clears it. PreLoad, Load and
    /// RemoteSavedStateRequested all read it, so it must be filled before they run.
    /// </summary>
    public static SaveGameFacade saveGameFacade;

    /// <summary>
    /// Per-wolf data, set by LoadWolfData and written by SaveWolfData. Save copies appearance and
    /// stat fields from it, so a wolf must have been loaded or created before any save.
    /// </summary>
    public static WolfDataFacade wolfDataFacade;

    /// <summary>
    /// In load mode the window shows Load and Delete; in save mode it shows a name field and Save.
    /// </summary>
    public static bool selectLoadFile;
    public static bool selectSaveFile;
    /// <summary>
    /// Set by Delete to request the AreYouSureWindow confirmation. Cleared on Yes, No, Cancel, Save
    /// and load.
    /// </summary>
    public static bool areYouSure;
    public static bool wasLoaded;

    /// <summary>
    /// Found once in Init. A multiplayer load hands control to it instead of loading a level here.
    /// </summary>
    private static MultiplayerWindow multiplayerWindow = null;

    public static Rect windowRect;

    /// <summary>
    /// Index into the full choices array, including hidden cattle-ranch autosaves. -1 means nothing
    /// selected, which disables Load and Delete.
    /// </summary>
    public static int fileChoice;
    public static Vector2 scrollPosition;
    public static Vector2 dimensions;
    public static Vector2 buttonSize;
    /// <summary>
    /// Refetched from SaveUtil on every WindowFunction pass. AreYouSureWindow indexes the same
    /// array with fileChoice.
    /// </summary>
    private static SaveDescriptor[] choices;
    private static OptionsMenu optionsMenu;

    /// <summary>
    /// Clears the previous load result and registers InitEp2 and Save as the callbacks Loader and
    /// SaveUtil invoke. advanceTimeOfDay is only passed through to SaveUtil.Init.
    /// </summary>
    public static void Init(bool advanceTimeOfDay)
    {
        saveDescriptor = null;
        saveGameFacade = null;

        SaveUtil.Init(advanceTimeOfDay);
        Loader.initCallback = new Loader.LoaderFunc(InitEp2);
        SaveUtil.saveCallback = new SaveUtil.SaveFunc(Save);

        multiplayerWindow = (MultiplayerWindow) FindObjectOfType(typeof(MultiplayerWindow));
    }

    /// <summary>
    /// Draws the save/load list and its buttons. Like any IMGUI code it runs once per GUI event, so
    /// choices is refreshed and every button is re-evaluated on each pass. Only window ID 1 draws
    /// anything.
    /// </summary>
    public static void WindowFunction(int windowID)
    {
        if (optionsMenu == null)
        {
            optionsMenu = (OptionsMenu) FindObjectOfType(typeof(OptionsMenu));
        }
        if (windowID == 1)
        {
            GUILayout.Space(30);
            // Each Begin must be matched by its End on every pass, including the early-skipped
            // rows, or IMGUI layout breaks.
            scrollPosition = GUILayout.BeginScrollView(scrollPosition);
            GUILayout.BeginHorizontal();
            GUILayout.BeginVertical();

            // A category outside these three leaves choices as it was from the previous pass.
            switch (GlobalStated.CurrentSaveCategory)
            {
                case SaveGameCategory.SinglePlayer:
                    choices = SaveUtil.SinglePlayerSaves;
                    break;
                case SaveGameCategory.MultiplayerOpen:
                    choices = SaveUtil.MultiplayerOpenSaves;
                    break;
                case SaveGameCategory.MultiplayerPrivate:
                    choices = SaveUtil.MultiplayerPrivateSaves;
                    break;
            }

            for (int i=0; i<choices.Length; i++)
            {
                // Cattle-ranch autosaves are hidden but keep their index. With [A, ranch, B], B is
                // drawn with i=2, and clicking it sets fileChoice to 2.
                if (choices[i].isCattleRanchAutosave)
                {
                    continue;
                }
                GUILayout.BeginHorizontal();
                // The selected row uses the selected style, and its click result is ignored.
                if (fileChoice == i)
                {
                    GUILayout.Button(choices[i].PrettyName, "button_stretchable_selected", GUILayout.Height(buttonSize.y), GUILayout.Width(buttonSize.x));
                }
                else
                {
                    if (choices[i] == null)
                    {
                        print("No choice at index  " + i);
                    }
                    if (GUILayout.Button(choices[i].PrettyName, "button_stretchable", GUILayout.Height(buttonSize.y), GUILayout.Width(buttonSize.x)))
                    {
                        fileChoice = i;
                    }
                }
                GUILayout.Space(15);
                // Modified is read as DateTime ticks and shown as a short date and time.
                DateTime modifiedTime = new DateTime(choices[i].Modified);
                GUILayout.Label(modifiedTime.ToShortDateString() + " " + modifiedTime.ToShortTimeString(), "label_upper_left_candara", GUILayout.Width(150));
                GUILayout.EndHorizontal();
                GUILayout.Space(5);
            }
            GUILayout.EndVertical();
            GUILayout.EndHorizontal();
            GUILayout.EndScrollView();
            // Right after EndScrollView, GetLastRect gives the scroll view's rect.
            // DoMobileScrolling's touch scrolling works from this rect and windowRect.
            MobileScrolling.SetScrollViewRect(GUILayoutUtility.GetLastRect(), windowRect);

            GUILayout.Space(10);

            GUILayout.BeginHorizontal();

            if (selectSaveFile)
            {
                // The name is copied only when the selection changed, so text typed into the field
                // is not overwritten on later passes.
                if (choices != null && choices.Length>0 && lastFileChoice != fileChoice)
                {
                    saveField = choices[fileChoice].PrettyName;
                    // Autosave names are turned back into a name built from the wolf. For wolf
                    // Luna, "Autosave-Luna" loses "-Luna" to become "Autosave", then becomes
                    // "Luna"; "Autosave-LR-Luna" becomes "Autosave-LR", then "Luna-LR". This needs
                    // a local player.
                    if (saveField.Contains("Autosave"))
                    {
                        string playerWolfName = NetworkController.GetLocalPlayer().GetPhysiology().ProperName;
                        saveField = saveField.Replace("-" + playerWolfName, string.Empty).Replace("Autosave", playerWolfName);
                    }
                    lastFileChoice = fileChoice;
                }
                else if (saveField == null && fileChoice == -1)
                {
                    saveField = "newsave";
                }

                // Naming the text field lets FocusControl keep keyboard focus on it on every pass.
                GUI.SetNextControlName("SaveText");
                saveField = GUILayout.TextField(saveField, GUILayout.Width(250));
                // Input is truncated to 23 characters; a 30-character name keeps its first 23.
                if (saveField.Length>23)
                {
                    saveField = saveField.Substring(0, 23);
                }
                GUI.FocusControl("SaveText");
                // Both slash kinds become underscores so the name stays a single file under the
                // save path; "a/b" saves as "a_b".
                saveField = saveField.Replace("\\", "_").Replace("/", "_");
                GUILayout.Space(10);

                // chatActive stays true while the name field is shown. Cancel, Save and loading
                // set it back to false.
                if (TextChatController.Main != null)
                {
                    TextChatController.chatActive = true;
                }
            }
            GUILayout.FlexibleSpace();
            // Either a Cancel click or an Escape key-up closes every mode. Use() consumes the
            // event so later GUI code in the same pass does not act on it again.
            if (GUILayout.Button("Cancel") || (Event.current.keyCode == KeyCode.Escape && Event.current.type == EventType.KeyUp))
            {
                Event.current.Use();
                selectLoadFile = false;
                selectSaveFile = false;
                areYouSure = false;
                if (TextChatController.Main != null)
                {
                    TextChatController.chatActive = false;
                }
				// Cancelling while the player is in the death dialog re-shows quest dialog 32 and
				// toggles the options menu.
				if ((WolfWalker.singleton != null) && WolfWalker.singleton.IsInDeathDialog()) {
					QuestAlert quest = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
					quest.StartCoroutine(quest.ShowDialog(32));
					optionsMenu.ToggleGUI();
				}
            }

            GUILayout.Space(15);
            if (selectLoadFile)
            {
                // Load is offered only with a non-empty list and a selected row; otherwise a label
                // in the disabled style is drawn in its place.
                if (choices.Length > 0 && fileChoice != -1)
                {
                    // A Return key-up also triggers the load.
                    if (GUILayout.Button("Load") || (Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp))
                    {
                        Event.current.Use();

                        // The descriptor must be set first, because ExecuteLoadBeforeLevelLoad
                        // reads it to fill saveGameFacade, which LoadLevel then receives.
                        saveDescriptor = choices[fileChoice];
                        ExecuteLoadBeforeLevelLoad();

                        // The options menu is toggled except when the current scene index is 0.
                        if (optionsMenu && Application.loadedLevel!=0)  optionsMenu.ToggleGUI();

                        Splash splash = (Splash)FindObjectOfType(typeof(Splash));
                        if (splash)  splash.doGUIStuff = false;
                        GameObject themeMusic = GameObject.Find("Theme-Music");
                        if (themeMusic)  themeMusic.transform.parent = null;

                        WindowManager.ClearAll();

                        // Single player shows alert 4 and loads the level from the facade. The
                        // multiplayer categories only leave load mode and pass control to
                        // multiplayerWindow.AfterWolfSelection.
                        if (GlobalStated.CurrentSaveCategory == SaveGameCategory.SinglePlayer)
                        {
                            QuestAlert quest = (QuestAlert)FindObjectOfType(typeof(QuestAlert));
                            quest.StartCoroutine(quest.ShowAlert(4));

                            Loader.LoadLevel(saveGameFacade);
                        }
                        else
                        {
                            selectLoadFile = false;
                            multiplayerWindow.AfterWolfSelection();
                        }
                    }
                }
                else
                {
                    GUILayout.Label("Load", "button_disabled");
                }
            }
            else if ((selectSaveFile && GUILayout.Button("Save")) || (Event.current.keyCode==KeyCode.Return && Event.current.type==EventType.KeyUp))
            {
                Event.current.Use();
                Save(saveField + ".wolfquest");
                ((CombuFileSynchronization)FindObjectOfType(typeof(CombuFileSynchronization))).PushNew();
                selectSaveFile = false;
                selectLoadFile = false;
                areYouSure = false;
                if (TextChatController.Main != null)
                {
                    TextChatController.chatActive = false;
                }
            }

            GUILayout.Space(15);
            // Delete only raises areYouSure; AreYouSureWindow removes the file once the player
            // confirms.
            if (selectLoadFile)
            {
                if(choices.Length>0 && fileChoice!=-1)
                {
                    if (GUILayout.Button("Delete"))
                    {
                        Event.current.Use();
                        if (fileChoice!=-1)  areYouSure = true;
                    }
                }
                else
                {
                    GUILayout.Label("Delete", "button_disabled");
                }
            }

            GUILayout.FlexibleSpace();

            GUILayout.EndHorizontal();
        }
    }

    /// <summary>
    /// Applies MobileScrolling to the same scrollPosition WindowFunction draws with. It relies on
    /// the rects WindowFunction registers after drawing the scroll view.
    /// </summary>
    public static void DoMobileScrolling()
    {
        scrollPosition = MobileScrolling.UpdateMobileScrolling(scrollPosition);
    }

    /// <summary>
    /// Confirmation dialog for Delete. It relies on fileChoice still indexing the choices array
    /// from the last WindowFunction pass, and does nothing if the list was never drawn.
    /// </summary>
    public static void AreYouSureWindow(int windowID)
    {
        if (choices == null)  return;

        GUILayout.Space(30);
        GUILayout.Label("Do you want to remove the game '" + choices[fileChoice].PrettyName + "'");
        GUILayout.BeginHorizontal();
        if (GUILayout.Button("Yes"))
        {
            // PrettyName plus the extension names the file, matching how Save builds file names.
            SaveUtil.Remove(choices[fileChoice].PrettyName + ".wolfquest");
            ((CombuFileSynchronization)FindObjectOfType(typeof(CombuFileSynchronization))).PushNew();
            areYouSure = false;
            // Clearing both indices disables Load and Delete, and makes the next save-mode pick
            // copy its name again.
            fileChoice = -1;
            lastFileChoice = -1;
        }
        GUILayout.Space(20);
        if (GUILayout.Button("No"))
        {
            areYouSure = false;
        }
        GUILayout.EndHorizontal();
    }

    /// <summary>
    /// Reads the save at Path + SaveName into saveGameFacade and loads the matching wolf data. It
    /// then publishes the wolf's name to the network and closes every window mode. The Load button
    /// and InitEp2 both use it before a level is loaded.
    /// </summary>
    private static void ExecuteLoadBeforeLevelLoad()
    {
        saveGameFacade = SaveGameFacade.ReadSave(saveDescriptor.Path + saveDescriptor.SaveName);
        string filteredName = Lexicon.FilteredName(saveGameFacade.pcData.wolf.name);
        // The save is rewritten only when Lexicon filtering changed the stored wolf name, so later
        // reads see the filtered name.
        if (filteredName != saveGameFacade.pcData.wolf.name)
        {
            saveGameFacade.pcData.wolf.name = filteredName;
            saveGameFacade.Persist();
        }
        // The ID-checked overload ignores a .wolf file with the same name but another ID, and
        // builds one from the save's wolf instead.
        LoadWolfData(saveGameFacade.pcData.wolf.name, saveGameFacade.pcData.wolf.id, saveGameFacade.pcData, saveGameFacade.pcData.wolf);

        NetworkController.localWolfName = saveGameFacade.pcData.wolf.name;

        selectSaveFile = false;
        selectLoadFile = false;
        areYouSure = false;

        if (TextChatController.Main != null)
        {
            TextChatController.chatActive = false;
        }
    }

    // Pre-load game from savefile.
    public static void PreLoad()
    {
        // Builds a box that starts as a point at the spawn and grows to the four fence markers.
        // Its vertical extent is then forced to 1000, so the check is effectively horizontal. With
        // the spawn at the origin and markers at x ±500 and z ±800, the box spans x -500..500, z
        // -800..800 and y -1000..1000.
        Bounds limits = new Bounds(Vector3.zero, Vector3.zero);
        GameObject fenceObject = GameObject.Find("Outer fence 2k");
        limits.center = GameObject.Find("WolfPlayerSpawn").transform.position;
        limits.Encapsulate(fenceObject.transform.Find("Back").position);
        limits.Encapsulate(fenceObject.transform.Find("Front").position);
        limits.Encapsulate(fenceObject.transform.Find("Left").position);
        limits.Encapsulate(fenceObject.transform.Find("Right").position);
        limits.extents = new Vector3(limits.extents.x, 1000, limits.extents.z);
        Transform playerSpawn = GameObject.Find("WolfPlayerSpawn").transform;

        // MissionFSM.main is cached here when found; Load later calls
        // MissionFSM.main.InstantiateMate.
        Ep2MissionManager.Shutdown();
        if (FindObjectOfType(typeof(MissionFSM)) == null)
        {
            print("Can't find Mission Manager");
        }
        else
        {
			MissionFSM.main = FindObjectOfType<MissionFSM>();
        }

        // Saved carcasses are placed only inside the fence box, and not at all when the save is a
        // Slough Creek transition.
        if (saveGameFacade.carcasses != null && !saveGameFacade.transitionToSloughCreek)
        {
            foreach (SaveGameFacade.Carcass carcass in saveGameFacade.carcasses)
            {
                if (limits.Contains(carcass.location))
                {
                    MissionFSM.PlaceCarcass(carcass.location, carcass.foodValue, carcass.maxFoodValue, carcass.wasKilled, carcass.isHare, carcass.isBull);
                }
            }
        }

        if (!saveGameFacade.transitionToSloughCreek)
        {
            // Load later puts the player at this spawn, so the saved position takes effect only if
            // PreLoad runs before Load.
            playerSpawn.position = saveGameFacade.pcData.wolf.location;
            playerSpawn.rotation = saveGameFacade.pcData.wolf.rotation;
        }
    }

    /// <summary>
    /// Restores a remote wolf from the loaded save's other-player list, matching on both name and
    /// ID. Without a facade or a match nothing happens. The loop does not stop at the first match,
    /// so for duplicate entries the last one wins.
    /// </summary>
    public static void RemoteSavedStateRequested(string wolfName, int wolfID, WolfWalker wolf)
    {
        if (saveGameFacade != null)
        {
            foreach (SaveGameFacade.Wolf player in saveGameFacade.multiplayerOtherPlayers)
            {
                if (player.name == wolfName && player.id == wolfID)
                {
                    wolf.SetRemoteStateFromSave(player.location, player.rotation, player.health, player.energy, player.extraFood);

                    // River-crossing state is skipped for a Slough Creek transition save, as it is
                    // in Load.
                    if (player.riverCrossingStatus != null && !saveGameFacade.transitionToSloughCreek)
                    {
                        player.riverCrossingStatus.ApplyTo(WaterBodyManager.GetStatus(wolf.GetComponent<CreatureFSM>()));
                    }
                }
            }
        }
    }

    /// <summary>
    /// Registered in Init as Loader's init callback. It does the same pre-level-load work as the
    /// Load button, for a descriptor Loader supplies.
    /// </summary>
    public static void InitEp2(SaveDescriptor sd)
    {
        saveDescriptor = sd;
        ExecuteLoadBeforeLevelLoad();
    }

    /// <summary>
    /// Returns one PrettyName per wolf data file, in SaveUtil.WolfDataFiles order. It returns an
    /// empty array when there are none.
    /// </summary>
    public static string[] GetWolfNames()
    {
        SaveDescriptor[] wolfDataDescriptors = SaveUtil.WolfDataFiles;
        string[] names = new string[wolfDataDescriptors.Length];
        for (int i=0; i<wolfDataDescriptors.Length; i++)
        {
            names[i] = wolfDataDescriptors[i].PrettyName;
        }
        return names;
    }

    /// <summary>
    /// Requires the file's ID to equal wolfID as well as the name.
    /// </summary>
    public static void LoadWolfData(string wolfName, int wolfID, SaveGameFacade.PCData failsafePCData, SaveGameFacade.Wolf failsafeWolf)
    {
        LoadWolfData(wolfName, true, wolfID, failsafePCData, failsafeWolf);
    }

    /// <summary>
    /// Name-only lookup: the first wolf data file with this PrettyName wins.
    /// </summary>
    public static void LoadWolfData(string wolfName, SaveGameFacade.PCData failsafePCData, SaveGameFacade.Wolf failsafeWolf)
    {
        LoadWolfData(wolfName, false, 0, failsafePCData, failsafeWolf);
    }

    /// <summary>
    /// Scans wolf data files for a PrettyName match and reads each one. When careAboutID is set it
    /// keeps scanning past ID mismatches. For two files named Luna with IDs 7 and 9, a search for
    /// ID 9 reads the first, rejects it, then returns with the second. If nothing qualifies, any
    /// read facade is replaced by a new one filled from the failsafe save data.
    /// </summary>
    private static void LoadWolfData(string wolfName, bool careAboutID, int wolfID, SaveGameFacade.PCData failsafePCData, SaveGameFacade.Wolf failsafeWolf)
    {
        SaveDescriptor[] wolfDataDescriptors = SaveUtil.WolfDataFiles;
        foreach (SaveDescriptor wolfDataDescriptor in wolfDataDescriptors)
        {
            if (wolfDataDescriptor.PrettyName == wolfName)
            {
                wolfDataFacade = (WolfDataFacade)WolfDataFacade.ReadWolf(wolfDataDescriptor.Path + wolfDataDescriptor.SaveName);
                if (!careAboutID || wolfDataFacade.id == wolfID)
                {
                    return;
                }
            }
        }

        // The new facade's path is the WolfData save path plus wolfName and ".wolf". Persist, as
        // called by SaveWolfData, writes it.
        wolfDataFacade = (WolfDataFacade)WolfDataFacade.NewWolf(SaveUtil.GetSavePath(SaveGameCategory.WolfData) + wolfName + ".wolf");
        wolfDataFacade.sex               = failsafeWolf.sex;
        wolfDataFacade.id                = failsafeWolf.id;
        wolfDataFacade.tintSelection     = failsafeWolf.tintSelection;
        wolfDataFacade.graySelection     = failsafeWolf.graySelection;
        wolfDataFacade.color             = failsafeWolf.color;
        wolfDataFacade.peltPackageIndex  = failsafeWolf.peltPackageIndex;
        wolfDataFacade.peltIndexInPackage= failsafeWolf.peltIndexInPackage;
        wolfDataFacade.howlIndex         = failsafeWolf.howlIndex;
        wolfDataFacade.bodyExtraIndex    = failsafeWolf.bodyExtraIndex;
        wolfDataFacade.speed             = failsafeWolf.speed;
        wolfDataFacade.strength          = failsafeWolf.strength;
        wolfDataFacade.stamina           = failsafeWolf.stamina;
        wolfDataFacade.size              = failsafeWolf.size;
        wolfDataFacade.speedModifier     = failsafeWolf.speedModifier;
        wolfDataFacade.strengthModifier  = failsafeWolf.strengthModifier;
        wolfDataFacade.staminaModifier   = failsafeWolf.staminaModifier;

        // Experience and stats come from the save's PCData; the other fields come from the save's
        // wolf.
        wolfDataFacade.experience        = failsafePCData.experience;
        wolfDataFacade.stats             = failsafePCData.stats;
    }

    /// <summary>
    /// Outside scene index 0 it first refreshes experience and stats from the live local player; in
    /// scene 0 it writes the facade as it stands. wolfDataFacade must already be set.
    /// </summary>
    public static void SaveWolfData()
    {
        if (Application.loadedLevel!=0)
        {
            wolfDataFacade.experience    = NetworkController.GetLocalPlayer().GetPhysiology().Experience;
            wolfDataFacade.stats         = GlobalStated.PlayerStats.GetStats();
        }

        wolfDataFacade.Persist();
    }

    // Load loaded game from savefile.
    public static void Load()
    {
        // Set limits around accessible territory.
        Bounds limits = new Bounds(Vector3.zero, Vector3.zero);
        GameObject fenceObject = GameObject.Find("Outer fence 2k");
        limits.center = GameObject.Find("WolfPlayerSpawn").transform.position;
        limits.Encapsulate(fenceObject.transform.Find("Back").position);
        limits.Encapsulate(fenceObject.transform.Find("Front").position);
        limits.Encapsulate(fenceObject.transform.Find("Left").position);
        limits.Encapsulate(fenceObject.transform.Find("Right").position);

        // When no singleton is registered yet, the player is found by its "Player" tag.
        if (WolfWalker.singleton==null)
        {
            WolfWalker.singleton = GameObject.FindWithTag("Player").GetComponent<WolfWalker>();
        }
        Physiology physiology = WolfWalker.singleton.GetComponent<Physiology>();
        Transform playerSpawn = GameObject.Find("WolfPlayerSpawn").transform;
        // PreLoad has already moved this spawn to the saved pose unless the save is a transition.
        WolfWalker.singleton.transform.position = playerSpawn.position;
        WolfWalker.singleton.transform.rotation = playerSpawn.rotation;

        SaveGameFacade.Wolf wolf = saveGameFacade.pcData.wolf;

        WolfFSM wolfFSM = WolfWalker.singleton.GetComponent<WolfFSM>();
        // With saved mate data, a mate is instantiated, registered with the meters, compass,
        // player and FSMs, and given its saved name, vitals, howl and pelt.
        if (saveGameFacade.pcData.mate!=null)
        {
            GameObject.Find("Wolf Displays").GetComponent<WolfMeters>().SetMateStatus(true);
			StrangerWolfTrigger.SetFirstMateFound(true);

            SaveGameFacade.MateData mateData = saveGameFacade.pcData.mate;
            SaveGameFacade.Wolf mateWolf = mateData.wolf;

            // An empty saved name falls back to "MyMate" before filtering.
            if (mateWolf.name == string.Empty)  mateWolf.name = "MyMate";
            if (Lexicon.FilterNamesInSP)  mateWolf.name = Lexicon.FilteredName(mateWolf.name, true, false, false);
            GameObject mateObject = MissionFSM.main.InstantiateMate(WolfWalker.singleton.transform, true);
            // For a Slough Creek transition the mate keeps the pose InstantiateMate gave it.
            if (!saveGameFacade.transitionToSloughCreek)
            {
                mateObject.transform.position = mateWolf.location;
                mateObject.transform.rotation = mateWolf.rotation;
            }
            ((WolfMeters)FindObjectOfType(typeof(WolfMeters))).SetMateStatus(true);
            ((CompassController)FindObjectOfType(typeof(CompassController))).RegisterMate(mateObject.transform);
            WolfWalker.singleton.mate = mateObject;
            wolfFSM.Mate = mateObject.transform;

            MateFSM mateFSM = mateObject.GetComponent<MateFSM>();
            mateFSM.SetPlayer(DetectionRegistry.GetCreatureFSM(WolfWalker.singleton.transform));

            Physiology matePhysiology = mateObject.GetComponent<Physiology>();
            matePhysiology.SetupMate(WolfWalker.singleton.GetComponent<Physiology>(), mateWolf.name, mateWolf.health,
                mateWolf.energy);
            // A negative saved health is replaced by full health; for example, -1 becomes
            // maxHealth.
            if (matePhysiology.health<0)
            {
                matePhysiology.health = matePhysiology.maxHealth;
            }
            if (Lexicon.FilterNamesInSP)  mateWolf.name = Lexicon.FilteredName(mateWolf.name, true, false, false);
            mateObject.GetComponent<PlayerNameDisplay>().SetDisplayName(mateWolf.name);
            mateObject.GetComponent<MateFSM>().HowlIndex = mateData.howlIndex;
            ((EmoteManager)FindObjectOfType(typeof(EmoteManager))).OnMateGained(true);

            WolfPelts mateWolfPelts = mateObject.GetComponentInChildren<WolfPelts>();
            mateWolfPelts.SetPeltColor(mateWolf.color, mateObject.transform);
            mateWolfPelts.SetPeltTexture(mateWolf.peltPackageIndex, mateWolf.peltIndexInPackage, mateObject.transform);
        }
        else
        {
            // Without a mate, the meters and the first-mate flag are both cleared.
            print("No mate found");
            GameObject.Find("Wolf Displays").GetComponent<WolfMeters>().SetMateStatus(false);
			StrangerWolfTrigger.SetFirstMateFound(false);
        }

        // Each trigger takes the met count and dispersal threshold from any saved entry whose
        // trigger name equals its pack prefab's name. Triggers without an entry keep their current
        // values.
        UnityEngine.Object[] objects5 = FindObjectsOfType(typeof(StrangerWolfTrigger));
        StrangerWolfTrigger[] triggers = new StrangerWolfTrigger[objects5.Length];
        for (int i=0; i<triggers.Length; i++)
        {
            triggers[i] = (StrangerWolfTrigger)objects5[i];
        }
        foreach (StrangerWolfTrigger trigger in triggers)
        {
            foreach (SaveGameFacade.StrangerStatistics stats in saveGameFacade.pcData.npcsMetData)
            {
                if (stats.triggerName == trigger.npcPackPrefab.gameObject.name)
                {
                    trigger.SetNPCsMet(stats.npcsMet);
                    trigger.SetDispersalXPThreshold(stats.dispersalThreshold);
                }
            }
        }

        // Packs and members are matched by object name. A pack missing from the scene is skipped,
        // and a present member is marked dead when saved as not alive.
        foreach (SaveGameFacade.StrangerWolf strangerWolf in saveGameFacade.strangerWolves)
        {
            GameObject strangerPack = GameObject.Find(strangerWolf.packName);
            if (strangerPack)
            {
                NPCPackDefinition strangerPackDefinition = strangerPack.GetComponent<NPCPackDefinition>();
                NPCWolfDefinition strangerDefinition = strangerPackDefinition.GetMemberByName(strangerWolf.name);
                strangerDefinition.isDead = !strangerWolf.isAlive;
            }
        }

        // This condition is the same one Save uses, so Episode 2 story data is read back only in
        // the cases that wrote it.
        if (GlobalStated.CurrentEpisode == WQEpisode.Ep2)
        {
            if (!GlobalState.DoNetworking || NetworkController.multiplayerGameType==MultiplayerGameType.RaisePups)
            {
                DefendDenMission.Main.Progress = saveGameFacade.defendDenProgress;
                Ep2MissionManager.RegisteredDen = saveGameFacade.den;
                DenTerritory.SaveData = saveGameFacade.pcData.ep2Territory;
                PupManager.SaveData = saveGameFacade.pups;
                Ep2MissionManager.EncodedMissionStatus = saveGameFacade.missionStatus;

                Ep2MissionDialog ep2MissionDialog = FindObjectOfType<Ep2MissionDialog>();
                if (ep2MissionDialog != null)
                {
                    ep2MissionDialog.SetupMissionInitFunctions();
                }
            }
        }

        physiology.energy = wolf.energy;
        // A cattle-ranch autosave, unless the player died on the last visit, takes health from
        // CattleRanch.savedWolfFood times 100. For example, 0.75 gives 75. It also takes the
        // ranch's saved extra food and skips the next ranch entrance. Otherwise health and extra
        // food come from the save.
        if (saveGameFacade.isCattleRanchAutosave && !CattleRanch.diedOnLastVisit)
        {
            physiology.health = CattleRanch.savedWolfFood * 100f;
            wolfFSM.GetPhysiology().ExtraFood = CattleRanch.savedExtraFood;
            FindObjectOfType<TriggerCattleRanch>().IgnoreNextEntrance();
        }
        else
        {
            physiology.health = wolf.Health;
            wolfFSM.GetPhysiology().ExtraFood = wolf.ExtraFood;
        }

        // The saved difficulty is applied unless flagged to be ignored. The lowest level then
        // becomes the minimum of the current and saved lowest; current 2 with saved lowest 1 gives
        // 1.
        if (!GlobalStated.IgnoreNextDifficultyChangeIfLoaded)  GlobalStated.DifficultyLevel = saveGameFacade.difficulty;
        GlobalStated.LowestDifficultyLevel = Mathf.Min(GlobalStated.DifficultyLevel, saveGameFacade.lowestDifficulty);

        PlayerRest.AdvanceTimeOfDay(saveGameFacade.timeOfDay, true);
        if (saveGameFacade.easyDifficultyEagleSpent)
        {
            FindObjectOfType<WalkaboutState>().SpendEasyDifficultyEagle();
        }

        // River-crossing state for the player and mate is skipped for a Slough Creek transition
        // save.
        if (wolf.riverCrossingStatus != null && !saveGameFacade.transitionToSloughCreek)
        {
            wolf.riverCrossingStatus.ApplyTo(WaterBodyManager.GetStatus(NetworkController.GetLocalPlayer()));
        }
        if (saveGameFacade.pcData.mate != null && saveGameFacade.pcData.mate.wolf.riverCrossingStatus != null &&
            !saveGameFacade.transitionToSloughCreek)
        {
            saveGameFacade.pcData.mate.wolf.riverCrossingStatus.ApplyTo(WaterBodyManager.GetStatus(PupManager.Mate));
        }

        NetworkController.mainGameLevel = Application.loadedLevel;
    }

    /// <summary>
    /// A plain save: not a Slough Creek transition and not a cattle-ranch autosave.
    /// </summary>
    public static void Save(string nm)
    {
        Save(nm, false, false);
    }

    /// <summary>
    /// Snapshots the current scene index for the locationIndex and autosave-name choices made in
    /// Save and Autosave.
    /// </summary>
    public static void CacheLoadedLevel()
    {
        cachedLoadedLevel = Application.loadedLevel;
    }

    /// <summary>
    /// Builds a new facade at SavePath + nm, where nm already includes the extension. It fills the
    /// facade from the live player, mate, other players, carcasses, strangers, difficulty, story
    /// and network settings, then persists it.
    /// </summary>
    public static void Save(string nm, bool transitionToSloughCreek, bool isCattleRanchAutosave)
    {
        SaveGameFacade facade = (SaveGameFacade)SaveGameFacade.NewSave(SaveUtil.SavePath + nm);
        Physiology wolfPhysiology = WolfWalker.singleton.GetComponent<Physiology>();

        facade.pcData                = new SaveGameFacade.PCData();
        SaveGameFacade.Wolf wolf     = new SaveGameFacade.Wolf();
        facade.pcData.wolf           = wolf;
        wolf.location                = WolfWalker.singleton.transform.position;
        wolf.rotation                = WolfWalker.singleton.transform.rotation;
        wolf.name                    = wolfPhysiology.ProperName;
        wolf.health                  = wolfPhysiology.health;
        wolf.energy                  = wolfPhysiology.energy;
        wolf.ExtraFood               = wolfPhysiology.ExtraFood;

        // The name is filtered when SP filtering is on or networking is active.
        if (Lexicon.FilterNamesInSP || GlobalState.DoNetworking)  wolf.name = Lexicon.FilteredName(wolf.name);

        // This must run before the copies below; it writes the .wolf file with current experience
        // and stats, and the appearance fields are read from that same facade.
        SaveWolfData();

        wolf.sex                     = wolfDataFacade.sex;
        wolf.id                      = wolfDataFacade.id;
        wolf.tintSelection           = wolfDataFacade.tintSelection;
        wolf.graySelection           = wolfDataFacade.graySelection;
        wolf.color                   = wolfDataFacade.color;
        wolf.peltPackageIndex        = wolfDataFacade.peltPackageIndex;
        wolf.peltIndexInPackage      = wolfDataFacade.peltIndexInPackage;
        wolf.howlIndex               = wolfDataFacade.howlIndex;
        wolf.bodyExtraIndex          = wolfDataFacade.bodyExtraIndex;
        wolf.speed                   = wolfDataFacade.speed;
        wolf.strength                = wolfDataFacade.strength;
        wolf.stamina                 = wolfDataFacade.stamina;
        wolf.speedModifier           = wolfDataFacade.speedModifier;
        wolf.strengthModifier        = wolfDataFacade.strengthModifier;
        wolf.staminaModifier         = wolfDataFacade.staminaModifier;
        wolf.size                    = wolfDataFacade.size;

        wolf.riverCrossingStatus     = new SaveGameFacade.RiverCrossingStatus(WaterBodyManager.GetStatus(NetworkController.GetLocalPlayer()));

        facade.pcData.experience     = wolfPhysiology.Experience;
        facade.pcData.stats          = GlobalStated.PlayerStats.GetStats();


        // Mate.
        if (WolfWalker.singleton.mate)
        {
            Physiology matePhysiology                    = WolfWalker.singleton.mate.GetComponent<Physiology>();
            SaveGameFacade.Wolf wm                       = new SaveGameFacade.Wolf();

            wm.location                                  = matePhysiology.transform.position;
            wm.rotation                                  = matePhysiology.transform.rotation;
            wm.sex                                       = matePhysiology.sex;
            wm.name                                      = matePhysiology.ProperName;
            wm.health                                    = matePhysiology.health;
            wm.energy                                    = matePhysiology.energy;
            WolfPelts matePelts                          = matePhysiology.GetComponentInChildren<WolfPelts>();
            wm.peltPackageIndex                          = matePelts.packageIndex;
            wm.peltIndexInPackage                        = matePelts.peltIndexInPackage;
            wm.color                                     = matePelts.peltColor;

            SaveGameFacade.MateData md                   = new SaveGameFacade.MateData();
            md.wolf                                      = wm;
            md.howlIndex                                 = WolfWalker.singleton.mate.GetComponent<MateFSM>().HowlIndex;
            md.wolf.riverCrossingStatus                  = new SaveGameFacade.RiverCrossingStatus(WaterBodyManager.GetStatus(PupManager.Mate));
            facade.pcData.mate                           = md;
            facade.pcData.haveMate                       = true;
        }


        // Save player wolves.
        facade.multiplayerOtherPlayers = new ArrayList();
        // Starts at index 1, so the first entry of GetPlayers() is not stored here.
        // RemoteSavedStateRequested later matches these entries by name and ID.
        for (int i=1; i<NetworkController.GetPlayers().Count; i++)
        {
            CreatureFSM otherWolf = NetworkController.GetPlayers()[i];
            SaveGameFacade.Wolf ow = new SaveGameFacade.Wolf();
            ow.location = otherWolf.transform.position;
            ow.rotation = otherWolf.transform.rotation;
            ow.name = otherWolf.GetPhysiology().ProperName;
            ow.id = otherWolf.GetPhysiology().ID;
            ow.health = otherWolf.GetPhysiology().Health;
            ow.energy = otherWolf.GetPhysiology().energy;
            ow.extraFood = otherWolf.GetPhysiology().ExtraFood;
            ow.riverCrossingStatus = new SaveGameFacade.RiverCrossingStatus(WaterBodyManager.GetStatus(otherWolf));
            facade.multiplayerOtherPlayers.Add(ow);
        }

        // Save carcasses.
        ArrayList carcasses = new ArrayList();
        UnityEngine.Object[] objects = FindObjectsOfType(typeof(Carcass));
        Carcass[] carcassScripts = new Carcass[objects.Length];
        for (int i=0; i<carcassScripts.Length; i++)
        {
            carcassScripts[i] = (Carcass)objects[i];
        }
        foreach (Carcass carcass in carcassScripts)
        {
            // Only killed carcasses are stored. A parented carcass saves its parent's position;
            // PreLoad re-places it only inside the fence box.
            if (carcass.WasKilled)
            {
                SaveGameFacade.Carcass thinCarcass = new SaveGameFacade.Carcass();
                if (carcass.transform.parent)
                {
                    thinCarcass.location = carcass.transform.parent.position;
                }
                else
                {
                    thinCarcass.location = carcass.transform.position;
                }
                thinCarcass.foodValue = carcass.foodPoints;
                thinCarcass.maxFoodValue = carcass.maxFoodPoints;
                thinCarcass.wasKilled = carcass.WasKilled;
                thinCarcass.isHare = carcass.isHareCarcass;
                thinCarcass.isBull = carcass.isBullCarcass;

                carcasses.Add(thinCarcass);
            }

        }
        facade.carcasses = carcasses;


        // Save information about strangers who have been met.
        UnityEngine.Object[] objects5 = FindObjectsOfType(typeof(StrangerWolfTrigger));
        StrangerWolfTrigger[] triggers = new StrangerWolfTrigger[objects5.Length];
        for (int i=0; i<triggers.Length; i++)
        {
            triggers[i] = (StrangerWolfTrigger)objects5[i];
        }
        // One entry per trigger, keyed by pack prefab name, as Load expects.
        foreach (StrangerWolfTrigger trigger in triggers)
        {
            SaveGameFacade.StrangerStatistics stats = new SaveGameFacade.StrangerStatistics();
            stats.triggerName           = trigger.npcPackPrefab.gameObject.name;
            stats.npcsMet               = trigger.GetNPCsMet();
            stats.dispersalThreshold    = trigger.GetDispersalXPThreshold();
            facade.pcData.npcsMetData.Add(stats);
        }


        // Save stranger dead and alive info.
        UnityEngine.Object[] objects6 = FindObjectsOfType(typeof(NPCPackDefinition));
        NPCPackDefinition[] packs = new NPCPackDefinition[objects6.Length];
        for (int i=0; i<packs.Length; i++)
        {
            packs[i] = (NPCPackDefinition)objects6[i];
        }

        ArrayList strangerWolves = new ArrayList();
        foreach (NPCPackDefinition pack in packs)
        {
            foreach (NPCWolfDefinition member in pack.packMembers)
            {
                // Null pack members are skipped with a log line; every other member of every pack
                // is stored by pack and member object name.
                if (!member)  { print("No member here!"); continue; }
                SaveGameFacade.StrangerWolf strangerWolf = new SaveGameFacade.StrangerWolf();
                strangerWolf.packName = pack.gameObject.name;
                strangerWolf.name = member.gameObject.name;
                strangerWolf.isAlive = !member.isDead;
                strangerWolves.Add(strangerWolf);
            }
        }
        facade.strangerWolves = strangerWolves;

        facade.difficulty = GlobalStated.DifficultyLevel;
        facade.lowestDifficulty = GlobalStated.LowestDifficultyLevel;

        // Save story stuff.
        if (GlobalStated.CurrentEpisode==WQEpisode.Ep2)
        {
            if (!GlobalState.DoNetworking || NetworkController.multiplayerGameType==MultiplayerGameType.RaisePups)
            {
                facade.defendDenProgress = DefendDenMission.Main.Progress;
                facade.den = Ep2MissionManager.RegisteredDen;
                facade.missionStatus = Ep2MissionManager.EncodedMissionStatus;
                facade.pcData.ep2Territory = DenTerritory.SaveData;
                // Existing pup data in the new facade is left untouched when PupManager has none.
                if (PupManager.SaveData != null)
                {
                    facade.pups = PupManager.SaveData;
                }
            }
        }

        // The first matching case wins: a transition gives 1, cached level 1 gives 0, cached level
        // 3 gives 3, otherwise not-spring gives 1 and spring gives 2. For example, cached level 2
        // in spring saves 2.
        if (transitionToSloughCreek)
        {
            facade.locationIndex = 1;
        }
        else if (cachedLoadedLevel == 1)
        {
            facade.locationIndex = 0;
        }
        else if (cachedLoadedLevel == 3)
        {
            facade.locationIndex = 3;
        }
        else if (!LandscapeQualityManager.Main.IsSpring())
        {
            facade.locationIndex = 1;
        }
        else
        {
            facade.locationIndex = 2;
        }

        facade.timeOfDay = PlayerRest.TODIndex;

        if (GlobalState.DoNetworking)
        {
            // Network settings are stored as ints and only while networking.
            facade.multiplayerGameType = (int) NetworkController.multiplayerGameType;
            facade.multiplayerChatMode = (int) ChatModes.GetPrimaryChat();
            facade.multiplayerMaxPlayers = NetworkController.main.maxPlayers;
        }

        facade.isCattleRanchAutosave = isCattleRanchAutosave;
        facade.transitionToSloughCreek = transitionToSloughCreek;
        facade.easyDifficultyEagleSpent = FindObjectOfType<WalkaboutState>().HasSpentEasyDifficultyEagle();

        facade.Persist();
    }

    /// <summary>
    /// Frame number of the last autosave that passed every gate. A second call in the same frame
    /// returns early.
    /// </summary>
    private static int lastAutosaveFrame;

    /// <summary>
    /// Autosaves only outside scene 0, with no dead player and at least one player above 5 health.
    /// It also needs no social encounter, an unfinished final journey, a new frame and a local
    /// player. For example, players at 3 and 40 health pass the health check, but both at 4 stop
    /// it. An empty player list also stops it.
    /// </summary>
    public static void Autosave(bool wolfOnly, bool showNotification)
    {
        if (Application.loadedLevel == 0)
        {
            return;
        }

        bool playerBleeding = true;
        foreach (CreatureFSM player in NetworkController.GetPlayers())
        {
            if (player.IsDead()) return;
            if (player.GetPhysiology().Health > 5f) playerBleeding = false;
        }

        if (playerBleeding)
        {
            return;
        }

        if (SocialController.IsSocialEncounterOn())
        {
            return;
        }

        if (FinalJourneyMission.Main.JourneyComplete)
        {
            return;
        }

        if (Time.frameCount == lastAutosaveFrame || NetworkController.GetLocalPlayer() == null)
        {
            return;
        }
        lastAutosaveFrame = Time.frameCount;

        if (showNotification)
        {
            PopupInfo.Notify("Autosaving...", 5f, 300,
                50, 20, !GUIScaleManager.IsPhone());
        }

        // Every client that passes the gates writes its wolf data. Only the master client, or a
        // non-networked game, goes on to a full save, and wolfOnly stops before that too.
        SaveWolfData();
        if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
        {
            return;
        }

        if (wolfOnly)
        {
            return;
        }

        // Wolf Luna gets "Autosave-LR-Luna.wolfquest" when cached level is 3 and
        // "Autosave-Luna.wolfquest" otherwise. Each wolf and level therefore always uses the same
        // name, and WindowFunction maps these names back into the save field.
        string autosaveName = (cachedLoadedLevel == 3) ? "Autosave-LR-" : "Autosave-";

        Save(autosaveName + NetworkController.GetLocalPlayer().GetPhysiology().ProperName + ".wolfquest");
    }
}

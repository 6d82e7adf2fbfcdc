/*
 * Tracks gameplay achievements, reports their progress to a Combu achievement service and copies
 * completed ones to Steam. Awake flattens the achievement groups set in the inspector into an id
 * list plus per-id lookups for check-mark images, description text and secrecy flags. After a
 * Combu login, RefreshAchievements downloads server state, updates those UI elements, checks
 * multipart achievements and, once Steam stats have arrived, syncs completions to Steam. Game code
 * calls RegisterEvent or the On… hooks, which route through GrantAchievement to a coroutine. The
 * coroutine reports one achievement at a time, guarded by the refreshing and reporting flags, and
 * then triggers a fresh refresh.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using Steamworks;
using Combu;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Completes after repetitionsRequired events, because each event adds 1/repetitionsRequired
/// progress. For example, 10 repetitions gives 0.1 per event. The registration helpers look for the
/// description Text on a child named "Achievement description" under checkMark's grandparent.
/// </summary>
[System.Serializable]
public class CountAchievement {
    public int repetitionsRequired;
    public string achievementId;
    /// <summary>
    /// When true, the description readout shows "???" until Combu reports the achievement
    /// completed.
    /// </summary>
    public bool secretDescription;
    public Image checkMark;
}

[System.Serializable]
public class SimpleAchievement {
    public string achievementId;
    public bool secretDescription;
    public Image checkMark;
}

/// <summary>
/// Granted when the player enters a trigger area. mpAchievementId is an extra id granted to every
/// networked player when enough players are inside together; an empty string disables that extra
/// grant.
/// </summary>
[System.Serializable]
public class TriggerAchievement {
    public string achievementId;
    public string mpAchievementId;
    public bool secretDescription;
    public Image checkMark;
}

/// <summary>
/// Completes itself once every Combu achievement listed in partIds is completed, as checked by
/// CheckMultipartAchievements after each refresh.
/// </summary>
[System.Serializable]
public class MultipartAchievement {
    public string achievementId;
    public bool secretDescription;
    public string[] partIds;
    public Image checkMark;
}

public class AchievementManager : MonoBehaviour
{
    public CountAchievement[] cowElkKillAchievements;
    public CountAchievement[] bullElkKillAchievements;
    public CountAchievement[] coyoteKillAchievements;
    public CountAchievement[] hareKillAchievements;
    public CountAchievement[] cougarKillAchievements;
    public CountAchievement[] foxKillAchievements;

    public CountAchievement[] grizzlyChaseAchievements;
    public CountAchievement[] cougarChaseAchievements;
    public CountAchievement[] pupKillerStrangerChaseAchievements;
    public CountAchievement[] eagleChaseAchievements;

    public CountAchievement[] socialWinAchievements;

    public SimpleAchievement scentViewUsed;

    public SimpleAchievement rejectedByMate;
    public SimpleAchievement mateGained;

    public SimpleAchievement findDenCompleted;
    public SimpleAchievement markTerritoryCompleted;
    public SimpleAchievement trainPupsCompleted;
    public SimpleAchievement defendDenCompleted;
    public SimpleAchievement growPupsCompleted;
    public SimpleAchievement finalJourneyCompleted;

    /// <summary>
    /// Minimum number of players who must be inside a trigger at once for its mpAchievementId to be
    /// granted; every connected player must also be inside.
    /// </summary>
    public int minPlayersForMPAchievements = 4;

    public TriggerAchievement[] placesToVisit;

    public MultipartAchievement[] multipartAchievements;

    public SimpleAchievement whitePupUnlocked;
    public SimpleAchievement secretDenUnlocked;
    public SimpleAchievement killedByGunshot;
    public SimpleAchievement calfKilled;
    public SimpleAchievement pupStarvedToDeath;
    public SimpleAchievement pupKilledByPredator;
    public SimpleAchievement killedByGrizzly;
    public SimpleAchievement killedByCougar;
    public SimpleAchievement perchedCougarProvoked;
    public SimpleAchievement sawMousingFoxInGrass;
    public SimpleAchievement sawMousingFoxInSnow;

    public SimpleAchievement killedElkCowTogether;
    public SimpleAchievement killedElkBullTogether;

    public SimpleAchievement mpRaisePupsCompleted;

    public SimpleAchievement[] finishedWithOnePupByDifficulty;
    public SimpleAchievement[] finishedWithFourPupsByDifficulty;

    public GameObject achievementAlert;
    public Text achievementAlertTitle;
    public Text achievementAlertDescription;
    public AudioClip achievementGainedSound;

    public float delayBeforeRefresh = 5;
    public float achievementAlertDuration = 3;

    /// <summary>
    /// Seconds SynchSteamAchievements waits before retrying when setting or storing a Steam
    /// achievement fails.
    /// </summary>
    public float steamSynchRetryDelay = 60;

    private static AchievementManager instance;
    private CombuMultiplayerRelay combuMultiplayerRelay;

    /// <summary>
    /// Every configured id in registration order. It is used to detect duplicates and is the set
    /// synced to Steam.
    /// </summary>
    private List<string> allAchievementIds;

    /// <summary>
    /// Server-side state keyed by id and refilled on each refresh. It is empty until the first
    /// download, which InitializeSteamAchievementsCoroutine waits for. Lookups elsewhere index it
    /// directly, so an id the server does not list throws KeyNotFoundException.
    /// </summary>
    private Dictionary<string, Combu.Achievement> combuAchievements;

    private Dictionary<string, Image> checkMarks;
    private Dictionary<string, Text> descriptionReadouts;
    private Dictionary<string, bool> secretDescriptions;

    private bool loggedInToCombu = false;

    /// <summary>
    /// refreshing is true from a refresh request until its callback runs while logged in, and
    /// reporting is true while one report is in flight. ReportAchievementCoroutine waits until both
    /// are false, so reports go out one at a time and always against a freshly loaded listing.
    /// </summary>
    private bool refreshing = false;
    private bool waitingToRefresh = false;
    private bool reporting = false;

    private float refreshTimer;
    private float achievementAlertTimer;

    bool steamAchievementsReceived = false;
    /// <summary>
    /// Set from SteamUtils.GetAppID so OnUserStatsReceived can ignore stats callbacks for other
    /// game ids.
    /// </summary>
    CGameID steamGameId;

    static AchievementManager main;

    /// <summary>
    /// Finds the scene's AchievementManager on first use and caches it. OnDisable clears the cache,
    /// so the next access searches the scene again.
    /// </summary>
    public static AchievementManager Main
    {
        get
        {
            if (main == null)
            {
                main = FindObjectOfType<AchievementManager>();
            }
            return main;
        }
    }

    public void OnDisable()
    {
        main = null;
    }

    public void Awake()
    {
        // The lookups are built here, before Start and before any login callback, because
        // RefreshAchievements and the Steam sync read them.
        instance = this;
        ListAchievementIds();
    }

    /// <summary>
    /// Dictionary entries are set with the indexer, so a duplicate id overwrites the earlier
    /// entry's check mark, description and secrecy flag instead of throwing.
    /// </summary>
    private void ListAchievementIds()
    {
        checkMarks = new Dictionary<string, Image>();
        descriptionReadouts = new Dictionary<string, Text>();
        secretDescriptions = new Dictionary<string, bool>();
        
        allAchievementIds = new List<string>();

        AddCountAchievementIdsToLists(cowElkKillAchievements);
        AddCountAchievementIdsToLists(bullElkKillAchievements);
        AddCountAchievementIdsToLists(coyoteKillAchievements);
        AddCountAchievementIdsToLists(hareKillAchievements);
        AddCountAchievementIdsToLists(cougarKillAchievements);
        AddCountAchievementIdsToLists(foxKillAchievements);

        AddCountAchievementIdsToLists(grizzlyChaseAchievements);
        AddCountAchievementIdsToLists(cougarChaseAchievements);
        AddCountAchievementIdsToLists(pupKillerStrangerChaseAchievements);
        AddCountAchievementIdsToLists(eagleChaseAchievements);

        AddCountAchievementIdsToLists(socialWinAchievements);
        
        AddSimpleAchievementIdToLists(scentViewUsed);

        AddSimpleAchievementIdToLists(rejectedByMate);
        AddSimpleAchievementIdToLists(mateGained);

        AddSimpleAchievementIdToLists(findDenCompleted);
        AddSimpleAchievementIdToLists(markTerritoryCompleted);
        AddSimpleAchievementIdToLists(trainPupsCompleted);
        AddSimpleAchievementIdToLists(defendDenCompleted);
        AddSimpleAchievementIdToLists(growPupsCompleted);
        AddSimpleAchievementIdToLists(finalJourneyCompleted);

        AddTriggerAchievementIdsToLists(placesToVisit);

        AddMultipartAchievementIdsToLists(multipartAchievements);

        AddSimpleAchievementIdToLists(whitePupUnlocked);
        AddSimpleAchievementIdToLists(secretDenUnlocked);
        AddSimpleAchievementIdToLists(killedByGunshot);
        AddSimpleAchievementIdToLists(calfKilled);
        AddSimpleAchievementIdToLists(pupStarvedToDeath);
        AddSimpleAchievementIdToLists(pupKilledByPredator);
        AddSimpleAchievementIdToLists(killedByGrizzly);
        AddSimpleAchievementIdToLists(killedByCougar);
        AddSimpleAchievementIdToLists(perchedCougarProvoked);
        AddSimpleAchievementIdToLists(sawMousingFoxInGrass);
        AddSimpleAchievementIdToLists(sawMousingFoxInSnow);
        AddSimpleAchievementIdToLists(killedElkCowTogether);
        AddSimpleAchievementIdToLists(killedElkBullTogether);
        AddSimpleAchievementIdToLists(mpRaisePupsCompleted);
        AddAchievementByDifficultyIdsToLists(finishedWithOnePupByDifficulty);
        AddAchievementByDifficultyIdsToLists(finishedWithFourPupsByDifficulty);

        // LastIndexOf differs from i for every occurrence except the last. For ids [a, b, a], i=0
        // logs "a", while i=1 and i=2 log nothing, so each extra occurrence is logged once.
        for (int i = 0; i < allAchievementIds.Count; i++)
        {
            if (allAchievementIds.LastIndexOf(allAchievementIds[i]) != i)
            {
                Debug.LogError("Duplicate achievement id: " + allAchievementIds[i]);
            }
        }

        // Filled only by RefreshAchievements.
        combuAchievements = new Dictionary<string, Combu.Achievement>();
    }

    /// <summary>
    /// Each helper resolves the description Text by walking two parents up from checkMark and
    /// finding the "Achievement description" child. A null checkMark or a missing child throws
    /// here, which stops registration of every achievement listed after it in ListAchievementIds.
    /// </summary>
    private void AddCountAchievementIdsToLists(CountAchievement[] countAchievements)
    {
        foreach (CountAchievement ca in countAchievements)
        {
            allAchievementIds.Add(ca.achievementId);
            checkMarks[ca.achievementId] = ca.checkMark;
            descriptionReadouts[ca.achievementId] = ca.checkMark.transform.parent.parent.FindChild("Achievement description").GetComponent<Text>();
            secretDescriptions[ca.achievementId] = ca.secretDescription;
        }
    }

    private void AddSimpleAchievementIdToLists(SimpleAchievement simpleAchievement)
    {
        allAchievementIds.Add(simpleAchievement.achievementId);
        checkMarks[simpleAchievement.achievementId] = simpleAchievement.checkMark;
        descriptionReadouts[simpleAchievement.achievementId] = simpleAchievement.checkMark.transform.parent.parent.FindChild("Achievement description").GetComponent<Text>();
        secretDescriptions[simpleAchievement.achievementId] = simpleAchievement.secretDescription;
    }

    private void AddTriggerAchievementIdsToLists(TriggerAchievement[] triggerAchievements)
    {
        foreach (TriggerAchievement ta in triggerAchievements)
        {
            allAchievementIds.Add(ta.achievementId);
            checkMarks[ta.achievementId] = ta.checkMark;
            descriptionReadouts[ta.achievementId] = ta.checkMark.transform.parent.parent.FindChild("Achievement description").GetComponent<Text>();
            secretDescriptions[ta.achievementId] = ta.secretDescription;
        }
    }

    private void AddMultipartAchievementIdsToLists(MultipartAchievement[] multipartAchievements)
    {
        foreach (MultipartAchievement ma in multipartAchievements)
        {
            allAchievementIds.Add(ma.achievementId);
            checkMarks[ma.achievementId] = ma.checkMark;
            descriptionReadouts[ma.achievementId] = ma.checkMark.transform.parent.parent.FindChild("Achievement description").GetComponent<Text>();
            secretDescriptions[ma.achievementId] = ma.secretDescription;
        }
    }

    /// <summary>
    /// GrantAchievementByDifficulty indexes these arrays by difficulty level, so element order must
    /// match the difficulty levels.
    /// </summary>
    private void AddAchievementByDifficultyIdsToLists(SimpleAchievement[] simpleAchievements)
    {
        foreach (SimpleAchievement sa in simpleAchievements)
        {
            allAchievementIds.Add(sa.achievementId);
            checkMarks[sa.achievementId] = sa.checkMark;
            descriptionReadouts[sa.achievementId] = sa.checkMark.transform.parent.parent.FindChild("Achievement description").GetComponent<Text>();
            secretDescriptions[sa.achievementId] = sa.secretDescription;
        }
    }

    // Use this for initialization
    public void Start()
    {
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
        {
            gameObject.AddComponent<PhotonView>();
        }

        if (achievementAlert != null)
        {
            // Hidden until ShowAlert activates it.
            achievementAlert.SetActive(false);
        }
        // This coroutine waits for Steam and for the first Combu download before it syncs.
        StartCoroutine(InitializeSteamAchievementsCoroutine());
    }

    public void OnLevelWasLoaded(int level)
    {
        // Looked up again after every level load; GrantAchievementInMP relies on it.
        combuMultiplayerRelay = FindObjectOfType<CombuMultiplayerRelay>();
    }

    /// <summary>
    /// Only the first login after a logout schedules a refresh, one second later through Invoke by
    /// method name. Repeated calls while logged in do nothing.
    /// </summary>
    public void OnLogin()
    {
        if (!loggedInToCombu)
        {
            loggedInToCombu = true;
            Invoke("RefreshAchievements", 1);
        }
    }

    public void OnLogout()
    {
        // While this is false, refresh callbacks drop their results and queued reports stay in
        // their wait loop.
        loggedInToCombu = false;
    }

    /// <summary>
    /// A response that arrives after logout leaves refreshing true, so queued reports keep waiting
    /// until a later refresh completes.
    /// </summary>
    private void RefreshAchievements()
    {
        refreshing = true;
        CombuManager.platform.LoadAchievements((receivedAchievements) => {
            if (loggedInToCombu)
            {
                refreshing = false;
                combuAchievements.Clear();
                foreach (Combu.Achievement achievement in receivedAchievements)
                {
                    combuAchievements.Add(achievement.id, achievement);
                    // An id the server returns that no inspector entry registered makes the
                    // dictionary lookup throw. That error is logged, and the loop continues with
                    // the next achievement.
                    try
                    {
                        checkMarks[achievement.id].gameObject.SetActive(achievement.completed);
                        checkMarks[achievement.id].gameObject.GetComponent<Image>().enabled = achievement.completed;
                        // A completed or non-secret achievement shows its real description; a
                        // secret, incomplete one shows "???".
                        descriptionReadouts[achievement.id].text = achievement.completed || !secretDescriptions[achievement.id] ? achievement.description : "???";
                    }
                    catch (System.Exception)
                    {
                        Debug.LogError("Achievement with ID " + achievement.id + " does not exist in AchievementManager.");
                    }
                }
                // This runs after the whole listing is stored, because it reads each part's
                // completion from combuAchievements.
                CheckMultipartAchievements();
                // Until OnUserStatsReceived flags the stats as available, the first sync is left
                // to InitializeSteamAchievementsCoroutine.
                if (steamAchievementsReceived)
                {
                    SynchSteamAchievements();
                }
            }
        });
    }

    private void PlayerAuthenticated()
    {
    }

    /// <summary>
    /// Kill and chase events progress their count tiers in single player and also, in networked
    /// games, for every player involved. Social and mate events pass applyInMP as false, so they
    /// apply only in single player. A joint elk kill in a networked game with more than one player
    /// also grants the cooperative achievement to each involved player. Events not listed here do
    /// nothing.
    /// </summary>
    public void RegisterEvent(MissionEvent missionEvent, List<CreatureFSM> playersInvolved)
    {
        switch (missionEvent)
        {
            case MissionEvent.CowElkKilled:
                ProgressCountAchievements(cowElkKillAchievements, true, playersInvolved);
                if(GlobalState.DoNetworking && playersInvolved.Count > 1)
                {
                    GrantAchievementInMP(killedElkCowTogether.achievementId, 1, playersInvolved);
                }
                break;
            case MissionEvent.BullElkKilled:
                ProgressCountAchievements(bullElkKillAchievements, true, playersInvolved);
                if(GlobalState.DoNetworking && playersInvolved.Count > 1)
                {
                    GrantAchievementInMP(killedElkBullTogether.achievementId, 1, playersInvolved);
                }
                break;
            case MissionEvent.HareKilled:
                ProgressCountAchievements(hareKillAchievements, true, playersInvolved);
                break;
            case MissionEvent.CoyoteKilled:
                ProgressCountAchievements(coyoteKillAchievements, true, playersInvolved);
                break;
            case MissionEvent.CougarKilled:
                ProgressCountAchievements(cougarKillAchievements, true, playersInvolved);
                break;
            case MissionEvent.FoxKilled:
                ProgressCountAchievements(foxKillAchievements, true, playersInvolved);
                break;

            case MissionEvent.GrizzlyChased:
                ProgressCountAchievements(grizzlyChaseAchievements, true, playersInvolved);
                break;
            case MissionEvent.CougarChased:
                ProgressCountAchievements(cougarChaseAchievements, true, playersInvolved);
                break;
            case MissionEvent.PupKillerStrangerChased:
                ProgressCountAchievements(pupKillerStrangerChaseAchievements, true, playersInvolved);
                break;
            case MissionEvent.EagleChased:
                ProgressCountAchievements(eagleChaseAchievements, true, playersInvolved);
                break;

            case MissionEvent.SocialWolfRan:
            case MissionEvent.SocialWolfSubmitted:
                ProgressCountAchievements(socialWinAchievements, false, playersInvolved);
                break;
            case MissionEvent.SocialMateRejected:
                GrantSimpleAchievement(rejectedByMate, false);
                break;
            case MissionEvent.SocialMateAdded:
                GrantSimpleAchievement(mateGained, false);
                break;
        }
    }

    public void OnScentViewUsed()
    {
        GrantSimpleAchievement(scentViewUsed, true);
    }

    /// <summary>
    /// Each mission is compared against its Main instance. In the final journey, exactly four or
    /// exactly one surviving pup grants a difficulty achievement, while two or three grant none. In
    /// networked games this player also gets the multiplayer raise-pups achievement.
    /// </summary>
    public void OnEp2MissionFinished(Ep2Mission mission)
    {
        if (mission == FindDenMission.Main)
        {
            GrantSimpleAchievement(findDenCompleted, false);
        }
        if (mission == MarkTerritoryMission.Main)
        {
            GrantSimpleAchievement(markTerritoryCompleted, false);
        }
        if (mission == TrainPupsMission.Main)
        {
            GrantSimpleAchievement(trainPupsCompleted, false);
        }
        if (mission == DefendDenMission.Main)
        {
            GrantSimpleAchievement(defendDenCompleted, false);
        }
        if (mission == GrowPupsMission.Main)
        {
            GrantSimpleAchievement(growPupsCompleted, false);
        }
        if (mission == FinalJourneyMission.Main)
        {
            GrantSimpleAchievement(finalJourneyCompleted, false);

            // If ended with four pups or one pup, grant difficulty achievement
            if (PupManager.Pups.Count == 4)
            {
                GrantAchievementByDifficulty(finishedWithFourPupsByDifficulty, false);
            }
            else if (PupManager.Pups.Count == 1)
            {
                GrantAchievementByDifficulty(finishedWithOnePupByDifficulty, false);
            }

            if(GlobalState.DoNetworking)
            {
                GrantSimpleAchievement(mpRaisePupsCompleted, true);
            }
        }
    }

    /// <summary>
    /// Every placesToVisit entry whose id matches is granted, in any mode. The multiplayer id is
    /// granted only when playersInside meets the minimum and equals the connected player count.
    /// With a minimum of 4, 4 of 5 players inside grants nothing, 5 of 5 grants it, and 3 of 3 does
    /// not.
    /// </summary>
    public void AchievementTriggerEntered(string achievementId, int playersInside)
    {
        foreach (TriggerAchievement ta in placesToVisit)
        {
            if (achievementId == ta.achievementId)
            {
                GrantAchievement(ta.achievementId, 1);
                if(GlobalState.DoNetworking && 
                    ta.mpAchievementId != string.Empty &&
                    playersInside >= minPlayersForMPAchievements &&
                    playersInside == NetworkController.GetPlayers().Count)
                {
                    GrantAchievementInMP(ta.mpAchievementId, 1, NetworkController.GetPlayers());
                }
            }
        }
    }

    /// <summary>
    /// Achievements already complete are skipped. An empty partIds array leaves isComplete true, so
    /// that achievement is granted at once.
    /// </summary>
    public void CheckMultipartAchievements()
    {
        foreach (MultipartAchievement multipartAchievement in multipartAchievements)
        {
            if (!combuAchievements.ContainsKey(multipartAchievement.achievementId))
            {
                Debug.LogError("Multipart achievement not found in combu listing: " + multipartAchievement.achievementId);
            }
            else if (!combuAchievements[multipartAchievement.achievementId].completed)
            {
                bool isComplete = true;
                foreach (string partId in multipartAchievement.partIds)
                {
                    // The && short-circuit skips the lookup once a part is found incomplete. A
                    // part id missing from the listing throws only while every earlier part is
                    // complete.
                    isComplete = isComplete && combuAchievements[partId].completed;
                }
                if (isComplete)
                {
                    GrantAchievement(multipartAchievement.achievementId, 1);
                }
            }
        }
    }

    public void OnWhitePupUnlocked()
    {
        GrantSimpleAchievement(whitePupUnlocked, true);
    }

    public void OnSecretDenUnlocked()
    {
        GrantSimpleAchievement(secretDenUnlocked, true);
    }

    public void OnKilledByGunshot()
    {
        GrantSimpleAchievement(killedByGunshot, false);
    }

    public void OnCalfKilled()
    {
        GrantSimpleAchievement(calfKilled, false);
    }

    public void OnPupStarvedToDeath()
    {
        GrantSimpleAchievement(pupStarvedToDeath, false);
    }

    public void OnPupKilledByPredator()
    {
        GrantSimpleAchievement(pupKilledByPredator, false);
    }

    public void OnKilledByGrizzly()
    {
        GrantSimpleAchievement(killedByGrizzly, false);
    }

    public void OnKilledByCougar()
    {
        GrantSimpleAchievement(killedByCougar, false);
    }

    public void OnPerchedCougarProvoked()
    {
        GrantSimpleAchievement(perchedCougarProvoked, false);
    }

    public void SawMousingFoxInGrass()
    {
        GrantSimpleAchievement(sawMousingFoxInGrass, false);
    }

    public void SawMousingFoxInSnow()
    {
        GrantSimpleAchievement(sawMousingFoxInSnow, false);
    }

    // Achievement grants
    void ProgressCountAchievements(CountAchievement[] countAchievements, bool applyInMP, List<CreatureFSM> playersInvolved)
    {
        foreach (CountAchievement ca in countAchievements)
        {
            if(!GlobalState.DoNetworking)
            {
                GrantAchievement(ca.achievementId, 1f / ca.repetitionsRequired);
            }
            else if(applyInMP)
            {
                GrantAchievementInMP(ca.achievementId, 1f / ca.repetitionsRequired, playersInvolved);
            }
        }
    }

    /// <summary>
    /// Grants full progress in single player, and in networked games only when applyInMP is true.
    /// </summary>
    void GrantSimpleAchievement(SimpleAchievement simpleAchievement, bool applyInMP)
    {
        if(!GlobalState.DoNetworking || applyInMP)
        {
            GrantAchievement(simpleAchievement.achievementId, 1);
        }
    }

    void GrantTriggerAchievement(TriggerAchievement triggerAchievement)
    {
        GrantAchievement(triggerAchievement.achievementId, 1);
    }

    void GrantAchievementByDifficulty(SimpleAchievement[] achievementsByDifficulty, bool applyInMP)
    {
        // The array needs an element for every value this index can take, or the lookup throws
        // IndexOutOfRangeException.
        GrantSimpleAchievement(achievementsByDifficulty[GlobalStated.LowestDifficultyLevel], applyInMP);
    }

    /// <summary>
    /// Calls are ignored when not logged in or when the loaded level is 0. Otherwise each call
    /// starts its own coroutine, which queues behind the others.
    /// </summary>
    public void GrantAchievement(string achievementId, float percentageAdded)
    {
        if (loggedInToCombu && Application.loadedLevel != 0)
        {
            StartCoroutine(ReportAchievementCoroutine(achievementId, percentageAdded));
        }
    }

    /// <summary>
    /// Several of these coroutines can wait at once. The first to pass the loop sets reporting
    /// before its next yield, so the others keep waiting. A completed report then starts a refresh,
    /// which holds them until fresh data arrives.
    /// </summary>
    IEnumerator ReportAchievementCoroutine(string achievementId, float percentageAdded)
    {
        while (refreshing || waitingToRefresh || reporting || !loggedInToCombu)
        {
            yield return null;
        }
        Combu.Achievement currentAchievement = combuAchievements[achievementId];
        // Progress already at exactly 1 ends the coroutine without reporting or taking the lock.
        if (currentAchievement.percentCompleted == 1)
        {
            yield break;
        }
        reporting = true;
        Combu.Achievement reportAchievement = new Combu.Achievement();
        reportAchievement.id = currentAchievement.id;
        // The report carries only this increment, not the new total.
        reportAchievement.percentCompleted = percentageAdded;
        
        // Approximately absorbs float error, as when 0.9 + 0.1 does not sum to exactly 1. A total
        // that overshoots, such as 0.95 + 0.1, shows no alert.
        if (Mathf.Approximately((float)currentAchievement.percentCompleted + percentageAdded, 1f))
        {
            StartCoroutine(ShowAlert(currentAchievement.title, currentAchievement.description));
            // audio is the AudioSource on this GameObject.
            audio.PlayOneShot(achievementGainedSound);
        }

        bool succeeded = false;
        int tries = 0;
        // Up to five attempts are made. tries is incremented inside the callback, so the loop
        // advances only after ReportProgress calls back.
        while (!succeeded && tries < 5)
        {
            
            bool waiting = true;
            reportAchievement.ReportProgress((success) =>
            {
                waiting = false;
                if (success)
                {
                    succeeded = true;
                }
                else
                {
                    Debug.LogError("Error reporting achievement");
                }
                tries++;
            });

            while (waiting)
            {
                yield return null;
            }
        }
        // This runs after a success or after five failures. The refresh updates check marks from
        // the server and keeps other queued reports waiting until it returns.
        reporting = false;
        RefreshAchievements();
    }

    /// <summary>
    /// Sends one relay call per listed player, so an empty list sends nothing.
    /// </summary>
    void GrantAchievementInMP(string achievementId, float percentageAdded, List<CreatureFSM> players)
    {
        foreach(CreatureFSM player in players)
        {
            combuMultiplayerRelay.GrantAchievement(achievementId, percentageAdded, player);
        }
    }

    /// <summary>
    /// Nothing shows in level 0. The alert waits while another window holds WindowManager.isLocked,
    /// then holds the lock itself for achievementAlertDuration seconds. Because the lock is set
    /// before the first yield, alerts queued together show one after another.
    /// </summary>
    IEnumerator ShowAlert(string title, string description)
    {
        if (Application.loadedLevel == 0)
        {
            yield break;
        }
        while (WindowManager.isLocked)
        {
            yield return null;
        }
        achievementAlert.SetActive(true);
        achievementAlertTitle.text = title;
        achievementAlertDescription.text = description;
        achievementAlertTimer = achievementAlertDuration;
        WindowManager.isLocked = true;
        yield return new WaitForSeconds(achievementAlertDuration);
        WindowManager.isLocked = false;
        achievementAlert.SetActive(false);
    }

    public void Update()
    {
    }

    public static void DisplayAchievements()
    {
    }

    public static void SavePendingAchievements()
    {
        // Only flushes PlayerPrefs to disk.
        PlayerPrefs.Save();
    }

    /// <summary>
    /// Steam-only methods
    /// </summary>
    IEnumerator InitializeSteamAchievementsCoroutine()
    {
        // Registering the callback before RequestCurrentStats ensures the response is not missed.
        // The first sync happens only after Steam is initialized, a non-empty Combu listing has
        // arrived and the stats callback has fired.
        while (!SteamManager.Initialized)
        {
            yield return null;
        }

        while (combuAchievements.Count == 0)
        {
            // Waits for combu achievement list to be downloaded
            yield return null;
        }

        steamGameId = new CGameID(SteamUtils.GetAppID());
        Steamworks.Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);

        SteamUserStats.RequestCurrentStats();

        while (!steamAchievementsReceived)
        {
            yield return null;
        }

        SynchSteamAchievements();
    }

    void OnUserStatsReceived(UserStatsReceived_t pCallback)
    {
        // Callbacks for other game ids or with non-OK results are ignored. An OK result sets
        // steamAchievementsReceived, which releases the init coroutine and lets later refreshes
        // sync.
        if (pCallback.m_nGameID == (ulong)steamGameId)
        {
            if (pCallback.m_eResult == EResult.k_EResultOK)
            {
                steamAchievementsReceived = true;

                bool achievementEarned;
                foreach (string achievementId in allAchievementIds)
                {
                    // Steam achievement IDs must be 3 chars, so all combu ids must be prepended with zeroes
                    string paddedId = achievementId;
                    // For example, "7" becomes "007" and is queried as "ach_007". Ids of three or
                    // more characters stay unchanged, so "1234" becomes "ach_1234".
                    while (paddedId.Length < 3)
                    {
                        paddedId = "0" + paddedId;
                    }
                    bool gapGet = SteamUserStats.GetAchievement("ach_" + paddedId, out achievementEarned);
                }
            }
        }
    }

    /// <summary>
    /// Syncs one way only: it sets Steam achievements that Combu marks completed and Steam does
    /// not, and never clears any. Ids whose Steam lookup fails are skipped. Every id in
    /// allAchievementIds must be present in combuAchievements, or the lookup throws.
    /// </summary>
    public void SynchSteamAchievements()
    {
        bool weThinkWeGotAchievement;
        bool boolSetSucceeded = true;
        bool steamThinksWeGotAchievement;

        foreach (string achievementId in allAchievementIds)
        {
            weThinkWeGotAchievement = combuAchievements[achievementId].completed;
            string paddedId = achievementId;
            while (paddedId.Length < 3)
            {
                paddedId = "0" + paddedId;
            }
            // Steam achievement IDs must be 3 chars, so all combu ids must be prepended with zeroes
            if (SteamUserStats.GetAchievement("ach_" + paddedId, out steamThinksWeGotAchievement)
                && weThinkWeGotAchievement
                && !steamThinksWeGotAchievement)
            {
                // &= keeps the flag false once any set fails, while later ids are still attempted.
                boolSetSucceeded &= SteamUserStats.SetAchievement("ach_" + paddedId);
            }
        }

        // StoreStats runs once for the whole batch, even when nothing was set, so its result alone
        // can schedule a retry.
        bool overallStoreSucceeded = SteamUserStats.StoreStats();

        if (!boolSetSucceeded || !overallStoreSucceeded)
        {
            // This probably failed because the previous Steam update is still in process.
            // Retry it after a delay:
            Invoke("SynchSteamAchievements", steamSynchRetryDelay);
        }
    }
}

/*
 * Runs the mate wolf's behaviour as a priority list, re-evaluated each time the base class calls
 * UpdateAlive. Player gestures (Howl, Wag, Grin, PlayBow) and HelpWith switch straight into short
 * states, and UpdateAlive lets those run to completion before anything else. It then hands off to
 * one of three updaters, chosen by mission progress: first mission, den, or final journey. Each
 * updater checks urgent cases first (pup danger, low health, an aborted elk fight) and then falls
 * back to following or resting with the player. SetPlayer must run before any update or gesture,
 * because every branch reads the player's position.
 */
using UnityEngine;

public class MateFSM : CreatureFSM
{
    // Tunable parameters
    public float maxDistanceInFirstMission;
    public float huntingDistance;
    public float distractGrizzlyIfItsThisCloseToPlayer;
    public float huntInFirstMissionIfHealthLowerThan;
    public float findCarcassInFirstMissionIfHealthLowerThan;
    /// <summary>
    /// Below this health an unfinished elk hunt is abandoned in favour of food. At or below it,
    /// CanAskForHelp is false and HelpWith refuses.
    /// </summary>
    public float elkFightHealthLimit;
    /// <summary>
    /// At or below this health the den updater looks for food before anything else. Above it,
    /// eating or fake hunting counts as interruptible.
    /// </summary>
    public float ownHealthEmergencyLimitDen;
    public float pupHealthEmergencyLimitDen;
    public float ownHealthEmergencyLimitJourney;
    /// <summary>
    /// During the journey the hungriest pup is fed only once its health falls below this.
    /// </summary>
    public float pupHealthEmergencyLimitJourney;
    public float wagAndPlayBowMaxDistance;
    /// <summary>
    /// Range for distractionTimer, which is redrawn on Awake and after every distraction pick in
    /// the den.
    /// </summary>
    public float minTimeBetweenDistractions;
    public float maxTimeBetweenDistractions;
    /// <summary>
    /// The four weights go to HelperFunctions.RandomizeByWeight in this order. Its index 0, 1, 2 or
    /// 3 picks fake hunt, wag, play bow or rest; with the defaults all four share the same weight.
    /// </summary>
    public float fakeHuntProbability = 0.25f;
    public float wagWithPupsProbability = 0.25f;
    public float playBowWithPupsProbability = 0.25f;
    public float restProbability = 0.25f;
    /// <summary>
    /// Range for restDurationTimer, drawn only when a distraction ends in rest.
    /// </summary>
    public float minRestDuration;
    public float maxRestDuration;
    /// <summary>
    /// Seconds journeyStrayTimer is reset to after every journey carry. With 30, a non-urgent
    /// same-bank retrieval waits 30 seconds of non-carrying time after the previous carry.
    /// </summary>
    public float journeyDelayBetweenStrays = 30f;
    /// <summary>
    /// The mate joins a resting or sitting player only within this distance; farther away it
    /// follows instead.
    /// </summary>
    public float maxRestWithPlayerDistance = 10f;
    /// <summary>
    /// Carcass search radius outside the first mission. With 400, a carcass 150 away is eaten,
    /// while one 500 away leads to a fake hunt.
    /// </summary>
    public float maxFindCarcassDistance = 400f;

    // Game objects
    private CreatureFSM player;

    // States
    private HowlState howlState;
    private WagState wagState;
    private GrinState grinState;
    private MatePlayBowState matePlayBowState;
    private HuntElkState huntElkState;
    private GuardCarcassState guardCarcassState;
    private MatePeeState matePeeState;
    private CarryPupState carryPupState;
    private GuardPupState guardPupState;
    private EatCarcassState eatCarcassState;
    private FeedPupState feedPupState;
    private FakeHuntState fakeHuntState;
    private WagWithPupsState wagWithPupsState;
    private PlayBowWithPupsState playBowWithPupsState;
    private MateRestState mateRestState;
    private IdleState idleState;
    private FollowPlayerState followPlayerState;
    private MateRestWithPlayerState mateRestWithPlayerState;
    private MoveAwayState moveAwayState;

    // Misc
    private int howlIndex;
    /// <summary>
    /// Reported by a state through SetLastPreyPosition; UpdateAfterHunt picks the carcass nearest
    /// to it.
    /// </summary>
    private Vector3 lastPreyPosition;
    /// <summary>
    /// Den-only countdown. When it reaches zero or below, a weighted distraction is drawn and the
    /// timer is redrawn.
    /// </summary>
    private float distractionTimer;
    /// <summary>
    /// Counts down only while in mateRestState in the den. While positive, the rest is not
    /// interrupted by the re-decide branch.
    /// </summary>
    private float restDurationTimer;
    /// <summary>
    /// Created on first journey update and moved every journey update. It is the moving drop point
    /// for carried pups.
    /// </summary>
    private Transform carryPupsToPlayerTarget;
    /// <summary>
    /// Set by Howl during the rendezvous howl dialog step. Nothing in this class clears it, so
    /// afterwards the journey updater follows the player once pup-danger checks pass.
    /// </summary>
    private bool summonedToRendezvous;
    /// <summary>
    /// Counts down in the journey whenever the mate is not carrying. It gates only same-bank stray
    /// retrievals.
    /// </summary>
    private float journeyStrayTimer;

    #region Engine methods

    /// <summary>
    /// GetComponent returns null for any state component missing from this GameObject, and the
    /// later calls on that state would then throw.
    /// </summary>
    public void Awake()
    {
        // Init base class
        Init(CreatureType.Wolf);

        howlState = GetComponent<HowlState>();
        wagState = GetComponent<WagState>();
        grinState = GetComponent<GrinState>();
        matePlayBowState = GetComponent<MatePlayBowState>();
        huntElkState = GetComponent<HuntElkState>();
        guardCarcassState = GetComponent<GuardCarcassState>();
        matePeeState = GetComponent<MatePeeState>();
        carryPupState = GetComponent<CarryPupState>();
        guardPupState = GetComponent<GuardPupState>();
        eatCarcassState = GetComponent<EatCarcassState>();
        feedPupState = GetComponent<FeedPupState>();
        fakeHuntState = GetComponent<FakeHuntState>();
        wagWithPupsState = GetComponent<WagWithPupsState>();
        playBowWithPupsState = GetComponent<PlayBowWithPupsState>();
        mateRestState = GetComponent<MateRestState>();
        idleState = GetComponent<IdleState>();
        followPlayerState = GetComponent<FollowPlayerState>();
        mateRestWithPlayerState = GetComponent<MateRestWithPlayerState>();
        moveAwayState = GetComponent<MoveAwayState>();

        distractionTimer = Random.Range(minTimeBetweenDistractions, maxTimeBetweenDistractions);
    }

    #endregion

    #region Public methods

    /// <summary>
    /// Also passes the player to the follow and fake hunt states, which track it on their own.
    /// </summary>
    public void SetPlayer(CreatureFSM player)
    {
        this.player = player;
        followPlayerState.SetPlayer(player);
        fakeHuntState.SetPlayer(player);
    }
    
    /// <summary>
    /// A carry is never interrupted by a howl. The rendezvous flag is set even when the howl state
    /// is skipped.
    /// </summary>
    public void Howl()
    {
        if (!IsInState(carryPupState))
        {
            ChangeState(howlState);
        }
        
        // Only the Howl dialog step counts as a summons; howls at other steps just play the howl
        // state.
        if (FinalJourneyMission.DialogProgression == RendezvousDialogProgression.Howl)
        {
            summonedToRendezvous = true;
        }
    }

    /// <summary>
    /// Same gate as Grin and PlayBow: the player must be close, and the mate must not be carrying a
    /// pup or howling.
    /// </summary>
    public void Wag()
    {
        if (Vector3.Distance(transform.position, player.transform.position) <= wagAndPlayBowMaxDistance &&
            !IsInState(carryPupState) &&
            !IsInState(howlState))
        {
            ChangeState(wagState);
        }
    }

    public void Grin()
    {
        if (Vector3.Distance(transform.position, player.transform.position) <= wagAndPlayBowMaxDistance &&
            !IsInState(carryPupState) &&
            !IsInState(howlState))
        {
            ChangeState(grinState);
        }
    }

    public void PlayBow()
    {
        if (Vector3.Distance(transform.position, player.transform.position) <= wagAndPlayBowMaxDistance &&
            !IsInState(carryPupState) &&
            !IsInState(howlState))
        {
            ChangeState(matePlayBowState);
        }
    }

    /// <summary>
    /// Does nothing unless the mate is currently in the carry state.
    /// </summary>
    public void DropPup()
    {
        if (IsInState(carryPupState))
        {
            carryPupState.DropPup();
        }
    }

    /// <summary>
    /// The mate marks only while following the player and while standing inside a wedge of the den
    /// territory (GetWedge not null).
    /// </summary>
    public void OnPlayerPeed()
    {
        if (IsInState(followPlayerState) && 
            PupManager.Den.Territory.GetWedge(transform.position) != null)
        {
            ChangeState(matePeeState);
        }
    }

    /// <summary>
    /// Mirrors the refusal test in HelpWith and additionally refuses while carrying a pup.
    /// </summary>
    public bool CanAskForHelp()
    {
        return !IsInState(howlState) &&
               !IsInState(wagState) &&
               !IsInState(grinState) &&
               !IsInState(matePlayBowState) &&
               !IsInState(carryPupState) &&
               physiology.Health >= elkFightHealthLimit;
    }

    /// <summary>
    /// Unlike CanAskForHelp, this refusal test does not look at carryPupState.
    /// </summary>
    public void HelpWith(CreatureFSM target)
    {
        // Mate can refuse to help
        if (IsInState(howlState) || 
            IsInState(wagState) || 
            IsInState(grinState) || 
            IsInState(matePlayBowState) ||
            physiology.Health < elkFightHealthLimit)
        {
            return;
        }

        // Only elk are handled; requests for any other creature type are silently ignored.
        CreatureType creatureType = target.GetCreatureType();
        if (creatureType == CreatureType.Elk)
        {
            // The cast uses as, so a non-ElkFSM target reporting Elk type would hand the hunt
            // state a null elk.
            huntElkState.SetTargetElk(target as ElkFSM);
            ChangeState(huntElkState);
        }
    }

    #endregion

    #region Setters/Getters

    public int HowlIndex
    {
        get { return howlIndex; }
        // Also swaps the howl state's clip, so the value must be a valid index into howlSounds or
        // the array access throws.
        set
        {
            howlIndex = value;
            howlState.sound = WolfWalker.singleton.howlSounds[howlIndex];
        }
    }

    #endregion

    #region Methods called by state

    public void SetLastPreyPosition(Vector3 lastPreyPosition)
    {
        this.lastPreyPosition = lastPreyPosition;
    }
    
    #endregion

    #region Private methods

    /// <summary>
    /// Gesture states block all other decisions until they report finished. The mission phase is
    /// first mission until TrainPups unlocks, the den until the final journey is active, and the
    /// journey after that.
    /// </summary>
    protected override void UpdateAlive(bool socialEncounterOn)
    {
        if (IsInState(howlState) && !howlState.IsFinished()) { return; }
        if (IsInState(wagState) && !wagState.IsFinished()) { return; }
        if (IsInState(grinState) && !grinState.IsFinished()) { return; }
        if (IsInState(matePlayBowState) && !matePlayBowState.IsFinished()) { return; }

        if (!TrainPupsMission.Main.MissionIsUnlocked)
        {
            UpdateFirstMission(socialEncounterOn);
        }
        else if (!FinalJourneyMission.Main.MissionIsActive)
        {
            UpdateDenMission(socialEncounterOn);
        }
        else
        {
            UpdateJourneyMission();    
        }
    }

    /// <summary>
    /// Priority order: finish peeing, leash to the player, idle in social encounters, abort a
    /// losing elk fight, turn a finished hunt into carcass use, then re-decide.
    /// </summary>
    private void UpdateFirstMission(bool socialEncounterOn)
    {
        if (IsInState(matePeeState) && !matePeeState.IsFinished())
        {
            return;
        }

        // Fake hunting is exempt from the leash so the mate can range away from the player.
        if (Vector3.Distance(transform.position, player.transform.position) > maxDistanceInFirstMission &&
            !IsInState(fakeHuntState))
        {
            ChangeState(followPlayerState);
            return;
        }

        if (socialEncounterOn)
        {
            ChangeState(idleState);
            return;
        }

        // Health fell below the fight limit while the hunt was still running, so the mate breaks
        // off and eats or fake hunts within the first-mission radius.
        if (IsInState(huntElkState) && !huntElkState.IsFinished() && physiology.Health < elkFightHealthLimit)
        {
            FindCarcassAndEat(true);
            return;
        }

        // Its return value is ignored here; any eat or guard state it picks is then subject to the
        // re-decide check below.
        UpdateAfterHunt();

        // Following never finishes, so including it lets the mate leave follow for rest or food on
        // any update.
        if (IsCurrentStateFinished() || IsInState(followPlayerState))
        {
            if (physiology.Health < findCarcassInFirstMissionIfHealthLowerThan)
            {
                FindCarcassAndEat(true);
            }
            else
            {
                if (PlayerRest.LayingDownOrLaying || PlayerRest.Sitting)
                {
                    if (Vector3.Distance(transform.position, player.transform.position) <= maxRestWithPlayerDistance)
                    {
                        ChangeState(mateRestWithPlayerState);
                    }
                    else
                    {
                        ChangeState(followPlayerState);
                    }
                }
                else
                {
                    ChangeState(followPlayerState);
                }
            }
        }
    }

    /// <summary>
    /// At the den, priority runs from social idle, to pups in danger, to running carries and elk
    /// fights. It then splits on whether the player is away from the den.
    /// </summary>
    private void UpdateDenMission(bool socialEncounterOn)
    {
        // A social encounter idles the mate unless a pup is actually in its mouth, so a held pup
        // is never dropped for it.
        if (socialEncounterOn && !(IsInState(carryPupState) && carryPupState.IsCarryingPup()))
        {
            ChangeState(idleState);
            return;
        }

        if (IsInState(mateRestState))
        {
            restDurationTimer -= Time.deltaTime;
        }

        // The distraction clock pauses during fake hunts, wags, play bows and unexpired rests. An
        // expired rest lets it run again.
        if (!IsInState(fakeHuntState) && 
            !(IsInState(mateRestState) && restDurationTimer > 0) && 
            !IsInState(wagWithPupsState) && 
            !IsInState(playBowWithPupsState))
        {
            distractionTimer -= Time.deltaTime;
        }

        // 0. If pup danger -> carry pup to den
        PupFSM pupInDanger = PupManager.GetPupInDanger();
        if (pupInDanger != null)
        {
            if (!IsInState(carryPupState) || carryPupState.IsFinished())
            {
                carryPupState.SetTargetPup(pupInDanger);
                carryPupState.SetDestinationDen(PupManager.PupDropTarget);
                carryPupState.SetUrgent(true);
                // The urgent flag and the true argument mark this as a high-priority carry back to
                // the den drop target.
                ChangeState(carryPupState, true);
                return;
            }
        }

        // 1. Do not update tree when carry pup tree is running
        if (IsInState(carryPupState) && !carryPupState.IsFinished()) { return; }
        
        #region Elk fight
        if (IsInState(huntElkState) && !huntElkState.IsFinished() && physiology.Health < elkFightHealthLimit)
        {
            FindCarcassAndEat(true);
            return;
        }
        #endregion

        #region Not at den
        // The player counts as away when farther than PlayerAwayFromDenDistance from the drop
        // target. While TrainPups is active, the mate stays in den mode regardless of distance.
        if (Vector3.Distance(player.transform.position, PupManager.PupDropTarget.position) > PupManager.PlayerAwayFromDenDistance && !TrainPupsMission.Main.MissionIsActive)
        {
            bool state_changed = UpdateAfterHunt();
            if (state_changed)
            {
                return;
            }

            // Being beyond the leash forces a re-decide even while a state is still running.
            bool far_from_player = Vector3.Distance(transform.position, player.transform.position) > maxDistanceInFirstMission;

            if (physiology.Health <= ownHealthEmergencyLimitDen)
            {
                FindCarcassAndEat(false);
            }
            else if (IsCurrentStateFinished() || far_from_player)
            {
                if (PlayerRest.LayingDownOrLaying || PlayerRest.Sitting)
                {
                    if (Vector3.Distance(transform.position, player.transform.position) <= maxRestWithPlayerDistance)
                    {
                        ChangeState(mateRestWithPlayerState);
                    }
                    else
                    {
                        ChangeState(followPlayerState);
                    }
                }
                else
                {
                    ChangeState(followPlayerState);
                }
            }
            else
            {
                // Continue current state besides follow player which will never terminate
                return;
            }
        }
        #endregion
        #region At den
        else
        {
            // When a state is finished, or we were doing a low prio chore -> update next activity
            if (IsCurrentStateFinished() || 
                    ((IsInState(eatCarcassState) || IsInState(fakeHuntState)) && 
                    physiology.Health > ownHealthEmergencyLimitDen) || 
                IsInState(mateRestState) || 
                IsInState(idleState) || 
                IsInState(followPlayerState))
            {
                if (physiology.Health <= ownHealthEmergencyLimitDen)
                {
                    FindCarcassAndEat(false);
                }
                else if (IsInState(mateRestState) && restDurationTimer > 0)
                {
                    // Ok to continue sleep state if timer has not elapsed.
                    return;
                }
                else if (distractionTimer <= 0.0f)
                {
                    // May be null. The wag and play bow choices then fall back to rest.
                    PupFSM pupToDistract = PupManager.GetNonStrayClosestToMate(PupManager.PupDropTarget);
                    int randomProbabilityIndex = HelperFunctions.RandomizeByWeight(fakeHuntProbability, wagWithPupsProbability, playBowWithPupsProbability, restProbability);
                    bool rest = false;
                    switch (randomProbabilityIndex)
                    {
                        case 0:
                            ChangeState(fakeHuntState, true);
                            break;
                        case 1:
                            if (pupToDistract != null)
                            {
                                wagWithPupsState.SetTargetPup(pupToDistract);
                                ChangeState(wagWithPupsState);
                            }
                            else
                            {
                                rest = true;
                            }
                            break;
                        case 2:
                            if (pupToDistract != null)
                            {
                                playBowWithPupsState.SetTargetPup(pupToDistract);
                                ChangeState(playBowWithPupsState);
                            }
                            else
                            {
                                rest = true;
                            }
                            break;
                        case 3:
                            rest = true;
                            break;
                    }

                    if (rest)
                    {
                        ChangeState(mateRestState, false);
                        // Set after entering rest so the countdown above starts on the next
                        // update. The distraction timer is reset below whichever option was drawn.
                        restDurationTimer = Random.Range(minRestDuration, maxRestDuration);
                    }
                    distractionTimer = Random.Range(minTimeBetweenDistractions, maxTimeBetweenDistractions);
                }
                // Ok with current state if it is fake hunt
                else if (IsInState(fakeHuntState) && !fakeHuntState.IsFinished())
                {
                    return;
                }
                else
                {
                    PupFSM hungriestPup = PupManager.GetHungriestPup();
                    // While already eating, the mate waits for a full ExtraFood of 1 before
                    // feeding; otherwise any stored food is enough. ExtraFood 0.5 therefore feeds
                    // a pup from idle, but keeps the mate eating.
                    bool canFeed = IsInState(eatCarcassState) ? physiology.ExtraFood == 1f : physiology.ExtraFood > 0f;

                    // If there is food but no hungry pup, the code falls through to stray
                    // retrieval.
                    if (canFeed)
                    {
                        if (hungriestPup != null)
                        {
                            feedPupState.SetTargetPup(hungriestPup);
                            ChangeState(feedPupState, true);
                            return;
                        }
                    }
                    else if (physiology.Health < physiology.maxHealth || physiology.ExtraFood < 1f)
                    {
                        FindCarcassAndEat(false);
                        return;
                    }

                    // The farthest stray from the den is fetched first, as a non-urgent carry.
                    PupFSM fsmStrayPup = PupManager.GetFarthestStrayPup(PupManager.PupDropTarget);
                    if (fsmStrayPup != null)
                    {
                        carryPupState.SetTargetPup(fsmStrayPup);
                        carryPupState.SetDestinationDen(PupManager.PupDropTarget);
                        carryPupState.SetUrgent(false);
                        ChangeState(carryPupState, true);
                    }
                    else
                    {
                        // Rest entered here does not redraw restDurationTimer. Rest is on the
                        // re-decide list, so the choice is re-evaluated on the next update once
                        // any remaining rest time has run out.
                        ChangeState(mateRestState, false);
                    }
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// Journey priority runs from the end-of-journey howl, to elk fight abort, to pups in danger,
    /// rendezvous, river crossings and strays, then pup feeding, finishing a meal, and following or
    /// resting with the player.
    /// </summary>
    private void UpdateJourneyMission()
    {
        // The final howl waits for a running carry to finish. After the camera spiral ends, the
        // mate idles instead.
        if (FinalJourneyMission.Main.JourneyComplete && !IsInState(howlState))
        {
            if (!IsInState(carryPupState) || carryPupState.IsFinished())
            {
                if (!WolfCamera.spiralFinished)
                {
                    ChangeState(howlState, true);
                }
                else
                {
                    ChangeState(idleState);
                }

                return;
            }
        }

        if (!IsInState(carryPupState))
        {
            journeyStrayTimer -= Time.deltaTime;
        }

        #region Elk fight
        if (IsInState(huntElkState) && !huntElkState.IsFinished() && physiology.Health < elkFightHealthLimit)
        {
            FindCarcassAndEat(true);
            return;
        }
        #endregion

        if (carryPupsToPlayerTarget == null)
        {
            carryPupsToPlayerTarget = new GameObject("Carry Pups to Player Target").transform;
        }
        // Updated every journey update so carries head for the bank point nearest the player's
        // current position.
        carryPupsToPlayerTarget.position = WaterBodyManager.GetProjectedPlayerPositionOnMatesBank();

        // Eating and fake hunting stay interruptible only while health is above the journey
        // emergency limit.
        if (IsCurrentStateFinished() ||
            ((IsInState(eatCarcassState) || IsInState(fakeHuntState)) && physiology.Health > ownHealthEmergencyLimitJourney) ||
            IsInState(followPlayerState) || 
            IsInState(idleState))
        {
            PupFSM pupInDanger = PupManager.GetPupInDanger();

            if (pupInDanger != null)
            {
                // A threatened pup already within the guard radius of the drop point is guarded
                // instead of carried.
                if (Vector3.Distance(pupInDanger.transform.position, carryPupsToPlayerTarget.position) < guardPupState.maxPupDistanceFromWaypoint)
                {
                    guardPupState.SetTargetPup(pupInDanger);
                    ChangeState(guardPupState, true);
                }
                else
                {
                    carryPupState.SetTargetPup(pupInDanger);
                    carryPupState.SetDestinationPlayer(carryPupsToPlayerTarget);
                    carryPupState.SetUrgent(true);
                    ChangeState(carryPupState, true);
                    journeyStrayTimer = journeyDelayBetweenStrays;
                }

                return;
            }

            if (summonedToRendezvous)
            {
                ChangeState(followPlayerState);
                return;
            }
            
            // Pups on one bank: stray retrieval is throttled by journeyStrayTimer. Otherwise each
            // pup not on the goal bank is ferried across at once.
            if (WaterBodyManager.ArePupsOnSameBank(true))
            {
                PupFSM pupToRetrieve = PupManager.GetFarthestStrayPup(carryPupsToPlayerTarget);
                if (pupToRetrieve != null && journeyStrayTimer <= 0)
                {
                    carryPupState.SetTargetPup(pupToRetrieve);
                    carryPupState.SetDestinationPlayer(carryPupsToPlayerTarget);
                    carryPupState.SetUrgent(false);
                    ChangeState(carryPupState, true);
                    journeyStrayTimer = journeyDelayBetweenStrays;
                    return;
                }       
            }
            else
            {
                foreach (PupFSM fsmPup in PupManager.GetPups())
                {
                    // Skips pups already carried or being picked up by the player, so the mate and
                    // the player do not compete for the same pup.
                    if (!WaterBodyManager.IsOnGoalBank(fsmPup) && !fsmPup.IsBeingCarried() && !fsmPup.IsBeingPickedUpByPlayer(true, false))
                    {
                        carryPupState.SetTargetPup(fsmPup);
                        // The crossing waypoints are chosen near the player; player is cast with
                        // as to WolfFSM for this.
                        carryPupState.SetDestinationCrossRiver(WaterBodyManager.GetPupSideCrossingWaypointNearPlayer(fsmPup, player as WolfFSM), WaterBodyManager.GetGoalSideCrossingWaypointNearPlayer(fsmPup, player as WolfFSM));
                        carryPupState.SetUrgent(false);
                        ChangeState(carryPupState, true);
                        journeyStrayTimer = journeyDelayBetweenStrays;
                        return;
                    }
                }
            }

            PupFSM hungriestPup = PupManager.GetHungriestPup();
            if (hungriestPup != null && hungriestPup.GetPhysiology().Health < pupHealthEmergencyLimitJourney)
            {
                // Same feeding rule as at the den: a full ExtraFood of 1 is needed while eating,
                // and any positive amount otherwise.
                bool canFeed = IsInState(eatCarcassState) ? physiology.ExtraFood == 1f : physiology.ExtraFood > 0f;
                if (canFeed)
                {
                    feedPupState.SetTargetPup(hungriestPup);
                    ChangeState(feedPupState, true);
                }
                else
                {
                    FindCarcassAndEat(false);
                }
                return;
            }
            
            // Finish feeding if still eating
            if (IsInState(eatCarcassState) && physiology.Health < physiology.maxHealth && physiology.ExtraFood < 1f)
            {
                return;
            }

            if (PlayerRest.LayingDownOrLaying || PlayerRest.Sitting)
            {
                if (Vector3.Distance(transform.position, player.transform.position) <= maxRestWithPlayerDistance)
                {
                    ChangeState(mateRestWithPlayerState);
                }
                else
                {
                    ChangeState(followPlayerState);
                }
            }
            else
            {
                ChangeState(followPlayerState);
            }
        }
    }

    /// <summary>
    /// Returns true only when it switched to guarding or eating. It scans every registered carcass
    /// for the one nearest lastPreyPosition. If there is no carcass, or the hunt is not finished,
    /// nothing changes.
    /// </summary>
    private bool UpdateAfterHunt()
    {
        if (IsInState(huntElkState) && huntElkState.IsFinished())
        {
            Carcass closestCarcass = null;
            float closestDistance = float.PositiveInfinity;
            foreach (Transform carcassTransform in DetectionRegistry.GetCarcassTransforms())
            {
                float distance = Vector3.Distance(carcassTransform.position, lastPreyPosition);
                if (distance < closestDistance)
                {
                    closestCarcass = DetectionRegistry.GetCarcass(carcassTransform);
                    closestDistance = distance;
                }
            }
            if (closestCarcass != null)
            {
                // At full health the mate guards the kill; otherwise it eats from it.
                if (physiology.Health == physiology.MaxHealth)
                {
                    guardCarcassState.SetCarcass(closestCarcass);
                    ChangeState(guardCarcassState);
                }
                else
                {
                    eatCarcassState.SetFood(closestCarcass);
                    ChangeState(eatCarcassState);
                }
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// The first mission searches within maxDistanceInFirstMission, other phases within
    /// maxFindCarcassDistance. With no carcass in range, the mate fake hunts.
    /// </summary>
    private void FindCarcassAndEat(bool isFirstMission)
    {
        float distance;
        Carcass closest = creatureSenses.GetClosestCarcass(out distance);
        if (closest != null && distance < (isFirstMission ? maxDistanceInFirstMission : maxFindCarcassDistance))
        {
            eatCarcassState.SetFood(closest);
            ChangeState(eatCarcassState);
        }
        else
        {
            ChangeState(fakeHuntState);
        }
    }
    
    #endregion

    #region Trigger

    public void OnTriggerEntered(Collider trigger)
    {
    }

    /// <summary>
    /// Tells the water logic every frame while inside a trigger, including whether a pup is
    /// currently held.
    /// </summary>
    public void OnTriggerStay(Collider trigger)
    {
        WaterBodyManager.OnCreatureStayInTrigger(this, trigger, IsInState(carryPupState) && carryPupState.IsCarryingPup());
    }

    public void OnTriggerExited(Collider trigger)
    {
    }

    #endregion
}

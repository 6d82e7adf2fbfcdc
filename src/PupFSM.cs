/*
 * Runs a pup creature as a state machine on top of CreatureFSM. Awake caches the pup's sibling
 * state components. Each frame, UpdateAlive either holds the current state or hands off to
 * den-mission or journey-mission logic, which ends in a weighted random choice of play activity.
 * With networking on, pickup, drop, feeding, howling and parent play are decided only on the
 * master client: other clients forward RPCs to it, and Serialize/Deserialize copy the weight and
 * carrier id back so remote copies attach to or detach from their carrier. pickupLockTimer,
 * beingPickedUpByPlayer and pickedUpByViewId are shared by the pickup, update and collision code,
 * so changes to one path must keep the others consistent.
 */
using System.Collections.Generic;
using UnityEngine;

public class PupFSM : CreatureFSM
{
    // Determines how high the pup's health needs to be in order to beg.
    public float healthLimitForBeg;

    // The beg is aborted if the parent wanders out of this radius.
    public float maxBegDistance;

    // The pup will beg again no sooner than this amount of time after begging.
    public float delayBeforeBegAgain;

    // The probability that a playful pup will initiate pounce mode.
    public float pounceProbability;

    // The probability that a playful pup will initiate bow and tail mode.
    public float bowAndTailProbability;

    // The probability that a playful pup will initiate wrestle mode.
    public float wrestleProbability;

    // The probability that a playful pup will initiate wander mode.
    public float wanderProbability;

    // The probability that a playful pup will initiate rest mode.
    public float restProbability;

    // The probability that a playful pup will initiate rest mode when in the river.
    public float restProbabilityAtRiver;

    // The probability that a playful pup will idle.
    public float idleProbability;

    // The probability that a playful pup will idle when in the river.
    public float idleProbabilityAtRiver;

    // The maximum distance allowed to start playing with another pup.
    public float playmateMaxDistance;

    // Amount of time to pause when being picked up.
    public float pickupLockDuration;

    // Pup can grow no more than once per this many seconds.
    public float minDelayBetweenGrowings;

    // Amount of time after death before music plays.
    public float delayBeforeDeathMusic;

    // A pup that gets this close to a player will be carried
    public float beingPickedUpByPlayerDistance;

    // Distance to parent at which playing with the parent can happen.
    public float playWithParentMaxDistance;

    // Some amount of time must pass before another bout of playing.
    public float minDelayBetweenPlayingWithParent;

    // Amount of healh restored per feeding
    public float healthPerFeeding = 50.0f;

    /// <summary>
    /// Replaces beingPickedUpByPlayerDistance in IsBeingPickedUpByPlayer when the caller passes
    /// isPredatorSituation as true.
    /// </summary>
    public float beingPickedUpByPlayerDistanceWithPredator = 2.0f;

    // Distance a backed-off pup moves before being allowed to re-engage
    public float safeDistanceBuffer = 0.5f;

    /// <summary>
    /// Found once in Awake, and looked up again in SetAggressor if it is still null.
    /// </summary>
    private WolfCamera wolfCamera;
    /// <summary>
    /// Hang state covers every kind of carry (player, mate, eagle); IsBeingCarried tests only this
    /// state, and most behavior code refuses to act while it is current.
    /// </summary>
    private HangState hangState;
    private ReturnToDenState returnToDenState;
    private EatFromParentState eatFromParentState;
    private HowlState howlState;
    private WagWithParentState wagWithParentState;
    private PlayBowWithParentState playBowWithParentState;

    // Individual states
    private BegState begState;
    private PounceState pounceState;
    private BowAndTailState bowAndTailState;
    private WrestleState wrestleState;
    private WanderState wanderState;
    private PupLeaveRiverState pupLeaveRiverState;
    private LeaveWaterBodyState leaveWaterBodyState;
    private IdleState idleState;
    private PupRestState pupRestState;
    private RandomAnimationState randomAnimationState;
    private BackOffState backOffState;

    // Fields for tracking who has created this pup symbolically
    private PhotonPlayer namer;

    // Fields for tracking nurturing inputs
    private float pickupLockTimer;
    private bool isOnRiverBank = false;
    /// <summary>
    /// A non-null value makes IsBeingTargeted return true; SetAggressor also reports it to the
    /// camera.
    /// </summary>
    private Transform aggressor;
    /// <summary>
    /// Increased by Grow on each feeding and copied to other clients by Serialize.
    /// </summary>
    private float weight;
    /// <summary>
    /// Set by PauseForPickup and Pickup, cleared by Drop and NonMasterPlayerDrop, and cleared on
    /// every UpdateAlive once the pickup lock has run out.
    /// </summary>
    private bool beingPickedUpByPlayer = false;
    /// <summary>
    /// Flat distance from the den center at pickup time; Drop compares it with the drop distance to
    /// award carry XP. It is only updated when the final journey mission is not active.
    /// </summary>
    private float pickUpDistance;

    /// <summary>
    /// View id of the player carrying the pup, or -1 when no player holds it; the master writes it
    /// and Deserialize reacts when the replicated value changes.
    /// </summary>
    private int pickedUpByViewId = -1;

    /// <summary>
    /// Counts down every UpdateAlive and may go negative; wag and play-bow with a parent start only
    /// when it is at or below zero, and each start resets it to minDelayBetweenPlayingWithParent.
    /// </summary>
    private float playWithParentTimer = 0.0f;

    /// <summary>
    /// Layer indices resolved in Awake and compared against trigger layers in OnTriggerStay.
    /// </summary>
    private int instantDrownLayer;
    private int waterLogicLayer;
    public void Awake()
    {
        Init(CreatureType.Pup);

        // Get references to the various states.
        wolfCamera = FindObjectOfType<WolfCamera>();
        // Each state is fetched with GetComponent, so it must be a component on the pup's own
        // GameObject; a missing one is stored as null.
        hangState = GetComponent<HangState>();
        returnToDenState = GetComponent<ReturnToDenState>();
        eatFromParentState = GetComponent<EatFromParentState>();
        howlState = GetComponent<HowlState>();
        wagWithParentState = GetComponent<WagWithParentState>();
        playBowWithParentState = GetComponent<PlayBowWithParentState>();

        begState = GetComponent<BegState>();
        pounceState = GetComponent<PounceState>();
        bowAndTailState = GetComponent<BowAndTailState>();
        wrestleState = GetComponent<WrestleState>();
        wanderState = GetComponent<WanderState>();
        pupLeaveRiverState = GetComponent<PupLeaveRiverState>();
        leaveWaterBodyState = GetComponent<LeaveWaterBodyState>();
        idleState = GetComponent<IdleState>();
        pupRestState = GetComponent<PupRestState>();
        randomAnimationState = GetComponent<RandomAnimationState>();
        backOffState = GetComponent<BackOffState>();

        namer = null;

        // Registers with both managers on creation; OnDestroy removes the WaterBodyManager entry.
        PupManager.AddToRegistry(this);

        WaterBodyManager.AddPup(this);

        // NameToLayer returns -1 if no layer has that name, in which case the matching trigger
        // checks never succeed.
        instantDrownLayer = LayerMask.NameToLayer("Instant Drown");
        waterLogicLayer = LayerMask.NameToLayer("Water Body Triggers");
    }

    /// <summary>
    /// On the master this rebroadcasts with OthersBuffered, so clients that join later also receive
    /// the namer; on other clients the call only stores it, which keeps the RPC from echoing back.
    /// </summary>
    [RPC]
    public void SetNamer(PhotonPlayer namer)
    {
        this.namer = namer;
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
            photonView.RPC("SetNamer", PhotonTargets.OthersBuffered, namer);
    }

    /// <summary>
    /// Because &amp;&amp; binds tighter than ||, this is: offline, or the local player is the
    /// namer, or (the namer is not in the current player list and this client is master). For
    /// example, if the namer has left the game, only the master may rename.
    /// </summary>
    public bool CanBeNamedByLocal()
    {
        return !GlobalState.DoNetworking || PhotonNetwork.player == namer || System.Array.IndexOf(PhotonNetwork.playerList, namer) == -1 &&
            PhotonNetwork.isMasterClient;
    }

    public float Weight
    {
        get { return weight; }
        set { this.weight = value; }
    }
    /// <summary>
    /// Passing null only clears the aggressor; a non-null aggressor also tells the camera, with
    /// isNewPredator passed through.
    /// </summary>
    public void SetAggressor(Transform aggressor, bool isNewPredator)
    {
        this.aggressor = aggressor;
        if (aggressor != null)
        {
            if (wolfCamera == null)
                wolfCamera = FindObjectOfType<WolfCamera>();
            wolfCamera.PupEndangered(aggressor, transform, isNewPredator);
        }
    }
    public Transform GetAggressor()
    {
        return aggressor;
    }
    public bool IsBeingTargeted()
    {
        return aggressor != null;
    }
    // Return flag for hunger.
    public bool IsHungry
    {
        // Any health below full counts as hungry, not just health under healthLimitForBeg.
        get { return !physiology.isFullHealth(); }
    }

    // Return true if a player is preparing to pick up the pup (or if pup is already hanging from a player)
    public bool IsBeingPickedUpByPlayer(bool countProximity, bool isPredatorSituation)
    {
        foreach (CreatureFSM player in PupManager.Players)
            if (beingPickedUpByPlayer ||
                countProximity && Vector3.Distance(transform.position, player.transform.position) <=
                    (isPredatorSituation ? beingPickedUpByPlayerDistanceWithPredator : beingPickedUpByPlayerDistance))
                return true;
        return false;
    }
    /// <summary>
    /// With careAboutHavingPausedForAnother true, a pup already paused for a player pickup is
    /// refused; MasterPlayerPickup passes false so that the pausing player can complete the pickup.
    /// </summary>
    public bool CanBePickedUpByAPlayer(bool careAboutHavingPausedForAnother)
    {
        return !IsDead() && !IsHowling() && !IsBeingCarried() && !(careAboutHavingPausedForAnother && beingPickedUpByPlayer);
    }
    /// <summary>
    /// Only the master applies the pause. It starts the lock timer and switches to idle, and
    /// UpdateAlive then returns early until the timer reaches zero. Other clients forward the call
    /// to the master.
    /// </summary>
    [RPC]
    public void PauseForPickup(bool byPlayer)
    {
        if (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient)
        {
            pickupLockTimer = pickupLockDuration;
            beingPickedUpByPlayer = byPlayer;
            ChangeState(idleState);
        }
        else
            photonView.RPC("PauseForPickup", PhotonTargets.MasterClient, byPlayer);
    }
    /// <summary>
    /// Always goes through the master, so it expects networking to be on; single-player code calls
    /// SinglePlayerPickup instead.
    /// </summary>
    public void LocalPlayerPickup(int pickerViewID)
    {
        photonView.RPC("MasterPlayerPickup", PhotonTargets.MasterClient, pickerViewID);
    }
    /// <summary>
    /// The master checks the pickup is allowed, attaches the pup to the picker's attach point, and
    /// replies to the picker's owner with the result. Setting pickedUpByViewId is how other clients
    /// learn of the pickup through Serialize. If the picker's view cannot be found, no reply is
    /// sent.
    /// </summary>
    [RPC]
    public void MasterPlayerPickup(int pickerViewID)
    {
        PhotonView pickerPhotonView = PhotonView.Find(pickerViewID);
        if (pickerPhotonView != null)
        {
            WolfWalker pickerWolfWalker = pickerPhotonView.GetComponent<WolfWalker>();
            bool successful = CanBePickedUpByAPlayer(false);
            if (successful)
            {
                beingPickedUpByPlayer = true;
                pickedUpByViewId = pickerViewID;
                Pickup(pickerWolfWalker.GetPickupAttachPoint(), false, true);
            }
            photonView.RPC("PickupCompleted", pickerPhotonView.owner, pickerViewID, successful);
        }
    }

    /// <summary>
    /// The write order (base data, weight, pickup flag, carrier view id) must match the read order
    /// in Deserialize exactly.
    /// </summary>
    public override void Serialize(PhotonStream stream)
    {
        base.Serialize(stream);
        stream.SendNext(Weight);
        stream.SendNext(beingPickedUpByPlayer);
        stream.SendNext(pickedUpByViewId);
    }

    /// <summary>
    /// Weight and the flag are overwritten every time, but hanging is only changed when the carrier
    /// id differs from the local value: a new id attaches the pup to that carrier, and -1 detaches
    /// it.
    /// </summary>
    public override void Deserialize(PhotonStream stream)
    {
        base.Deserialize(stream);
        Weight = (float)stream.ReceiveNext();
        beingPickedUpByPlayer = (bool)stream.ReceiveNext();
        int remotePickedUpByViewId = (int)stream.ReceiveNext();
        if (remotePickedUpByViewId != pickedUpByViewId)
        {
            pickedUpByViewId = remotePickedUpByViewId;
            if (pickedUpByViewId != -1)
                NonMasterPlayerPickup(pickedUpByViewId);
            else
                NonMasterPlayerDrop(pickedUpByViewId);
        }
    }

    /// <summary>
    /// Mirrors the master's Pickup on a remote copy by calling Setup and Enter on the hang state
    /// directly. If the carrier's view is not present locally, only the id is recorded.
    /// </summary>
    private void NonMasterPlayerPickup(int pickerViewId)
    {
        pickedUpByViewId = pickerViewId;
        PhotonView pickerPhotonView = PhotonView.Find(pickerViewId);
        if (pickerPhotonView != null)
        {
            WolfWalker pickerWolfWalker = pickerPhotonView.GetComponent<WolfWalker>();
            hangState.Setup(pickerWolfWalker.GetPickupAttachPoint(), false, true);
            hangState.Enter();
        }
    }

    /// <summary>
    /// Runs on the picker's owning client and hands the master's verdict to that player's
    /// WolfWalker.
    /// </summary>
    [RPC]
    public void PickupCompleted(int pickerViewID, bool successful)
    {
        PhotonView pickerPhotonView = PhotonView.Find(pickerViewID);
        if (pickerPhotonView != null)
        {
            WolfWalker pickerWolfWalker = pickerPhotonView.GetComponent<WolfWalker>();
            pickerWolfWalker.PickupCompleted(successful);
        }
    }
    /// <summary>
    /// Offline path: the pickup is applied directly, with no master round trip.
    /// </summary>
    public void SinglePlayerPickup(WolfWalker playerWalker)
    {
        Pickup(playerWalker.GetPickupAttachPoint(), false, true);
    }
    /// <summary>
    /// Mate carries are marked neither eagle nor player, so Drop awards no XP for them.
    /// </summary>
    public void MatePickup(Transform hangFrom)
    {
        Pickup(hangFrom, false, false);
    }
    /// <summary>
    /// The pup hangs locally first, then other clients are sent the eagle's view id; when
    /// networking, hangFrom must belong to an object with a PhotonView.
    /// </summary>
    public void EaglePickup(Transform hangFrom)
    {
        Pickup(hangFrom, true, false);

        if (GlobalState.DoNetworking)
            photonView.RPC("RemoteEaglePickup", PhotonTargets.Others, hangFrom.gameObject.GetPhotonView().viewID);
    }
    /// <summary>
    /// Repeats the eagle hang on a receiving client, including zeroing the pivot offsets that
    /// Pickup also zeroes for eagles.
    /// </summary>
    [RPC]
    public void RemoteEaglePickup(int pickerViewId)
    {
        PhotonView hangFromView = PhotonView.Find(pickerViewId);
        if (hangFromView != null)
        {
            hangState.Setup(hangFromView.transform, true, false);

            // Reset pivot position, as it doesn't need to adjust for size for eagle pickup case
            hangState.pivotPositionRelativeToParentHead = Vector3.zero;
            hangState.transformPositionRelativeToPivot = Vector3.zero;
            ChangeState(hangState);
        }
    }
    /// <summary>
    /// Shared by player, mate and eagle pickups. It clears the pickup lock so UpdateAlive stops
    /// pausing and instead holds on the hang state.
    /// </summary>
    private void Pickup(Transform hangFrom, bool isPickedUpByEagle, bool byPlayer)
    {
        beingPickedUpByPlayer = byPlayer;

        pickupLockTimer = 0.0f;
        // Setup must run before the offsets are zeroed, so the eagle case overwrites whatever
        // offsets Setup chose.
        hangState.Setup(hangFrom, isPickedUpByEagle, byPlayer);
        if (isPickedUpByEagle)
        {
            PopupInfo.Notify(string.Format("Your puppy, {0}, will die soon", physiology.ProperName), 3.0f, true);
            if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
                photonView.RPC("RemoteNotifyDieSoon", PhotonTargets.Others);

            // Hang right from the eagle's feet.
            hangState.pivotPositionRelativeToParentHead = Vector3.zero;
            hangState.transformPositionRelativeToPivot = Vector3.zero;
        }
        ChangeState(hangState);

        // Releases any drown lock set by LockDrowning once the pup is lifted.
        creatureMover.SetDrownLock(false);

        // The recorded distance feeds Drop's XP calculation, which is also skipped during the
        // final journey mission.
        if (!FinalJourneyMission.Main.MissionIsActive)
            pickUpDistance = HelperFunctions.FlatDistance(transform.position, PupManager.DenCenter.position);
        
    }

    public void LockDrowning()
    {
        creatureMover.SetDrownLock(true);
    }
    /// <summary>
    /// Gives other clients the same death warning the master shows in Pickup.
    /// </summary>
    [RPC]
    public void RemoteNotifyDieSoon()
    {
        PopupInfo.Notify(string.Format("Your puppy, {0}, will die soon", physiology.ProperName), 3.0f, true);
    }
    public void LocalPlayerDrop(int dropperViewID)
    {
        photonView.RPC("MasterPlayerDrop", PhotonTargets.MasterClient, dropperViewID);
    }
    /// <summary>
    /// Drops only if the pup is hanging from this dropper's attach point, so one player cannot drop
    /// a pup another player is carrying. Resetting the id to -1 makes other clients detach through
    /// Deserialize.
    /// </summary>
    [RPC]
    public void MasterPlayerDrop(int dropperViewID)
    {
        PhotonView dropperPhotonView = PhotonView.Find(dropperViewID);
        if (dropperPhotonView != null &&
            hangState.IsHangingFrom(dropperPhotonView.GetComponent<WolfWalker>().GetPickupAttachPoint()))
        {
            pickedUpByViewId = -1;
            Drop(dropperViewID);
        }
    }
    /// <summary>
    /// The id parameter is not read; it only exits the hang state, clears its target and resets the
    /// pickup flag.
    /// </summary>
    private void NonMasterPlayerDrop(int dropperViewId)
    {
        hangState.Exit();
        hangState.Setup(null, false, false);
        beingPickedUpByPlayer = false;
    }
    /// <summary>
    /// Offline drops pass -1 because the XP branch only looks up the dropper's view when
    /// networking.
    /// </summary>
    public void SinglePlayerDrop()
    {
        Drop(-1);
    }
    public void MateDrop()
    {
        Drop(-1);
    }
    private void Drop(int dropperViewId)
    {
        // Randomize the state, so things don't look
        // as mechanical.  Don't use randomize state, as
        // it can put the pup onto rest, which we don't
        // want for every pickup.
        if (!IsDead())
            ChangeState(randomAnimationState);
        else
            FinalizeDeath();

        // Carry XP requires a pickup farther from the den than minPupPickupDistance and a drop
        // closer than maxPupDropDistance. Credit depends on the distance gained toward the den.
        // Example: picked up at 40 and dropped at 5 gives 35; if CreditAffinityForDistance returns
        // 0.25, the player gains RoundToInt(25) = 25 XP.
        if (!FinalJourneyMission.Main.MissionIsActive)
        {
            float dropDistance = HelperFunctions.FlatDistance(transform.position, PupManager.DenCenter.position);
            if (dropDistance < TrainPupsMission.Main.maxPupDropDistance &&
                pickUpDistance > TrainPupsMission.Main.minPupPickupDistance)
            {
                float creditAffinity = PupManager.CreditAffinityForDistance(pickUpDistance - dropDistance, hangState.IsCarriedByPlayer());
                int expGain = Mathf.RoundToInt(creditAffinity*100.0f);
                // Only player carries earn XP: offline it goes to the single local WolfWalker, and
                // when networking it goes by RPC to the dropper's owner.
                if (hangState.IsCarriedByPlayer())
                {
                    if (!GlobalState.DoNetworking) {
                        WolfWalker.singleton.GainXP(expGain, transform.position);
                    }
                    else {
                        PhotonView dropperPhotonView = PhotonView.Find(dropperViewId);
                        dropperPhotonView.RPC("GainXP", dropperPhotonView.owner, expGain, transform.position);
                    }
                }
            }
        }

        beingPickedUpByPlayer = false;
    }

    /// <summary>
    /// When the client that owns this pup's carrier disconnects, the master drops the pup itself.
    /// If the carrier was standing in water, the pup is moved to the water entrance.
    /// </summary>
    public void OnPhotonPlayerDisconnected(PhotonPlayer player)
    {
        PhotonView p = PhotonView.Find(pickedUpByViewId);
        if (p != null && PhotonNetwork.isMasterClient && player.ID == p.ownerId)
        {
            MasterPlayerDrop(pickedUpByViewId);
            CreatureFSM cfsm = p.GetComponent<CreatureFSM>();
            if (WaterBodyManager.GetBank(cfsm) == RiverBank.Water) {
                TeleportTo(WaterBodyManager.GetWaterEntrancePosition(cfsm));
            }
        }
    }

    /// <summary>
    /// True for any carrier (player, mate or eagle), since all of them use the hang state.
    /// </summary>
    public bool IsBeingCarried()
    {
        return IsInState(hangState);
    }

    /// <summary>
    /// Moves the transform directly, with no movement or collision handling.
    /// </summary>
    public void TeleportTo(Vector3 position)
    {
        transform.position = position;
    }

    /// <summary>
    /// Non-master clients send the feeding to the master by the parent's view id; the master and
    /// offline play apply it at once.
    /// </summary>
    public void Feed(CreatureFSM parent, float foodAmount, Vector3 foodPosition)
    {
        if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient) {
            photonView.RPC("RemoteFeed", PhotonTargets.MasterClient, parent.photonView.viewID, foodAmount, foodPosition);
        }
        else {
            PerformFeed(parent, foodAmount, foodPosition);
        }
    }

    /// <summary>
    /// Feedings whose parent view cannot be found are dropped.
    /// </summary>
    [RPC]
    public void RemoteFeed(int parentViewID, float foodAmount, Vector3 foodPosition)
    {
        PhotonView parentView = PhotonView.Find(parentViewID);
        if (parentView != null) {
            PerformFeed(parentView.GetComponent<CreatureFSM>(), foodAmount, foodPosition);
        }
    }

    /// <summary>
    /// Health restored is foodAmount times healthPerFeeding; for example, 0.5 food with the default
    /// 50 restores 25. The eat state receives its parent and food position before the state change,
    /// and Grow then adds weight from the same food amount.
    /// </summary>
    private void PerformFeed(CreatureFSM parent, float foodAmount, Vector3 foodPosition)
    {
        float amountRecovered = foodAmount * healthPerFeeding;
        eatFromParentState.SetParent(parent);
        eatFromParentState.SetFoodPosition(foodPosition);
        physiology.Recover(amountRecovered);
        ChangeState(eatFromParentState, false);
        Grow(foodAmount);
    }

    /// <summary>
    /// Also an RPC target: non-master clients call the same method on the master, where it is
    /// ignored while the pup is wrestling, carried or still in the eat state.
    /// </summary>
    [RPC]
    public void Howl()
    {
        if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
            photonView.RPC("Howl", PhotonTargets.MasterClient);
        else if (!IsInState(wrestleState) && !IsInState(hangState) && !IsInState(eatFromParentState))
            ChangeState(howlState);
    }

    public bool IsHowling()
    {
        return IsInState(howlState);
    }

    /// <summary>
    /// The master starts the wag only if the parent is within playWithParentMaxDistance, the
    /// cooldown has expired, and the pup is not carried, eating, howling or wrestling; starting it
    /// restarts the cooldown.
    /// </summary>
    public void WagWithParent(CreatureFSM parent)
    {
        if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
            photonView.RPC("RemoteWagWithParent", PhotonTargets.MasterClient, parent.photonView.viewID);
        else if (Vector3.Distance(transform.position, parent.transform.position) <= playWithParentMaxDistance &&
            playWithParentTimer <= 0.0f && !IsInState(hangState) && !IsInState(eatFromParentState) &&
            !IsInState(howlState) && !IsInState(wrestleState))
        {
            wagWithParentState.SetInitiator(parent);
            ChangeState(wagWithParentState, false);
            playWithParentTimer = minDelayBetweenPlayingWithParent;
        }
    }

    /// <summary>
    /// Resolves the parent by view id and re-runs WagWithParent on the master, where the local
    /// branch applies.
    /// </summary>
    [RPC]
    public void RemoteWagWithParent(int parentID)
    {
        PhotonView parentView = PhotonView.Find(parentID);
        WagWithParent(parentView.GetComponent<CreatureFSM>());
    }

    /// <summary>
    /// Same gate and cooldown as WagWithParent, sharing playWithParentTimer, so a wag also delays a
    /// play-bow and the reverse.
    /// </summary>
    public void PlayBowWithParent(CreatureFSM parent)
    {
        if (GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
            photonView.RPC("RemotePlayBowWithParent", PhotonTargets.MasterClient, parent.photonView.viewID);
        else if (Vector3.Distance(transform.position, parent.transform.position) <= playWithParentMaxDistance &&
            playWithParentTimer <= 0.0f && !IsInState(hangState) &&
            !IsInState(eatFromParentState) && !IsInState(howlState) && !IsInState(wrestleState))
        {
            playBowWithParentState.SetInitiator(parent);
            ChangeState(playBowWithParentState, false);
            playWithParentTimer = minDelayBetweenPlayingWithParent;
        }
    }

    [RPC]
    public void RemotePlayBowWithParent(int parentID)
    {
        PhotonView parentView = PhotonView.Find(parentID);
        PlayBowWithParent(parentView.GetComponent<CreatureFSM>());
    }
    /// <summary>
    /// Only wandering or idle pups can be recruited by ChangePlayActivity as bow-and-tail or
    /// wrestle partners.
    /// </summary>
    public bool IsLookingForPlaymate()
    {
        return IsInState(wanderState) || IsInState(idleState);
    }
    /// <summary>
    /// The partner side of a joint play: the invited pup links to the initiator's state with false,
    /// while the initiator passes true on its own state.
    /// </summary>
    public void PlayBowAndTailWith(PupFSM playmate)
    {
        bowAndTailState.SetPlaymate(playmate.bowAndTailState, false);
        ChangeState(bowAndTailState);
    }
    public void PlayWrestleWith(PupFSM playmate)
    {
        wrestleState.SetPlaymate(playmate.wrestleState, false);
        ChangeState(wrestleState);
    }

    /// <summary>
    /// The parent-play cooldown is counted down before any early return, so it keeps running while
    /// the pup is held or paused.
    /// </summary>
    protected override void UpdateAlive(bool socialEncounterOn)
    {
        playWithParentTimer -= Time.deltaTime;

        // Drowning is allowed when some player is nearer than the mate, or when there is no mate.
        // Example: mate 8 away and a player 5 away makes canDrown true.
        bool playerCloser = false;
        if (PupManager.Mate != null)
        {
            float distanceToMate = Vector3.Distance(transform.position, PupManager.Mate.transform.position);
            foreach (CreatureFSM player in PupManager.Players)
                playerCloser = playerCloser || (Vector3.Distance(transform.position, player.transform.position) < distanceToMate);
        }
        else
            playerCloser = true;
        physiology.canDrown = playerCloser;

        // If recently picked up, stay where we are put
        if (pickupLockTimer > 0.0f)
        {
            pickupLockTimer -= Time.deltaTime;
            return;
        }
        beingPickedUpByPlayer = false;

        // Behave normally only when we're not being held, eaten, howled, or wagged with
        if (IsInState(hangState) ||
            IsInState(eatFromParentState) && !eatFromParentState.IsFinished() ||
            IsInState(howlState) && !howlState.IsFinished() ||
            IsInState(wagWithParentState) && !wagWithParentState.IsFinished() ||
            IsInState(playBowWithParentState) && !playBowWithParentState.IsFinished() ||
            IsInState(backOffState) && !backOffState.IsFinished() ||
            IsInState(randomAnimationState) && !randomAnimationState.IsFinished())
            return;

        if (!FinalJourneyMission.Main.MissionIsActive)
            UpdateDenMission(socialEncounterOn);
        else
            UpdateJourneyMission(socialEncounterOn);
    }

    /// <summary>
    /// Priority order: a social encounter forces idle; being too far from the drop target, or still
    /// returning, continues the return; otherwise begging, then play.
    /// </summary>
    private void UpdateDenMission(bool socialEncounterOn)
    {
        // If a social encounter is going on, idle
        if (socialEncounterOn)
        {
            ChangeState(idleState);
            return;
        }

        // Try to stay near the den.  If too far away, return.
        if (Vector3.Distance(transform.position, PupManager.PupDropTarget.position) > PupManager.MaxDenDistance ||
            IsInState(returnToDenState) && !returnToDenState.IsFinished())
        {
            ChangeState(returnToDenState);
            return;
        }

        // If no other reason to do something else, rest here and wait to be picked up
        if (PupManager.AreAllPlayersAwayFromDen())
        {
            // When every player is away from the den, the pup returns to within SafeDistance minus
            // safeDistanceBuffer and then rests. For example, a SafeDistance of 10 starts a return
            // beyond 9.5. There is no return after switching to rest, so the beg check and
            // UpdatePlaying still run in the same call.
            if (Vector3.Distance(transform.position, PupManager.PupDropTarget.position) > PupManager.SafeDistance - safeDistanceBuffer ||
                IsInState(returnToDenState) && !returnToDenState.IsFinished())
            {
                ChangeState(returnToDenState);
                return;
            }
            ChangeState(pupRestState);
        }
        
        // Sometime, ask for food
        if ((IsCurrentStateFinished() || IsInState(begState)) && physiology.Health <= healthLimitForBeg)
        {

            // Because || short-circuits, the first parent that qualifies gets the beg, players
            // first and the mate last; later parents are not checked once one qualifies.
            float closestBeggingDistance = maxBegDistance;
            bool beggingScheduled = false;
            foreach (CreatureFSM player in PupManager.Players)
                beggingScheduled = beggingScheduled || BegIfAppropriate(player, ref closestBeggingDistance);
            if (PupManager.Mate != null)
                beggingScheduled = beggingScheduled || BegIfAppropriate(PupManager.Mate, ref closestBeggingDistance);
            if (beggingScheduled)
                return;
        }

        UpdatePlaying(false);

    }
    /// <summary>
    /// A parent qualifies if it has extra food, is within the current closest distance, the pup is
    /// not mid-meal, and delayBeforeBegAgain has passed since the last meal. A successful beg
    /// narrows closestBeggingDistance to this parent's distance.
    /// </summary>
    private bool BegIfAppropriate(CreatureFSM parent, ref float closestBeggingDistance)
    {
        float distanceToParent = Vector3.Distance(transform.position, parent.transform.position);
        if (parent.GetPhysiology().ExtraFood > 0.0f && distanceToParent <= closestBeggingDistance)
        {
            // Don't reinterrupt begging or get up in parent's grill if already being fed, etc.
            if ((!IsInState(eatFromParentState) || eatFromParentState.IsFinished()) &&
                Time.time >= eatFromParentState.GetLastEatTime() + delayBeforeBegAgain)
            {
                closestBeggingDistance = distanceToParent;
                begState.SetParent(parent);
                ChangeState(begState);
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// Priority order: a finished journey ends in howl then idle, an unfinished water exit
    /// continues, river contact is handled, a summons sends the pup to the rendezvous, distance
    /// from the drop target triggers a return, then begging and play.
    /// </summary>
    private void UpdateJourneyMission(bool socialEncounterOn)
    {
        // If journey has completed, howl
        if (FinalJourneyMission.Main.JourneyComplete && !IsInState(hangState))
        {
            // Howling continues until the camera's spiral finishes, after which the pup switches
            // to idle.
            if (!WolfCamera.spiralFinished)
                ChangeState(howlState, true);
            else
                ChangeState(idleState);
            return;
        }

        // If leaving a body of water, keep going until finished
        if (IsInState(leaveWaterBodyState) && !leaveWaterBodyState.IsFinished())
            return;

        if (WaterBodyManager.IsTouchingRiverTrigger(this))
        {
            // On the player's bank the pup leaves the river; otherwise it only rests or idles in
            // place.
            if (WaterBodyManager.IsOnSameBankAsPlayer(this))
                ChangeState(pupLeaveRiverState);
            else
                UpdatePlaying(true);
            return;
        }

        // Are we supposed to return to a rendezvous?
        if (FinalJourneyMission.Main.HavePupsBeenSummoned())
        {
            if (FinalJourneyMission.Main.IsAtRendezvousPoint(transform.position))
                UpdatePlaying(true);
            else
                ChangeState(returnToDenState);
            return;
        }

        // Try to stay near the player.  If too far away, return.
        if (Vector3.Distance(transform.position, PupManager.PupDropTarget.position) > PupManager.MaxDenDistance ||
            IsInState(returnToDenState) && !returnToDenState.IsFinished())
        {
            ChangeState(returnToDenState);
            return;
        }

        // Sometime, ask for food
        if ((IsCurrentStateFinished() || IsInState(begState)) && physiology.Health <= healthLimitForBeg)
        {
            float closestBeggingDistance = maxBegDistance;
            bool beggingScheduled = false;
            foreach (CreatureFSM player in PupManager.Players)
                beggingScheduled = beggingScheduled || BegIfAppropriate(player, ref closestBeggingDistance);
            if (PupManager.Mate != null)
                beggingScheduled = beggingScheduled || BegIfAppropriate(PupManager.Mate, ref closestBeggingDistance);
            if (beggingScheduled)
                return;
        }

        UpdatePlaying(false);
    }

    /// <summary>
    /// A new activity is picked only when the current play state has finished or the pup is in some
    /// other state. After pounce, bow-and-tail, wrestle or rest, the next pick is wander only;
    /// after wander, idle or any other state, the full weighted choice is used. idleOnly limits
    /// every pick to rest or idle.
    /// </summary>
    private void UpdatePlaying(bool idleOnly)
    {
        // If cycle state is finished, choose another active one
        if (IsInState(pounceState))
        {
            if (pounceState.IsFinished())
                ChangePlayActivity(idleOnly, true);
        }
        else if (IsInState(bowAndTailState))
        {
            if (bowAndTailState.IsFinished())
                ChangePlayActivity(idleOnly, true);
        }
        else if (IsInState(wrestleState))
        {
            if (wrestleState.IsFinished())
                ChangePlayActivity(idleOnly, true);
        }
        else if (IsInState(wanderState))
        {
            if (wanderState.IsFinished())
                ChangePlayActivity(idleOnly, false);
        }
        else if (IsInState(pupRestState))
        {
            if (pupRestState.IsFinished())
                ChangePlayActivity(idleOnly, true);
        }
        else if (IsInState(idleState))
        {
            if (idleState.IsFinished())
                ChangePlayActivity(idleOnly, false);
        }
        else
        {
            ChangePlayActivity(idleOnly, false);
        }
    }

    /// <summary>
    /// Keeps drawing until it gets a state the pup is not already in (or idle in idleOnly mode, or
    /// wander in wanderOnly mode) and, for joint play, until a partner is found.
    /// </summary>
    private void ChangePlayActivity(bool idleOnly, bool wanderOnly)
    {
        bool done = false;
        CreatureStateBase state = null;
        while (!done)
        {
            if (idleOnly)
            {
                // Rest is chosen with probability restProbabilityAtRiver / (restProbabilityAtRiver
                // + idleProbabilityAtRiver), and never while touching water.
                if (!creatureMover.IsTouchingWater() && Random.Range(0.0f, restProbabilityAtRiver + idleProbabilityAtRiver) < restProbabilityAtRiver)
                    state = pupRestState;
                else
                    state = idleState;
            }
            else if (wanderOnly)
            {
                state = wanderState;
            }
            else
            {
                // A weighted draw over cumulative ranges. Example weights: pounce 1, bow 1,
                // wrestle 1, wander 2, rest 1, idle 4 (total 10); r = 4.5 falls in [3, 5) and
                // gives wander. A rest draw while touching water becomes idle.
                float r = Random.Range(0.0f, pounceProbability + bowAndTailProbability + wrestleProbability + wanderProbability + restProbability + idleProbability);
                if (r < pounceProbability)
                    state = pounceState;
                else if (r < pounceProbability + bowAndTailProbability)
                    state = bowAndTailState;
                else if (r < pounceProbability + bowAndTailProbability + wrestleProbability)
                    state = wrestleState;
                else if (r < pounceProbability + bowAndTailProbability + wrestleProbability + wanderProbability)
                    state = wanderState;
                else if (!creatureMover.IsTouchingWater() &&
                        r < pounceProbability + bowAndTailProbability + wrestleProbability + wanderProbability + restProbability)
                    state = pupRestState;
                else
                    state = idleState;
            }

            done = !IsInState(state) || idleOnly && state == idleState || wanderOnly && state == wanderState;

            // Joint play needs a nearby wandering or idle pup. The last suitable pup in the
            // manager's list is chosen and switched into the same activity first, then this pup
            // links to it as the initiator. With no partner, done is false and the loop draws
            // again.
            if (state == bowAndTailState || state == wrestleState)
            {
                List<PupFSM> pups = PupManager.GetPups();
                List<float> distances = new List<float>();
                foreach (PupFSM pup in pups)
                    distances.Add(Vector3.Distance(transform.position, pup.transform.position));
                PupFSM bestPlaymate = null;
                foreach (PupFSM pup in pups)
                    if (pup != this &&
                        pup.IsLookingForPlaymate() &&
                        Vector3.Distance(transform.position, pup.transform.position) <= playmateMaxDistance)
                        bestPlaymate = pup;

                if (bestPlaymate != null)
                {
                    if (state == bowAndTailState)
                    {
                        bestPlaymate.PlayBowAndTailWith(this);
                        bowAndTailState.SetPlaymate(bestPlaymate.bowAndTailState, true);
                    }
                    else
                    {
                        bestPlaymate.PlayWrestleWith(this);
                        wrestleState.SetPlaymate(bestPlaymate.wrestleState, true);
                    }
                }

                done = bestPlaymate != null;
            }
        }

        ChangeState(state);
    }

    /// <summary>
    /// Collision enter and stay both request a back-off, so contact is re-checked every physics
    /// step while it lasts.
    /// </summary>
    public void OnCollisionEnter(Collision collision)
    {
        BackOffIfPossible(collision.transform);
    }

    public void OnCollisionStay(Collision collision)
    {
        BackOffIfPossible(collision.transform);
    }
    /// <summary>
    /// Backs off only from objects registered as creatures, and not while the pup is dead, already
    /// backing off, carried, eating, howling or in the pickup lock.
    /// </summary>
    private void BackOffIfPossible(Transform objectHit)
    {
        if (DetectionRegistry.GetCreatureFSM(objectHit) != null &&
            !IsDead() &&
            !IsInState(backOffState) && !IsInState(hangState) && !IsInState(eatFromParentState) && !IsInState(howlState) &&
            pickupLockTimer <= 0.0f)
        {
            backOffState.SetTargetToAvoid(objectHit);
            ChangeState(backOffState);
        }
    }

    public void OnTriggerEnter(Collider trigger)
    {
    }

    public void OnTriggerStay(Collider trigger)
    {
        if (!IsDead())
        {
            // Die if in water of insta-drowning triggers
            if (trigger.gameObject.layer == instantDrownLayer && !IsInState(hangState))
            {
                RaycastHit hit;
                // Casts straight down from 30 units above the pup against the trigger collider, so
                // a kill needs the trigger's surface to lie above the pup within that span.
                Ray ray = new Ray(transform.position + 30*Vector3.up, -Vector3.up);
                if (trigger.Raycast(ray, out hit, 30.0f))
                    physiology.Kill();
            }

            if (trigger.gameObject.layer == waterLogicLayer)
            {
                // The trigger is treated as a BoxCollider, and the pup is ignored when its local x
                // or z lies outside center ± size.
                BoxCollider collider = trigger as BoxCollider;
                Vector3 local = trigger.transform.InverseTransformPoint(transform.position);
                if (local.x < (collider.center.x - collider.size.x) || local.x > (collider.center.x + collider.size.x) ||
                        local.z < (collider.center.z - collider.size.z) || local.z > (collider.center.z + collider.size.z))
                {
                    return;
                }

                // The last argument tells the water manager whether the pup is free, meaning not
                // carried; the result says whether the trigger counts as river.
                bool onRiver = WaterBodyManager.OnCreatureStayInTrigger(this, trigger, !IsInState(hangState));

                // Can't proceed if touching a river that's on same bank as player
                if (onRiver && !WaterBodyManager.IsOnSameBankAsPlayer(this) && !IsInState(hangState) &&
                    (!IsInState(backOffState) || backOffState.IsFinished()) && !IsInState(pupLeaveRiverState))
                {
                    UpdatePlaying(true);
                }

                // Can't proceed if touching a lake
                bool onLake = WaterBodyManager.IsLakeTrigger(trigger);
                // Lake contact always starts the leave-water state for an uncarried pup, giving it
                // the lake's box collider to leave.
                if (onLake && !IsInState(hangState))
                {
                    leaveWaterBodyState.SetWaterBodyCollider(trigger as BoxCollider);
                    ChangeState(leaveWaterBodyState);
                }
            }
        }
    }

    /// <summary>
    /// Any bite kills a living pup, whatever the attacker.
    /// </summary>
    public void OnBitten(Transform attackerTransform)
    {
        if (!IsDead())
            physiology.Kill();
    }

    /// <summary>
    /// Deregisters the pup, then finalizes at once unless it is carried by a player or mate. In
    /// that case Drop calls FinalizeDeath later, because it checks IsDead.
    /// </summary>
    public override void Death()
    {
        DetectionRegistry.RemoveCreature(this, CreatureType.Pup);
        boid.Death();
        PupManager.OnPupDeath(this);
        if (IsInState(hangState))
        {
            // For eagle carries, don't count down to Dead until the eagle gets home
            if (hangState.IsCarriedByEagle())
                FinalizeDeath();
        }
        else
        {
            FinalizeDeath();
        }
    }

    /// <summary>
    /// Kills through physiology, the same path OnBitten and instant drowning use.
    /// </summary>
    public void EagleDeath()
    {
        physiology.Kill();
    }

    /// <summary>
    /// Shows the death notice here and, from the master, on other clients. An eagle-carried pup's
    /// object is destroyed (through PhotonNetwork when networking); any other pup moves to the dead
    /// state.
    /// </summary>
    private void FinalizeDeath()
    {

        PopupInfo.Notify(string.Format("Your puppy, {0}, has died.", physiology.ProperName), 5.0f, true);
        if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
            photonView.RPC("RemoteNotifyDied", PhotonTargets.Others);
        if (IsInState(hangState) && hangState.IsCarriedByEagle())
        {
            if (GlobalState.DoNetworking)
                PhotonNetwork.Destroy(gameObject);
            else
                Destroy(gameObject);
        }
        else
            ChangeState(deadState);
        Invoke("PlayDeathMusic", delayBeforeDeathMusic);
    }

    /// <summary>
    /// Removes the pup from detection and water tracking when its object is destroyed, including
    /// the eagle-carry destroy in FinalizeDeath.
    /// </summary>
    public void OnDestroy()
    {
        DetectionRegistry.RemoveCreature(this, CreatureType.Pup);
        WaterBodyManager.RemovePup(this);
    }

    [RPC]
    public void RemoteNotifyDied()
    {
        PopupInfo.Notify(string.Format("Your puppy, {0}, has died.", physiology.ProperName), 5.0f, true);
    }

    private void PlayDeathMusic()
    {
    }

    /// <summary>
    /// Adds poundsForEachFeeding times foodAmount; for example, 2 pounds per feeding with 0.5 food
    /// adds 1 pound. While the grow mission is inactive, weight is capped at
    /// maxPoundsAtMissionStart, and each feeding also checks whether that mission has finished.
    /// </summary>
    private void Grow(float foodAmount)
    {
        Weight += GrowPupsMission.Main.poundsForEachFeeding * foodAmount;
        if (!GrowPupsMission.Main.MissionIsActive)
            Weight = Mathf.Min(Weight, GrowPupsMission.Main.maxPoundsAtMissionStart);
        if (GrowPupsMission.Main.CheckFinished())
            GrowPupsMission.Main.MissionExit();
    }
}

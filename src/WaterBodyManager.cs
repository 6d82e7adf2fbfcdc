/*
 * Tracks, for each player, the mate and each pup, which river bank it is on or whether it is in
 * the water, and answers bank and waypoint queries. Trigger contacts arrive through
 * OnCreatureStayInTrigger, which marks the creature's status as touched and records its nearer
 * bank. Each FixedUpdate on the master client, or offline, settles the bank from that mark, falls
 * back to the nearest river triggers when nothing was touched, and clears the mark. The static
 * methods forward to the instance set in Awake, and most return a default when there is none.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-creature river state. currentBank is RiverBank.Water while in the river, and
/// closerNonWaterBank holds the bank the creature would be on if it left the water.
/// </summary>
public class CreatureRiverStatus
{
	public bool touchedRiverTriggerSinceFixedUpdate;
	public WaterBodyTrigger lastRiverTriggerTouched;
	public bool ignoreWater;
	public RiverBank closerNonWaterBank;
	public RiverBank currentBank;
	public Vector3 waterEntrancePosition;
	public Vector3 lastInWaterPosition;

	public CreatureRiverStatus(RiverBank startingBank)
	{
		touchedRiverTriggerSinceFixedUpdate = false;
		lastRiverTriggerTouched = null;
		closerNonWaterBank = startingBank;
		currentBank = startingBank;
		waterEntrancePosition = Vector3.zero;
		lastInWaterPosition = Vector3.zero;
	}
}

public class WaterBodyManager : MonoBehaviour
{
	const string waterBodyTriggersLayerName = "Water Body Triggers";
	public RiverCrossing[] riverCrossings;

	public RiverBank arrivalInSCBank;
	public RiverBank goalBank;
	public WaterBodyTrigger[] riverTriggers;
	public WaterBodyTrigger[] lakeTriggers;
	public WaterBodyTrigger[] bankDelineators;

	/// <summary>
	/// Waypoints along each bank. GetPartwayWaypointToInst measures nearness between them by array
	/// index, so the order of each array matters.
	/// </summary>
	public Transform[] northWaypoints;
	public Transform[] southEastWaypoints;
	public Transform[] southWestWaypoints;

	public Transform fallbackWaypointNorth;
	public Transform fallbackWaypointSouthEast;
	public Transform fallbackWaypointSouthWest;

	/// <summary>
	/// Sets the window of neighbouring river-trigger indices searched by
	/// GetProjectedPositionOnBankInst.
	/// </summary>
	public int maxNumberOfTriggersTouching = 3;
	public float projectionOnBankExtraDistance;

	static WaterBodyManager instance;

	RiverBank startingBank;
	Dictionary<CreatureFSM,CreatureRiverStatus> playerStatuses;
	CreatureRiverStatus mateStatus;
	Dictionary<PupFSM,CreatureRiverStatus> pupStatuses;
	
	List<WaterBodyTrigger> closestRiverTriggersTemp;
	List<float> riverTriggerDistancesTemp;

	public void Awake()
	{
		instance = this;
		startingBank = arrivalInSCBank;
		// The mate gets a status here, while players and pups get theirs through AddPlayer, AddPup
		// or SetStartingBank.
		mateStatus = new CreatureRiverStatus(startingBank);
		playerStatuses = new Dictionary<CreatureFSM,CreatureRiverStatus>();
		pupStatuses = new Dictionary<PupFSM,CreatureRiverStatus>();
		closestRiverTriggersTemp = new List<WaterBodyTrigger>();
		riverTriggerDistancesTemp = new List<float>();
	}

	public static void SetStartingBank(RiverBank startingBank)
	{
		instance.SetStartingBankInst(startingBank);
	}

	/// <summary>
	/// Rebuilds statuses from the given bank, discarding water positions and touched flags. Players
	/// and pups come from PupManager's current lists, so unregistered ones gain entries, while
	/// entries for creatures missing from those lists are kept unchanged.
	/// </summary>
	void SetStartingBankInst(RiverBank startingBank)
	{
		this.startingBank = startingBank;
		foreach(CreatureFSM player in PupManager.Players)
		{
			playerStatuses[player] = new CreatureRiverStatus(startingBank);
		}
		mateStatus = new CreatureRiverStatus(startingBank);
		foreach(PupFSM pup in PupManager.Pups)
		{
			pupStatuses[pup] = new CreatureRiverStatus(startingBank);
		}
	}

	public static void ResetBankStatuses()
	{
		instance.SetStartingBankInst(instance.startingBank);
	}

	/// <summary>
	/// Registering the same pup again replaces its status with a fresh one on the starting bank.
	/// </summary>
	public static void AddPup(PupFSM pup)
	{
		if(instance != null) instance.pupStatuses[pup] = new CreatureRiverStatus(instance.startingBank);
	}

	public static void RemovePup(PupFSM pup)
	{
		if(instance != null) instance.pupStatuses.Remove(pup);
	}

	public static void AddPlayer(CreatureFSM player)
	{
		if(instance != null) instance.playerStatuses[player] = new CreatureRiverStatus(instance.startingBank);
	}

	public static void RemovePlayer(CreatureFSM player)
	{
		if(instance != null) instance.playerStatuses.Remove(player);
	}

	/// <summary>
	/// Linear search by Unity collider; returns null when the collider belongs to none of the given
	/// triggers.
	/// </summary>
	WaterBodyTrigger GetWaterBodyTriggerInst(Collider trigger, WaterBodyTrigger[] waterBodyTriggers)
	{
		foreach(WaterBodyTrigger riverTrigger in waterBodyTriggers)
		{
			if(riverTrigger.collider == trigger)
			{
				return riverTrigger;
			}
		}
		return null;
	}

	public static bool IsRiverTrigger(Collider trigger)
	{
		if(instance != null)
		{
			return instance.GetWaterBodyTriggerInst(trigger, instance.riverTriggers) != null;
		}
		return false;
	}

	/// <summary>
	/// Returns -1 for a null trigger, no instance, or a trigger not in riverTriggers.
	/// GetRiverTrigger maps -1 back to null, and any other out-of-range index throws from the array
	/// access.
	/// </summary>
	public static int GetRiverTriggerIndex(WaterBodyTrigger trigger)
	{
		if(instance != null && trigger != null)
		{
			for(int i = 0; i < instance.riverTriggers.Length; i++)
			{
				if(instance.riverTriggers[i] == trigger)
				{
					return i;
				}
			}
		}
		return -1;
	}

	public static WaterBodyTrigger GetRiverTrigger(int index)
	{
		if(instance != null && index != -1)
		{
			return instance.riverTriggers[index];
		}
		return null;
	}

	public static bool IsLakeTrigger(Collider trigger)
	{
		if(instance != null)
		{
			return instance.GetWaterBodyTriggerInst(trigger, instance.lakeTriggers) != null;
		}
		return false;
	}
	
	public static RiverBank GetBank(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.GetStatusInst(creature).currentBank;
		}
		return RiverBank.None;
	}

	public static Vector3 GetWaterEntrancePosition(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.GetStatusInst(creature).waterEntrancePosition;
		}
		return creature.transform.position;
	}

	public static Vector3 GetLastInWaterPosition(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.GetStatusInst(creature).lastInWaterPosition;
		}
		return creature.transform.position;
	}

	public static CreatureRiverStatus GetStatus(CreatureFSM creature)
	{
		return instance.GetStatusInst(creature);
	}
	
	/// <summary>
	/// Chooses the status table by the creature's runtime type. A WolfFSM or PupFSM that was never
	/// registered makes the dictionary lookup throw KeyNotFoundException, and any other type yields
	/// null.
	/// </summary>
	CreatureRiverStatus GetStatusInst(CreatureFSM creature)
	{
		if((creature as WolfFSM) != null)
		{
			return playerStatuses[creature];
		}
		else if((creature as MateFSM) != null)
		{
			return mateStatus;
		}
		else if((creature as PupFSM) != null)
		{
			return pupStatuses[creature as PupFSM];
		}
		return null;
	}

	/// <summary>
	/// The player queries below use the first entry of PupManager.Players as the reference player.
	/// </summary>
	static CreatureRiverStatus GetFirstPlayerStatus()
	{
		return instance.playerStatuses[PupManager.Players[0]];
	}

	public static bool OnCreatureStayInTrigger(CreatureFSM creature, Collider trigger, bool ignoreWater)
	{
		if(instance != null)
		{
			return instance.OnCreatureStayInTriggerInst(creature, trigger, ignoreWater);
		}
		return false;
	}

	bool OnCreatureStayInTriggerInst(CreatureFSM creature, Collider trigger, bool ignoreWater)
	{
		WaterBodyTrigger riverTrigger = GetWaterBodyTriggerInst(trigger, riverTriggers);
		if(riverTrigger == null)
		{
			riverTrigger = GetWaterBodyTriggerInst(trigger, bankDelineators);
		}
		
		CreatureRiverStatus status = GetStatusInst(creature);
		
		if(riverTrigger != null && status != null)
		{
			status.touchedRiverTriggerSinceFixedUpdate = true;
			status.lastRiverTriggerTouched = riverTrigger;
			// The nearer land bank is refreshed on every contact, so it follows the creature as it
			// moves along the river.
			status.closerNonWaterBank = riverTrigger.GetBank(creature.transform.position);
			status.ignoreWater = ignoreWater;
			
			// If this creature is at the edge of the river, it doesn't want to consider itself in the water much, if at all
			if(ignoreWater || !HelperFunctions.IsInsideBoxCollider(creature.transform.position, trigger as BoxCollider))
			{
				status.currentBank = status.closerNonWaterBank;
			}
			else
			{
				// waterEntrancePosition is written only on the transition into Water, so it keeps
				// the first in-water point until the creature leaves.
				if(status.currentBank != RiverBank.Water)
				{
					status.waterEntrancePosition = creature.transform.position;
				}
				status.currentBank = RiverBank.Water;
				status.lastInWaterPosition = creature.transform.position;
			}
			
			return true;
		}
		
		return false;
	}

	public void FixedUpdate()
	{
		// Runs only once a player is registered and, with networking on, only on the master
		// client. On other clients, statuses are not settled and their flags are not cleared here.
		if(playerStatuses.Count > 0 && (!GlobalState.DoNetworking || PhotonNetwork.isMasterClient))
		{
			UpdateStatuses();
		}
	}

	void UpdateStatuses()
	{
		foreach(CreatureFSM player in playerStatuses.Keys)
		{
			UpdateStatus(player, playerStatuses[player]);
		}
		if(mateStatus != null && PupManager.Mate != null)
		{
			UpdateStatus(PupManager.Mate, mateStatus);
		}
		foreach(PupFSM pup in pupStatuses.Keys)
		{
			UpdateStatus(pup, pupStatuses[pup]);
		}
	}

	/// <summary>
	/// Order matters. The bank is set from the flag, DoubleCheckBank reads the still-set flag to
	/// decide whether to run, and only then is the flag cleared for the next step. A creature with
	/// ignoreWater set goes to its nearer bank even while touching a river trigger.
	/// </summary>
	void UpdateStatus(CreatureFSM creature, CreatureRiverStatus status)
	{
		// If was in river, consider in river
		if(status.touchedRiverTriggerSinceFixedUpdate && !status.ignoreWater)
		{
			status.currentBank = RiverBank.Water;
		}
		// Otherwise, consider out of river
		else
		{
			status.currentBank = status.closerNonWaterBank;
		}
		
		DoubleCheckBank(creature, status);
		
		status.touchedRiverTriggerSinceFixedUpdate = false;
	}

	void DoubleCheckBank(CreatureFSM creature, CreatureRiverStatus status)
	{
		// This is a failsafe in case the triggers fail us (which can happen)
		if(!status.touchedRiverTriggerSinceFixedUpdate)
		{
			// This fallback runs only when no trigger contact was reported since the previous
			// pass.
			closestRiverTriggersTemp.Clear();
			riverTriggerDistancesTemp.Clear();
			
			// Get the closest river triggers
			foreach(WaterBodyTrigger trigger in riverTriggers)
			{
				float distance = HelperFunctions.FlatDistance(creature.transform.position, trigger.transform.position);	
				// Keeps the three river triggers nearest on the flat plane, in ascending order.
				// With distances 5, 2, 8 and 1 in turn, the list becomes [5], then [2,5], then
				// [2,5,8]. Then 1 is inserted at the front and the fourth entry dropped, leaving
				// [1,2,5].
				for(int i = 0; i < 3; i++)
				{
					if(i >= riverTriggerDistancesTemp.Count || distance < riverTriggerDistancesTemp[i])
					{
						closestRiverTriggersTemp.Insert(i, trigger);
						riverTriggerDistancesTemp.Insert(i, distance);
						break;
					}
				}
				if(closestRiverTriggersTemp.Count > 3)
				{
					closestRiverTriggersTemp.RemoveAt(3);
					riverTriggerDistancesTemp.RemoveAt(3);
				}
			}
			
			// Check if they all agree on which bank we're on
			RiverBank agreedBank = RiverBank.None;
			// A bank is accepted only if every kept trigger agrees. With an empty riverTriggers
			// array nothing is kept, so the creature is set to RiverBank.None.
			bool allEqual = true;
			foreach(WaterBodyTrigger closestTrigger in closestRiverTriggersTemp)
			{
				if(agreedBank == RiverBank.None)
				{
					agreedBank = closestTrigger.GetBank(creature.transform.position);
				}
				else if(closestTrigger.GetBank(creature.transform.position) != agreedBank)
				{
					allEqual = false;
				}
			}
			
			// If they all agree, consider that bank our current bank
			if(allEqual)
			{
				// Overrides the bank just chosen in UpdateStatus and also resets the nearer land
				// bank.
				status.currentBank = agreedBank;
				status.closerNonWaterBank = agreedBank;
			}
		}
	}

	public static Vector3 GetProjectedPlayerPositionOnMatesBank()
	{
		return instance.GetProjectedPlayerPositionOnMatesBankInst();
	}

	Vector3 GetProjectedPlayerPositionOnMatesBankInst()
	{
		// If the player is already on the bank the mate is nearer to, the player's own position is
		// returned. Otherwise the player's last in-water point is projected onto that bank,
		// searching around the last river trigger the player touched.
		CreatureRiverStatus player = playerStatuses[PupManager.SinglePlayer];
		
		if(player.currentBank == mateStatus.closerNonWaterBank)
		{
			return PupManager.SinglePlayer.transform.position;
		}
		else
		{
			// IndexOf gives -1 when no river trigger was recorded, which limits the search window
			// to trigger 0.
			int index = System.Array.IndexOf(riverTriggers, player.lastRiverTriggerTouched);
			return GetProjectedPositionOnBankInst(player.lastInWaterPosition, index, mateStatus.closerNonWaterBank, 0);
		}
	}

	public static Vector3 GetProjectedPositionOnBank(Vector3 originalPosition, int middleTriggerToCheck, RiverBank bank, int iterationDepth)
	{
		return instance.GetProjectedPositionOnBankInst(originalPosition, middleTriggerToCheck, bank, iterationDepth);
	}

	/// <summary>
	/// Tries each trigger in the index window that contains the point and keeps the projection
	/// nearest the original. If no trigger contains the point, it is returned unchanged, which also
	/// ends the recursion. With maxNumberOfTriggersTouching 3 and middle index 5, indices 3 to 6
	/// are tried, clipped to the array bounds.
	/// </summary>
	Vector3 GetProjectedPositionOnBankInst(Vector3 originalPosition, int middleTriggerToCheck, RiverBank bank, int iterationDepth)
	{
		Vector3 closestProjectedPosition = originalPosition;
		float closestProjectedPositionDistance = float.PositiveInfinity;
		for(int triggerToCheck = Mathf.Max(0, middleTriggerToCheck-maxNumberOfTriggersTouching+1); triggerToCheck < Mathf.Min(riverTriggers.Length, middleTriggerToCheck+maxNumberOfTriggersTouching-1); triggerToCheck++)
		{
			if(HelperFunctions.IsInsideBoxCollider(originalPosition, riverTriggers[triggerToCheck].collider as BoxCollider))
			{
				Vector3 projectedPosition = GetProjectedPositionFromTrigger(originalPosition, triggerToCheck, bank, iterationDepth);
				float projectedPositionDistance = Vector3.Distance(originalPosition, projectedPosition);
				if(projectedPositionDistance < closestProjectedPositionDistance)
				{
					closestProjectedPosition = projectedPosition;
					closestProjectedPositionDistance = projectedPositionDistance;
				}
			}
		}
		return closestProjectedPosition;
	}

	/// <summary>
	/// Moves the point, in trigger space, to just past the box side on the requested bank while
	/// keeping its local y and z. If that side is blocked or matches neither bank, the bank's
	/// fallback waypoint is returned, and for a bank with no fallback x stays 0.
	/// </summary>
	Vector3 GetProjectedPositionFromTrigger(Vector3 originalPosition, int triggerIndex, RiverBank bank, int iterationDepth)
	{
		WaterBodyTrigger trigger = riverTriggers[triggerIndex];
		
		Vector3 originalInTriggerSpace = trigger.transform.InverseTransformPoint(originalPosition);
		
		float xPos = 0;
		
		if(bank == trigger.leftBank && !trigger.leftBankBlocked)
		{
			// The extra distance is divided by the lossy x scale so it stays in world units. With
			// size.x 2, scale x 4 and an extra distance of 1, local x is -1.25, which is 5 world
			// units from centre: one unit beyond the 4-unit half-width.
			xPos = - (trigger.collider as BoxCollider).size.x/2f - projectionOnBankExtraDistance/trigger.transform.lossyScale.x;
		}
		else if(bank == trigger.rightBank && !trigger.rightBankBlocked)
		{
			xPos = (trigger.collider as BoxCollider).size.x/2f + projectionOnBankExtraDistance/trigger.transform.lossyScale.x;
		}
		else
		{
			switch(bank)
			{
				case RiverBank.North:
				return fallbackWaypointNorth.position;
				
				case RiverBank.SouthEast:
				return fallbackWaypointSouthEast.position;
				
				case RiverBank.SouthWest:
				return fallbackWaypointSouthWest.position;
			}
		}
		
		Vector3 projectionInTriggerSpace = new Vector3(xPos, originalInTriggerSpace.y, originalInTriggerSpace.z);
		Vector3 projectionInWorldSpace = trigger.transform.TransformPoint(projectionInTriggerSpace);
		
		// The projected point is fed back in because it may still lie inside a neighbouring
		// trigger; past depth 10 it is returned as is.
		if(iterationDepth > 10)
		{
			return projectionInWorldSpace;
		}
		else
		{
			return GetProjectedPositionOnBankInst(projectionInWorldSpace, triggerIndex, bank, iterationDepth + 1);
		}
	}

	public static bool IsTouchingRiverTrigger(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.IsTouchingRiverTriggerInst(creature);
		}
		return false;
	}

	bool IsTouchingRiverTriggerInst(CreatureFSM creature)
	{
		CreatureRiverStatus status = GetStatusInst(creature);
		return status.touchedRiverTriggerSinceFixedUpdate;
	}

	public static bool IsPlayerInRiverWater()
	{
		if(instance != null)
		{
			return instance.IsPlayerInRiverWaterInst();
		}
		return false;
	}

	bool IsPlayerInRiverWaterInst()
	{
		return GetFirstPlayerStatus().currentBank == RiverBank.Water;
	}

	public static bool IsOnSameNonWaterBankAsPlayer(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.IsOnSameNonWaterBankAsPlayerInst(creature);
		}
		return true;
	}

	/// <summary>
	/// Compares nearer land banks, so a creature in the water still counts by the bank it is closer
	/// to.
	/// </summary>
	bool IsOnSameNonWaterBankAsPlayerInst(CreatureFSM creature)
	{
		return GetFirstPlayerStatus().closerNonWaterBank == GetStatusInst(creature).closerNonWaterBank;
	}

	public static bool ArePlayerAndPupsOnSameBank()
	{
		if(instance != null)
		{
			return instance.ArePlayerAndPupsOnSameBankInst();
		}
		return true;
	}

	/// <summary>
	/// A player in the water fails at once, even with no pups. Otherwise every pup's current bank
	/// must equal the player's, so a pup in the water also fails.
	/// </summary>
	bool ArePlayerAndPupsOnSameBankInst()
	{
		RiverBank playerBank = GetFirstPlayerStatus().currentBank;
		
		if(playerBank == RiverBank.Water)
		{
			return false;
		}
		
		foreach(PupFSM p in pupStatuses.Keys)
		{
			CreatureRiverStatus pup = pupStatuses[p];
			
			if(pup.currentBank != playerBank)
			{
				return false;
			}
		}
		
		return true;
	}
	
	public static bool ArePupsOnSameBank(bool ignorePupsInWater)
	{
		if(instance != null)
		{
			return instance.ArePupsOnSameBankInst(ignorePupsInWater);
		}
		return true;
	}

	/// <summary>
	/// Every counted pup is compared with the first one counted. With no pups, or with all pups
	/// skipped as in the water, the result is true. The initial North is never compared, because
	/// firstPupBankSet guards it.
	/// </summary>
	bool ArePupsOnSameBankInst(bool ignorePupsInWater)
	{
		RiverBank firstPupBank = RiverBank.North;
		bool firstPupBankSet = false;
		
		foreach(PupFSM p in pupStatuses.Keys)
		{
			CreatureRiverStatus pup = pupStatuses[p];
			
			if(ignorePupsInWater && pup.currentBank == RiverBank.Water)
			{
				
			}
			else if(!firstPupBankSet)
			{
				firstPupBankSet = true;
				firstPupBank = pup.currentBank;
			}
			else
			{
				if(pup.currentBank != firstPupBank)
				{
					return false;
				}
			}
		}
		
		return true;
	}

	public static bool IsOnSameBankAsPlayer(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.IsOnSameBankAsPlayerInst(creature);
		}
		return true;
	}
	
	bool IsOnSameBankAsPlayerInst(CreatureFSM creature)
	{
		CreatureRiverStatus creatureStatus = GetStatusInst(creature);
		return creatureStatus.currentBank == GetFirstPlayerStatus().currentBank;
	}

	public static bool IsOnGoalBank(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.IsOnGoalBankInst(creature);
		}
		return false;
	}

	bool IsOnGoalBankInst(CreatureFSM creature)
	{
		return GetStatusInst(creature).currentBank == goalBank;
	}

	public static int GetNumberOfPupsNotOnGoalSide()
	{
		if(instance != null)
		{
			return instance.GetNumberOfPupsNotOnGoalSideInst();
		}
		return 0;
	}

	int GetNumberOfPupsNotOnGoalSideInst()
	{
		int amountNotOnSide = 0;
		
		foreach(CreatureRiverStatus pup in pupStatuses.Values)
		{
			if(pup.currentBank != goalBank)
			{
				amountNotOnSide += 1;
			}
		}
		
		return amountNotOnSide;
	}

	/// <summary>
	/// Picks the crossing whose waypoint on the pup's nearer bank is closest to the player.
	/// Crossings lacking that waypoint are skipped, and null is returned if none qualify.
	/// </summary>
	RiverCrossing GetSuitableCrossingClosestToPlayer(PupFSM pup, WolfFSM player)
	{
		RiverCrossing suitableRiverCrossing = null;
		float suitableRiverCrossingDistance = float.PositiveInfinity;
		foreach(RiverCrossing riverCrossing in riverCrossings)
		{
			Transform waypoint = GetPupSideWaypoint(riverCrossing, pup);
			if(waypoint != null)
			{
				float waypointDistance = Vector3.Distance(waypoint.position, player.transform.position);
				
				if(waypointDistance < suitableRiverCrossingDistance)
				{
					suitableRiverCrossing = riverCrossing;
					suitableRiverCrossingDistance = waypointDistance;
				}
			}
		}
		return suitableRiverCrossing;
	}

	/// <summary>
	/// Only North, SouthEast and SouthWest map to a waypoint; any other bank gives null.
	/// </summary>
	Transform GetPupSideWaypoint(RiverCrossing riverCrossing, PupFSM pup)
	{
		switch(pupStatuses[pup].closerNonWaterBank)
		{
			case RiverBank.North:
			return riverCrossing.northWaypoint;
			
			case RiverBank.SouthEast:
			return riverCrossing.southEastWaypoint;
			
			case RiverBank.SouthWest:
			return riverCrossing.southWestWaypoint;
		}
		
		return null;
	}

	Transform GetGoalSideWaypoint(RiverCrossing riverCrossing)
	{
		switch(goalBank)
		{
			case RiverBank.North:
			return riverCrossing.northWaypoint;
			
			case RiverBank.SouthEast:
			return riverCrossing.southEastWaypoint;
			
			case RiverBank.SouthWest:
			return riverCrossing.southWestWaypoint;
		}
		
		return null;
	}

	public static Transform GetPupSideCrossingWaypointNearPlayer(PupFSM pup, WolfFSM player)
	{
		if(instance != null)
		{
			return instance.GetPupSideWaypoint(instance.GetSuitableCrossingClosestToPlayer(pup, player), pup);
		}
		return null;
	}

	public static Transform GetGoalSideCrossingWaypointNearPlayer(PupFSM pup, WolfFSM player)
	{
		if(instance != null)
		{
			return instance.GetGoalSideWaypoint(instance.GetSuitableCrossingClosestToPlayer(pup, player));
		}
		return null;
	}

	public static Transform GetPartwayWaypointTo(CreatureFSM activeCreature, Transform target, CreatureFSM bankDeterminingCreature)
	{
		if(instance != null)
		{
			return instance.GetPartwayWaypointToInst(activeCreature, target, bankDeterminingCreature);
		}
		return null;
	}

	/// <summary>
	/// Returns target directly when a raycast toward it hits nothing on the water-trigger layer.
	/// Otherwise it takes the waypoint list for bankDeterminingCreature's nearer bank and finds the
	/// waypoint flat-closest to target. From the waypoints the creature can reach without a water
	/// hit, it returns the one nearest that waypoint by index; ties keep the earlier index, and
	/// null comes back when none is reachable.
	/// </summary>
	Transform GetPartwayWaypointToInst(CreatureFSM activeCreature, Transform target, CreatureFSM bankDeterminingCreature)
	{
		Vector3 dir = target.position - activeCreature.transform.position;
		
		RaycastHit hit;
		if(!Physics.Raycast(activeCreature.transform.position, dir, out hit, dir.magnitude, LayerMask.GetMask(waterBodyTriggersLayerName)))
		{
			return target;
		}

		// Target inside the hit trigger is still reached directly if it lies on the same side of
		// the trigger's centre as the face that was hit. That face's normal must also be within
		// about 37 degrees of the trigger's right axis, given by a dot product above 0.8.
		if(HelperFunctions.IsInsideBoxCollider(target.position, hit.collider as BoxCollider))
		{
			float normalRightDot = Vector3.Dot(hit.normal, target.position - hit.collider.transform.position);
			if(normalRightDot > 0 && Mathf.Abs(Vector3.Dot(hit.normal, hit.collider.transform.right)) > 0.8f)
			{
				return target;
			}
		}
		
		Transform[] waypoints = null;
		switch(GetStatusInst(bankDeterminingCreature).closerNonWaterBank)
		{
			case RiverBank.North:
			waypoints = northWaypoints;
			break;
			
			case RiverBank.SouthEast:
			waypoints = southEastWaypoints;
			break;
			
			case RiverBank.SouthWest:
			waypoints = southWestWaypoints;
			break;
		}

		Transform targetWaypoint = null;
		float targetWaypointDistance = float.PositiveInfinity;
		int targetWaypointIndex = -1;
		for(int i = 0; i < waypoints.Length; i++)
		{
			Transform waypoint = waypoints[i];
			float waypointDistance = HelperFunctions.FlatDistance(waypoint.position, target.position);
			
			if(waypointDistance < targetWaypointDistance)
			{
				targetWaypoint = waypoint;
				targetWaypointDistance = waypointDistance;
				targetWaypointIndex = i;
			}
		}
		
		Transform foundWaypoint = null;
		int foundWaypointIndexDistance = int.MaxValue;
		for(int i = 0; i < waypoints.Length; i++)
		{
			Transform waypoint = waypoints[i];
			
			RaycastHit targetHit;
			Vector3 targetDir = waypoint.position - activeCreature.transform.position;
			if(!Physics.Raycast(activeCreature.transform.position, targetDir, out targetHit, targetDir.magnitude, LayerMask.GetMask(waterBodyTriggersLayerName)))
			{
				int waypointDistance = Mathf.Abs(i - targetWaypointIndex);
				
				if(waypointDistance < foundWaypointIndexDistance)
				{
					foundWaypoint = waypoint;
					foundWaypointIndexDistance = waypointDistance;
				}
			}
		}
		
		return foundWaypoint;
	}

	public static Vector3 GetDirectionAwayFromRiver(CreatureFSM creature)
	{
		if(instance != null)
		{
			return instance.GetDirectionAwayFromRiverInst(creature);
		}
		return Vector3.zero;
	}

	/// <summary>
	/// Points along the last touched trigger's right axis, negated when the creature's current bank
	/// is that trigger's left bank. A creature in the water, or on any other bank, gets +right.
	/// </summary>
	Vector3 GetDirectionAwayFromRiverInst(CreatureFSM creature)
	{
		CreatureRiverStatus creatureStatus = GetStatusInst(creature);
		WaterBodyTrigger triggerInQuestion = creatureStatus.lastRiverTriggerTouched;
		if(creatureStatus.currentBank == triggerInQuestion.leftBank)
		{
			return -triggerInQuestion.transform.right;
		}
		return triggerInQuestion.transform.right;
	}
}

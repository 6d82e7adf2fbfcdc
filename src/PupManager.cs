/*
 * Keeps a scene-wide registry of pups and answers den, player, mate, predator and pack-affinity
 * queries. All of this goes through static members that forward to one instance, which Main finds
 * lazily. Pups add and remove themselves, and removing the last one fires the all-pups-died
 * callback. UpdatePupManager decays pack affinity outside the final journey and checks whether the
 * pups are safe in the den. Pack affinity is clamped to 0..1, replicated over Photon, and sets how
 * far pups may roam through MaxDenDistance. Many queries switch between the den and the players
 * depending on whether the final journey mission is active.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PupManager :  Photon.MonoBehaviour
{
	public delegate void InitGUICallback(string dialogText);
	
	/// <summary>
	/// This is the cached instance. OnDisable clears it so that the next access through Main
	/// searches the scene again.
	/// </summary>
	private static PupManager main;
	
	private List<PupFSM> pups;
	
	public float maxDangerDistanceWhenNotTargeted = 30.0f;
	
	public float minDistance = 10.0f;
	public float maxDistance = 50.0f;
	public float strayPupFetchDistanceBeforeJourney = 7.0f;
	public float safeDistance = 1.0f;
	public float playerAwayFromDenDistance = 20.0f;
	public int buttonConflictMaxIterations = 5;
	public float buttonRadiusForConflict = 10.0f;
	public float buttonAcceptableOverlap = 3.0f;
	public float minTimeBetweenPupsSafeMessages = 10.0f;
	public PuppyButtonHandler[] puppyButtons;
	
	private ArrayList saveData;
	private string allPupsDiedText;
	private static InitGUICallback allPupsDiedCallback;
	private static GameObject centerMarker;
	private bool initialized = false;
	private float packAffinity;
	private Den den;
	
	private CreatureFSM mate;
	
	private bool dialogShownForThisTrip;
			
	private float pupsSafeMessageTimer;
	
	/// <summary>
	/// Looks the instance up on first use and returns null when no PupManager is in the scene.
	/// </summary>
	static PupManager Main{
		get{
			if(main == null){
				main = (PupManager) FindObjectOfType(typeof(PupManager));
			}
			return main;
		}
	}
	
	public void OnDisable()
	{
		main = null;
	}
	
	public static PuppyButtonHandler[] PuppyButtons{
		get{
			return Main.puppyButtons;
		}
	}
	
	/// <summary>
	/// Creates the list on first read. Every read then removes entries Unity reports as destroyed,
	/// stepping i back so no entry is skipped, so indices taken from an earlier read may shift.
	/// </summary>
	public static List<PupFSM> Pups{
		get{
			if(Main.pups == null)
				Main.pups = new List<PupFSM>();
			// Sanity cleanup
			for(int i = 0; i < Main.pups.Count; i++)
			{
				if(Main.pups[i] == null)
				{
					Main.pups.RemoveAt(i);
					i--;
				}
			}
			return Main.pups;
		}
	}
	
	public static void DistributeNamingAssignments()
	{
		Main.DistributeNamingAssignmentsInst();
	}
	
	/// <summary>
	/// Maps the player count to namers for pups 0 to 3. With 3 players, player 0 names both pup 0
	/// and pup 3. With 5 players, the fifth player gets no pup. Any other count assigns nothing. At
	/// least four pups must be registered.
	/// </summary>
	private void DistributeNamingAssignmentsInst()
	{
		switch(Players.Count)
		{
			case 1:
				SetNamers(Players[0], Players[0], Players[0], Players[0]);
				break;
			case 2:
				SetNamers(Players[0], Players[1], Players[0], Players[1]);
				break;
			case 3:
				SetNamers(Players[0], Players[1], Players[2], Players[0]);
				break;
			case 4:
				SetNamers(Players[0], Players[1], Players[2], Players[3]);
				break;
			case 5:
				SetNamers(Players[0], Players[1], Players[2], Players[3]);
				break;
		}
	}
	
	private void SetNamers(CreatureFSM playerAssignedTo0, CreatureFSM playerAssignedTo1, CreatureFSM playerAssignedTo2, CreatureFSM playerAssignedTo3)
	{
		Pups[0].SetNamer(playerAssignedTo0.photonView.owner);
		Pups[1].SetNamer(playerAssignedTo1.photonView.owner);
		Pups[2].SetNamer(playerAssignedTo2.photonView.owner);
		Pups[3].SetNamer(playerAssignedTo3.photonView.owner);
	}
	
	public static ArrayList SaveData{
		get{
			return Main.GetSaveData();
		}
		set{
			Main.SetSaveData(value);
		}
	}
	
	/// <summary>
	/// The list is stored as given, and GetSaveData returns it unchanged whenever it is non-null
	/// and has entries.
	/// </summary>
	private void SetSaveData(ArrayList newSaveData)
	{
		saveData = newSaveData;
		if(saveData != null && saveData.Count > 0)
		{
			foreach(SaveGameFacade.Wolf pup in saveData)
			{
			}
		}
	}
	
	/// <summary>
	/// A fresh snapshot of the live pups is built only when the stored list exists and is empty. A
	/// null or filled stored list is returned unchanged.
	/// </summary>
	private ArrayList GetSaveData()
	{
		ArrayList newData = new ArrayList();
		if(saveData != null && saveData.Count == 0)
		{
			foreach(PupFSM pup in Pups)
			{
				SaveGameFacade.Wolf wolf = new SaveGameFacade.Wolf();
				wolf.name = pup.GetPhysiology().ProperName;
				wolf.sex = pup.GetPhysiology().sex;
				wolf.location = pup.transform.position;
				wolf.rotation = pup.transform.rotation;
				wolf.health = pup.GetPhysiology().Health;
				wolf.weight = pup.Weight;
				// Each pup must have a WolfPelts_ component in its children to supply its pelt
				// package, index and colour.
				WolfPelts_ pupPelts = pup.transform.GetComponentInChildren<WolfPelts_>();
				wolf.peltPackageIndex = pupPelts.packageIndex;
				wolf.peltIndexInPackage = pupPelts.peltIndexInPackage;
				wolf.color = pupPelts.peltColor;
				wolf.riverCrossingStatus = new SaveGameFacade.RiverCrossingStatus(WaterBodyManager.GetStatus(pup));
				newData.Add(wolf);
			}
		}
		else
		{
			newData = saveData;
		}
		return newData;
	}
	
	public static string AllPupsDiedText{
		set{
			Main.allPupsDiedText = value;
		}
	}
	
	public static InitGUICallback AllPupsDiedFunction{
		get{
			return allPupsDiedCallback;
		}
		set{
			allPupsDiedCallback = value;
		}
	}
		
	public static float HungriestPupHealthRatio{
		get{
			return Main.GetHungriestPupHealthRatio();
		}
	}
	
	private float GetHungriestPupHealthRatio()
	{
		// Starting at 1.0 means the result is a full health fraction when no living pup is below
		// it. Dead pups are skipped.
		float shortestTime = 1.0f;		
		
		foreach(PupFSM pup in Pups)
		{
			if((pup.GetPhysiology().Dead == false) && pup.GetPhysiology().getHealthFraction() < shortestTime)
			{
				shortestTime = pup.GetPhysiology().getHealthFraction();
			}
		}
		return shortestTime;
	}
	
	public static Transform PuppyCenter{
		get{
			return Main.GetPuppyCenter();
		}
	}
	
	/// <summary>
	/// Averages the position and forward direction of all registered pups. Pups at x=0 and x=4 give
	/// a centre at x=2. The marker object is created once under the MissionManager object and
	/// reused on later calls.
	/// </summary>
	private Transform GetPuppyCenter()
	{
		Vector3 center = Vector3.zero;
		Vector3 facing = Vector3.zero;
		for(int i = 0; i < Pups.Count; i++)
		{
			if(i == 0)
			{
				center = Pups[i].transform.position;
				facing = Pups[i].transform.TransformDirection(Vector3.forward);
			}
			else
			{
				center += Pups[i].transform.position;
				// The averaged facing is not normalized; LookAt only needs its direction.
				facing += Pups[i].transform.TransformDirection(Vector3.forward);;
			}
		}
		int pupCount = Pups.Count;
		center /= pupCount;
		facing /= pupCount;
		if(centerMarker == null)
		{
			centerMarker = new GameObject();
			centerMarker.name = "Puppy Center";
			GameObject missionManager = GameObject.Find("MissionManager");
			centerMarker.transform.parent = missionManager.transform;
		}
		centerMarker.transform.position = center;
		centerMarker.transform.LookAt(center + facing);
		return centerMarker.transform;		
	}
	
	public static void SetNames(string[] names)
	{
		Main.SetNamesInst(names);
	}
	
	private void SetNamesInst(string[] names)
	{
		for(int i = 0; i < Pups.Count; i++)
		{
			PupFSM pup = Pups[i];
			// names is read by the same index as Pups, so it needs at least Pups.Count entries.
			// Empty entries leave a name unchanged, and only pups the local side may name are
			// renamed.
			if(names[i] != string.Empty && pup.CanBeNamedByLocal())
			{
				pup.GetPhysiology().ProperName = names[i];
			}
		}
	}
	
	public static string[] GetNames()
	{
		return Main.GetNamesInst();
	}
	
	private string[] GetNamesInst()
	{
		string[] names = new string[Pups.Count];
		for(int i = 0; i < names.Length; i++)
		{
			names[i] = Pups[i].GetPhysiology().ProperName;
		}
		return names;
	}
	
	public static void AddToRegistry(PupFSM pup)
	{
		Main.AddToRegistryInst(pup);
	}
	
	private void AddToRegistryInst(PupFSM pup)
	{
		// Registering any pup marks the manager initialized and switches name tags on.
		Pups.Add(pup);		
		initialized = true;

		FindObjectOfType<TogglePlayerName>().SetNametagStatus(true);
	}
	
	public static void RemoveFromRegistry(PupFSM pup)
	{
		Main.RemoveFromRegistryInst(pup);
	}
	
	private void RemoveFromRegistryInst(PupFSM pup)
	{
		// Removing the last pup calls allPupsDiedCallback, which must already be set. When
		// networking, the master client also opens the dialog for remote players.
		Pups.Remove(pup);
		// If we have no more pups, we're all dead.
		if(Pups.Count == 0)
		{
			allPupsDiedCallback(allPupsDiedText);
			if(GlobalState.DoNetworking && PhotonNetwork.isMasterClient)
			{
				Ep2MissionDialog.OpenRemoteDialog(allPupsDiedText);
			}
		}
	}
	
	public static void ClearPuppyRegistry()
	{
		Main.ClearPuppyRegistryInst();
	}
	
	private void ClearPuppyRegistryInst()
	{
		// When networking, pups are destroyed through Photon, otherwise locally. The list is
		// cleared here only if a null entry was seen. Otherwise destroyed pups drop out on later
		// reads of Pups, once Unity reports them as destroyed.
		bool needsCleanup = false;
		for(int i = 0; i < Pups.Count; i++)
		{
			if(Pups[i] != null)
			{
				// Just in case
				if(!GlobalState.DoNetworking)
				{
					Destroy(Pups[i].gameObject);
				}
				else
				{
					PhotonNetwork.Destroy(Pups[i].gameObject);
				}
			}
			else
			{
				needsCleanup = true;
			}
		}
		if(needsCleanup)
		{
			Pups.Clear();
		}
	}
	
	public static bool Initialized{
		get{
			return Main.initialized;
		}
		set{
			Main.initialized = value;
		}
	}
	
	public static void Shutdown(){
		if(Main != null){
			Main.initialized = false;
			ClearPuppyRegistry();
		}
	}
	
	public static void UpdatePupManager()
	{
		// Affinity decays only before the final journey, while the safety check runs on every
		// call.
		if(!FinalJourneyMission.Main.MissionIsActive)
		{
			Main.UpdatePackAffinity();
		}
		Main.CheckPupsSafety();
	}

	private void UpdatePackAffinity()
	{
		// Pup Affinity over time
		// for convenience of dev to play with scene
		try
		{
			// The decay is a per-second rate scaled by frame time. Any exception from the lookup
			// leaves affinity unchanged.
			PackAffinity -= TrainPupsMission.Main.affinityLapsePerSecond * Time.deltaTime;
		}
		catch
		{
		}
	}
	
	public static List<PupFSM> GetPups(){
		return Pups;
	}
	
	public static bool HasPups(){
		return Pups.Count > 0;
	}
	
	public static void OnPupDeath(PupFSM pup)
	{
		RemoveFromRegistry(pup);
	}
	
	public static void PuppiesHowl()
	{
		Main.PuppiesHowlInst();
	}
	
	private void PuppiesHowlInst()
	{
		// Pups are found through the detection registry rather than the Pups list.
		foreach(Transform t in DetectionRegistry.GetCreatureTransforms(CreatureType.Pup))
		{
			PupFSM pup = DetectionRegistry.GetCreatureFSM(t) as PupFSM;
			pup.Howl();
		}
	}
	
	public static float CreditAffinityForDistance(float dist, bool isByPlayer)
	{
		return Main.CreditAffinityForDistanceInst(dist, isByPlayer);
	}
	
	private float CreditAffinityForDistanceInst(float dist, bool isByPlayer)
	{
		// No affinity is credited during the final journey. For example, a base of 0.01 plus 20 m
		// at 0.001 per metre gives 0.03, and the mate multiplier applies when isByPlayer is false.
		// The returned amount is the value before the property clamps it, so the real change can
		// be smaller near 1.
		if(FinalJourneyMission.Main.MissionIsActive)
		{
			return 0.0f;
		}
		float affinity = TrainPupsMission.Main.baseAffinityFromTraining + dist * TrainPupsMission.Main.perMeterAffinityFromTraining;
		if(!isByPlayer)
		{
			affinity *= TrainPupsMission.Main.mateAffinityMultiplier;
		}
		PackAffinity += affinity;
		return affinity;
	}
	
	public static float CreditAffinityForWag(bool isByPlayer)
	{
		return Main.CreditAffinityForWagInst(isByPlayer);
	}
	
	private float CreditAffinityForWagInst(bool isByPlayer)
	{
		// Here the play multiplier applies when isByPlayer is true.
		float affinity = TrainPupsMission.Main.affinityFromWagging;
		if(isByPlayer){
			affinity *= TrainPupsMission.Main.mateAffinityMultiplierPlay;
		}
		PackAffinity += affinity;
		return affinity;
	}

	public static float CreditAffinityForPlayBow(bool isByPlayer)
	{
		return Main.CreditAffinityForPlayBowInst(isByPlayer);
	}
	
	private float CreditAffinityForPlayBowInst(bool isByPlayer)
	{
		float affinity = TrainPupsMission.Main.affinityFromPlayBow;
		if(isByPlayer){
			affinity *= TrainPupsMission.Main.mateAffinityMultiplierPlay;
		}
		PackAffinity += affinity;
		return affinity;
	}
		
	public static float PackAffinity {
		get{
			return Main.packAffinity;
		}
		set{
			Main.packAffinity = Mathf.Clamp(value, 0.0f, 1.0f);
		}
	}

	// Below functions don't really belong here but I didn't want to make yet another script attached to the scene
	public static Den ClosestDen( Vector3 pos){
		return Main.ClosestDenInst(pos);
	}
	
	private Den ClosestDenInst(Vector3 pos)
	{
		// The 999 starting value means a den 999 or more units away is never returned. The result
		// is null when no den is in range.
		float closestDistance = 999.0f;
		Den closestDen = null;
		Den[] dens = (Den[]) FindObjectsOfType(typeof(Den));
		foreach(Den den in dens)
		{
			float dist = (pos - den.transform.position).magnitude;
			if(dist < closestDistance)
			{
				closestDen = den;
				closestDistance = dist;
			}
		}
		return closestDen;
	}
	
	public static PupFSM GetHungriestPup()
	{
		return Main.GetHungriestPupInst();
	}
	
	private PupFSM GetHungriestPupInst()
	{
		PupFSM toReturn = null;
		// Picks the pup with the lowest absolute Health among pups that are below maxHealth and
		// not being carried. The result is null when every pup is at full health.
		float shortestTime = float.PositiveInfinity;
		foreach(Transform t in DetectionRegistry.GetCreatureTransforms(CreatureType.Pup))
		{
			PupFSM pup = DetectionRegistry.GetCreatureFSM(t) as PupFSM;
			Physiology phys = pup.GetPhysiology();
			if(phys.Health < phys.maxHealth && phys.Health < shortestTime && !pup.IsBeingCarried())
			{
				toReturn = pup;
				shortestTime = phys.Health;
			}
		}
		return toReturn;
	}
	
	public static CreatureFSM GetNearestPredator(Transform target, out float nearestPredatorDistance)
	{
		return Main.GetNearestPredatorInst(target, out nearestPredatorDistance);
	}
	
	private CreatureFSM GetNearestPredatorInst(Transform target, out float nearestPredatorDistance)
	{
		// Handle adv wildlife
		float grizzlyDistance, cougarDistance, coyoteDistance;
		Transform nearestGrizzly = GetNearestCreatureOfType(CreatureType.Grizzly, target, out grizzlyDistance);
		Transform nearestCougar = GetNearestCreatureOfType(CreatureType.Cougar, target, out cougarDistance);
		Transform nearestCoyote = GetNearestCreatureOfType(CreatureType.Coyote, target, out coyoteDistance);
		Transform nearestPredator = null;
		// The comparisons are strict, so ties and the case with no predators at all, where every
		// distance is infinity, fall through to the coyote branch. There nearestPredator may be
		// null.
		if(grizzlyDistance < cougarDistance && grizzlyDistance < coyoteDistance)
		{
			nearestPredatorDistance = grizzlyDistance;
			nearestPredator = nearestGrizzly;
		}
		else if(cougarDistance < grizzlyDistance && cougarDistance < coyoteDistance)
		{
			nearestPredatorDistance = cougarDistance;
			nearestPredator = nearestCougar;
		}
		else
		{
			nearestPredatorDistance = coyoteDistance;
			nearestPredator = nearestCoyote;
		}
		return DetectionRegistry.GetCreatureFSM(nearestPredator);
	}
	
	private Transform GetNearestCreatureOfType(CreatureType creatureType, Transform target, out float shortestDistance)
	{
		Transform toReturn = null;
		// The distance stays at infinity when no creature of this type is registered.
		shortestDistance = float.PositiveInfinity;
		foreach(Transform t in DetectionRegistry.GetCreatureTransforms(creatureType))
		{
			float dist = Vector3.Distance(t.position, target.position);
			if( dist < shortestDistance)
			{
				toReturn = t;
				shortestDistance = dist;
			}
		}
		return toReturn;
	}
	
	public static PupFSM GetPupInDanger()
	{
		return Main.GetPupInDangerInst();
	}
	
	private PupFSM GetPupInDangerInst()
	{
		PupFSM toReturn = null;
		float shortestDistance = float.PositiveInfinity;
		foreach(Transform t in DetectionRegistry.GetCreatureTransforms(CreatureType.Pup))
		{
			PupFSM pup = DetectionRegistry.GetCreatureFSM(t) as PupFSM;
			float predatorDistance;
			// Pups that are carried or being picked up are ignored. The first eligible pup that is
			// being targeted is returned at once. Otherwise, the pup nearest a predator is
			// returned only during the final journey, and only if that predator is within
			// maxDangerDistanceWhenNotTargeted.
			CreatureFSM predator = GetNearestPredator(t, out predatorDistance);
			if(!pup.IsBeingCarried() && !pup.IsBeingPickedUpByPlayer(true, true))
			{
				if(predatorDistance < shortestDistance)
				{
					toReturn = pup;
					shortestDistance = predatorDistance;
				}
				if(pup.IsBeingTargeted())
				{
					return pup;
				}
			}
		}
		if(shortestDistance <= maxDangerDistanceWhenNotTargeted && FinalJourneyMission.Main.MissionIsActive)
		{
			return toReturn;
		}
		return null;
	}
	
	public static PupFSM GetTargetedPup()
	{
		return Main.GetTargetedPupInst();	
	}
	
	private PupFSM GetTargetedPupInst()
	{
		// GetPupInDanger can also return the untargeted pup nearest a predator, so targeting is
		// checked again here.
		PupFSM threatenedPup = GetPupInDanger();
		if(threatenedPup != null && threatenedPup.IsBeingTargeted())
			return threatenedPup;
		return null;
	}
	
	public static PupFSM GetFarthestStrayPup(Transform home)
	{
		return Main.GetFarthestStrayPupInst(home);
	}
	
	private PupFSM GetFarthestStrayPupInst(Transform home)
	{
		// The threshold is SafeDistance during the final journey and
		// strayPupFetchDistanceBeforeJourney otherwise, 7 by default. The farthest eligible pup at
		// or beyond that distance from home wins.
		float minDistance = FinalJourneyMission.Main.MissionIsActive ? PupManager.SafeDistance : strayPupFetchDistanceBeforeJourney;
		PupFSM toReturn = null;
		float longestDistance = 0.0f;
		foreach(Transform t in DetectionRegistry.GetCreatureTransforms(CreatureType.Pup))
		{
			PupFSM pup = DetectionRegistry.GetCreatureFSM(t) as PupFSM;
			float dist = Vector3.Distance(t.position, home.position);
			if(dist >= minDistance && dist > longestDistance && !pup.IsBeingCarried() && !pup.IsBeingPickedUpByPlayer(true, false))
			{
				toReturn = pup;
				longestDistance = dist;
			}
		}
		return toReturn;
	}
	
	public static PupFSM GetNonStrayClosestToMate(Transform home)
	{
		return Main.GetNonStrayClosestToMateInst(home);
	}
	
	private PupFSM GetNonStrayClosestToMateInst(Transform home)
	{
		// Uses the same threshold as GetFarthestStrayPup but the reverse test: pups inside it are
		// considered, and the one nearest the mate is picked. This needs Mate to resolve.
		float minDistance = FinalJourneyMission.Main.MissionIsActive ? PupManager.SafeDistance : strayPupFetchDistanceBeforeJourney;
		PupFSM toReturn = null;
		float shortestDistance = float.PositiveInfinity;
		foreach(Transform t in DetectionRegistry.GetCreatureTransforms(CreatureType.Pup))
		{
			PupFSM pup = DetectionRegistry.GetCreatureFSM(t) as PupFSM;
			float homeDist = Vector3.Distance(t.position, home.position);
			float mateDist = Vector3.Distance(t.position, Mate.transform.position);
			if(homeDist < minDistance && mateDist < shortestDistance && !pup.IsBeingCarried() && !pup.IsBeingPickedUpByPlayer(true, false))
			{
				toReturn = pup;
				shortestDistance = mateDist;
			}
		}
		return toReturn;
	}
	
	public static bool IsStray(PupFSM pup, Transform home)
	{
		// Stray means flat distance from home at or beyond SafeDistance, with the pup neither
		// carried nor being picked up.
		return HelperFunctions.FlatDistance(pup.transform.position, home.position) >= SafeDistance && !pup.IsBeingCarried() && !pup.IsBeingPickedUpByPlayer(true, false);
	}

	public static Den Den{
		get{
			return Main.GetDen();
		}
		set{
			Main.SetDen(value);
		}
	}
	
	private Den GetDen()
	{
		return den;
	}
	
	private void SetDen(Den newDen)
	{
		// Setting a den also supplies the defend-den stranger prefab and the starting river bank,
		// so newDen must not be null.
		den = newDen;
		// Quick fix to hook up defend den mission hostile prefab
		DefendDenMission.strangerPrefab = den.nearestStrangerFlockPrefab;
		WaterBodyManager.SetStartingBank(den.riverBank);				
	}
	
	public static List<CreatureFSM> Players{
		get{
			return NetworkController.GetPlayers();
		}
	}
	
	public static CreatureFSM SinglePlayer{
		get{
			return Players[0];
		}
	}	
	
	public static CreatureFSM LocalPlayer{
		get{
			return NetworkController.GetLocalPlayer();
		}
	}
	
	/// <summary>
	/// The mate is cached once found by its "Mate" tag. Until then, every access retries the lookup
	/// and may return null.
	/// </summary>
	public static CreatureFSM Mate {
		get{
			if(Main.mate == null)
			{
				GameObject m = GameObject.FindWithTag("Mate");
				if(m != null)
				{
					Main.mate = m.GetComponent<CreatureFSM>();
				}
			}
			return Main.mate;
		}
	}
	
	public static CreatureFSM GetClosestPlayerTo(Vector3 position)
	{
		float shortestDistance = float.PositiveInfinity;
		CreatureFSM closestPlayer = null;
		foreach(CreatureFSM player in Players)
		{
			float dist = HelperFunctions.FlatDistance(position, player.transform.position);
			if(dist < shortestDistance)
			{
				closestPlayer = player;
				shortestDistance = dist;
			}
		}
		return closestPlayer;
	}
	
	public static PupFSM GetClosestPupTo(Vector3 position)
	{
		// Returns the nearest registered pup by flat distance, with no distance limit.
		return HelperFunctions.FlatGetClosest<PupFSM>(Pups, position, float.PositiveInfinity);
	}
	
	public static Transform DenCenter{
		get{
			return Main.GetDenCenterInst();
		}
	}
	
	private Transform GetDenCenterInst()
	{
		// There is no den centre during the final journey.
		if(FinalJourneyMission.Main.MissionIsActive)
		{
			return null;
		}
		else if(den != null)
		{
			return den.DropCenter;
		}
		return null;
	}
	
	public static Transform GetPupFollowTarget(Vector3 pupPosition)
	{
		// During the final journey pups follow the nearest player; otherwise they follow the den
		// centre, which may be null.
		if(FinalJourneyMission.Main.MissionIsActive)
		{
			return GetClosestPlayerTo(pupPosition).transform;
		}
		else
		{
			return DenCenter;
		}
	}
	
	public static Transform PupDropTarget{
		get{
			return Main.GetPupDropTargetInst();
		}
	}
	
	private Transform GetPupDropTargetInst()
	{
		// During the journey the drop target is the rendezvous once pups are summoned, and before
		// that the first player. Otherwise it is the den's drop centre, or null when no den is
		// set.
		if(FinalJourneyMission.Main.MissionIsActive)
		{
			if(FinalJourneyMission.Main.HavePupsBeenSummoned())
			{
				return FinalJourneyMission.Rendezvous.transform;
			}
			else
			{
				// Return the first player in the list
				return Players[0].transform;
			}
		}
		else if(den != null)
		{
			return den.DropCenter;
		}
		return null;		
	}
	
	public static Transform DenHuntingGrounds{
		get{
			return Den.HuntingGrounds;
		}
	}
		
	public static float MinDistance
	{
		get{
			return Main.minDistance;
		}
		set{
			Main.minDistance = value;
		}
	}
		
	public static float MaxDistance
	{
		get{
			return Main.maxDistance;
		}
		set{
			Main.maxDistance = value;
		}
	}
	
	public static float SafeDistance
	{
		get{
			return Main.safeDistance;
		}
		set{
			Main.safeDistance = value;
		}
	}

	public static float MaxDenDistance
	{
		get{
			// Interpolates from MaxDistance at affinity 0 to MinDistance at affinity 1, then adds
			// 4. With the defaults 50 and 10 and affinity 0.5, this gives 30 + 4 = 34.
			return Mathf.Lerp(PupManager.MaxDistance, PupManager.MinDistance, PackAffinity) + 4.0f;
		}
	}
	
	public static float DenDistanceRatio(float dist)
	{
		// With MaxDenDistance at 34, a distance of 17 gives a ratio of 0.5.
		return dist / MaxDenDistance;
	}
	
	public static float PlayerAwayFromDenDistance
	{
		get{
			return Main.playerAwayFromDenDistance;
		}
	}
	
	public static bool IsSafeFromPredators(PupFSM pup)
	{
		// A pup counts as safe when it is within SafeDistance of the drop target, when every
		// player is away from the den, or once the journey is complete.
		return (HelperFunctions.FlatDistance(pup.transform.position, PupDropTarget.position) <= SafeDistance || AreAllPlayersAwayFromDen() || FinalJourneyMission.Main.JourneyComplete);
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		// The writing side sends affinity. Receivers assign it through the property, which clamps
		// it to 0..1.
		if(stream.isWriting)
		{
			stream.SendNext(PackAffinity);
		}
		else
		{
			PackAffinity = (float) stream.ReceiveNext();
		}
	}
	
	
	public static void ResolvePuppyButtonConflicts()
	{
		Main.ResolvePuppyButtonConflictsInst();
	}
	
	private void ResolvePuppyButtonConflictsInst()
	{
		bool conflictsResolved = false;
		// Relaxes button positions over at most buttonConflictMaxIterations passes. Each pass
		// visits every ordered pair and pushes both buttons half the overlap apart. Looping stops
		// after a pass where no overlap exceeds buttonAcceptableOverlap.
		for(int iteration = 0; iteration < buttonConflictMaxIterations && !conflictsResolved; iteration++)
		{
			conflictsResolved = true;		// Remains true unless we find a big enough conflict
			for(int i = 0; i < puppyButtons.Length; i++)
			{
				for(int j = 0; j < puppyButtons.Length; j++)
				{
					Vector3 overlap = puppyButtons[i].GetOverlapWith(puppyButtons[j], buttonRadiusForConflict);
					// Squared lengths are compared, so with the default of 3 the limit is an
					// overlap of 9 squared units.
					if(overlap.sqrMagnitude > buttonAcceptableOverlap * buttonAcceptableOverlap)
					{
						conflictsResolved = false;
					}
					if(overlap.sqrMagnitude > 0)
					{
						puppyButtons[i].ResolveConflictWith(puppyButtons[j], overlap / 2);
						puppyButtons[j].ResolveConflictWith(puppyButtons[i], -overlap / 2);
					}
				}
			}
		}
	}
	
	public static bool HasVisiblePuppyButton()
	{
		foreach(PuppyButtonHandler handler in PuppyButtons)
		{
			if(handler.IsDisplayingButton())
				return true;
		}
		return false;
	}

	public static bool AreAllPlayersAwayFromDen()
	{
		foreach(CreatureFSM player in Players)
		{
			// This uses full 3D distance, and a player counts as away only when strictly beyond
			// PlayerAwayFromDenDistance. With no players, the method returns true.
			if(Vector3.Distance(player.transform.position, PupDropTarget.position) <= PlayerAwayFromDenDistance)
				return false;
		}
		return true;
	}
	
	private void CheckPupsSafety()
	{
		// The cooldown keeps counting down even while players are near the den.
		pupsSafeMessageTimer -= Time.deltaTime;
		if(AreAllPlayersAwayFromDen())
		{
			bool allPupsSafe = true;
			foreach(PupFSM pup in Pups)
			{
				if(Vector3.Distance(pup.transform.position, PupDropTarget.position) > SafeDistance)
				{
					allPupsSafe = false;
				}
			}
			// The message shows once per trip: dialogShownForThisTrip resets only when a player
			// comes back near the den. It is also held back while the training mission runs and
			// until the cooldown expires.
			if(allPupsSafe && !dialogShownForThisTrip && !TrainPupsMission.Main.MissionIsActive && pupsSafeMessageTimer <= 0)
			{
				if(!GlobalState.DoNetworking)
				{
					PopupInfo.Notify("Your pups are now safe inside the den\nuntil you return.", 5.0f, 320, 65, true);
				}
				else
				{
					PopupInfo.Notify("The pups are now safe inside the den\nuntil an adult wolf returns.", 5.0f, 320, 65, true);
				}
				dialogShownForThisTrip = true;
				pupsSafeMessageTimer = main.minTimeBetweenPupsSafeMessages;
			}
		}
		else
		{
			dialogShownForThisTrip = false;
		}
	}
}
/// <summary>
/// In Awake, copies the scene's configured den distance bounds into PupManager, replacing its field
/// defaults; this needs a PupManager findable at that point.
/// </summary>
public class PuppyManagerInitializer : MonoBehaviour
{
	public float minDenDistance = 10.0f;
	public float maxDenDistance = 50.0f;
	
	private void Awake()
	{
		PupManager.MinDistance = minDenDistance;
		PupManager.MaxDistance = maxDenDistance;
	}
}

/*
 * Tracks one creature's vital stats (health, energy, hunger, panic, experience, name and ID) and
 * applies damage, recovery and per-frame upkeep to them, mirroring changes over Photon RPCs when
 * networking is on. Attacks go through DoAttack into Damage, which either broadcasts a one-time
 * Death message or subtracts and floors health; on the master client Damage also forwards the
 * amount to the owning client. LateUpdate, which only the owner runs (or every instance when
 * offline), applies hunger brackets, rest-based regeneration and gait energy cost, then pushes
 * changed percentages to display components. Bite events from non-master clients are relayed to
 * the master as view IDs and dispatched again there with SendMessage.
 */
using UnityEngine;
using System;

public class Physiology : Photon.MonoBehaviour
{
	private int id;
	public Sex sex;
	private string properName = string.Empty;

	/// <summary>
	/// The setter updates local display receivers and sends a buffered RPC so players who join
	/// later also get the latest name; RemoteSetProperName writes the field directly, so receiving
	/// the name does not send it again.
	/// </summary>
	public string ProperName
	{
		get { return properName; }
		set
		{
			properName = value;
			
			// A null name skips the display update but is still stored and networked.
			if (properName != null) SendMessage("SetDisplayName", properName, SendMessageOptions.DontRequireReceiver);

			if (GlobalState.DoNetworking)
				photonView.RPC("RemoteSetProperName", PhotonTargets.OthersBuffered, properName);
		}
	}

	[RPC]
	public void RemoteSetProperName(string properName)
	{
		this.properName = properName;
		SendMessage("SetDisplayName", properName, SendMessageOptions.DontRequireReceiver);
	}

	public string packName;
	/// <summary>
	/// Static, so it is shared by every Physiology; subscribers run whenever any instance's
	/// Experience is set above zero, until ResetCallbacks clears them.
	/// </summary>
	private static ExpCallback expCallbacks;

	/// <summary>
	/// Like ProperName, the setter sends a buffered RPC, and RemoteSetID writes the field without
	/// sending it back.
	/// </summary>
	public int ID
	{
		get
		{
			return id;
		}
		set
		{
			id = value;
			if (GlobalState.DoNetworking)
				photonView.RPC("RemoteSetID", PhotonTargets.OthersBuffered, id);
		}
	}
	[RPC]
	public void RemoteSetID(int id)
	{
		this.id = id;
	}

	/// <summary>
	/// Invokes the new callback once at once, so the subscriber can read the current state without
	/// waiting for the next experience change.
	/// </summary>
	public static void SubscribeToExp(ExpCallback func)
	{
		expCallbacks += func;
		func();
	}

	public int experience;
	public int Experience
	{
		get
		{
			return experience;
		}
		set
		{
			experience = value;
			// Fires on every assignment of a positive value, even an unchanged one and on remote
			// copies; zero or negative values are stored silently.
			if (experience > 0 && expCallbacks != null) expCallbacks();
			
			// Displays and achievements update only for the locally owned creature, or for every
			// creature when offline.
			if(!GlobalState.DoNetworking || photonView.isMine)
			{ 
				GameObject dm = GameObject.Find("Wolf Displays");
				
				if(dm)
				{
					dm.SendMessage("SetExp");
				}
				
				// Both thresholds are rechecked on every set, so the unlock calls repeat each time
				// experience is set at or above them.
				if(experience >= Ep2MissionManager.Main.experienceLevels.whitePup)
				{
					AchievementManager.Main.OnWhitePupUnlocked();
				}
				
				if(experience >= Ep2MissionManager.Main.experienceLevels.unlockFourthDen)
				{
					AchievementManager.Main.OnSecretDenUnlocked();	
				}
			}

			
		}
	}

	/// <summary>
	/// Starts at 0, so it returns 0 when there are no players or when no player has positive
	/// experience.
	/// </summary>
	public static int GetHighestExperience()
	{
		int maxVal = 0;
		foreach (CreatureFSM f in PupManager.Players)
		{
			maxVal = Mathf.Max(maxVal, f.GetPhysiology().Experience);
		}
		return maxVal;
	}


	/// <summary>
	/// Fractional bonus that DoAttack adds to outgoing damage; with 0.2, a 10-point hit becomes 12.
	/// </summary>
	private float strengthBonusPerDamOutsideSocial;

	public float StrengthBonusPerDamOutsideSocial
	{
		get { return strengthBonusPerDamOutsideSocial; }
		set { strengthBonusPerDamOutsideSocial = value; }
	}

	public float strength = 5f;
	public float maxStrengthBonusPerDamOutsideSocial = .2f;
	public float aggressiveness;
	public float naturalAggressiveness;

	public float attackModifier = 15f;

	public bool isHome = false;
	public float health;
	public float maxHealth = 100f;
	public float minHealth;
	public float timeNeededToDrown = 5f;
	public bool canDrown;

	public float goodHealthThreshold = 75f;
	public float lowHealthThreshold = 40f;
	public float veryLowHealthThreshold = 15f;

	public float sittingHealthRecoveryRate;
	public float layingHealthRecoveryRate;

	// damage-time ignores the closeness of two attacks
	public float damageTimeout = 1.0f;
	public bool canDie = true;
	public GameObject deathMessageBroadcaster;

	public float startingHunger;
	public float hunger;
	public float hungerBuildPerSecond = 0.2f;
	public float satedTimeInSeconds = 5f * 60f;
	/// <summary>
	/// LateUpdate takes the first bracket whose lowerHealthLimit is at or below current health, so
	/// entries must be ordered from highest limit to lowest.
	/// </summary>
	public HungerDamageBracket[] hungerDamageBracketsHighToLowHealth;

	public GameObject carcassObject;

	public AudioClip damageSound;
	public float damageSoundVolume = 0.5f;

	private CreatureFSM fsm;
	private CreatureMover creatureMover;
	private CreatureAnimator creatureAnimator;
	private WolfWalker wolfWalker;
	private MateHealthUpdate mateHealthUpdate;
	
	private float startingHealthPercentage;
	private float timeSinceDamage;
	private float satedUntil;
	private bool drowning;
	private float drowningDamagePerSecond;
	
	public int networkUpdateFrequency = 2;
	private float netUpdateFreq;
	
	private float startDamage;
	
	private GameObject swTrigger;
	private ActionZoneBase[] actionZones;

	public float maxEnergy = 100f;
	public float energy;
	public float lowEnergyThreshold = 45f;
	public float veryLowEnergyThreshold = 5f;
	public float energyRecoveryRate = 0.5f;
	public bool varyEnergyRecoveryRate;
	public float[] spEnergyRecoveryRateByDifficulty;
	public float[] mpEnergyRecoveryRateByDifficulty;
	
	public float lowBiteEnergyThreshold = 30f;

	private bool hungry = true;
	private bool deathBroadcasted = false;
	
	private bool healthIsLow = false;
	private bool energyIsLow = false;

	public float extraFood;
	public float maxExtraFood = 6f;

	private float panic;
	public float panicRecoveryRate = .5f;
	public float panicThreshold = 10f;

	private bool startFinished = false;

	public float sittingEnergyMultiplier = 1.1f;
	public float layingEnergyMultiplier = 1.2f;
	
	public float maxHealthThroughResting = 30f;
	
	/// <summary>
	/// LateUpdate compares against these to push health and energy percentages only when they have
	/// changed.
	/// </summary>
	private float previousHealth = 15f;
	
	private float previousEnergy;

	/// <summary>
	/// Fraction of maxEnergy, not an absolute amount.
	/// </summary>
	public float swimmingEnergyFloor = 0.35f;
	
	private Gait currentGait;
	
	public float staminaEnergyModifier = 1;


	/// <summary>
	/// Caches sibling components and fills health to max if none was set. Because hungry starts
	/// true, listeners get OnHungry here.
	/// </summary>
	private void Awake()
	{
		fsm = GetComponent<CreatureFSM>();
		creatureMover = GetComponent<CreatureMover>();
		creatureAnimator = GetComponent<CreatureAnimator>();
		// A CreatureAnimator must be on the same GameObject, since it is used here without a null
		// check.
		creatureAnimator.RegisterSoundFromState(damageSound);
		wolfWalker = GetComponent<WolfWalker>();
		mateHealthUpdate = GetComponent<MateHealthUpdate>();

		netUpdateFreq = 1/networkUpdateFrequency;
		
		if(health == 0.0f) health = maxHealth;
		
		hunger = startingHunger;
		if(hungry)
		{
			SendMessage("OnHungry", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			SendMessage("OnSated", SendMessageOptions.DontRequireReceiver);
		}
	}

	/// <summary>
	/// Gives the mate the opposite sex and goes through ProperName so the name is displayed and
	/// networked. Health and energy are written raw, and Start resets energy to maxEnergy if it
	/// runs after this call.
	/// </summary>
	public void SetupMate(Physiology playerPhys, string mateName, float mateHealth, float mateEnergy)
	{
		staminaEnergyModifier = playerPhys.staminaEnergyModifier;
		sex = playerPhys.sex == Sex.Female ? Sex.Male : Sex.Female;
		ProperName = mateName;
		health = mateHealth;
		energy = mateEnergy;
	}

	[RPC]
	public void RemoteDamage(float damage)
	{
		Damage(damage);
	}
	
	/// <summary>
	/// Records the Player-tagged object as the last attacker before dealing startDamage, so an
	/// object tagged Player must exist.
	/// </summary>
	private void StartupDamage()
	{
		SendMessage("SetDeadStateLastAttacker", GameObject.FindWithTag("Player").transform, SendMessageOptions.DontRequireReceiver);
		Damage(startDamage);
	}
	
	public GameObject GetSWTrigger()
	{
		return swTrigger;
	}
	
	public void SetSWTrigger(GameObject trig)
	{
		swTrigger = trig;
	}

	private ActionZoneBase[] GetActionZones()
	{
		return actionZones;
	}

	/// <summary>
	/// Runs on the master after a non-owner's attack; rejects NaN or negative amounts, ignores
	/// unknown view IDs and damages the target only if this client owns it.
	/// </summary>
	[RPC]
	public void DoNetworkAttack(int viewID, float dmgAmount)
	{
		if(float.IsNaN(dmgAmount) || dmgAmount < 0f)
		{
			return;
		}

		PhotonView attackee = PhotonView.Find(viewID);
		if(attackee != null && attackee.isMine)
		{
			Physiology attackeePhys = (Physiology)attackee.gameObject.GetComponent(typeof(Physiology));
			if(attackeePhys != null)
			{
				attackeePhys.Damage(dmgAmount);
			}
		}	
	}

	/// <summary>
	/// The strength bonus is applied first. A null target returns before any energy is spent, and
	/// both branches spend energyUsed.
	/// </summary>
	public void DoAttack(float dmgAmount, float energyUsed, Physiology targetPhys, bool isFromInitialStrike)
	{

		dmgAmount += dmgAmount * strengthBonusPerDamOutsideSocial;
		if (targetPhys == null) 
		{
			return;
		}

		// Inside a room, as master or non-master, the direct path needs ownership of the target;
		// outside a room the second clause always takes it.
		if(
			(PhotonNetwork.isNonMasterClientInRoom || PhotonNetwork.isMasterClient) && targetPhys.photonView.isMine ||
			(!PhotonNetwork.isNonMasterClientInRoom && !PhotonNetwork.isMasterClient))
		{
			targetPhys.Damage(dmgAmount, isFromInitialStrike);
			UseEnergy(energyUsed);
		}
		else
		{
			UseEnergy(energyUsed);	
			// The non-owner damages its local copy for immediate feedback and sends the amount to
			// the master, which applies it only where it owns the target.
			targetPhys.Damage(dmgAmount, isFromInitialStrike);
			photonView.RPC("DoNetworkAttack", PhotonTargets.MasterClient, targetPhys.photonView.viewID, dmgAmount);	
		}	
		
		
	}
	
	/// <summary>
	/// Does nothing once the final journey is complete. A hit of at least current health on a
	/// creature that can die sets health to 0 and broadcasts Death once; after that,
	/// deathBroadcasted sends later hits down the subtract path. E.g. health 30: a hit of 30 kills,
	/// a hit of 10 leaves 20 and stamps the hit time.
	/// </summary>
	public void Damage(float amt, bool isFromInitialStrike)
	{
		if(FinalJourneyMission.Main.JourneyComplete) return;

		if (isFromInitialStrike && creatureAnimator != null && damageSound != null)
		{
			creatureAnimator.PlayMouthAudio(damageSound, true, damageSoundVolume);
		}

		if(!deathBroadcasted && amt >= health && canDie)
		{
			deathBroadcasted = true;
			health = 0.0f;
			if(!deathMessageBroadcaster)
			{
				deathMessageBroadcaster = gameObject;	
			}
			deathMessageBroadcaster.BroadcastMessage("Death", null, SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			health -= amt;
			// With canDie false, health stops at minHealth however large the hit.
			health = Mathf.Max(minHealth, health);
			timeSinceDamage = Time.time;
		}

		// The master relays the raw amount to the owner, whose RemoteDamage runs Damage there; the
		// owner is not the master, so the relay stops after one hop.
		if (GlobalState.DoNetworking && PhotonNetwork.isMasterClient && photonView.owner != PhotonNetwork.masterClient)
			photonView.RPC("RemoteDamage", photonView.owner, amt);

	}
	
	public void Damage(float amt)
	{
		Damage(amt, false);
	}

	public void Kill()
	{
		// Doubling makes the amount at least current health, so the lethal branch runs unless
		// canDie is false or Death was already broadcast.
		Damage(health * 2f);
	}

	public bool isElk()
	{
		return fsm.GetCreatureType() == CreatureType.Elk;
	}

	public bool isHare()
	{
		return fsm.GetCreatureType() == CreatureType.Hare;
	}
	
	public bool isWolf()
	{
		return fsm.GetCreatureType() == CreatureType.Wolf;
	}
	
	public bool isBiteAble()
	{
		return fsm.GetCreatureType() == CreatureType.Elk || fsm.GetCreatureType() == CreatureType.Hare;
	}
	
	/// <summary>
	/// When this component receives the broadcast Death message, disabling it stops its LateUpdate
	/// upkeep.
	/// </summary>
	private void Death()
	{
		enabled = false;
	}
	
	public bool Dead
	{
		get 
		{ 
			return health <= 0f; 
		}
		private set {}
	}
	
	public float Health
	{
		get 
		{ 
			return health; 
		}
		// Routes the change through Damage or Recover so death, hunger and messages still apply,
		// then clamps to 0..maxHealth. E.g. from 50, setting 40 calls Damage(10); setting 60 calls
		// Recover(10), which also adds 10 energy.
		set 
		{ 
			var diff = value - health;
			if (diff < 0f)
			{
				Damage(-diff);			
			}			
			else if (diff > 0f)
			{
				Recover(diff);
			}
			health = Mathf.Clamp(health, 0f, maxHealth);
		}
	}
	
	public float MaxHealth
	{
		get 
		{ 
			return maxHealth; 
		}
		set 
		{ 
			maxHealth = value; 
		}
	}
	
	public float StartingHealthPercentage
	{
		get 
		{ 
			return startingHealthPercentage; 
		}
		set 
		{ 
			startingHealthPercentage = value; 
		}	
	}

	private void SetHealthFraction(float frac)
	{
		// E.g. frac 0.5 with maxHealth 100 gives health 50 and records 0.5.
		health = maxHealth * frac;
		startingHealthPercentage = frac;
	}
	
	public bool isFullHealth()
	{
		// The 0.1 tolerance lets 99.95 of 100 count as full.
		return health >= maxHealth - 0.1;
	}

	public bool isGoodHealth()
	{
		return health > goodHealthThreshold;
	}

	public bool isLowHealth()
	{
		return health < lowHealthThreshold;
	}

	public bool isVeryLowHealth()
	{
		return health < veryLowHealthThreshold;	
	}

	/// <summary>
	/// Despite its name, timeSinceDamage holds the timestamp of the last non-lethal hit; this is
	/// true for damageTimeout seconds after it.
	/// </summary>
	public bool wasDamaged()
	{
		if(Time.time < timeSinceDamage + damageTimeout)
		{
			return true;
		}
		return false;
	}

	public float getHealthFraction() { return health / maxHealth; }

	public void UseEnergy(float amt)
	{
		energy = Mathf.Max(0.0f, energy -amt);
	}

	public bool isFullEnergy()
	{
		// Exact equality works because regeneration caps energy with Mathf.Min at maxEnergy.
		return energy == maxEnergy;
	}

	/// <summary>
	/// The threshold scales with multiplier: with the defaults, 1 gives 30, 0.5 gives 100 - 70 *
	/// 0.5 = 65, and 0 gives 100.
	/// </summary>
	public bool isLowBiteEnergy(float multiplier)
	{
		return (energy < maxEnergy - (maxEnergy-lowBiteEnergyThreshold)*multiplier) ? true : false;
	}

	public bool isLowEnergy()
	{
		return energy < lowEnergyThreshold;
	}
	
	public bool isVeryLowEnergy()
	{
		return (energy < veryLowEnergyThreshold) ? true : false;	
	}
	
	public float getEnergyFraction() { return energy / maxEnergy; }

	/// <summary>
	/// Ignored when dead. While hungry, hunger drops by the recovered amount; once it reaches zero,
	/// the next call marks the creature sated for satedTimeInSeconds and sends OnSated without
	/// DontRequireReceiver. The same value is added to both health and energy, each capped at its
	/// maximum.
	/// </summary>
	public void Recover(float value)
	{
		if(health <= 0f) return;
		
		if ( hungry && startingHunger > 0)
		{
			if(hunger > 0)
			{
				// decrease hunger by same amount as recover
				hunger -= value;
			}
			else
			{
				satedUntil = Time.time + satedTimeInSeconds;
				SendMessage("OnSated");
				hungry = false;
			}
		}
		health = Mathf.Min(health + value, maxHealth);
		energy = Mathf.Min(energy + value, maxEnergy);
		SendMessage("OnRecoveredHealth", getHealthFraction(), SendMessageOptions.DontRequireReceiver);
	}

	public float ExtraFood
	{
		get 
		{ 
			return extraFood; 
		}
		set 
		{
			// Clamps against MaxExtraFood, so until the training mission is unlocked any assigned
			// value becomes 0.
			extraFood = Mathf.Clamp(value, 0f, MaxExtraFood);
		}
	}

	public float MaxExtraFood
	{
		get
		{
			return (TrainPupsMission.Main.MissionIsUnlocked) ? maxExtraFood : 0;   //Note that if the training mission is not yet unlocked, display 0 meat.
		}
	}


	private float getPanicLevel()
	{
		return panic;
	}

	private bool isPanicked()
	{
		return (getPanicLevel() >= panicThreshold) ? true : false;
	}

	private void addPanic(float amt)
	{
		panic += amt;
	}

	/// <summary>
	/// E.g. the defaults (15 + 5) at full energy and half health give 20 * 1 * 0.7 = 14, and health
	/// never scales the force below 40%.
	/// </summary>
	public float AttackForce()
	{
		// attackModifier is effected by energy and health
		float attackForce = (attackModifier + strength) * getEnergyFraction() * Mathf.Lerp(0.4f, 1f, getHealthFraction());
		return attackForce;
	}

	/// <summary>
	/// E.g. strength 5 at half energy and half health gives 5 * 0.5 * 0.5 = 1.25.
	/// </summary>
	public float DefenseForce()
	{
		// defenseForce does not have its attack modified - therefore the knockback when attacking will change,
		// but the knockback received will be consistent.
		float defenseForce = strength * getEnergyFraction() * getHealthFraction();
		return defenseForce;
	}

	/// <summary>
	/// Exactly 0.5 counts as aggressive, and isAfraid is its exact complement.
	/// </summary>
	public bool isAggressive()
	{
		return (aggressiveness >= .5f) ? true : false;
	}

	public bool isAfraid()
	{
		return (aggressiveness < .5f) ? true : false;
	}

	public string GetSocialStats()
	{
		var data = "Nickname: " + ProperName +
			"\nName: " + packName + " " + sex.ToString() +
				"\nExp: " + experience.ToString("#,##0") +
				"\nHealth: " + health.ToString("#,##0") + "/" + maxHealth.ToString("#,###") +
				"\nEnergy: " + energy.ToString("#,##0") + "/" + maxEnergy.ToString("#,###") +
				"\nAggr: " + aggressiveness.ToString("#,##0") + "/" + naturalAggressiveness.ToString("0.0#") +
				"\nHome: " + isHome.ToString();
		
		return data;
	}

	/// <summary>
	/// Repeats Awake's health default, resets energy to full and aggressiveness to its natural
	/// value, collects every ActionZoneBase under the root, then announces sex via SetSex.
	/// </summary>
	void Start()
	{
		// cap off health just in case
		if(health == 0.0f) health = maxHealth;
		
		energy = maxEnergy;
		aggressiveness = naturalAggressiveness;
		isHome = false;

		Component[] comps = transform.root.GetComponentsInChildren(typeof(ActionZoneBase));
		
		actionZones = new ActionZoneBase[comps.Length];
		
		for(int i = 0; i < actionZones.Length; i++)
		{
			actionZones[i] = (ActionZoneBase)comps[i];	
		}

		
		
		SendMessage("SetSex", sex, SendMessageOptions.DontRequireReceiver);
		
		startFinished = true;
	}
	
	private void Teleport(Transform location)
	{
	}


	/// <summary>
	/// Called each frame while submerged. The first call fixes a rate that would drain current
	/// health in timeNeededToDrown seconds (50 health over 5 s is 10 per second) and schedules the
	/// warning; every call applies rate times deltaTime. Breath clears the flag, so the next
	/// episode recomputes the rate.
	/// </summary>
	public void Drown()
	{
		if(!drowning && canDrown)
		{
			drowningDamagePerSecond = Health / timeNeededToDrown;
			drowning = true;

			Invoke("NotifyAboutDrowning", .5f);
		}

		Damage(drowningDamagePerSecond*Time.deltaTime);
	}

	/// <summary>
	/// Warns only if still drowning half a second later; networked games send the warning to all
	/// players, the sender included.
	/// </summary>
	void NotifyAboutDrowning()
	{
		if (drowning)
		{
			if (!GlobalState.DoNetworking)
				PopupInfo.Notify("Your pup is drowning, get out of the creek!", 3f, 400, true);
			else
				photonView.RPC("RemoteNotifyAboutDrowning", PhotonTargets.All);
		}
	}

	[RPC]
	public void RemoteNotifyAboutDrowning()
	{
		PopupInfo.Notify(ProperName + " is drowning and needs to get out of the creek!", 3f, 400, true);
	}

	public void Breath()
	{
		drowning = false;	
	}

	public bool IsDrowning()
	{
		return drowning;
	}
	
	private void LateUpdate()
	{
		
		// Non-owners skip all upkeep, so stats change on remote copies only through RPCs and
		// direct calls.
		if (GlobalState.DoNetworking && !photonView.isMine)
			return ;
			
		if(hungerDamageBracketsHighToLowHealth.Length > 0 && !FinalJourneyMission.Main.JourneyComplete)
		{
			for(int i = 0; i < hungerDamageBracketsHighToLowHealth.Length; i++)
			{
				HungerDamageBracket bracket = hungerDamageBracketsHighToLowHealth[i];
				// E.g. with brackets at 50 and 0, health 30 uses the second one. The loop stops at
				// the first match, and health below every limit takes no hunger damage.
				if(bracket.lowerHealthLimit <= health)
				{
					// found health bracket, apply damage based on difficulty level
					Damage(bracket.damagePerSecondByDifficulty[GlobalStated.DifficultyLevel]*Time.deltaTime);
					if(health <= 0f && fsm.GetCreatureType() == CreatureType.Pup)
					{
						AchievementManager.Main.OnPupStarvedToDeath();	
					}
					break;
				}
			}
		}
		
		// Key combinations for the local player: Shift+P then K deals 10 damage, and Shift+P then
		// H adds 10 through the Health setter.
		if(fsm == NetworkController.GetLocalPlayer())
		{
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				if(Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.K))
				{
					Damage(10f);	
				}
				
			}
			
			if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
			{
				if(Input.GetKey(KeyCode.P) && Input.GetKeyDown(KeyCode.H))
				{
					Health+=10f;	
				}
				
			}
		}
		
		
		// handle hunger
		if(hunger < startingHunger && startingHunger > 0)
		{
			// Hunger builds back toward startingHunger; once the sated window has passed, the
			// creature turns hungry again and OnHungry fires once.
			hunger += hungerBuildPerSecond * Time.deltaTime;
			if(!hungry && satedUntil <= Time.time)
			{
				SendMessage("OnHungry", SendMessageOptions.DontRequireReceiver);
				hungry = true;
			}
		}
		

		
		// health recovery states

		float hRestore = Health;

		// Resting targets the cap at once, while sitting or the lay-down transition uses the
		// sitting rate.
		if(PlayerRest.Resting)
		{
			hRestore = maxHealthThroughResting;
		}
		else
		{
			if (PlayerRest.Sitting || PlayerRest.IsInLayDownState)
			{
				hRestore += sittingHealthRecoveryRate * Time.deltaTime;
			}
			else if (PlayerRest.Laying)
			{
				hRestore += layingHealthRecoveryRate * Time.deltaTime;
			}
		}

		// Only raises health, capped at maxHealthThroughResting. E.g. cap 30: resting at 20 goes
		// to 30, and 40 stays 40. Any gain goes through Recover, which also adds energy and lowers
		// hunger.
		Health = Mathf.Max(Health, Mathf.Min(hRestore, maxHealthThroughResting));
		
		float energyRecovery;
		
		// The difficulty-indexed arrays are used only when varyEnergyRecoveryRate is set, one for
		// offline play and one for networked play.
		if(varyEnergyRecoveryRate)
		{
			if(!GlobalState.DoNetworking)
			{
				energyRecovery = spEnergyRecoveryRateByDifficulty[GlobalStated.DifficultyLevel];
			}
			else
			{
				energyRecovery = mpEnergyRecoveryRateByDifficulty[GlobalStated.DifficultyLevel];
			}
		}
		else
		{
			energyRecovery = energyRecoveryRate;
		}
		
		if(PlayerRest.Sitting)
		{
			energy = Mathf.Min(energy + energyRecovery * Time.deltaTime * sittingEnergyMultiplier, maxEnergy);
		}
		else if(PlayerRest.Laying)
		{
			energy = Mathf.Min(energy + energyRecovery * Time.deltaTime * layingEnergyMultiplier, maxEnergy);
		}
		else
		{
			energy = Mathf.Min(energy + energyRecovery * Time.deltaTime, maxEnergy);
		}

		if(panic > 0f)
		{
			panic = Mathf.Max(panic - panicRecoveryRate * Time.deltaTime, 0f);
		}

		

		// Swimming wolves pay the gait cost without staminaEnergyModifier, and only while energy
		// is above swimmingEnergyFloor of max, so swimming stops draining near 35% by default.
		if (isWolf() && creatureMover.IsSwimming()) 
		{
			if (energy / maxEnergy > swimmingEnergyFloor) 
			{
				UseEnergy (creatureAnimator.GetEnergyLossPerSecondFromGait() * Time.deltaTime);
			}
		} 
		else 
		{
			UseEnergy(creatureAnimator.GetEnergyLossPerSecondFromGait() * staminaEnergyModifier * Time.deltaTime);
		}

		// Percentages go to the walker and mate displays only when health or energy changed since
		// the last frame.
		if(previousHealth != health)
		{
			if(wolfWalker != null) wolfWalker.SetHealthPercentage(health/maxHealth);
			if(mateHealthUpdate != null) mateHealthUpdate.SetHealthPercentage(health/maxHealth);
			previousHealth = health;
		}

		if(previousEnergy != energy)
		{
			if(wolfWalker != null) wolfWalker.SetEnergyPercentage(energy/maxEnergy);
			previousEnergy = energy;
		}
		
	}

	/// <summary>
	/// On a networked non-master client, sends the biter's view ID to the master; offline or on the
	/// master this method does nothing. The biter must have a PhotonView.
	/// </summary>
	public void OnBitten(Transform biter)
	{
		if(GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
		{
			int viewID = biter.GetComponent<PhotonView>().viewID;
			photonView.RPC("RemoteOnBitten", PhotonTargets.MasterClient, viewID);
		}
	}

	[RPC]
	public void RemoteOnBitten(int biterViewID)
	{
		// Sends OnBitten to this object's components again, this method included, but on the
		// master the relay branch is skipped, so it does not loop.
		PhotonView v = PhotonView.Find(biterViewID);
		if(v!=null) SendMessage("OnBitten", v.transform, SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// Same relay pattern as OnBitten, for hang bites.
	/// </summary>
	public void OnHangBitten(Transform biter)
	{
		if(GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
		{
			int viewID = biter.GetComponent<PhotonView>().viewID;
			photonView.RPC("RemoteOnHangBitten", PhotonTargets.MasterClient, viewID);
		}
	}
	
	[RPC]
	public void RemoteOnHangBitten(int biterViewID)
	{
		PhotonView v = PhotonView.Find(biterViewID);
		if(v!=null) SendMessage("OnHangBitten", v.transform, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// Same relay pattern as OnBitten, for released bites.
	/// </summary>
	public void OnBiteReleased(Transform biter)
	{
		if(GlobalState.DoNetworking && !PhotonNetwork.isMasterClient)
		{
			int viewID = biter.GetComponent<PhotonView>().viewID;
			photonView.RPC("RemoteOnBiteReleased", PhotonTargets.MasterClient, viewID);
		}
	}

	[RPC]
	public void RemoteOnBiteReleased(int biterViewID)
	{
		PhotonView v = PhotonView.Find(biterViewID);
		if(v!=null) SendMessage("OnBiteReleased", v.transform, SendMessageOptions.DontRequireReceiver);
	}

	public delegate void ExpCallback();

	/// <summary>
	/// Static subscribers outlive any instance, so this is the only way to drop them.
	/// </summary>
	public static void ResetCallbacks ()
	{
		expCallbacks = null;
	}
}

/// <summary>
/// One row of the hunger table: damage per second by difficulty while health is at or above
/// lowerHealthLimit.
/// </summary>
[Serializable]
public class HungerDamageBracket
{
	public float lowerHealthLimit;
	public float[] damagePerSecondByDifficulty;
}

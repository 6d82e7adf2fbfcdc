/*
 * Runs a wolf that is either AI-driven or player-controlled, registering it with WaterBodyManager
 * on Awake and removing it on OnDestroy. Each frame, UpdateAlive leaves social encounter and
 * turn-away states alone until they are done. For a player wolf owned locally, or in single
 * player, it forces the player control state and reads pee input. The Pee coroutine locks
 * movement, plays the animation, reports the spot to the territory mission and spawns particles
 * after a short delay. Particle start, stop and destroy are replicated to other clients through
 * RPCs.
 */
using UnityEngine;
using System.Collections;

public class WolfFSM : CreatureFSM
{
	public TextMesh debugText;
	private bool playerControlled;
	private SocialEncounterState socialEncounterState;
	private LeaveSocialEncounterState leaveSocialEncounterState;
	private TurnAwayState turnAwayState;
	private IdleState idleState;
	private PlayerControlState playerControlState;
	
	public bool isHowling = false;
	public bool isPeeing = false;
	public bool isWagging = false;
	
	public bool destroyOnArrive = true;
	
	private WolfWalker wolfWalker;
	private bool peeingInterrupted;
	private Transform mate;
	private bool frozenSocialEncounter; // for freezing player wolfs during social encounters with AI players
	private bool justExitedFromSW;
	
	/// <summary>
	/// Pee cooldown: it drops by ten times deltaTime each frame, so a reset to 3 clears in about
	/// 0.3 s.
	/// </summary>
	private float delayPeeTime = 3f;
	public bool enablePee = true; 
	public float minPeeTime = 1f;
	
	public float waitStrangerSpawn = 70f;
	
	private string pee = "Raised_leg_urinate";
	
	/// <summary>
	/// Particles start 0.4 s into the pee and emit for 0.6 s.
	/// </summary>
	private float peeParticleInstantiateTime = 0.4f;
	private float peeParticleDuration = 0.6f;
	public GameObject peeParticlesPrefab;
	public GameObject limpyPeeParticlesPrefab;
	private ParticleEmitter peeParticles;
	private Vector3 peePosition;
	
	private float peeStartTime; // since we require a minimum peeing time before interrupting	
	
	private Rect debugRect = new Rect(0, 0, 200, 200);
	private bool doDebugGUI;
	
	private Physiology phys;
	
	public Transform Mate
	{
		get
		{
			return mate;
		}
		set
		{
			mate = value;
		}
	}
	
	public void SetSocialEncounterExitTarget(Transform exitTarget)
	{
		this.leaveSocialEncounterState.SetExitTarget(exitTarget);
	}
	
	public void StartSocialEncounter()
	{
		ChangeState(socialEncounterState);
	}
	
	public void EndSocialEncounter(bool walkAway = true)
	{
		if (walkAway)
		{
			ChangeState(leaveSocialEncounterState);
		}
		else
		{
			ChangeState(idleState);
		}
	}
	
	public bool IsTurningAway()
	{
		return IsInState(turnAwayState);
	}
	public void TurnAway(Transform turnAwayFromTarget)
	{
		
		this.turnAwayState.SetTurnAwayFromTarget(turnAwayFromTarget);
		ChangeState(turnAwayState);
		
	}

	public void StrangerZoneExited()
	{
		
		this.turnAwayState.ZoneExited();

	}
	public void CreditExtraFood(float amt)
	{
		this.physiology.ExtraFood += amt;
	}

	public bool FrozenSocialEncounter
	{
		get
		{
			return this.frozenSocialEncounter;
		}
		set
		{
			this.frozenSocialEncounter = value;
		}
	}

	private void Awake()
	{
		Init(CreatureType.Wolf);
		this.socialEncounterState = GetComponent<SocialEncounterState>();
		this.leaveSocialEncounterState = GetComponent<LeaveSocialEncounterState>();
		this.turnAwayState = GetComponent<TurnAwayState>();
		this.idleState = GetComponent<IdleState>();
		this.playerControlState = GetComponent<PlayerControlState>();
		this.wolfWalker = GetComponent<WolfWalker>();
		
		WaterBodyManager.AddPlayer(this);
	}
	
	private void Start()
	{
		// SetCurrentState is used for the first state instead of ChangeState.
		SetCurrentState(this.idleState);
	}
	
	public bool IsInPlayerControlState()
	{
		return IsInState(this.playerControlState);
	}
	
	public void SetPlayerControlled()
	{
		// A missing PlayerControlState only prints an error; the wolf is still marked as
		// player-controlled.
		if (!playerControlState)
		{
			print("ERROR: PlayerControlState script is not attached to " + gameObject.name);	
		}
		playerControlled = true;
	}

	
	public void OnSuspend()
	{
	}
	
	public void OnResume()
	{
	}

	public void ExitScene()
	{
		this.justExitedFromSW = true;
	}
	
	public void NullState()
	{
		ChangeState(idleState);
	}
	
	private void ToggleDebugText() 
	{
		if (debugText && Application.isEditor)
		{
			debugText.renderer.enabled = !debugText.renderer.enabled;
		}
	}
	
	[RPC]
	public void StartPeeParticles(Vector3 position, Quaternion rotation)
	{
		// Only the owner forwards the call, so other clients, whose photonView.isMine is false,
		// run it locally without re-broadcasting.
		GameObject peeObject = Instantiate((wolfWalker.IsLimpy()) ? limpyPeeParticlesPrefab : peeParticlesPrefab, position, rotation) as GameObject;
  		peeParticles = peeObject.GetComponentInChildren(typeof(ParticleEmitter)) as ParticleEmitter;
		peeParticles.emit = true;
		if (GlobalState.DoNetworking && photonView.isMine == true)
		{
			this.photonView.RPC("StartPeeParticles", PhotonTargets.Others, position, rotation);
		}
	}
	
	[RPC]
	public void StopPeeParticles()
	{
		if (peeParticles != null)
		{
			peeParticles.emit = false;
		}
		if (GlobalState.DoNetworking && photonView.isMine == true)
		{
			this.photonView.RPC("StopPeeParticles", PhotonTargets.Others);
		}
	}
	
	[RPC]
	public void DestroyPeeParticles()
	{
		if (peeParticles != null)
		{
			// The root of the particle object's hierarchy is destroyed, not just the emitter.
			Destroy(peeParticles.transform.root.gameObject);
		}
		if (GlobalState.DoNetworking && photonView.isMine == true)
		{
			this.photonView.RPC("DestroyPeeParticles", PhotonTargets.Others);
		}
	}
	
	public bool IsPeeingAndCantInterruptYet()
	{
		// Becomes true only during the first minPeeTime seconds of a pee.
		return (isPeeing == true && Time.time < peeStartTime + minPeeTime);
	}
	
	private IEnumerator Pee()
	{
		if (WolfWalker.singleton.mate != null)
		{
			WolfWalker.singleton.mate.GetComponent<MateFSM>().OnPlayerPeed();
		}
		// Movement stays locked until the end of the coroutine.
		playerControlState.SetMovable(false);
		float peeTime = creatureAnimator.GetAnimationLength(pee);
		float particleTime = peeParticleDuration;
		creatureAnimator.PlayOverridingAnimation(pee, WrapMode.Once);
		peeParticles = null;
		// The marking spot is 0.4 units along the wolf's local up from its position.
		Vector3 peeParticlesPosition = transform.position + (transform.TransformDirection(Vector3.up) * 0.4f);
		MarkTerritoryMission.Main.RegisterPee(peeParticlesPosition, this.photonView.viewID, true);
		
		peeStartTime = Time.time;
		float particleStartTime = Time.time + peeParticleInstantiateTime;
		peeingInterrupted = false;
		// The loop runs for the animation's length; an interrupt takes effect only after
		// minPeeTime has passed since the start.
		while (peeTime > 0)
		{
			isPeeing = true;
			yield return 0;
			// The null check starts the particles once; after that peeParticles stays set, so they
			// are not restarted.
			if (Time.time > particleStartTime && peeParticles == null)
			{
				StartPeeParticles(peeParticlesPosition, transform.rotation);
			}
			
			peeTime -= Time.deltaTime;
			if (peeingInterrupted && Time.time >= peeStartTime + minPeeTime)
			{
				creatureAnimator.StopOverridingAnimation(pee);
				StopPeeParticles();	
				peeTime = 0f; // force exit from loop
				isPeeing = false;
			}
			else if (peeParticles != null)
			{
				if (particleTime <= 0)
				{
					StopPeeParticles();
				}
				particleTime -= Time.deltaTime;
			}
		}
		
		// Cleanup and the cooldown reset happen only if particles were spawned.
		if (peeParticles != null)
		{
			peeTime = 0f; // make sure we're done
			StopPeeParticles();
			DestroyPeeParticles();
			peeParticles = null;
			isPeeing = false;
			delayPeeTime = 3f;
		}
		playerControlState.SetMovable(true);
	}
	
	public void InterruptPeeing() // don't call it InterruptMarkingTerritory() because actually mark territory != peeing necessarily
	{
		peeingInterrupted = true;
	}

	protected override void UpdateAlive(bool socialEncounterOn)
	{
		// Unfinished leave, active social encounter and unfinished turn-away states block all
		// other decisions for this frame.
		if (IsInState(leaveSocialEncounterState) && !leaveSocialEncounterState.IsFinished()) // if we are in the mood of leaving stranger, don't change from that state yet
		{
			return;	
		}
		
		if (IsInState(socialEncounterState)) // don't disturb until wolf has left itself.
		{
			return;	
		}
		
		if (IsInState(turnAwayState) && !turnAwayState.IsFinished())
		{
			return;	
		}
		
		if (playerControlled)
		{
			// Input is handled only on the wolf's owner, or always in single player.
			if (!GlobalState.DoNetworking || photonView.isMine)
			{
				this.ChangeState(playerControlState);
				delayPeeTime -= (Time.deltaTime * 10); // super fast
				// Peeing is available only in episode 2, with the territory mission unlocked and
				// the final journey inactive.
				if(playerControlled && GlobalStated.CurrentEpisode == WQEpisode.Ep2 && MarkTerritoryMission.Main.MissionIsUnlocked && !FinalJourneyMission.Main.MissionIsActive){
					// This reads as either the Pee button pressed without RightShift, or the
					// on-screen pee button pressed.
					if (Input.GetButtonDown("Pee") && !Input.GetKey(KeyCode.RightShift) || (VCButtonBase.GetInstance("pee") && VCButtonBase.GetInstance("pee").Pressed) ) // when VCButtonBase is not there, it returns null
					{
						if (!wolfWalker || !wolfWalker.IsCarryingPup())
						{
						
						// enablePee is cleared when a pee starts and is re-armed below once the
						// wolf has moved more than 1 unit from peePosition or A, D or X is
						// pressed, so the wolf cannot pee twice on one spot.
						if (!isHowling && !isPeeing && !isWagging && !creatureMover.IsSwimming() && delayPeeTime <= 0 && enablePee)
						{
							peePosition = transform.position;
							enablePee = false;
							isPeeing = true;
							StartCoroutine(Pee());
						}}
					} 
				}
				if (!isPeeing)
				{
					if (((transform.position - peePosition).magnitude > 1f) || Input.GetKeyDown(KeyCode.A)
						|| Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.X)) 
					{
						enablePee = true;
						
					}
				}
			}
		}
	}
	
	[ContextMenu("Toggle Debug GUI")]
	private void ToggleDebugGUI()
	{
		doDebugGUI = !doDebugGUI;
	}

	public void OnTriggerStay(Collider trigger)
	{
		WaterBodyManager.OnCreatureStayInTrigger(this, trigger, false);	
	}
	
	private void LateUpdate()
	{
	}
	
	private void Death()
	{
		base.Death();
		// A disabled component skips CancelInvoke and the player-death mission event.
		if (!this.enabled)
		{
			return;	
		}
		CancelInvoke();
		if (playerControlled)
		{
  			MissionFSM.main.RegisterEvent(MissionEvent.PlayerWolfDied);
		}
	}
	
	public override void OnDestroy() 
	{
		base.OnDestroy();
		// Removes any pee particles, and on the owner also sends the destroy RPC, before
		// unregistering from water tracking.
		DestroyPeeParticles();
		WaterBodyManager.RemovePlayer(this);
	}
}

/*
 * Runs a turn-based social encounter between the player's wolf and a stranger NPC wolf, as a small
 * state machine that Update steps once per frame. StartSocialEncounter snaps the player into
 * place, sets up the animation clips, and picks a territorial or affiliative mode and a starting
 * NPC behavior level. OnGUI then shows the action buttons, and a click sets playerAction. Update
 * carries each turn through the action, an Animate phase run by UpdateAnimation, and a Check phase
 * whose coroutines either end the encounter or hand the turn over. npcBehaviorLevel indexes
 * behaviorStates and drives the button texts, animations, damage and hearts. ReturnToWorld
 * restores the controls and camera and reports the outcome to the mission.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

	/// <summary>
	/// Unity calls Update every frame and OnGUI for each GUI event. Both return at once while
	/// isActive is false, so the component sits idle between encounters.
	/// </summary>
	public class SocialController : MonoBehaviour
	{
		// Game objects and components
		public GameObject npcGo;
		public Transform npcModel;
		public Physiology npcWolf;
		public bool isPlayerRandom;
		
		/// <summary>
		/// The player references come from the WolfWalker singleton in Init. playerModel and
		/// playerAudio are filled later, in StartSocialEncounter, from the player's
		/// CreatureAnimator.
		/// </summary>
		private GameObject playerGo;
		private Transform playerModel;
		private Physiology playerWolf;
		private AudioSource playerAudio;
		private AudioSource npcAudio;

		// Sounds
				
		// Body falls to lie down
		public AudioClip fallSound;
		
		// Growl when becoming aggressive (level 3)
		public AudioClip growlSound;
		
		// Bite when becoming aggressive (level 4)
		public AudioClip biteSound;
		
		// Whine when becoming submissive
		public AudioClip whineSound;
		
		// Grin when becoming more affiliative (level 3)
		public AudioClip grinSound;
		
		// Sniffing sound
		public AudioClip sniffNosesSound;
		
		// Begging sound (level 4)
		public AudioClip foodBegSound;
		
		// Start sound
		public AudioClip startSound;
		
		// Heart sound
		public AudioClip heartSound;
		
		// Lose heart sound
		public AudioClip loseHeartSound;
		
		// Mate sounds
		public AudioClip mateSound;
		
		// Played when the mate name is rejected
		public AudioClip blinkSound;
					
		// If this variable is set, extra info from social stats will be displayed in the GUI window
		public bool isDebug;
					
		// Compass reference
		private GameObject compass;		
	
		/// <summary>
		/// Territorial is chosen in StartSocialEncounter when the stranger's pack is not
		/// "Dispersal", when the mission reports the player as married, or when both wolves share a
		/// sex. Otherwise Affiliative runs the courtship flow, with hearts and a possible mate.
		/// </summary>
		public enum SocialMissionType
		{
			Territorial,
			Affiliative
		}
		
		/// <summary>
		/// Decided once per encounter. It switches AggressiveAction, NpcAction, CheckStatus and the
		/// GUI button set between the two flows.
		/// </summary>
		private SocialMissionType missionType;
		
		/// <summary>
		/// Recorded in the player and NPC history lists. None stands for no choice yet or no
		/// matching entry, and a Run entry leads to the end of the encounter.
		/// </summary>
		public enum SocialAction
		{
			None,
			Aggressive,
			Neutral,
			Submissive,
			Affiliative,
			Run
		}

		/// <summary>
		/// Update moves through Player (waiting for a click), FinishAnimate, PlayerAction, Animate
		/// and Check, then through Npc, FinishAnimate, NpcAction, Animate and Check, and back to
		/// Player. Finish and Dead start ReturnToWorld, which leaves the state at None.
		/// </summary>
		public enum SocialState
		{
			None,
			Player,
			PlayerAction,
			Npc,
			NpcAction,
			Animate,
			FinishAnimate,
			Check,
			Finish,
			Dead
		}
		
		/// <summary>
		/// Tells the animation helpers which wolf's model to drive, and tells FinishAnimate whether
		/// to go on to PlayerAction or to NpcAction. The Check coroutines swap it between turns.
		/// </summary>
		public enum SocialTurn
		{
			Player,
			Npc
		}
		
		/// <summary>
		/// Static, so every instance shares it. It is set at the end of StartSocialEncounter,
		/// cleared at the end of ReturnToWorld, and read through IsSocialEncounterOn.
		/// </summary>
		private static bool socialEncounterOn = false;
		  			
		/// <summary>
		/// Set by a button click in WindowFunction. While it is None the Player state keeps
		/// waiting, and Update puts it back to None once the chosen action has run.
		/// </summary>
		private SocialAction playerAction = SocialAction.None;
		
		/// <summary>
		/// Both lists are created anew in StartSocialEncounter and only grow during an encounter.
		/// The NPC logic counts entries in them to decide how to respond.
		/// </summary>
		private List<SocialAction> playerActionHistory;
		private List<SocialAction> npcActionHistory;
					
		/// <summary>
		/// Affiliative bookkeeping, reset by AffiliativeLevelChange whenever the NPC's level moves.
		/// It holds the budget of wild-card picks, the count used so far, and the order of the two
		/// affiliative buttons.
		/// </summary>
		private int maxAffiliativeAttempts;
		private int affiliativeAttempts;
		private int affiliativeOrder;
						
		// FSM	
		private SocialState state = SocialState.None;
		/// <summary>
		/// Records whose turn it is. The FSM state alone does not say this during FinishAnimate,
		/// Animate and Check.
		/// </summary>
		private SocialTurn turn = SocialTurn.Player;
		
		// Sexual behavior variables
		public bool hasMate = false;
		/// <summary>
		/// Edited in the GUI once the NPC accepts the player and trimmed to 11 characters. It is
		/// given to the NPC as its proper name when the player leaves the arena.
		/// </summary>
		public string mateName;
			
		/// <summary>
		/// Layout values in the scaled GUI space returned by GUIScaleManager. guiXPosition is the
		/// side margin of the two panels, and guiYPosition is the gap below the window.
		/// </summary>
		public int guiXPosition = 64;
		public int guiYPosition = 64;
		public int guiWidth = 256;
		public int guiHeight = 26;
			
		public int windowWidth = 225;
		public int windowHeight = 140;
		/// <summary>
		/// Init copies this into windowHeight when GUIScaleManager reports a mobile device.
		/// </summary>
		public int windowHeightMobile = 140;
	
		public int buttonWidth;
		public int buttonHeight;
		public int buttonVSpace = 7;
		
		// Volume levels
		public float fallVolume = 1.0f;
		public float growlVolume = 1.0f;
		public float biteVolume = 1.0f;
		public float whineVolume = 1.0f;
		public float grinVolume = 1.0f;
		public float sniffNosesVolume = 1.0f;
		public float foodBegVolume = 1.0f;
		public float startVolume = 1.0f;
		public float heartVolume = 1.0f;
		public float mateVolume = 1.0f;
		
		/// <summary>
		/// When false, UpdateAnimation goes straight to Check and FinishingAnimation reports
		/// nothing playing, so turns advance without waiting for clips.
		/// </summary>
		public bool doFullAnim = true;
		
		/// <summary>
		/// Minimum time, in seconds, that each Animate phase lasts. Update loads it into
		/// animationLength, and UpdateAnimation does not move to Check until it has counted down,
		/// even if no clip is playing.
		/// </summary>
		public float actionTime = 2;
		/// <summary>
		/// Cross-fade duration back to Idle when a wolf runs or the encounter ends. The other
		/// returns to Idle cross-fade instantly.
		/// </summary>
		public float fadeTime = 1;
		
		/// <summary>
		/// Seconds left in the current Animate phase, counted down by UpdateAnimation each frame.
		/// </summary>
		private float animationLength;
		/// <summary>
		/// Set while UpdateAnimation holds the bow pose for two seconds. Update starts a new
		/// UpdateAnimation every frame in the Animate state, and each new one quits at once while
		/// this is set.
		/// </summary>
		private bool isAnimationWaiting;
		
		/// <summary>
		/// isBowPlaying keeps Crouch_only from being frozen at its halfway point. isBowFirstTime
		/// lets the two-second bow pause happen once per bow.
		/// </summary>
		private bool isBowPlaying;
		private bool isBowFirstTime = true;
		private float bowLastTime = 0;
		
		/// <summary>
		/// Flags for the trot-up-and-beg sequence. The reverse flag marks the walk back after
		/// Food_beg has played.
		/// </summary>
		private bool isFoodBegPlaying;
		private bool isFoodBegReverse;
		public float damageModifierLv3 = 1;
		/// <summary>
		/// Multiplier on attack force. It applies when the player attacks an NPC at level 3 or
		/// above and when a level 4 NPC attacks; NpcAttack uses zero at any other level.
		/// </summary>
		public float damageModifierLv4 = 2;
		
		/// <summary>
		/// Flags for the trot-up-and-sniff sequence. The reverse flag marks the walk back after
		/// Sniff_noses has played.
		/// </summary>
		private bool isSniffPlaying;
		private bool isSniffReverse;
		
		// Food begging/sniffing distance for NPC
		private float sniffDistance = 1.5f;
		
		/// <summary>
		/// Running positions for the walk-up sequences. Each frame UpdateAnimation moves the wolf
		/// on from here and stores the new position back.
		/// </summary>
		private Vector3 foodBegPosition;
		private Vector3 sniffPosition;
	
		// Caps the number of affiliative attempts per level
		public float attemptCap = 4.5f;
		
		/// <summary>
		/// Flags for the charge-and-lunge sequence. The reverse flag marks the backward gallop
		/// after the lunge.
		/// </summary>
		private bool isBitePlaying;
		private bool isBiteReverse;
		
		private Vector3 bitePosition;
		
		// Result texts shown in the GUI window
		private string playerResults;
		/// <summary>
		/// npcResults fills the right panel. It is cleared while the player's action animates and
		/// set again when the NPC acts.
		/// </summary>
		private string npcResults;
		
		/// <summary>
		/// Indexed by the NPC's behavior level, 0 to 4. The affiliative paths clamp levels above 4
		/// to the last entry before indexing.
		/// </summary>
		public SocialWolfBehavior[] behaviorStates = new SocialWolfBehavior[5];
		
		/// <summary>
		/// The behaviorStates entry for the current level. The text getters read their strings from
		/// it.
		/// </summary>
		private SocialWolfBehavior npcBehavior;
		/// <summary>
		/// Starts at 1 to 4 in territorial mode and at 1 in affiliative mode. Aggression raises it
		/// to at most 4, and submission lowers it to no less than 1. The affiliative flow can push
		/// it past 4 toward a mate, or down to 0, which counts as rejection.
		/// </summary>
		private int npcBehaviorLevel;
		
		/// <summary>
		/// Copied from the behavior level after each NPC action. The right panel draws one heart
		/// fewer than this value, and a value above 5 after the NPC's turn makes the NPC a mate.
		/// </summary>
		private int npcHeartLevel;
		/// <summary>
		/// The level before the last change. Comparing it with the current level picks the incline
		/// or decline text. When the two are equal, the NPC only answers neutrally in affiliative
		/// mode.
		/// </summary>
		private int npcPreviousBehaviorLevel;
		/// <summary>
		/// Random level whose texts label the wild-card affiliative button. AffiliativeLevelChange
		/// rerolls it so that it differs from the current level.
		/// </summary>
		private int npcBehaviorWildCardLevel;
		
		/// <summary>
		/// Breakdown of the aggressiveness calculation, shown only when isDebug is set.
		/// </summary>
		private string npcChance;
		
		// Blinking
		public float nameBlinkDuration = 0.5f;
		/// <summary>
		/// nameBlinkTimer counts down in unscaled time every frame, even between encounters. While
		/// it is positive the name field blinks.
		/// </summary>
		public int nameBlinkRepeats = 3;
		private float nameBlinkTimer;
		
		// Player reference
		private MissionFSM mission;
		/// <summary>
		/// The transforms of these two FSM components are moved during the walk-up sequences. Their
		/// StartSocialEncounter and EndSocialEncounter calls bracket the encounter.
		/// </summary>
		private StrangerFSM npcFSM;
		private WolfFSM playerFSM;
		
		// Create a window for control
		private Rect windowRect;
		
		/// <summary>
		/// Set through SetMissionZone. StartSocialEncounter calls its DestroyScentTrails, so it has
		/// to be set before then.
		/// </summary>
		private MissionZone missionZone;
		/// <summary>
		/// Trigger object handed over by RegisterCollider. It is switched off when an encounter
		/// starts and switched on again by Init.
		/// </summary>
		private GameObject startColl;
		
		// Start position of player
		public Vector3 playerStart;
		
		// Start position of npc
		public Vector3 npcStart;
		
		/// <summary>
		/// Stops StartSocialEncounter from starting a second time. Update and OnGUI do nothing
		/// while it is false, and ReturnToWorld clears it first thing.
		/// </summary>
		public bool isActive;
		/// <summary>
		/// One-shot request to put keyboard focus on the mate name field, raised when the NPC
		/// accepts the player.
		/// </summary>
		private bool focus;
		/// <summary>
		/// True while a Check coroutine is still running, so the Check state does not start another
		/// one each frame.
		/// </summary>
		private bool statusWaiting;
		/// <summary>
		/// Set when the NPC dies, so that ReturnToWorld does not wait for the NPC's animations.
		/// </summary>
		private bool strangerIsDead;
		
		/// <summary>
		/// Copied into the player's isHome when an encounter starts, and the NPC gets the opposite.
		/// It changes the home factor in the aggressiveness formula and the result texts.
		/// </summary>
		public bool isPlayerHome = true;
		/// <summary>
		/// Re-entry guard for RunAction.
		/// </summary>
		public bool isRunning;
		
		/// <summary>
		/// Drops the NPC references only. Player references, flags and the FSM state are left as
		/// they are.
		/// </summary>
		public void Shutdown()
		{
			npcGo = null;
			npcModel = null;
			npcWolf = null;
		}
	
		// Initialize values
		public void Init ( GameObject npc ) 
		{
			// Must run before StartSocialEncounter, which relies on the mission, player and NPC
			// references set here. On mobile the window uses its own height.
			if(GUIScaleManager.IsMobile())
			{
				windowHeight = windowHeightMobile;
			}
			
			// Re-enables the trigger that StartSocialEncounter switched off during the previous
			// encounter.
			if(startColl)
			{
				// Restore
				Debug.Log("ST: SocialController.Init, activating startColl");
				startColl.active = true;
			}
			
			statusWaiting = false;
			
			// The mission manager is found by its scene object name each time Init runs.
			mission = GameObject.Find("MissionManager").GetComponent<MissionFSM>();

			hasMate = false;
						
			compass = GameObject.Find("CompassUnit");
		
			// The window is anchored to the bottom of the scaled screen. With a GUI height of 768,
			// guiYPosition 64 and windowHeight 140, its top sits at 768 - (64 + 140) = 564. Its
			// width is the GUI width less guiXPosition.
			windowRect = new Rect ( 0, GUIScaleManager.GetGUIHeight(true, false)-(guiYPosition+windowHeight), GUIScaleManager.GetGUIWidth(true,false)-guiXPosition, windowHeight );
			
			// The player is always the WolfWalker singleton; only the NPC is passed in.
			playerGo = WolfWalker.singleton.gameObject;
			playerWolf = playerGo.GetComponent<Physiology>();
			playerFSM = playerGo.GetComponent<WolfFSM>();
			
			npcGo = npc;
			npcWolf = npc.GetComponent<Physiology>();
			npcAudio = npc.GetComponent<CreatureAnimator>().mouthAudio;
			// The NPC's animations live on its child object named "Wolf".
			npcModel = npc.transform.Find("Wolf");
			npcFSM = npcGo.GetComponent<StrangerFSM>();
			
			// Idle, Gallop and Trot loop, as does the additive Tail_motion. Every gesture and T
			// clip plays once and is additive, so it layers over Idle. The layers run from 1 to 4,
			// with the T clips on the highest.
			npcModel.animation["Idle"].wrapMode = WrapMode.Loop;
			
			npcModel.animation["Gallop"].time = 0;
			npcModel.animation["Gallop"].wrapMode = WrapMode.Loop;
			npcModel.animation["Gallop"].layer = 1;
			
			npcModel.animation["Ears_pricked"].time = 0;
			npcModel.animation["Ears_pricked"].layer = 1;
			npcModel.animation["Ears_pricked"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Ears_pricked"].wrapMode = WrapMode.Once;
				
			npcModel.animation["Ears_back"].time = 0;
			npcModel.animation["Ears_back"].layer = 1;
			npcModel.animation["Ears_back"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Ears_back"].wrapMode = WrapMode.Once;
				
			npcModel.animation["Tail_motion"].time = 0;
			npcModel.animation["Tail_motion"].layer = 1;
			npcModel.animation["Tail_motion"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Tail_motion"].wrapMode = WrapMode.Loop;
			
			npcModel.animation["Sniff_noses"].time = 0;
			npcModel.animation["Sniff_noses"].layer = 1;
			npcModel.animation["Sniff_noses"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Sniff_noses"].wrapMode = WrapMode.Once;
			
			// Crouch_only is configured again further down on layer 3, and that later layer is the
			// one that stays. The speed of 0.75 set here remains.
			npcModel.animation["Crouch_only"].time = 0;
			npcModel.animation["Crouch_only"].layer = 1;
			npcModel.animation["Crouch_only"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Crouch_only"].wrapMode = WrapMode.Once;
			npcModel.animation["Crouch_only"].speed = 0.75f;
			
			npcModel.animation["Food_beg"].time = 0;
			npcModel.animation["Food_beg"].layer = 1;
			npcModel.animation["Food_beg"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Food_beg"].wrapMode = WrapMode.Once;
				
			npcModel.animation["Trot"].time = 0;
			npcModel.animation["Trot"].layer = 1;
			npcModel.animation["Trot"].wrapMode = WrapMode.Loop;
			
			npcModel.animation["Snarl_only"].time = 0;
			npcModel.animation["Snarl_only"].layer = 2;
			npcModel.animation["Snarl_only"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Snarl_only"].wrapMode = WrapMode.Once;
			
			npcModel.animation["Idle_head_down"].time = 0;
			npcModel.animation["Idle_head_down"].layer = 2;
			npcModel.animation["Idle_head_down"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Idle_head_down"].wrapMode = WrapMode.Once;
			
			npcModel.animation["Grin"].time = 0;
			npcModel.animation["Grin"].layer = 2;
			npcModel.animation["Grin"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Grin"].wrapMode = WrapMode.Once;
			
			npcModel.animation["Avert_Gaze"].time = 0;
			npcModel.animation["Avert_Gaze"].layer = 3;
			npcModel.animation["Avert_Gaze"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Avert_Gaze"].wrapMode = WrapMode.Once;
			
			npcModel.animation["Bite_only"].time = 0;
			npcModel.animation["Bite_only"].layer = 3;
			npcModel.animation["Bite_only"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Bite_only"].wrapMode = WrapMode.Once;
			
			npcModel.animation["Crouch_only"].time = 0;
			npcModel.animation["Crouch_only"].layer = 3;
			npcModel.animation["Crouch_only"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Crouch_only"].wrapMode = WrapMode.Once;
			
			npcModel.animation["Lunge_forward_bite"].time = 0;
			npcModel.animation["Lunge_forward_bite"].layer = 3;
			npcModel.animation["Lunge_forward_bite"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Lunge_forward_bite"].wrapMode = WrapMode.Once;
			
			npcModel.animation["Roll"].time = 0;
			npcModel.animation["Roll"].layer = 3;
			npcModel.animation["Roll"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["Roll"].wrapMode = WrapMode.Once;
			
			// UpdateAnimation freezes the T clips at two fifths of their length. ContinueAnimation
			// releases them when that wolf's next turn starts.
			npcModel.animation["T1"].time = 0;
			npcModel.animation["T1"].layer = 4;
			npcModel.animation["T1"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["T1"].wrapMode = WrapMode.Once;
			
			npcModel.animation["T2"].time = 0;
			npcModel.animation["T2"].layer = 4;
			npcModel.animation["T2"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["T2"].wrapMode = WrapMode.Once;
			
			npcModel.animation["T3"].time = 0;
			npcModel.animation["T3"].layer = 4;
			npcModel.animation["T3"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["T3"].wrapMode = WrapMode.Once;
			
			npcModel.animation["T3.5"].time = 0;
			npcModel.animation["T3.5"].layer = 4;
			npcModel.animation["T3.5"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["T3.5"].wrapMode = WrapMode.Once;
			
			npcModel.animation["T4"].time = 0;
			npcModel.animation["T4"].layer = 4;
			npcModel.animation["T4"].blendMode = AnimationBlendMode.Additive;
			npcModel.animation["T4"].wrapMode = WrapMode.Once;
		}
		
		/// <summary>
		/// Rewinds the player's gesture clips so that the next CrossFade plays them from the start.
		/// Speeds are not touched here; ContinueAnimation restores those. Callers cross-fade to
		/// Idle with StopAll first.
		/// </summary>
		public void ResetPlayerAnimations()
		{
			playerModel.animation["Gallop"].time = 0;
			playerModel.animation["Ears_pricked"].time = 0;
			playerModel.animation["Ears_back"].time = 0;
			playerModel.animation["Tail_motion"].time = 0;
			playerModel.animation["Sniff_noses"].time = 0;
			playerModel.animation["Crouch_only"].time = 0;
			playerModel.animation["Food_beg"].time = 0;
			playerModel.animation["Trot"].time = 0;
			playerModel.animation["Snarl_only"].time = 0;
			playerModel.animation["Idle_head_down"].time = 0;
			playerModel.animation["Grin"].time = 0;
			playerModel.animation["Avert_Gaze"].time = 0;
			playerModel.animation["Bite_only"].time = 0;
			playerModel.animation["Crouch_only"].time = 0;
			playerModel.animation["Lunge_forward_bite"].time = 0;
			playerModel.animation["Roll"].time = 0;
			playerModel.animation["T1"].time = 0;
			playerModel.animation["T2"].time = 0;
			playerModel.animation["T3"].time = 0;
			playerModel.animation["T3.5"].time = 0;
			playerModel.animation["T4"].time = 0;
		}
		
		/// <summary>
		/// Same rewind, for the NPC's clips.
		/// </summary>
		public void ResetNpcAnimations()
		{
			npcModel.animation["Gallop"].time = 0;
			npcModel.animation["Ears_pricked"].time = 0;
			npcModel.animation["Ears_back"].time = 0;
			npcModel.animation["Tail_motion"].time = 0;
			npcModel.animation["Sniff_noses"].time = 0;
			npcModel.animation["Crouch_only"].time = 0;
			npcModel.animation["Food_beg"].time = 0;
			npcModel.animation["Trot"].time = 0;
			npcModel.animation["Snarl_only"].time = 0;
			npcModel.animation["Idle_head_down"].time = 0;
			npcModel.animation["Grin"].time = 0;
			npcModel.animation["Avert_Gaze"].time = 0;
			npcModel.animation["Bite_only"].time = 0;
			npcModel.animation["Crouch_only"].time = 0;
			npcModel.animation["Lunge_forward_bite"].time = 0;
			npcModel.animation["Roll"].time = 0;
			npcModel.animation["T1"].time = 0;
			npcModel.animation["T2"].time = 0;
			npcModel.animation["T3"].time = 0;
			npcModel.animation["T3.5"].time = 0;
			npcModel.animation["T4"].time = 0;
		}
		
		public void SetMissionZone ( MissionZone missionZone ) 
		{
			this.missionZone = missionZone;
		}
		
		public static bool IsSocialEncounterOn()
		{
			return socialEncounterOn;
		}
		
		// Get the last NPC action. This can return SocialAction.None if there is no action performed by that character.
		public SocialAction GetLastNpcAction()
		{
			SocialAction action = SocialAction.None;
			
			if(npcActionHistory.Count > 0)
			{
				action = npcActionHistory[npcActionHistory.Count-1];
			}
			
			return action;
		}
		
		/// <summary>
		/// Walks the NPC history from newest to oldest and returns the first Submissive or
		/// Aggressive entry, skipping Neutral, Run and Affiliative. For [Aggressive, Neutral, Run]
		/// it returns Aggressive; if neither kind is present it returns None.
		/// </summary>
		public SocialAction GetLastNpcBehaviorAction()
		{
			SocialAction action = SocialAction.None;
			
			for(int i=npcActionHistory.Count-1; i>=0; i--)
			{
				action = npcActionHistory[i];
				
				if(action == SocialAction.Submissive || action == SocialAction.Aggressive)
				{
					return action;
				}
			}
			
			return SocialAction.None;
		}
		
		// Get the last player action. This can also return SocialAction.None if there is no action performed by that character.
		public SocialAction GetLastPlayerAction()
		{
			SocialAction action = SocialAction.None;
			
			if(playerActionHistory.Count > 0)
			{
				action = playerActionHistory[playerActionHistory.Count-1];
			}
			
			return action;
		}
		
		// Get the last behavioral based player action. This can also return SocialAction.None if there is no action performed by that character.
		public SocialAction GetLastPlayerBehaviorAction()
		{
			SocialAction action = SocialAction.None;
			
			// Same newest-first scan as GetLastNpcBehaviorAction, over the player's history.
			for(int i=playerActionHistory.Count-1; i>=0; i--)
			{
				action = playerActionHistory[i];
				
				if(action == SocialAction.Submissive || action == SocialAction.Aggressive)
				{
					return action;
				}
			}
			
			return SocialAction.None;
		}
		
		// Get the text description for the aggressive player action.
		public string GetAggressiveText()
		{
			SocialAction action = SocialAction.None;
			
			// While the player is choosing (the Player state), the label reacts to the NPC's last
			// behavior. Otherwise, during the NPC's turn, it reacts to the player's. A last
			// Submissive picks the decline text, and anything else, None included, picks the
			// incline text.
			if(this.state == SocialState.Player)
			{
				action = GetLastNpcBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.aggressiveOnDecline;
				}
				else
				{
					return npcBehavior.aggressiveOnIncline;
				}
			}
			else
			{
				action = GetLastPlayerBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.aggressiveOnDecline;
				}
				else
				{
					return npcBehavior.aggressiveOnIncline;
				}
			}
		}
		
		// Get the text description for the neutral player action.
		public string GetNeutralText()
		{
			SocialAction action = SocialAction.None;
			
			// Same choice as GetAggressiveText, reading the neutral pair of texts from
			// npcBehavior.
			if(this.state == SocialState.Player)
			{
				action = GetLastNpcBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.neutralOnDecline;
				}
				else
				{
					return npcBehavior.neutralOnIncline;
				}
			}
			else
			{
				action = GetLastPlayerBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.neutralOnDecline;
				}
				else
				{
					return npcBehavior.neutralOnIncline;
				}
			}
		}
		
		// Get the text description for the submissive player action.
		public string GetSubmissiveText()
		{
			SocialAction action = SocialAction.None;
			
			// Same choice as GetAggressiveText, reading the submissive pair of texts.
			if(this.state == SocialState.Player)
			{
				action = GetLastNpcBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.submissiveOnDecline;
				}
				else
				{
					return npcBehavior.submissiveOnIncline;
				}
			}
			else
			{
				action = GetLastPlayerBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.submissiveOnDecline;
				}
				else
				{
					return npcBehavior.submissiveOnIncline;
				}
			}
		}
		
		// Get the text description for the run player action.
		public string GetRunText()
		{
			SocialAction action = SocialAction.None;
			
			// Same choice as GetAggressiveText, reading the run pair of texts.
			if(this.state == SocialState.Player)
			{
				action = GetLastNpcBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.runOnDecline;
				}
				else
				{
					return npcBehavior.runOnIncline;
				}
			}
			else
			{
				action = GetLastPlayerBehaviorAction();
				
				if(action == SocialAction.Submissive)
				{
					return npcBehavior.runOnDecline;
				}
				else
				{
					return npcBehavior.runOnIncline;
				}
			}
		}
		
		// Get the text description for the new level of the affiliative action.
		public string GetAffiliativeLevelText()
		{
			// Gives the incline text when the level rose or held and the decline text when it
			// fell; levels above 4 read the last behaviorStates entry. SetNpcBehavior compares
			// playerResults with this string to tell the level button from the wild-card button.
			if(npcBehaviorLevel >= npcPreviousBehaviorLevel)
			{
				if(npcBehaviorLevel > 4)
				{
					return behaviorStates[4].affiliativeOnIncline;
				}
				else
				{
					return npcBehavior.affiliativeOnIncline;
				}
			}
			else
			{
				if(npcBehaviorLevel > 4)
				{
					return behaviorStates[4].affiliativeOnDecline;
				}
				else
				{
					return npcBehavior.affiliativeOnDecline;
				}
			}
		}
		
		// Get the text description for the affiliative action on the body level previous to the current level.
		public string GetAffiliativePreviousLevelText()
		{
			// Reads the entry one below the current level. After a rise from 2 to 3 it shows
			// behaviorStates[2].affiliativeOnIncline. NpcAffiliativeAction calls it after the
			// level has already moved.
			if(npcBehaviorLevel >= npcPreviousBehaviorLevel)
			{
				if(npcBehaviorLevel > 4)
				{
					return behaviorStates[4].affiliativeOnIncline;
				}
				else
				{
					return behaviorStates[npcBehaviorLevel-1].affiliativeOnIncline;
				}
			}
			else
			{
				if(npcBehaviorLevel > 4)
				{
					return behaviorStates[4].affiliativeOnDecline;
				}
				else
				{
					return behaviorStates[npcBehaviorLevel-1].affiliativeOnDecline;
				}
			}
		}
		
		// Get the text description for the wild card player affiliative action.
		public string GetAffiliativeWildCardText()
		{			
			// Same incline or decline rule, but the text comes from the entry at the wild-card
			// level.
			if(npcBehaviorLevel >= npcPreviousBehaviorLevel)
			{
				return behaviorStates[npcBehaviorWildCardLevel].affiliativeOnIncline;
			}
			else
			{
				return behaviorStates[npcBehaviorWildCardLevel].affiliativeOnDecline;
			}
		}
		
		public void CalculateNpcAggressiveness()
		{			
			// Only feeds the debug string and plays no part in the result.
			float playerWinChance = (npcWolf.health) / (playerWolf.health + npcWolf.health);
			
			// The health factor runs from 0.5 at zero health to 1.0 at full health.
			float healthMultiplier = Mathf.Lerp(0.5f, 1.0f, npcWolf.health/npcWolf.maxHealth);
			
			float homeMultiplier;
			
			if(npcWolf.isHome)
			{
				homeMultiplier = 1.0f;
			}
			else
			{
				homeMultiplier = 0.75f;
			}
			
			float sexMultiplier;
			
			if(npcWolf.sex == playerWolf.sex)
			{
				sexMultiplier = 1.2f;
			}
			else
			{
				sexMultiplier = 1.0f;
			}
			
			// Example: 60 of 100 health gives 0.8, being away from home gives 0.75 and the same
			// sex gives 1.2. With naturalAggressiveness 0.9 this makes 0.8 * 0.9 * 0.75 * 1.2 =
			// 0.648.
			float npcAggressiveness = healthMultiplier * npcWolf.naturalAggressiveness * homeMultiplier * sexMultiplier;
			
			// In episode 2 the result is scaled again: by the player's distance ratio from the den
			// territory's centre, or by 0.6 while the final journey mission is active.
			if(GlobalStated.CurrentEpisode == WQEpisode.Ep2)
			{
				if(!FinalJourneyMission.Main.MissionIsActive)
				{
					npcAggressiveness *= PupManager.Den.Territory.DistanceRatioFromCenter(playerWolf.transform.position);
				}
				else
				{
					npcAggressiveness *= 0.6f;
				}
			}

			npcChance = "Win: " +  playerWinChance.ToString("0.0#") + 
								" Death: " + healthMultiplier.ToString("0.0#") +
								" Home: " + homeMultiplier.ToString("0.0#") + 
								" NatAgg: " + npcWolf.naturalAggressiveness.ToString("0.0#") + 
								" = " + npcAggressiveness.ToString("0.0#") + 
								" chance";
			
			// Stored on the NPC, where SetInitialNpcBehavior compares it with its level
			// thresholds.
			npcWolf.aggressiveness = npcAggressiveness;
		}
		
		public void AffiliativeLevelChange()
		{
			// Budget of wild-card picks before the level drops. With attemptCap 4.5, level 2 and
			// naturalAggressiveness 0.4, it is ceil(2.5 * 0.6) = ceil(1.5) = 2. Higher levels and
			// more aggressive wolves get fewer attempts.
			maxAffiliativeAttempts = Mathf.CeilToInt((attemptCap - npcBehaviorLevel)*(1.0f - npcWolf.naturalAggressiveness));
			
			affiliativeAttempts = 0;
			
			// Random.value lies in [0, 1], so this gives 1 for values up to about 0.5, 2 above
			// that, and 0 only at exactly 0. WindowFunction puts the level button first only for
			// 1.
			affiliativeOrder = Mathf.CeilToInt(UnityEngine.Random.value * 1.99f);
			
			// Seed the wild card level
			npcBehaviorWildCardLevel = npcBehaviorLevel;
			// CeilToInt(value * 3) + 1 yields 1 to 4, and gives 1 only when the value is exactly
			// 0. The loop rerolls until the result differs from the current level, and ends after
			// one roll when the level is outside 1 to 4.
			while(npcBehaviorWildCardLevel == npcBehaviorLevel)
			{
				npcBehaviorWildCardLevel = Mathf.CeilToInt(UnityEngine.Random.value * 3.0f)+1;
			}
			
		}
		
		public void SetInitialNpcBehavior()
		{
			// Aggressiveness is recomputed first because the territorial thresholds below read it.
			CalculateNpcAggressiveness();
			
			npcBehaviorLevel = 1;
			npcBehaviorWildCardLevel = 1;
			
			if(missionType == SocialMissionType.Territorial)
			{	
				// Thresholds: above 0.9 gives level 4, above 0.65 gives level 3, 0.3 or more gives
				// level 2, and anything lower gives level 1. The 0.648 from the example above
				// lands on level 2.
				if(npcWolf.aggressiveness > 0.9f)
				{
					npcBehaviorLevel = 4;
				}
				else if(npcWolf.aggressiveness > 0.65f)
				{
					npcBehaviorLevel = 3;
				}
				else if(npcWolf.aggressiveness >= 0.3f)
				{
					npcBehaviorLevel = 2;
				}
				else
				{
					npcBehaviorLevel = 1;
				}
			}
			else
			{
				// Affiliative encounters start at level 1 with a fresh attempt budget, button
				// order and wild card.
				AffiliativeLevelChange();
			}
			
			// The heart and previous levels start equal to the current level. The first texts are
			// therefore incline texts, and the first heart count matches the level.
			npcHeartLevel = npcBehaviorLevel;
			npcPreviousBehaviorLevel = npcBehaviorLevel;
			
			npcBehavior = behaviorStates[npcBehaviorLevel];
		}
		
		/// <summary>
		/// Switches between encounter mode (true) and free roaming (false). The cursor lock,
		/// on-screen joystick and mobile buttons, walking, compass and social camera are toggled
		/// together.
		/// </summary>
		public void ToggleGUI ( bool flag ) 
		{		
			if(flag)
			{
				WindowManager.UnlockCursor();
			}
			else
			{
				WindowManager.RelockCursor();
			}
						
			GameObject obj = GameObject.FindGameObjectWithTag("joystick");

			if(obj != null)
			{
				obj.SetActive(!flag);
			}
			
			obj = GameObject.FindGameObjectWithTag("mobileButtons");
			
			if(obj != null)
			{
				GameObject btn;
				// The mobile button group is looked up by child name under the object tagged
				// mobileButtons.
				btn = obj.transform.Find("Buttons Hidden in Social").gameObject;
				
				if(btn != null)
				{
					btn.SetActive( !flag );
				}
			}
			
			playerGo.GetComponent<WolfWalker>().enabled = !flag;
			compass.SetActiveRecursively(!flag);
		
			WolfCamera camera = playerGo.GetComponent<WolfCamera>();
		
			if ( flag ) 
			{
				// The social camera aims at this object's CamTarget child, and the 2D cursor is
				// hidden for the encounter.
				camera.StartCoroutine(camera.SocialCameraCoroutine(transform.Find("CamTarget")));
				Cursor2D.singleton.enabled = false;
				Cursor2D.singleton.cursor.enabled = false;
			}
			else
			{
				// After a death the social camera is left running rather than reset.
				if(state != SocialState.Dead)		
				{
					camera.StopSocialCamera();	
					camera.ResetCamera();
				}
				   			
				Cursor2D.singleton.enabled = true;
			}
		}
		
		public void RegisterCollider ( GameObject go ) 
		{
			Debug.Log("ST: RegisterCollider: " + go.name);
			startColl = go;		
		}
		
		// Initializes, configures and start social programming
		public void StartSocialEncounter () 
		{
			Debug.Log("ST: StartSocialEncounter");
			// A second call while an encounter is active does nothing. Init must have run first,
			// since the mission, player and NPC references below come from it.
			if ( isActive ) 
			{
				return;
			}
						
			if(startColl)
			{
				Debug.Log("ST: SocialController deactivating startColl");
				
				startColl.active = false;	
			}
			
			// Clears the turn bookkeeping left over from an earlier encounter.
			state = SocialState.None;
			turn = SocialTurn.Player;
			
			maxAffiliativeAttempts = 0;
			affiliativeAttempts = 0;
			affiliativeOrder = 0;
		
			if ( npcWolf != null ) 
			{
				if(npcWolf.packName != "Dispersal" || mission.GetMaritalStatus() || npcWolf.sex == playerWolf.sex)
				{
					this.missionType = SocialMissionType.Territorial;
				}
				else
				{
					this.missionType = SocialMissionType.Affiliative;
				}
			}
			
			// Unity's overloaded equality makes this true for a destroyed component. Without a
			// player object from Init, the encounter does not start.
			if ( this == null || playerGo == null ) 
			{
				return;
			}
			
			playerGo.GetComponent<WolfCamera>().ToggleScentView( false );
			playerGo.GetComponent<WolfCamera>().ToggleHeadCam( false );
		
			// The player is snapped to this object's PlayerPos child.
			playerGo.transform.position = transform.Find("PlayerPos").position;
			playerGo.transform.rotation = transform.Find("PlayerPos").rotation;	

			playerGo.GetComponent<WolfWalker>().ResetAction( false );
			// playerModel and playerAudio are read after the switch to the high-quality model,
			// from the player's CreatureAnimator.
			playerGo.GetComponent<WolfWalker>().UseHighQualityModel();
		
			playerModel = playerGo.GetComponent<CreatureAnimator>().animationComponent.transform;
			playerAudio = playerGo.GetComponent<CreatureAnimator>().mouthAudio;
			if(playerAudio)
			{
				playerAudio.Stop();
			}
			
			// Same clip setup as the NPC gets in Init, except that Gallop keeps its default layer
			// here.
			playerModel.animation["Idle"].wrapMode = WrapMode.Loop;

			
			playerModel.animation["Gallop"].time = 0;
			playerModel.animation["Gallop"].wrapMode = WrapMode.Loop;
		
			playerModel.animation["Ears_pricked"].time = 0;
			playerModel.animation["Ears_pricked"].layer = 1;
			playerModel.animation["Ears_pricked"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Ears_pricked"].wrapMode = WrapMode.Once;

			playerModel.animation["Ears_back"].time = 0;
			playerModel.animation["Ears_back"].layer = 1;
			playerModel.animation["Ears_back"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Ears_back"].wrapMode = WrapMode.Once;
		
			playerModel.animation["Tail_motion"].time = 0;
			playerModel.animation["Tail_motion"].layer = 1;
			playerModel.animation["Tail_motion"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Tail_motion"].wrapMode = WrapMode.Loop;
			
			playerModel.animation["Sniff_noses"].time = 0;
			playerModel.animation["Sniff_noses"].layer = 1;
			playerModel.animation["Sniff_noses"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Sniff_noses"].wrapMode = WrapMode.Once;
		
			playerModel.animation["Food_beg"].time = 0;
			playerModel.animation["Food_beg"].layer = 1;
			playerModel.animation["Food_beg"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Food_beg"].wrapMode = WrapMode.Once;
		
			playerModel.animation["Trot"].time = 0;
			playerModel.animation["Trot"].layer = 1;
			playerModel.animation["Trot"].wrapMode = WrapMode.Loop;
		
			playerModel.animation["Snarl_only"].time = 0;
			playerModel.animation["Snarl_only"].layer = 2;
			playerModel.animation["Snarl_only"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Snarl_only"].wrapMode = WrapMode.Once;
		
			playerModel.animation["Idle_head_down"].time = 0;
			playerModel.animation["Idle_head_down"].layer = 2;
			playerModel.animation["Idle_head_down"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Idle_head_down"].wrapMode = WrapMode.Once;
			
			playerModel.animation["Grin"].time = 0;
			playerModel.animation["Grin"].layer = 2;
			playerModel.animation["Grin"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Grin"].wrapMode = WrapMode.Once;
		
			playerModel.animation["Avert_Gaze"].time = 0;
			playerModel.animation["Avert_Gaze"].layer = 3;
			playerModel.animation["Avert_Gaze"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Avert_Gaze"].wrapMode = WrapMode.Once;
			
			playerModel.animation["Bite_only"].time = 0;
			playerModel.animation["Bite_only"].layer = 3;
			playerModel.animation["Bite_only"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Bite_only"].wrapMode = WrapMode.Once;
			
			playerModel.animation["Crouch_only"].time = 0;
			playerModel.animation["Crouch_only"].layer = 3;
			playerModel.animation["Crouch_only"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Crouch_only"].wrapMode = WrapMode.Once;
			playerModel.animation["Crouch_only"].speed = 0.75f;
			
			playerModel.animation["Lunge_forward_bite"].time = 0;
			playerModel.animation["Lunge_forward_bite"].layer = 3;
			playerModel.animation["Lunge_forward_bite"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Lunge_forward_bite"].wrapMode = WrapMode.Once;
			
			playerModel.animation["Roll"].time = 0;
			playerModel.animation["Roll"].layer = 3;
			playerModel.animation["Roll"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["Roll"].wrapMode = WrapMode.Once;
			
			playerModel.animation["T1"].time = 0;
			playerModel.animation["T1"].layer = 4;
			playerModel.animation["T1"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["T1"].wrapMode = WrapMode.Once;
			
			playerModel.animation["T2"].time = 0;
			playerModel.animation["T2"].layer = 4;
			playerModel.animation["T2"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["T2"].wrapMode = WrapMode.Once;
			
			playerModel.animation["T3"].time = 0;
			playerModel.animation["T3"].layer = 4;
			playerModel.animation["T3"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["T3"].wrapMode = WrapMode.Once;
			
			playerModel.animation["T3.5"].time = 0;
			playerModel.animation["T3.5"].layer = 4;
			playerModel.animation["T3.5"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["T3.5"].wrapMode = WrapMode.Once;
			
			playerModel.animation["T4"].time = 0;
			playerModel.animation["T4"].layer = 4;
			playerModel.animation["T4"].blendMode = AnimationBlendMode.Additive;
			playerModel.animation["T4"].wrapMode = WrapMode.Once;
		
			// Reset animation
			playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
				
			// Start player and npc FSMs:
			playerFSM.StartSocialEncounter();
			npcFSM.StartSocialEncounter();
				
			ToggleGUI( true );
				
			mission.RegisterEvent(MissionEvent.SocialWolfStarted);
            
			// Initialize variables
			playerAction = SocialAction.None;
			
			// Fresh histories for each encounter; every history reader depends on these lists
			// existing.
			playerActionHistory = new List<SocialAction>();
			npcActionHistory = new List<SocialAction>();
			
			playerResults = string.Empty;
			npcChance = string.Empty;
			
			playerWolf.isHome = isPlayerHome;
			
			npcWolf.isHome = !isPlayerHome;
			
			// SetInitialNpcBehavior below replaces this level and entry. npcResults then takes its
			// neutral label from the final entry.
			npcBehaviorLevel = 1;
			npcBehavior = behaviorStates[npcBehaviorLevel];
			
			SetInitialNpcBehavior();

			npcResults = npcBehavior.neutralLabel;
			
			state = SocialState.Player;
			turn = SocialTurn.Player;
		
			animationLength = 0.0f;
			
			playerModel.animation.Play("Idle", PlayMode.StopAll);
			npcModel.animation.Play("Idle", PlayMode.StopAll);
			
			// These starting positions anchor the lunge offset and the point the player's charge
			// is measured against.
			playerStart = playerFSM.transform.position;
			npcStart = npcFSM.transform.position;
				
			// Marks a window as open for WindowManager and freezes the player's FSM for the length
			// of the encounter.
			WindowManager.otherIsOpen = true;
			isActive = true;
			
			WolfWalker.singleton.GetComponent<WolfFSM>().FrozenSocialEncounter = true;
				
			socialEncounterOn = true;
				
			missionZone.DestroyScentTrails();
		}
		
		public void Update()
		{		
			// The blink timer runs even between encounters, but it only matters while the name
			// field is shown.
			nameBlinkTimer -= Time.unscaledDeltaTime;
			
			if ( ! isActive ) 
			{
				return;
			}
			
			if (state == SocialState.Player) 
			{
				if (playerAction == SocialAction.None) 
				{
					return;
				}
				
				// Releases the player's poses frozen at the end of the previous player turn.
				// FinishAnimate then waits until they have played out before the chosen action
				// runs.
				ContinueAnimation();
				state = SocialState.FinishAnimate;
			}
			else if (state == SocialState.PlayerAction) 
			{
				switch ( playerAction ) 
				{
					case SocialAction.Run:
						RunAction();
					
						break;
					
					case SocialAction.Aggressive:
						AggressiveAction();
					
						break;
					
					case SocialAction.Neutral: 
						NeutralAction();
						
						break;
					
					case SocialAction.Submissive:
						SubmissiveAction();
						
						break;
					
					case SocialAction.Affiliative:
						AffiliativeAction();
						
						break;
				}
				
				// The NPC panel is blank while the player's action animates.
				npcResults = string.Empty;

				animationLength = actionTime;

				// RunAction has already set Finish, which must not be overwritten with Animate.
				if(playerAction != SocialAction.Run)
				{
					state = SocialState.Animate;
				}
				
				playerAction = SocialAction.None;
				
			}
			else if (state == SocialState.Npc) 
			{
				// Same release-and-wait step for the NPC's frozen poses, before it acts.
				ContinueAnimation();
				state = SocialState.FinishAnimate;
			}
			else if (state == SocialState.NpcAction) 
			{
				NpcAction();
				
				// The heart display follows the level chosen by the NPC's action.
				npcHeartLevel = npcBehaviorLevel;
				
				animationLength = actionTime;
					
				state = SocialState.Animate;
			}
			else if (state == SocialState.Animate) 
			{
				// Starts a new UpdateAnimation every frame. Each run does one frame's work and
				// then either ends, leaving the state at Animate, or sets Check. Only the bow
				// pause keeps a run going across frames.
				StartCoroutine(UpdateAnimation());
			}
			else if (state == SocialState.FinishAnimate) 
			{
				// FinishingAnimation looks at the model named by turn.
				if (FinishingAnimation()) 
				{
					return;
				}
				
				if (turn == SocialTurn.Player) 
				{
					state = SocialState.PlayerAction;
				}
				else 
				{
					state = SocialState.NpcAction;
				}
			}
			else if (state == SocialState.Check) 
			{
				if(!statusWaiting)
				{
					CheckStatus();
				}
			}
			else if (state == SocialState.Finish ||
					 state == SocialState.Dead)
			{				
				// ReturnToWorld clears isActive before its first yield. Update therefore returns
				// early from the next frame on, and this line starts ReturnToWorld only once.
				StartCoroutine(ReturnToWorld());
			}
		}
		
		public void OnGUI() 
		{
			// Drawn only during an encounter and while WindowManager is not locked. The window is
			// focused again on every GUI event.
			if ( isActive && ! WindowManager.isLocked  ) 
			{
				GUI.matrix = GUIScaleManager.GetMatrix(true, false);
				GUI.skin = GUIScaleManager.GetSkin();

				windowRect = GUI.Window ( 20, windowRect, WindowFunction, string.Empty, "blank_bg" );
				
				GUI.FocusWindow ( 20 );
			}
		}
		
		public void WindowFunction (int windowID) 
		{
			
			if ( windowID == 20 ) 
			{	
				if ( state == SocialState.None ) 
				{
                    return;
				}
				
				int xCenter = GUIScaleManager.GetGUIWidth(true, false)/2;
				
				// Debug mode overlays the result text, the aggressiveness breakdown and both
				// wolves' social stats near the top centre.
				if(isDebug)
				{
					GUI.TextArea(new Rect(xCenter-200, 20, 200, 60), playerResults);
					GUI.TextArea(new Rect(xCenter, 20, 200, 60), npcChance);
					GUI.Box(new Rect(xCenter-200, 80, 200, 180), playerWolf.GetSocialStats());
					GUI.Box(new Rect(xCenter, 80, 200, 180), npcWolf.GetSocialStats() + "\nLevel : " + npcBehaviorLevel);
				}
					
				GUILayout.BeginArea(new Rect(guiXPosition, 0, windowWidth, windowHeight));
				GUILayout.BeginVertical("box");
				
				// In the Player state the left panel lists the choices. Run and Aggressive always
				// appear. When the level is above 0, a territorial encounter adds Neutral and
				// Submissive, and an affiliative one adds the level and wild-card buttons in
				// affiliativeOrder.
				if(state == SocialState.Player)
				{
					if(GUILayout.Button(GetRunText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
					{
						playerResults = GetRunText();
						playerAction = SocialAction.Run;
					}
					
					if(GUILayout.Button(GetAggressiveText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
					{
						playerResults = GetAggressiveText();
						playerAction = SocialAction.Aggressive;
					}
					
					if(npcBehaviorLevel > 0)
					{
						if(missionType == SocialMissionType.Territorial)
						{	
							if(GUILayout.Button(GetNeutralText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
							{
								playerResults = GetNeutralText();
								playerAction = SocialAction.Neutral;
							}
							
							if(GUILayout.Button(GetSubmissiveText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
							{
								playerResults = GetSubmissiveText();
								playerAction = SocialAction.Submissive;
							}
						}
						else
						{
							// Both affiliative buttons set the same action. SetNpcBehavior tells
							// them apart by the text left in playerResults.
							if(affiliativeOrder == 1)
							{
								if(GUILayout.Button(GetAffiliativeLevelText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
								{
									playerResults = GetAffiliativeLevelText();
									playerAction = SocialAction.Affiliative;
								}
								
								if(GUILayout.Button(GetAffiliativeWildCardText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
								{
									playerResults = GetAffiliativeWildCardText();
									playerAction = SocialAction.Affiliative;
								}
							}
							else
							{
								if(GUILayout.Button(GetAffiliativeWildCardText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
								{
									playerResults = GetAffiliativeWildCardText();
									playerAction = SocialAction.Affiliative;
								}
								
								if(GUILayout.Button(GetAffiliativeLevelText(), GUIScaleManager.IsMobile()?"button_social_mobile":"button_social"))
								{
									playerResults = GetAffiliativeLevelText();
									playerAction = SocialAction.Affiliative;
								}
							}
						}
					}
				}
				else if(!hasMate)
				{	
					// Outside the Player state, when there is no mate, the left panel only shows
					// the text of the player's last choice or result.
					GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						GUILayout.Label(playerResults);
						GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					
					GUILayout.Space(5);
				}
				else
				{	
					// Once the NPC has accepted the player, the left panel becomes the mate name
					// entry.
					GUILayout.FlexibleSpace();
					GUILayout.BeginHorizontal();
					GUILayout.Label("Mate Name:");
					GUILayout.EndHorizontal();
					
					GUILayout.BeginHorizontal();
					GUILayout.Space(10);
					
					GUI.SetNextControlName("NameText");
					// The field is blanked while the timer's remainder within a blink period is
					// under half a period. With nameBlinkDuration 0.5 and nameBlinkRepeats 3, the
					// timer starts at 2.5 * 0.5 = 1.25 s. It is blank from 1.25 to 1.0, from 0.75
					// to 0.5 and from 0.25 to 0, giving three blanks.
					bool blink = (nameBlinkTimer > 0 && (nameBlinkTimer % nameBlinkDuration < nameBlinkDuration / 2));
					if(!blink)
					{
						// Text entry is only read while the field is visible, and input is cut to
						// 11 characters.
						mateName = GUILayout.TextField(mateName, "textfield_small", GUILayout.Width(221));
						
						if(mateName.Length > 11)
						{
							mateName = mateName.Substring(0,11);
						}
					}
					else
					{
						GUILayout.TextField(string.Empty, "textfield_small", GUILayout.Width(221));
					}

					// Focus is requested once, after SetNextControlName has named the field.
					if(focus)
					{
						GUI.FocusControl ("NameText");
						focus = false;
					}

					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					GUILayout.Space(10);
					
					GUILayout.BeginHorizontal();
					GUILayout.FlexibleSpace();
					// Either the button or a Return key-up confirms, since && binds before ||. The
					// event is then marked as used for the rest of the GUI code.
					if( GUILayout.Button("Leave Arena", "button_social") || Event.current.keyCode == KeyCode.Return && Event.current.type == EventType.KeyUp ) 
					{
						Event.current.Use();
						
						bool nameOK = true;
						// When single-player name filtering is on and the filter changes the name,
						// the filtered name replaces the entry. The field then blinks with a sound
						// instead of finishing, and the player has to confirm again.
						if (Lexicon.FilterNamesInSP && mateName != Lexicon.FilteredName(mateName, true, false, false) )
						{
							mateName = Lexicon.FilteredName(mateName, true, false, false);
							nameOK = false;
						}
						
						if (nameOK)
						{
							npcWolf.ProperName = mateName;
							state = SocialState.Finish;
						}
						else
						{
							nameBlinkTimer = (nameBlinkRepeats - 0.5f) * nameBlinkDuration;
							audio.PlayOneShot(blinkSound);
						}
					}
					
					GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
					GUILayout.FlexibleSpace();
				}
				
				GUILayout.EndVertical();
				GUILayout.EndArea();
				
				// The right panel is hidden in the Npc state, before the NPC's reply is known. In
				// affiliative mode it draws npcHeartLevel - 1 hearts, so level 1 shows none and
				// level 4 shows three.
				if(state != SocialState.Npc)
				{
					GUILayout.BeginArea(new Rect(GUIScaleManager.GetGUIWidth(true,false)-(guiXPosition+windowWidth), 0, windowWidth, windowHeight));
					GUILayout.BeginVertical("box");
				
					if(missionType == SocialMissionType.Affiliative)
					{
						GUILayout.BeginHorizontal();
							GUILayout.FlexibleSpace();
						
							for(int i=0; i<npcHeartLevel-1; i++)
							{
								GUILayout.Box(string.Empty, "heart");
							}
							
							GUILayout.FlexibleSpace();
						GUILayout.EndHorizontal();
						GUILayout.Space(5);
					}
						
					GUILayout.BeginHorizontal();
						GUILayout.FlexibleSpace();
						GUILayout.Label(npcResults);
						GUILayout.FlexibleSpace();
					GUILayout.EndHorizontal();
						
					GUILayout.Space(5);
				
					GUILayout.EndVertical();
					GUILayout.EndArea();
				}
			}
		}
		
		/// <summary>
		/// Called once per frame in the Animate state. It freezes gestures at set points and moves
		/// a wolf through any walk-up sequence. It also counts the clips still in motion, and sets
		/// Check once nothing moves and animationLength has run out.
		/// </summary>
		public IEnumerator UpdateAnimation () 
		{
			if (isAnimationWaiting) 
			{
				yield break;
			}
			
			Animation anim;
			
			if (turn == SocialTurn.Player) 
			{
				anim = playerModel.animation;
			}
			else 
			{
				anim = npcModel.animation;
			}
			
			if (doFullAnim) 
			{
				int playing = 0;
				
				animationLength -= Time.deltaTime;
				
				// Frozen clips (speed 0) no longer count as playing, so the turn can end with the
				// pose held. ContinueAnimation lets them finish on that wolf's next turn.
				foreach(AnimationState item in anim) 
				{
					float nt = item.normalizedTime;
					
					// Freeze points: Avert_Gaze at two thirds of its length; the ears, Roll and
					// non-bow Crouch_only at half; the T clips at two fifths.
					if (item.name == "Avert_Gaze") 
					{
						if (item.time >= (item.length*2)/3) 
						{
							item.speed = 0;
						}
					}
					else if (item.name == "Ears_pricked" ||
							 item.name == "Ears_back" ||
							(item.name == "Crouch_only" && !isBowPlaying) ||
							 item.name == "Roll") 
					{
						if (item.time >= item.length/2) 
						{
							item.speed = 0;
						}
					}
					else if (item.name == "T1" ||
							 item.name == "T2" ||
							 item.name == "T3" ||
							 item.name == "T3.5" ||
							 item.name == "T4") 
					{
						if (item.time >= (item.length*2)/5) 
						{
							item.speed = 0;
						}
					}
					else if (item.name == "Lunge_forward_bite" && anim.IsPlaying("Lunge_forward_bite")) 
					{
						if (turn == SocialTurn.Player) 
						{
							playerFSM.transform.position = 	playerStart + playerFSM.transform.TransformDirection(Vector3.forward) * nt * 1.1f;
						}
						else 
						{ 
							npcFSM.transform.position = npcStart + npcFSM.transform.TransformDirection(Vector3.forward) * nt * 1.1f;
						}
					}
					else if (item.name == "Grin" && isBowFirstTime && item.time >= item.length/3) 
					{
						item.speed = 0;
						
						anim["Crouch_only"].speed = 0;
						anim["Grin"].speed = 0;
						
						isAnimationWaiting = true;
						
						yield return new WaitForSeconds(2.0f);
		
						isAnimationWaiting = false;
						
						anim["Crouch_only"].speed = 0.75f;
						anim["Grin"].speed = 1;
						
						isBowFirstTime = false;
					}
	
					// Only non-locomotion clips that are playing forward count. Idle, Gallop,
					// Tail_motion and Trot are left out.
					if (item.name != "Idle" &&
						item.name != "Gallop" &&
						item.name != "Tail_motion" &&
						item.name != "Trot" &&
						anim.IsPlaying(item.name) &&
						item.speed > 0) 
					{			
						playing ++;
					}
				}
				
				// Charge: the wolf gallops forward at 2.5 units per second until it is within 1.8
				// of the target, then lunges. It holds its position while Lunge_forward_bite
				// plays. When the lunge stops, it gallops backwards (speed -1) until it is more
				// than 2.51 away, then returns to Idle and clears the flag.
				if (isBitePlaying) 
				{
					if (anim.IsPlaying("Gallop")) 
					{
						if (turn == SocialTurn.Player) 
						{
							if (! isBiteReverse) 
							{
								Vector3 playerPosition = bitePosition + playerFSM.transform.TransformDirection(Vector3.forward) * Time.deltaTime * 2.5f;
								
								// The player's charge is measured against the NPC's starting
								// position, and the NPC's against the player's current position.
								float distance = Vector3.Distance(npcStart, playerPosition);
								playerFSM.transform.position = playerPosition;
								
								bitePosition = playerFSM.transform.position;
								
								// Cross-fading to Idle with StopAll ends Gallop, so the next frame
								// takes the lunge branch.
								if (distance < 1.8f) 
								{
									playerFSM.transform.position = playerPosition;
									playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									playerModel.animation.CrossFade("Lunge_forward_bite");
								}
							}
							else 
							{
								Vector3 playerPosition = bitePosition + playerFSM.transform.TransformDirection(-Vector3.forward) * Time.deltaTime * 2.5f;
								
								float distance = Vector3.Distance(npcStart, playerPosition);
								playerFSM.transform.position = playerPosition;
								
								bitePosition = playerFSM.transform.position;
								
								if (distance > 2.51f) 
								{
									playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									playerModel.animation["Gallop"].speed = 1;
									isBitePlaying = false;
								}
							}
						}
						else 
						{
							if (! isBiteReverse) 
							{					
								Vector3 npcPosition = bitePosition + npcFSM.transform.TransformDirection(Vector3.forward) * Time.deltaTime * 2.5f;
								
								float distance = Vector3.Distance(playerGo.transform.position, npcPosition);
								npcFSM.transform.position = npcPosition;
								
								bitePosition = npcFSM.transform.position;
								
								if (distance < 1.8f) 
								{
									npcFSM.transform.position = npcPosition;
									npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									npcModel.animation.CrossFade("Lunge_forward_bite");
								}
							}
							else 
							{
								Vector3 npcPosition = bitePosition + npcFSM.transform.TransformDirection(-Vector3.forward) * Time.deltaTime * 2.5f;
								
								float distance = Vector3.Distance(playerGo.transform.position, npcPosition);
								npcFSM.transform.position = npcPosition;
								
								bitePosition = npcFSM.transform.position;
								
								if (distance > 2.51f) 
								{
									npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									npcModel.animation["Gallop"].speed = 1;
									isBitePlaying = false;
								}
							}
						}
					}
					else if (anim.IsPlaying("Lunge_forward_bite")) 
					{
						if(turn == SocialTurn.Player)
						{
							playerFSM.transform.position = bitePosition;
						}
						else
						{
							npcFSM.transform.position = bitePosition;
						}
					}
					else 
					{
						// Neither Gallop nor the lunge is playing, which means the lunge has
						// ended, so the wolf starts galloping backwards.
						if (turn == SocialTurn.Player) 
						{
							playerFSM.transform.position = bitePosition;
							playerModel.animation["Gallop"].speed = -1;
							playerModel.animation.CrossFade("Gallop");
							isBiteReverse = true;
						}
						else 
						{
							npcFSM.transform.position = bitePosition;
							npcModel.animation["Gallop"].speed = -1;
							npcModel.animation.CrossFade("Gallop");
							isBiteReverse = true;
						}
					}
					
					// The sequence counts as playing until the retreat has finished.
					if (isBitePlaying) 
					{ 
						playing ++;
					}
				}
	
				// Sniffing follows the same pattern at 1 unit per second. The wolf approaches to
				// within sniffDistance of the other wolf's current position, plays Sniff_noses in
				// place, then trots backwards until it is more than 2.51 away.
				if (isSniffPlaying) 
				{
					if (anim.IsPlaying("Trot")) 
					{
						if (turn == SocialTurn.Player) 
						{
							if (!isSniffReverse) 
							{
								Vector3 playerPosition = sniffPosition + playerFSM.transform.TransformDirection(Vector3.forward) * Time.deltaTime;
								
								float distance = Vector3.Distance(npcFSM.transform.position, playerPosition);
								playerFSM.transform.position = playerPosition;
								
								sniffPosition = playerFSM.transform.position;
								
								if (distance < sniffDistance) 
								{
									playerFSM.transform.position = playerPosition;
									playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									playerModel.animation.CrossFade("Sniff_noses");
								}
							}
							else 
							{
								Vector3 playerPosition = sniffPosition + playerFSM.transform.TransformDirection(-Vector3.forward) * Time.deltaTime;
								
								float distance = Vector3.Distance(npcFSM.transform.position, playerPosition);
								playerFSM.transform.position = playerPosition;
								
								sniffPosition = playerFSM.transform.position;
								
								if (distance > 2.51f) 
								{
									playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									playerModel.animation["Trot"].speed = 1;
									isSniffPlaying = false;
								}
							}
						}
						else 
						{
							if (!isSniffReverse) 
							{					
								Vector3 npcPosition = sniffPosition + npcFSM.transform.TransformDirection(Vector3.forward) * Time.deltaTime;
								
								float distance = Vector3.Distance(playerFSM.transform.position, npcPosition);
								npcFSM.transform.position = npcPosition;
								
								sniffPosition = npcFSM.transform.position;
								
								if (distance < sniffDistance) 
								{
									npcFSM.transform.position = npcPosition;
									npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									npcModel.animation.CrossFade("Sniff_noses");
								}
							}
							else 
							{
								Vector3 npcPosition = sniffPosition + npcFSM.transform.TransformDirection(-Vector3.forward) * Time.deltaTime;
								
								float distance = Vector3.Distance(playerFSM.transform.position, npcPosition);
								npcFSM.transform.position = npcPosition;
								
								sniffPosition = npcFSM.transform.position;
								
								if (distance > 2.51f) 
								{
									npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									npcModel.animation["Trot"].speed = 1;
									isSniffPlaying = false;
								}
							}
						}
					}
					else if (anim.IsPlaying("Sniff_noses")) 
					{
						if(turn == SocialTurn.Player)
						{
							playerFSM.transform.position = sniffPosition;
						}
						else
						{
							npcFSM.transform.position = sniffPosition;
						}
					}
					else 
					{
						if (turn == SocialTurn.Player) 
						{
							playerFSM.transform.position = sniffPosition;
							playerModel.animation["Trot"].speed = -1;
							playerModel.animation.CrossFade("Trot");
							isSniffReverse = true;
						}
						else 
						{
							npcFSM.transform.position = sniffPosition;
							npcModel.animation["Trot"].speed = -1;
							npcModel.animation.CrossFade("Trot");
							isSniffReverse = true;
						}
					}
					
					if ( isSniffPlaying ) 
					{ 
						playing ++;
					}
				}
				
				// Food begging repeats the sniff pattern, stopping within 1.5 units and playing
				// Food_beg.
				if ( isFoodBegPlaying ) 
				{
					if ( anim.IsPlaying("Trot") ) 
					{
						if ( turn == SocialTurn.Player ) 
						{
							if ( !isFoodBegReverse ) 
							{
								Vector3 playerPosition = foodBegPosition + playerFSM.transform.TransformDirection( Vector3.forward ) * Time.deltaTime;
								
								float distance = Vector3.Distance( npcFSM.transform.position, playerPosition );
								playerFSM.transform.position = playerPosition;
								
								foodBegPosition = playerFSM.transform.position;

								if (distance < 1.5f) 
								{
									playerFSM.transform.position = playerPosition;
									playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									playerModel.animation.CrossFade("Food_beg");
								}
							}
							else 
							{
								Vector3 playerPosition = foodBegPosition + playerFSM.transform.TransformDirection( -Vector3.forward ) * Time.deltaTime;
								
								float distance = Vector3.Distance( npcFSM.transform.position, playerPosition );
								playerFSM.transform.position = playerPosition;
								
								foodBegPosition = playerFSM.transform.position;
								
								if ( distance > 2.51f ) 
								{
									playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									playerModel.animation["Trot"].speed = 1;
									isFoodBegPlaying = false;
								}
							}
						}
						else 
						{
							if ( !isFoodBegReverse ) 
							{					
								Vector3 npcPosition = foodBegPosition + npcFSM.transform.TransformDirection( Vector3.forward ) * Time.deltaTime;
								
								float distance = Vector3.Distance( playerFSM.transform.position, npcPosition );
								npcFSM.transform.position = npcPosition;
								
								foodBegPosition = npcFSM.transform.position;
								
								if ( distance < 1.5f ) 
								{
									npcFSM.transform.position = npcPosition;
									npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									npcModel.animation.CrossFade("Food_beg");
								}
							}
							else 
							{
								Vector3 npcPosition = foodBegPosition + npcFSM.transform.TransformDirection( -Vector3.forward ) * Time.deltaTime;
								
								float distance = Vector3.Distance( playerFSM.transform.position, npcPosition );
								npcFSM.transform.position = npcPosition;
								
								foodBegPosition = npcFSM.transform.position;
								
								if ( distance > 2.51f ) 
								{
									npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
									npcModel.animation["Trot"].speed = 1;
									isFoodBegPlaying = false;
								}
							}
						}
					}
					else if ( anim.IsPlaying( "Food_beg" ) ) 
					{
						if ( turn == SocialTurn.Player )
						{
							playerFSM.transform.position = foodBegPosition;
						}
						else
						{
							npcFSM.transform.position = foodBegPosition;
						}
					}
					else 
					{
						if ( turn == SocialTurn.Player ) 
						{
							playerFSM.transform.position = foodBegPosition;
							playerModel.animation["Trot"].speed = -1;
							playerModel.animation.CrossFade("Trot");
							isFoodBegReverse = true;
						}
						else 
						{
							npcFSM.transform.position = foodBegPosition;
							npcModel.animation["Trot"].speed = -1;
							npcModel.animation.CrossFade("Trot");
							isFoodBegReverse = true;
						}
					}
					
					if ( isFoodBegPlaying ) 
					{ 
						playing ++;
					}
				}
				
				
				
		
				// With actionTime 2, the phase lasts at least 2 seconds, even if every clip
				// finished or froze sooner.
				if ( playing > 0 || animationLength >= 0.0f ) 
				{
					yield break;
				}
			}
			
			state = SocialState.Check;
		}
		
		/// <summary>
		/// Puts every clip on the current turn's model back to speed 1. This releases frozen poses
		/// and also resets clips that were playing in reverse or at 0.75 speed.
		/// </summary>
		public void ContinueAnimation() 
		{
			Animation anim;
		
			if ( turn == SocialTurn.Player ) 
			{
				anim = playerModel.animation;
			}
			else 
			{
				anim = npcModel.animation;
			}
			
			foreach ( AnimationState item in anim ) 
			{
				item.speed = 1;	
			}
		}
		
		/// <summary>
		/// True while any clip other than Idle, Gallop and Tail_motion is playing on the current
		/// turn's model. False when full animation is off or the NPC model is gone. Unlike in
		/// UpdateAnimation, Trot counts here.
		/// </summary>
		public bool FinishingAnimation () 
		{
			Animation anim = null;
			
			if ( turn == SocialTurn.Player ) 
			{
				anim = playerModel.animation;
			}
			else 
			if(npcModel)
			{
				anim = npcModel.animation;
			}
			
			if ( doFullAnim && anim != null) 
			{
				foreach ( AnimationState item in anim ) 
				{
					if ( item.name != "Idle" &&
						 item.name != "Gallop" &&
						 item.name != "Tail_motion" &&
						 anim.IsPlaying ( item.name ) ) 
					{						
							return true;
					}
				}
			}
			
			return false;
		}
		
		/// <summary>
		/// Checks in a fixed order: player death, player ran, NPC death, NPC ran, and otherwise
		/// hands the turn over. statusWaiting stays set until the chosen branch is done.
		/// </summary>
		public IEnumerator CheckTerritorialStatus()
		{
			statusWaiting = true;
			
			if ( playerWolf.health == 0) 
			{
				playerResults = "You died";
				
				// Dead is set before the wait, so Update starts ReturnToWorld on the next frame
				// while this coroutine is still waiting.
				state = SocialState.Dead;
			
				yield return new WaitForSeconds(4);
				statusWaiting = false;
				yield break;
			}
			else
			if ( GetLastPlayerAction() == SocialAction.Run ) 
			{	
				state = SocialState.Finish;
				statusWaiting = false;
				yield break;
			}
			else
			if ( npcWolf.health == 0) 
			{
				npcResults = "You killed the stranger";
				strangerIsDead = true;
				yield return new WaitForSeconds(4);
				state = SocialState.Finish;
				statusWaiting = false;
				yield break;
			}
			else
			if ( GetLastNpcAction() == SocialAction.Run ) 
			{
				// An NPC that ran after its last behavior was Submissive is reported as having
				// submitted; otherwise it is reported as having run.
				if(GetLastNpcBehaviorAction() == SocialAction.Submissive)
				{
					mission.RegisterEvent(MissionEvent.SocialWolfSubmitted);
				}
				else
				{
					mission.RegisterEvent(MissionEvent.SocialWolfRan);
				}
				
				yield return new WaitForSeconds(1);

				npcResults = "The wolf ran away";
				npcFSM.EndSocialEncounter(true);
				
				// Waits until the NPC object has been destroyed, which Unity's null check reports
				// as false.
				while(npcWolf)
				{
					yield return null;
				}
				
				
				if ( playerWolf.isHome ) 
				{
					playerResults = "You defended your home";
				}
				else 
				{
					playerResults = "You dominated this wolf";
				}
				state = SocialState.Finish;
				
				statusWaiting = false;
				yield break;
			}
			else
			if ( turn == SocialTurn.Player ) 
			{
				state = SocialState.Npc;
				
				turn = SocialTurn.Npc;
			}
			else 
			{
				state = SocialState.Player;
				
				turn = SocialTurn.Player;
			}
			
			statusWaiting = false;

		}
		
		/// <summary>
		/// Checks for acceptance, then rejection, and otherwise hands the turn over. Acceptance
		/// needs a heart level above 5 after the NPC's own turn. It leaves the state at Check, so
		/// this branch runs again every frame until the name entry sets Finish.
		/// </summary>
		public IEnumerator CheckAffiliativeStatus()
		{
			statusWaiting = true;
			
			if ( npcHeartLevel > 5 && turn != SocialTurn.Player) 
			{
				npcResults = "This wolf becomes your mate";
				focus = true;
				hasMate = true;
				
				statusWaiting = false;
				yield break;
			}
			else
			if ( GetLastNpcAction() == SocialAction.Run || npcBehaviorLevel == 0 ) 
			{
				// Rejection follows an NPC Run, which AggressiveAffiliativeAction records, or the
				// level falling to 0. The hearts are emptied before the wait.
				npcGo.audio.volume = heartVolume;
				npcGo.audio.PlayOneShot(loseHeartSound);
				
				npcHeartLevel = 0;
				
				yield return new WaitForSeconds(2);
				npcResults = "The wolf rejected you as a mate";
				
				npcFSM.EndSocialEncounter(true);
				
				while(npcWolf)
				{
					yield return null;
				}
				
				hasMate = false;
				
				state = SocialState.Finish;
				
				statusWaiting = false;
				yield break;
			}
			else
			if ( turn == SocialTurn.Player ) 
			{
				state = SocialState.Npc;
				
				turn = SocialTurn.Npc;
			}
			else
			{
				state = SocialState.Player;
				
				turn = SocialTurn.Player;
			}
			
			statusWaiting = false;
		}
		
		public void CheckStatus() 
		{
			if(missionType == SocialMissionType.Territorial)
			{
				StartCoroutine(CheckTerritorialStatus());
			}
			else
			{
				StartCoroutine(CheckAffiliativeStatus());
			}
		}
		
		/// <summary>
		/// Started from the Finish or Dead state. It lets the remaining animations play out and
		/// restores the world controls. It then either handles a death or reports the outcome; for
		/// a mate, it hands the NPC over to the player before destroying the NPC's object.
		/// </summary>
		public IEnumerator ReturnToWorld () 
		{
			Debug.Log("ST: ReturnToWorld");
			// Cleared first, so Update stops restarting this coroutine.
			isActive = false;
				
			if(hasMate)
			{ 
				audio.volume = mateVolume;
				audio.PlayOneShot(mateSound);
				// The first mate ever triggers a one-off dialog through QuestAlert, with the
				// dialog index depending on the loaded level.
				if (!StrangerWolfTrigger.firstMate)
				{
					StrangerWolfTrigger.firstMate = true;
					
					QuestAlert dialogs = (QuestAlert) GameObject.FindObjectOfType(typeof(QuestAlert));
					dialogs.StartCoroutine( dialogs.ShowDialog( Application.loadedLevel == 3 ? 37 : 2 ) );
				}
			}
			
			// After a death the player's animations are not awaited. The NPC's animations are
			// awaited only while it exists and was not killed.
			if ( state != SocialState.Dead ) 
			{
				turn = SocialTurn.Player;
			
				ContinueAnimation();
				
				while ( FinishingAnimation() ) 
				{
					yield return null;
				}
			}
			
			if(npcWolf && !strangerIsDead)
			{
				turn = SocialTurn.Npc;
			
				ContinueAnimation();
				
				while ( FinishingAnimation() ) 
				{
					yield return null;
				}
			}
			
			ToggleGUI ( false );
			
			if ( state == SocialState.Dead )
			{	 
				if(GlobalStated.CurrentEpisode == WQEpisode.Ep2)
				{
					Ep2MissionManager.StrangerWolfFailure();
				}
				
				// The NPC leaves the scene, and the coroutine waits for its object to be
				// destroyed, with statusWaiting set in the meantime.
				npcFSM.EndSocialEncounter(true);
				
				statusWaiting = true;
		
				while(npcWolf)
				{
					yield return null;
				}
				
				statusWaiting = false;
			}
			else
			{
				if(GlobalStated.CurrentEpisode == WQEpisode.Ep2)
				{
					if(GetLastPlayerAction() == SocialAction.Run)
					{
						Ep2MissionManager.StrangerWolfFailure();
					}
					else
					{
						Ep2MissionManager.StrangerWolfSuccess();
					}
				}
				
				// Upward messages need no receiver. The counter is only incremented when the
				// encounter did not end in death.
				SendMessageUpwards("IncrementNPCsMet", SendMessageOptions.DontRequireReceiver);
				
				StartCoroutine(playerGo.GetComponent<WolfWalker>().UseLowQualityModel());
				
				// The player fades back to Idle over fadeTime, and its gesture clips are rewound
				// before its FSM leaves the encounter.
				playerModel.animation.CrossFade("Idle", fadeTime, PlayMode.StopAll);
				ResetPlayerAnimations();
				
				playerFSM.EndSocialEncounter(true);

				if(hasMate)
				{
					// The NPC is registered as a mate only if the player has none; its object is
					// destroyed in either case.
					if(! WolfWalker.singleton.mate)
					{
						WolfWalker.singleton.SetMate(npcWolf);
					}
					
					DetectionRegistry.RemoveCreature(npcFSM, CreatureType.Wolf);
					Destroy(npcGo.gameObject);
					mission.RegisterEvent(MissionEvent.SocialMateAdded);
				}
				else if(missionType == SocialMissionType.Affiliative)
				{
					mission.RegisterEvent(MissionEvent.SocialMateRejected);
				}
						
				mission.RegisterEvent(MissionEvent.SocialWolfEnded);
			}
			
			
			
			// This final cleanup runs on both paths and leaves the controller ready for another
			// StartSocialEncounter.
			SendMessageUpwards("EndEncounter", true, SendMessageOptions.DontRequireReceiver);
			socialEncounterOn = false;
			state = SocialState.None;
			
			WindowManager.otherIsOpen = false;
		}
		
		/// <summary>
		/// Ends the encounter from the player's side straight away, setting Finish with no Animate
		/// phase. At level 1 or below, the results text keeps the button label set by
		/// WindowFunction.
		/// </summary>
		public void RunAction()
		{
			if(isRunning)
			{
				return;
			}
			
			isRunning = true;
			
			SocialAction playerActionValue = SocialAction.Run;
			
			playerActionHistory.Add(playerActionValue);
			
			if(npcBehaviorLevel > 1)
			{
				if(missionType == SocialMissionType.Territorial)
				{	
					if(playerWolf.isHome)
					{
						playerResults = "You submitted to the stranger";
					}
					else
					{
						playerResults = "You left\n" + npcWolf.ProperName + "'s\nterritory";
					}
				}
				else 
				{
					playerResults = "You avoided this dispersal wolf";
				}
					
			}
			StartCoroutine(playerGo.GetComponent<WolfWalker>().UseLowQualityModel());
			
			playerModel.animation.CrossFade("Idle", fadeTime, PlayMode.StopAll);
			ResetPlayerAnimations();
			
			playerFSM.EndSocialEncounter(true);
			
			state = SocialState.Finish;
			
			isRunning = false;
		}		
		
		/// <summary>
		/// At level 0 only a message is shown and nothing is recorded. Otherwise a level 3 or 4 NPC
		/// takes damage, the action is recorded, the NPC's level rises by one to at most 4, and the
		/// player's animation follows the new level.
		/// </summary>
		public void AggressiveTerritorialAction()
		{	
			if(npcBehaviorLevel == 0)
			{
				playerResults = "You approach the unknown wolf";
			}
			else
			{
				if(npcBehaviorLevel > 2)
				{
					// Example: attack force 10, modifier 2 and defense 5 give 10 * 2 - 5 = 15
					// damage. Negative results are raised to 0.
					float damage = playerWolf.AttackForce() * damageModifierLv4 - npcWolf.DefenseForce();
					
					if(damage < 0)
					{
						damage = 0;
					}
					
					npcWolf.Damage(damage);
				}
				
				SocialAction playerActionValue = SocialAction.Aggressive;
				
				playerActionHistory.Add(playerActionValue);
				
				SetNpcBehavior(playerActionValue);
				
				playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
				ResetPlayerAnimations();
				
				if(Application.isEditor)
				{
					print("stranger is a level "+npcBehaviorLevel);
				}
				
				// The switch reads the level after SetNpcBehavior raised it. Level 4 starts the
				// charge, which UpdateAnimation carries out.
				switch(npcBehaviorLevel)
				{
					case 1:
						// Growl
						playerModel.animation.CrossFade("T3");
						
						break;
						
					case 2:
						// Rise
						playerModel.animation.CrossFade("Ears_pricked");
						
						// Growl
						playerModel.animation.CrossFade("T2");
						
						break;
						
					case 3:
						// Rise
						playerModel.animation.CrossFade("Ears_pricked");
						
						//Snarl Animation
						playerModel.animation.CrossFade("Snarl_only");
						
						playerModel.animation.CrossFade("Bite_only");
						
						// Growl
						playerModel.animation.CrossFade("T1");
						
						if(growlSound != null)
						{
							playerAudio.PlayOneShot(growlSound);
						}
						break;
						
					case 4:
						// Charge Animation
						playerModel.animation.CrossFade("Gallop");
						
						// Launch Character
						isBitePlaying = true;
						isBiteReverse = false;
						
						bitePosition = playerFSM.transform.position;
						
						if(biteSound != null)
						{
							playerAudio.PlayOneShot(biteSound);
						}
						
						break;
				}

			}
		}
		
		/// <summary>
		/// In courtship, aggression makes the NPC run. The Run entry leads CheckAffiliativeStatus
		/// to reject the player.
		/// </summary>
		public void AggressiveAffiliativeAction()
		{			
			npcModel.animation.CrossFade("Idle", fadeTime, PlayMode.StopAll);
			ResetPlayerAnimations();
			
			npcActionHistory.Add(SocialAction.Run);
			
			npcResults = GetRunText();
		}
		
		public void AggressiveAction()
		{
			if(missionType == SocialMissionType.Territorial)
			{
				AggressiveTerritorialAction();
			}
			else
			{
				AggressiveAffiliativeAction();
			}
		}
		
		/// <summary>
		/// Only records the choice; the NPC's answer comes from NpcTerritorialAction.
		/// </summary>
		public void NeutralAction()
		{
			SocialAction playerActionValue = SocialAction.Neutral;
				
			playerActionHistory.Add(playerActionValue);
			
			playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
			ResetPlayerAnimations();
		}
		
		/// <summary>
		/// Lowers the NPC's level by one, to no less than 1. The player's display is picked from
		/// the level before the drop, so submitting to a level 3 wolf plays the crouch and T4.
		/// </summary>
		public void SubmissiveAction()
		{			
			int previousNpcBehaviorLevel = npcBehaviorLevel;
			
			SocialAction playerActionValue = SocialAction.Submissive;
				
			playerActionHistory.Add(playerActionValue);
			
			SetNpcBehavior(playerActionValue);
			
			playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
			ResetPlayerAnimations();
			
			switch(previousNpcBehaviorLevel)
			{
				case 1: 
						// Avert Gaze Animation
						playerModel.animation.CrossFade("Avert_Gaze");
					
						// Whine
						playerModel.animation.CrossFade("T3.5");
						
						if(whineSound != null)
						{
							playerAudio.PlayOneShot(whineSound);
						}
					
						break;
					
				case 2: 
						// Avert Gaze and Bow Head and Ears Down Animation
						playerModel.animation.CrossFade("Avert_Gaze");
						
						playerModel.animation.CrossFade("Idle_head_down");
					
						playerModel.animation.CrossFade("Ears_back");
					
						// Whine
						playerModel.animation.CrossFade("T3.5");
					
						if(whineSound != null)
						{
							playerAudio.PlayOneShot(whineSound);
						}
					break;
					
				case 3: 
						// Avert Gaze and Crouch Then Bow Head and Ears Down Animation
						playerModel.animation.CrossFade("Avert_Gaze");
						
						playerModel.animation.CrossFade("Idle_head_down");
					
						playerModel.animation.CrossFade("Ears_back");
					
						playerModel.animation.CrossFade("Crouch_only");
					
						// Whine
						playerModel.animation.CrossFade("T4");
					
						if(whineSound != null)
						{
							playerAudio.PlayOneShot(whineSound);
						}
						break;
					
				case 4: 
						// Lie on Back Animation
						playerModel.animation.CrossFade("Roll");
						
						// Whine
						playerModel.animation.CrossFade("T4");
					
						if(whineSound != null)
						{
							playerAudio.PlayOneShot(whineSound);
						}
						break;
			}
		}
		
		/// <summary>
		/// Counts the attempt before SetNpcBehavior compares it with the budget. The animation is
		/// chosen from the new level minus one, clamped to 4. A rise to 3 plays the trot and sniff,
		/// to 4 the bow, and to 5 or more the food beg; level 1 plays nothing.
		/// </summary>
		public void AffiliativeAction()
		{		
			SocialAction playerActionValue = SocialAction.Affiliative;
				
			playerActionHistory.Add(playerActionValue);
			
			affiliativeAttempts ++;
			
			SetNpcBehavior(playerActionValue);
						
			playerModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
			ResetPlayerAnimations();
			
			int npcAffiliativeLevel = npcBehaviorLevel-1;
				
			if(npcAffiliativeLevel > 4)
			{
				npcAffiliativeLevel = 4;
			}
			
			switch(npcAffiliativeLevel)
			{
				case 1: 
						// Swaying Tail Animation
						playerModel.animation.CrossFade("Tail_motion");
						
						break;
					
				case 2: 
						// Trot and Sniff Animation
						playerModel.animation.CrossFade("Trot");
						// Launch Character
						isSniffPlaying = true;
						isSniffReverse = false;
						
						sniffPosition = playerFSM.transform.position;
						
						if(sniffNosesSound != null)
						{
							playerAudio.PlayOneShot(sniffNosesSound);
						}
						break;
					
				case 3: 
						// Crouch and Bow Animation
						playerModel.animation.CrossFade("Crouch_only");
						
						playerModel.animation.CrossFade("Grin");
						
						isBowFirstTime = true;
						isBowPlaying = true;
						bowLastTime = 0;
										
						if(grinSound != null)
						{
							playerAudio.PlayOneShot(grinSound);
						}
						
						break;
					
				case 4: 
						// Trot and Beg
						playerModel.animation.CrossFade("Trot");
						
						isFoodBegPlaying = true;
						isFoodBegReverse = false;
						
						foodBegPosition = playerFSM.transform.position;
						
						if(foodBegSound != null)
						{
							playerAudio.PlayOneShot(foodBegSound);
						}
						break;
			}
		}
		
		/// <summary>
		/// Aggressive raises the level by one up to 4, and Submissive lowers it by one down to 1,
		/// saving the old level only when it changes. Affiliative raises the level when the level
		/// button was pressed and lowers it once wild-card presses use up the budget; otherwise it
		/// leaves the level alone.
		/// </summary>
		public void SetNpcBehavior(SocialAction action)
		{
			if(Application.isEditor)
			{
				print("NPC behavior level: " + npcBehaviorLevel);
			}
			
			if ( action == SocialAction.Aggressive ) 
			{
				// Check previous state of nonaggression
				if(npcBehaviorLevel < 4)
				{
					npcPreviousBehaviorLevel = npcBehaviorLevel;
	
					npcBehaviorLevel ++;
				}
				npcBehavior = behaviorStates[npcBehaviorLevel];
			}
			else if (action == SocialAction.Submissive ) 
			{
				
				if(npcBehaviorLevel >= 2)
				{
					npcPreviousBehaviorLevel = npcBehaviorLevel;
					
					npcBehaviorLevel --;
				}
				npcBehavior = behaviorStates[npcBehaviorLevel];
			}
			else if (action == SocialAction.Affiliative ) 
			{
				// Example: with a budget of 2, a first wild-card press leaves the level alone and
				// a second one drops it. Any level change resets the attempt count through
				// AffiliativeLevelChange.
				if (playerResults == GetAffiliativeLevelText()) 
				{
					npcPreviousBehaviorLevel = npcBehaviorLevel;
					
					npcBehaviorLevel ++;
					
					AffiliativeLevelChange();
				}
				else if (affiliativeAttempts >= maxAffiliativeAttempts) 
				{
					npcPreviousBehaviorLevel = npcBehaviorLevel;
					
					npcBehaviorLevel --;
					
					AffiliativeLevelChange();
				}
				
				if(npcBehaviorLevel > 4)
				{
					npcBehavior = behaviorStates[4];
				}
				else
				{
					npcBehavior = behaviorStates[npcBehaviorLevel];
				}
			}
		}
		
		/// <summary>
		/// Only a level 4 NPC uses a nonzero multiplier. At other levels the result is minus the
		/// player's defense, which is raised to 0.
		/// </summary>
		public float NpcAttack()
		{
			float modifier = 0;
			
			if(npcBehaviorLevel == 4)
			{
				modifier = damageModifierLv4;
			}
			
			float damage = npcWolf.AttackForce() * modifier - playerWolf.DefenseForce();

			if(damage < 0)
			{
				damage = 0;
			}
			
			return damage;
		}
		
		/// <summary>
		/// Recomputes aggressiveness on each NPC turn, then answers the player's last action. A
		/// Run, an Affiliative or a missing player action leaves the NPC at None with "No action".
		/// </summary>
		public void NpcTerritorialAction()
		{
			// Determine aggressiveness
			CalculateNpcAggressiveness();
							
			// At level 0 the NPC only notices the player and takes its starting level; nothing is
			// recorded.
			if(npcBehaviorLevel == 0)
			{
				SetInitialNpcBehavior();
				npcResults = "The unknown wolf sees you";
			}
			else
			{
				SocialAction npcActionValue = SocialAction.None;
				
				string npcActionResults = "No action";
			
				// Choose npcAction
				SocialAction playerAction = GetLastPlayerAction();
				
				// This local hides the playerAction field. Against aggression, an aggressive NPC
				// fights back, biting only at level 4. A non-aggressive NPC submits the first time
				// and runs if it has submitted before.
				if(playerAction == SocialAction.Aggressive)
				{
					if(npcWolf.isAggressive())
					{
						if(npcBehaviorLevel > 3)
						{
							// Body Damage
							playerWolf.Damage(NpcAttack());
						}
						
						npcActionValue = SocialAction.Aggressive;
					
						npcActionResults = GetAggressiveText();
					}
					else
					{
						int submissiveCount = 0;
						
						foreach(SocialAction action in npcActionHistory)
						{
							if(action == SocialAction.Submissive)
							{
								submissiveCount += 1;
							}
						}
						
						if(submissiveCount > 0)
						{
							npcActionValue = SocialAction.Run;
							
							npcActionResults = GetRunText();
						}
						else
						{
							npcActionValue = SocialAction.Submissive;
							
							// The text is taken before SetNpcBehavior lowers the level.
							npcActionResults = GetSubmissiveText();
							
							SetNpcBehavior(npcActionValue);
						}
					}
				}
				else if(playerAction == SocialAction.Submissive)
				{
					// The count includes the player's current submission, so the first one is met
					// neutrally. On the second, the NPC jumps to level 4 and strikes with its full
					// attack force, with no defense subtracted.
					int submissiveCount = 0;
						
					foreach(SocialAction action in playerActionHistory)
					{
						if(action == SocialAction.Submissive)
						{
							submissiveCount += 1;
						}
					}
					
					if(submissiveCount < 2)
					{
						npcActionValue = SocialAction.Neutral;
						
						npcActionResults = GetNeutralText();
					}
					else
					{					
						npcPreviousBehaviorLevel = npcBehaviorLevel;
							
						npcBehaviorLevel = 4;
							
						// Body Damage
						playerWolf.Damage(npcWolf.AttackForce());
							
						npcActionValue = SocialAction.Aggressive;
							
						npcActionResults = GetAggressiveText();
					}
				}
				else if(playerAction == SocialAction.Neutral)
				{
					// Check aggressiveness
					if(npcWolf.isAggressive())
					{
						// An aggressive NPC facing a fourth neutral stand-off jumps to level 4,
						// and NpcAttack only deals damage at that level.
						int neutralCount = 0;
						
						foreach(SocialAction action in playerActionHistory)
						{
							if(action == SocialAction.Neutral)
							{
								neutralCount += 1;
							}
						}
						
						if(neutralCount > 3)
						{
							npcPreviousBehaviorLevel = npcBehaviorLevel;
							npcBehaviorLevel = 4;
						}
						
						if(npcBehaviorLevel > 2)
						{
							playerWolf.Damage(NpcAttack());
						}
						
						npcActionValue = SocialAction.Aggressive;
						
						npcActionResults = GetAggressiveText();
					}
					else
					{
						// A non-aggressive NPC at level 1 or below runs. Otherwise its own earlier
						// Neutral answers are counted: with naturalAggressiveness 0.95 it holds
						// its ground twice, with 0.85 once, and then it submits.
						if(npcBehaviorLevel <= 1)
						{
							npcActionValue = SocialAction.Run;
							
							npcActionResults = GetRunText();
						}
						else
						{
							int neutralCount = 0;
						
							foreach(SocialAction action in npcActionHistory)
							{
								if(action == SocialAction.Neutral)
								{
									neutralCount += 1;
								}
							}
							
							if(neutralCount < 2 && npcWolf.naturalAggressiveness > 0.9f)
							{
								npcActionValue = SocialAction.Neutral;
							
								npcActionResults = GetNeutralText();
							}
							else if(neutralCount < 1 && npcWolf.naturalAggressiveness > 0.8f)
							{
								npcActionValue = SocialAction.Neutral;
							
								npcActionResults = GetNeutralText();
							}
							else
							{
								npcActionValue = SocialAction.Submissive;
							
								npcActionResults = GetSubmissiveText();
								
								SetNpcBehavior(npcActionValue);
							}
						}
					}
				}
				
				// Set Animation
				if(npcActionValue == SocialAction.None || npcActionValue == SocialAction.Neutral)
				{
					npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
					ResetNpcAnimations();
				}
				else if(npcActionValue == SocialAction.Run)
				{	
					// Run Animation
					npcModel.animation.CrossFade("Idle", fadeTime, PlayMode.StopAll);
					ResetNpcAnimations();
				}
				else if(npcActionValue == SocialAction.Aggressive)
				{
					npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
					ResetNpcAnimations();
					
					switch(npcBehaviorLevel)
					{
						case 1:
							// Growl
							npcModel.animation.CrossFade("T3");
							
							break;
							
						case 2:
							// Rise
							npcModel.animation.CrossFade("Ears_pricked");
							
							// Growl
							npcModel.animation.CrossFade("T2");
							break;
							
						case 3:
							// Rise
							npcModel.animation.CrossFade("Ears_pricked");
							
							//Snarl Animation
							npcModel.animation.CrossFade("Snarl_only");
							
							npcModel.animation.CrossFade("Bite_only");
							
							// Growl
							npcModel.animation.CrossFade("T1");
							
							if(growlSound != null)
							{
								npcAudio.PlayOneShot(growlSound);
							}
							break;
							
						case 4:
							// Charge Animation
							npcModel.animation.CrossFade("Gallop");
							
							// Launch Character
							isBitePlaying = true;
							isBiteReverse = false;
							
							bitePosition = npcFSM.transform.position;
							
							if(biteSound != null)
							{
								npcAudio.PlayOneShot(biteSound);
							}
							
							break;
					}
				}
				else if(npcActionValue == SocialAction.Submissive)
				{
					npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
					ResetNpcAnimations();
					
					// SetNpcBehavior has already lowered the level, so adding 1 picks the display
					// for the level before the drop when that level was above 1.
					switch(npcBehaviorLevel+1)
					{
						case 1: 
								// Avert Gaze Animation
								npcModel.animation.CrossFade("Avert_Gaze");
							
								// Whine
								npcModel.animation.CrossFade("T3.5");
								
								if(whineSound != null)
								{
									npcAudio.PlayOneShot(whineSound);
								}
							
								break;
							
						case 2: 
								// Avert Gaze and Bow Head and Ears Down Animation
								npcModel.animation.CrossFade("Avert_Gaze");
								
								npcModel.animation.CrossFade("Idle_head_down");
							
								npcModel.animation.CrossFade("Ears_back");
							
								// Whine
								npcModel.animation.CrossFade("T3.5");
							
								if(whineSound != null)
								{
									npcAudio.PlayOneShot(whineSound);
								}
							break;
							
						case 3: 
								// Avert Gaze and Crouch Then Bow Head and Ears Down Animation
								npcModel.animation.CrossFade("Avert_Gaze");
								
								npcModel.animation.CrossFade("Idle_head_down");
							
								npcModel.animation.CrossFade("Ears_back");
							
								npcModel.animation.CrossFade("Crouch_only");
							
								// Whine
								npcModel.animation.CrossFade("T4");
							
								if(whineSound != null)
								{
									npcAudio.PlayOneShot(whineSound);
								}
								break;
							
						case 4: 
								// Lie on Back Animation
								npcModel.animation.CrossFade("Roll");
								
								// Whine
								npcModel.animation.CrossFade("T4");
							
								if(whineSound != null)
								{
									npcAudio.PlayOneShot(whineSound);
								}
								break;
					}
				}
				
				// Every NPC turn past level 0 records one entry, None included.
				npcActionHistory.Add(npcActionValue);
				
				npcResults = npcActionResults;
			}
		}
		
		/// <summary>
		/// With no level change since the player's move, the NPC answers neutrally. A rise plays
		/// the heart sound and mirrors the player's affiliative animation for the new level minus
		/// one. A fall plays the lost-heart sound.
		/// </summary>
		public void NpcAffiliativeAction()
		{		
			npcModel.animation.CrossFade("Idle", 0, PlayMode.StopAll);
			ResetNpcAnimations();

			
			if(npcPreviousBehaviorLevel == npcBehaviorLevel)
			{
				npcActionHistory.Add(SocialAction.Neutral);
				npcResults = GetNeutralText();
			}
			else
			{
				npcActionHistory.Add(SocialAction.Affiliative);
			
				npcResults = GetAffiliativePreviousLevelText();
			
				if(npcBehaviorLevel > npcPreviousBehaviorLevel)
				{
					npcGo.audio.volume = heartVolume;
					npcGo.audio.PlayOneShot(heartSound);
					
					int npcAffiliativeLevel = npcBehaviorLevel-1;
				
					if(npcAffiliativeLevel > 4)
					{
						npcAffiliativeLevel = 4;
					}
					
					switch(npcAffiliativeLevel)
					{
						case 1: 
								// Swaying Tail Animation
								npcModel.animation.CrossFade("Tail_motion");
								break;
							
						case 2: 
								// Trot and Sniff Animation
								npcModel.animation.CrossFade("Trot");
								// Launch Character
								isSniffPlaying = true;
								isSniffReverse = false;
								
								sniffPosition = npcFSM.transform.position;
								
								if(sniffNosesSound != null)
								{
									playerAudio.PlayOneShot(sniffNosesSound);
								}
								break;
							
						case 3: 
								// Crouch and Bow Animation
								npcModel.animation.CrossFade("Crouch_only");
								
								npcModel.animation.CrossFade("Grin");
								
								isBowFirstTime = true;
								isBowPlaying = true;
								bowLastTime = 0;
												
								if(grinSound != null)
								{
									playerAudio.PlayOneShot(grinSound);
								}
								
								break;
							
						case 4: 
								// Trot and Beg
								npcModel.animation.CrossFade("Trot");
								
								isFoodBegPlaying = true;
								isFoodBegReverse = false;
								
								foodBegPosition = npcFSM.transform.position;
								
								if(foodBegSound != null)
								{
									playerAudio.PlayOneShot(foodBegSound);
								}
								break;
					}
				}
				else
				{
					npcGo.audio.volume = heartVolume;
					npcGo.audio.PlayOneShot(loseHeartSound);
				}
			}
		}
		
		public void NpcAction()
		{
			if(missionType == SocialMissionType.Territorial)
			{
				NpcTerritorialAction();
			}
			else
			{
				NpcAffiliativeAction();
			}
		}
	}

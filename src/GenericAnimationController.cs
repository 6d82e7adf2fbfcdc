/*
 * Drives a creature's gait animation and footstep audio from its rigidbody speed, and plays yelp
 * and fall sounds and a bite attack when asked. Start finds the model, stores the trot and gallop
 * states and sets wrap modes; Update relies on that and on the Physiology found there. Each frame
 * Update smooths the speed, picks gallop, trot or idle by threshold, scales playback speed and
 * crossfades through ChangeAnimation. One AudioSource carries both the looping gait clips and the
 * one-shot yelp and fall sounds. Death sets isDead, which stops later yelps and attacks.
 */
using UnityEngine;
using System.Collections;

public class GenericAnimationController : MonoBehaviour {

	/// <summary>
	/// Speeds are compared with smoothedSpeed; the trot is chosen above this value and up to
	/// minimumGallopSpeed.
	/// </summary>
	public float minimumTrotSpeed = 2.0f;
	/// <summary>
	/// Trot playback speed is this times the smoothed speed, e.g. 0.1 × 3.0 gives 0.3.
	/// </summary>
	public float trotSpeedMultiplier = 0.1f;
	public float minimumGallopSpeed = 5.0f;
	public float gallopSpeedMultiplier = 0.1f;

	public Transform model;

	public string trotName = "Trot";
	public string gallopName = "Gallop";
	public string idleName = "Idle";
	public string leftWhileRunningName = "Turn_left";
	public string rightWhileRunningName = "Turn_right";
	public string deathName = string.Empty;
	
	public AudioClip trotSound;
	public AudioClip gallopSound;
	public AudioClip yelpSound; // when bitten
	public AudioClip fallSound;
	
	public float trotVolume = 1.0f;
	public float gallopVolume = 1.0f;
	public float yelpVolume = 1.0f;
	public float yelpDelay = 0.5f;
	public float fallVolume = 1.0f;

	public float attackTime = 1.0f;

	AnimationState trot;
	AnimationState gallop;
	AnimationState idle;
	AnimationState turnLeft;
	AnimationState turnRight;
	
	ParticleEmitter emitter;
	
	Physiology phys;
	/// <summary>
	/// Moves toward the current speed by a fraction deltaTime each frame, so gait changes lag
	/// behind sudden speed changes.
	/// </summary>
	float smoothedSpeed;
	bool isAttacking = false;

	Vector3 previousVelocity = Vector3.zero;
	float smoothedAngular;

	public float leanWeight = 0.5f;
	public float angularThreshold = 0.5f;

	public float attackInitialDamage = 3;
	public float attackInstantDrain = 3;
	public float attackDamagePerSecond = 1.5f;
	public float attackDrainPerSecond = 1.0f;
	
	bool isDead = false;
	
	/// <summary>
	/// Earliest time a new yelp may play, set to now plus the clip length so yelps never overlap.
	/// </summary>
	public float nextBiteSound;
	
	public AttackZone attackSpot;
	Transform lastAttacker;
	Physiology physTarget;
	
	public void Start () {
		if(model == null) {
			// find any Animation in children
			model = GetComponentInChildren<Animation>().transform;
			if(model == null) {
				Debug.LogError("Model was not set for GenericAnimationController on "+name+", auto-discovery failed", gameObject);
			}
		}
	
		gallop = model.animation[gallopName];
		trot = model.animation[trotName];
		// Empty names skip setup; the death clip clamps forever so it holds its final pose.
		if(trotName != string.Empty) {
			model.animation[trotName].wrapMode = WrapMode.Loop;
		}
		if(idleName != string.Empty) {
			model.animation[idleName].wrapMode = WrapMode.Loop;
		}
		if(gallopName != string.Empty) {
			model.animation[gallopName].wrapMode = WrapMode.Loop;
		}
		if(deathName != string.Empty) {
			model.animation[deathName].wrapMode = WrapMode.ClampForever;
		}
		phys = GetComponent<Physiology>();

	}
	
	public void OnSuspend() {
		model.animation.Stop();
	}
	
	public void OnResume() {
		model.animation.Play();
	}
	
	public void Update () {
	
		if(!phys || !rigidbody) {
			return;
		}
		
		if(emitter != null) {
			emitter.emit = true;
		}
		
		// E.g. smoothed 4, velocity 6, deltaTime 0.02 gives 4 + 2 × 0.02 = 4.04.
		smoothedSpeed = Mathf.Lerp(smoothedSpeed,rigidbody.velocity.magnitude,Time.deltaTime);
	
		// Gallop is tested first, so a speed of 6 with thresholds 2 and 5 gallops rather than
		// trots.
		if(smoothedSpeed > minimumGallopSpeed) {
			
			if(gallop) {
				gallop.speed = gallopSpeedMultiplier*smoothedSpeed;
			}
			ChangeAnimation(gallopName);
			audio.clip = gallopSound;
			
			// Volume is set only when playback starts, not while a clip already plays.
			if(!audio.isPlaying) {
				audio.volume = gallopVolume;
				audio.Play();
			}
			
		} else if (smoothedSpeed > minimumTrotSpeed) {
		
			if(trot) {
				trot.speed = trotSpeedMultiplier*smoothedSpeed;
			}
			ChangeAnimation(trotName);
			audio.clip = trotSound;
			
			if(!audio.isPlaying) {
				audio.volume = trotVolume;
				audio.Play();
			}
			
		} else {
		
			if(emitter != null) {
				emitter.emit = false;
			}
			ChangeAnimation(idleName);
			
			// Only a gait loop is stopped here, so idling does not cut other sounds.
			if(audio.clip == trotSound || audio.clip == gallopSound) {
				audio.clip = null;
				audio.Stop();
			}
		}
	}

	public IEnumerator OnBitten (Transform bite) {
		
		if(!yelpSound || isDead) {
			yield break;
		}
		
		// After the delay, the yelp plays only once the cooldown has passed.
		yield return new WaitForSeconds(yelpDelay);
		
		if(Time.time > nextBiteSound) {
			audio.volume = yelpVolume;
			audio.PlayOneShot(yelpSound);
			nextBiteSound = Time.time + yelpSound.length;
		}
	}
	
	public IEnumerator Attack (Transform attacker) {
		
		// The target's Physiology is looked up only for a new attacker; lastAttacker is recorded
		// only after attackTime has passed.
		if(lastAttacker != attacker) {
			physTarget = attacker.GetComponent<Physiology>();
		}
		
		if(isDead) {
			yield break;
		}
	
		phys.DoAttack(attackInitialDamage,attackInstantDrain,physTarget,true);
	
		yield return new WaitForSeconds(attackTime);
		lastAttacker = attacker;
	}
	
	public void Death () {
	
		// Stopping the source first clears any gait loop before the fall sound.
		isDead = true;
		audio.Stop();
		audio.volume = fallVolume;
		audio.PlayOneShot(fallSound);
	
	}
	
	public void ChangeAnimation(string newAnim) {
		model.animation.CrossFade(newAnim);
	}
}

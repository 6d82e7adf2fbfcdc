/*
 * Controls a calf that turns to face the player and moos when the player enters its "Outer Area"
 * child trigger, which also starts delayed moos on the cows in its registry list. KillYou marks
 * the calf dead, and after deathDelay plays the dying animation, removes the outer trigger and
 * makes the calf chewable. Each EatYou call schedules FinishEating after eatTime. Once
 * eatsToConsume eats have finished, the calf sinks and destroys itself. Moo starts and stops are
 * reported to CattleRanch, with stops issued from a delayed timer or when the chew counter returns
 * to zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CalfController : MonoBehaviour
{
	public AudioClip outerMoo;
	public AudioClip innerMoo;
	GameObject player;
	Transform outerTrigger;
	static List<CowController> cowRegistry = new List<CowController>();
	
	public float maxNeighborMooDistance = 25.0f; // in meters
	
	bool dead = false;
	public bool Dead { get { return dead; } set { dead = value; } }
	bool canBeChewed = false;
	public bool CanBeChewed { get { return canBeChewed; } set { canBeChewed = value; } }
	bool debugVis = false;
	/// <summary>
	/// Counts eats still in progress: EatYou adds one and DecrementChewCounter removes one 1.3 s
	/// after each FinishEating, and StopMoo is sent only when the count falls back to zero.
	/// </summary>
	int chewSemaphore = 0;
	int eatsFinished = 0;
	bool triggered = false;
	public float deathDelay = .5f;
	public int eatsToConsume = 3;
	
	void Awake()
	{
		player = GameObject.FindWithTag("Player");
		outerTrigger = transform.Find("Outer Area");
		
		debugVis = CattleRanch.DebugVisualizations;
		// Outside the editor the trigger's renderer is destroyed outright. In the editor it is
		// only disabled, so Update can turn it back on when DebugVisualizations is toggled.
		if(!Application.isEditor)
			Destroy(outerTrigger.GetComponent(typeof(MeshRenderer)));
		else if (!CattleRanch.DebugVisualizations)
		{
			MeshRenderer mr = (MeshRenderer)outerTrigger.GetComponent(typeof(MeshRenderer));
			mr.enabled = false;
		}
		
		// Ensures an AudioSource exists, because the moo methods write to audio.clip without
		// checking it.
		if(!audio)
		{
			gameObject.AddComponent(typeof(AudioSource));
		}
	}
	
	void Update()
	{
		// A zero frame time means the game is paused, so the debug toggle check is skipped until
		// time runs again.
		if(Time.deltaTime == 0)
			return;
		
		if (Application.isEditor && debugVis != CattleRanch.DebugVisualizations)
		{
			debugVis = CattleRanch.DebugVisualizations;
			MeshRenderer mr = (MeshRenderer)outerTrigger.GetComponent(typeof(MeshRenderer));
			mr.enabled = debugVis;
		}
	}
	
	void LateUpdate()
	{
		if(Time.deltaTime == 0)
			return;
		
		if(!Dead)
		if(transform != null && player != null)
		{
			transform.LookAt(player.transform);
			// Keeps only the yaw from LookAt, so the calf turns toward the player without tilting
			// up or down.
			this.transform.eulerAngles = new Vector3(0, this.transform.eulerAngles.y, 0);
		}
		
	}
	
	public void EatYou(float eatTime)
	{
		CattleRanch.RegisterStartMoo();
		chewSemaphore++;
		Invoke("FinishEating", eatTime);
	}
	
	void DecrementChewCounter()
	{
		chewSemaphore--;
		if(chewSemaphore == 0)
			StopMoo();
	}
	
	void FinishEating()
	{
		eatsFinished++;
		// Uses equality, so the sinking starts exactly once, on the eatsToConsume-th finish; later
		// finishes only schedule another decrement.
		if(eatsFinished == eatsToConsume)
		{
			CanBeChewed = false;
			StartCoroutine(SinkAndDestroy());
		}
			
		
		Invoke("DecrementChewCounter", 1.3f);
	}
	
	/// <summary>
	/// Sinks the Calf into the ground over the course of a few counts
	/// </summary>
	IEnumerator SinkAndDestroy()
	{
		float countDown = 3f;
		while(countDown >= 0f)
		{
			// Moves one unit per second along the calf's own down axis, so the 3 s countdown sinks
			// it about 3 units before Destroy.
			transform.position += transform.TransformDirection(Vector3.down) * Time.deltaTime;
			countDown -= Time.deltaTime;
			yield return 0;
		}
		
		Destroy(gameObject);
	}
	
	public void KillYou()
	{
		CattleRanch.RegisterCalfKilled();
		Dead = true;
		Invoke("FinalizeDeath", deathDelay);
	}
	
	void FinalizeDeath()
	{
		Animation anim = (Animation)GetComponent(typeof(Animation));
		anim.CrossFade("Stumble_Die");
		CanBeChewed = true;
		// Removing the outer trigger means no later sender can match outerTrigger, so a dead calf
		// stops starting moos.
		Destroy(outerTrigger.gameObject);
		StopMoo();
		AchievementManager.Main.OnCalfKilled();
	}
	
	public IEnumerator StartSecondaryMoo(Transform sender)
	{
		if(sender != transform)
		{
			// Only cows closer than maxNeighborMooDistance respond, after a random 1 to 5.5 s wait
			// and with a slightly randomised pitch.
			if((sender.position - transform.position).magnitude < maxNeighborMooDistance)
			{
				yield return new WaitForSeconds(Random.Range(1f, 5.5f));
				audio.clip = outerMoo;
				audio.pitch = Random.Range(.95f, 1.1f);
				audio.Play();
			}
		}
		yield return 0;
	}
	
	public void TriggerEnter(Collider coll, Transform sender)
	{	
		if(sender == outerTrigger)
		{
			// The triggered flag limits the outer moo and the neighbour call-out to once per
			// entry, until TriggerExit clears it.
			if(!triggered)
			{
				triggered = true;
				audio.clip = outerMoo;
				audio.Play();
				
				// Tell all the other mooing cows to start too
				foreach (CowController other in cowRegistry) 
				{
					StartCoroutine(other.StartSecondaryMoo(transform));
				}
				
				CattleRanch.RegisterStartMoo();
			}
		}
	}
	
	void StopMoo()
	{
		CattleRanch.RegisterStopMoo();
	}
	
	public void TriggerExit(Collider coll, Transform sender)
	{
		if(sender == outerTrigger)
		{
			if (triggered)
			{
				triggered = false;
				// Stops the moo 2 s after the player leaves.
				Invoke("StopMoo", 2);
			}
		}
	}
	
	public void TriggerStay(Collider coll, Transform sender)
	{
		
	}
}

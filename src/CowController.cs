/*
 * Controls a cow that faces the player and reacts to two child triggers. The "Outer Area" trigger
 * starts a moo and delayed moos from every registered cow within range. The "Inner Area" trigger
 * suspends the player's wolf controls, resets the moo and kick state on CattleRanch, then resets
 * the player once the inner moo clip has finished. Cows add themselves to a shared static list in
 * Awake and remove themselves in OnDestroy. Trigger reactions stop once CattleRanch reports the
 * calf killed, and are also ignored for 4 s after each kick.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class CowController : MonoBehaviour
{
	public AudioClip outerMoo;
	public AudioClip innerMoo;
	GameObject player;
	Transform innerTrigger;
	Transform outerTrigger;
	/// <summary>
	/// Every cow adds itself on Awake and removes itself on OnDestroy.
	/// </summary>
	static List<CowController> cowRegistry = new List<CowController>();
	/// <summary>
	/// The setter replaces the list shared by every cow, including the one that later Awake and
	/// OnDestroy calls modify.
	/// </summary>
	public static List<CowController> CowRegistry { get { return cowRegistry; } set { cowRegistry = value; } }

	public float maxNeighborMooDistance = 25.0f; // in meters
	bool debugVis = false;
	
	bool triggered = false;
	float ignoreTriggerTime = 0.0f;
	
	void Awake()
	{
		Animation cowAnim = (Animation)GetComponent(typeof(Animation));
		foreach(AnimationState state in cowAnim)
		{
			// Starts every animation state at a random point so the cows do not move in step.
			state.normalizedTime = Random.Range(0.0f, 1.0f);
		}
		player = GameObject.FindWithTag("Player");
		innerTrigger = transform.Find("Inner Area");
		outerTrigger = transform.Find("Outer Area");
		if(!audio)
		{
			gameObject.AddComponent(typeof(AudioSource));
		}
		cowRegistry.Add(this);
	}
	
	void OnDestroy()
	{
		// Removing destroyed cows keeps TriggerEnter from starting coroutines on a cow that no
		// longer exists.
		cowRegistry.Remove(this);
	}
	
	void Start()
	{
		debugVis = CattleRanch.DebugVisualizations;
		if(!Application.isEditor)
		{
			// Same renderer handling as in the calf: the renderer is destroyed in builds and only
			// hidden in the editor unless debug visuals are on.
			Destroy(innerTrigger.GetComponent(typeof(MeshRenderer)));
			Destroy(outerTrigger.GetComponent(typeof(MeshRenderer)));
		}
		else if (!CattleRanch.DebugVisualizations)
		{
			MeshRenderer mr = innerTrigger.GetComponent<MeshRenderer>();
			mr.enabled = false;
			mr = outerTrigger.GetComponent<MeshRenderer>();
			mr.enabled = false;
		}
	}
	
	void Update()
	{
		if(Time.deltaTime == 0)
			return;
		
		// Counts down the post-kick ignore window that TriggerEnter checks.
		if(ignoreTriggerTime > 0)
			ignoreTriggerTime -= Time.deltaTime;

		if (Application.isEditor && debugVis != CattleRanch.DebugVisualizations)
		{
			debugVis = CattleRanch.DebugVisualizations;
			MeshRenderer mr = (MeshRenderer)innerTrigger.GetComponent(typeof(MeshRenderer));
			mr.enabled = debugVis;
			mr = (MeshRenderer)outerTrigger.GetComponent(typeof(MeshRenderer));
			mr.enabled = debugVis;
		}
	}
	
	void LateUpdate()
	{
		if(Time.deltaTime == 0)
			return;
		
		if(transform != null && player != null)
		{
			transform.LookAt(player.transform);
			this.transform.eulerAngles = new Vector3(0, this.transform.eulerAngles.y, 0);
		}
	}
	
	public IEnumerator StartSecondaryMoo(Transform sender)
	{
		if(transform == null)
			Debug.LogWarning("NULL transform");
		if(sender == null)
			Debug.LogWarning("NULL sender");
		
		// The triggering cow is also in the registry; this check skips it, since it already played
		// its own outer moo.
		if(sender != transform)
		{
			if((sender.position - transform.position).magnitude < maxNeighborMooDistance)
			{
				// A random 1 to 5.5 s delay and a pitch of 0.95 to 1.1 stagger the neighbours so
				// they do not moo in unison.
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
		if(CattleRanch.IsCalfKilled())
			return;
		
		if(ignoreTriggerTime > 0.0f)
			return;
		
		if(sender == outerTrigger)
		{
			if(!triggered)
			{
				triggered = true;
				audio.clip = outerMoo;
				audio.Play();
				
				// Tell all the other mooing cows to start too
				foreach (CowController other in cowRegistry) 
				{
					// The coroutine runs on this cow's MonoBehaviour, not on the other cow's, so
					// the delayed moos depend on this cow staying active.
					StartCoroutine(other.StartSecondaryMoo(transform));
				}
				
				CattleRanch.RegisterStartMoo();
			}
		}
		else if (sender == innerTrigger)
		{
			audio.clip = innerMoo;
			audio.Play();
			GameObject player = GameObject.FindWithTag("Player");
			SimpleWolfController controller = (SimpleWolfController)player.GetComponent(typeof(SimpleWolfController));
			controller.ControlSuspended = true;
			CattleRanch.ResetMoo();
			CattleRanch.PlayerKicked();
			
			//Set a delay so the player remains locked until the sound is done
			Invoke("ResetPlayer", innerMoo.length);
			
			// The 4 s window blocks both triggers, so the player being pushed back out does not
			// immediately start another outer moo.
			ignoreTriggerTime = 4f;
		}
	}
	
	void ResetPlayer()
	{
		CattleRanch cr = (CattleRanch)FindObjectOfType(typeof(CattleRanch));
		// Passes false to CattleRanch.ResetPlayer and runs that coroutine on this cow.
		StartCoroutine(cr.ResetPlayer(false));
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
				// Sends the stop 2 s after the player leaves.
				Invoke("StopMoo", 2);
			}
		}
	}
	
	public void TriggerStay(Collider coll, Transform sender)
	{
		
	}
}

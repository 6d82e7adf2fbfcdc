/*
 * Plays a one-shot leg-raise animation and emits a short burst of particles to mark territory
 * while the creature stands still. Enter sets isPeeing and starts the Pee coroutine, and
 * ExecuteUpdate only holds position. IsFinished waits for the coroutine to clear isPeeing after it
 * has stopped and destroyed the particles.
 */
using System.Collections;
using UnityEngine;

public class MatePeeState : CreatureStateBase
{
	private bool isPeeing = false;
	private ParticleEmitter peeParticles = null;
	private Vector3 peePosition;
	private float peeStartTime;
	// settings
	public string animationName = "Raised_leg_urinate";
	public GameObject peeParticlesPrefab;
	public float minStartDelay = 0.5f;
	public float maxStartDelay = 1.5f;
	public float peeParticleInstantiateTime = 0.4f;
	public float peeParticleDuration = 0.6f;
	private float delayPeeTime = 3f;
	public float minPeeTime = 1f;		// minimum time for peeing
	// instantiate pee particle at some time, stop it at some other time

	public void StartPeeParticles(Vector3 position, Quaternion rotation)
	{
		GameObject pee = (GameObject)Object.Instantiate(peeParticlesPrefab, position, rotation);
		peeParticles = (ParticleEmitter)pee.GetComponentInChildren(typeof(ParticleEmitter));
		peeParticles.emit = true;
	}

	public void StopPeeParticles()
	{
		if (peeParticles != null)
			peeParticles.emit = false;
	}

	public void DestroyPeeParticles()
	{
		if (peeParticles != null)
			Destroy(peeParticles.transform.root.gameObject);
	}

	/************ coroutine ****************/
	public IEnumerator Pee()
	{
		yield return new WaitForSeconds(Random.Range(minStartDelay, maxStartDelay));
		
		peePosition = transform.position;
		float peeTime = creatureAnimator.GetAnimationLength(animationName);
		float particleTime = peeParticleDuration;
		creatureAnimator.PlayOverridingAnimation(animationName, WrapMode.Once);
		
		// Cleared so that the per-frame check below creates the particles exactly once.
		peeParticles = null;	// reset to null

		Vector3 peeParticlesPosition = transform.position + transform.TransformDirection(Vector3.up) * 0.4f;
		// The mark is registered when the animation starts, 0.4 units above the creature along its
		// up axis, and tagged with this creature's network view id.
		MarkTerritoryMission.Main.RegisterPee(peeParticlesPosition, photonView.viewID, false);

		peeStartTime = Time.time;
		float particleStartTime = Time.time + peeParticleInstantiateTime;
		// The loop runs for the animation's length. For example, a 2 s animation with
		// peeParticleInstantiateTime 0.4 and peeParticleDuration 0.6 spawns particles after about
		// 0.4 s, stops emission about 0.6 s later, and destroys them at about 2 s.
		while (peeTime > 0)
		{
			yield return 0;
            if (Time.time > particleStartTime && peeParticles == null)
            {
                StartPeeParticles(peeParticlesPosition, transform.rotation);
            }
            peeTime -= Time.deltaTime;
			if (peeParticles != null)
			{
				if (particleTime <= 0)
				{
					StopPeeParticles();
				}

				particleTime -= Time.deltaTime;
			}
		}
		if (peeParticles != null)
		{
			peeTime = 0;
			StopPeeParticles();
			DestroyPeeParticles();
			peeParticles = null;
			isPeeing = false;
			delayPeeTime = 3f;
		}
	}

	void Awake()
	{
		Init();
	}

	public override void Enter()
	{
		isPeeing = true;
		StartCoroutine(Pee());
    }

	public override void Exit()
	{
    }

	public override void ExecuteUpdate()
	{
		DefaultStayStill();
	}

	public override bool IsFinished()
	{
		return isPeeing == false;
	}

}

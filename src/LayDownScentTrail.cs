/*
 * Lays scent for a creature in two ways. For creatures other than the local player, timers
 * repeatedly drop scent colliders that span the path since the last drop, and emit a particle
 * whenever the creature has moved far enough. LaySpokes instead fans a set of spokes out from a
 * centre point. It places ground-following particles aged by their distance and places colliders
 * with backdated timestamps, spread over frames by a coroutine. The spoke parameters are sent
 * through Photon serialisation, and a receiving copy runs the same coroutine when laidSpokes first
 * turns true.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class LayDownScentTrail : MonoBehaviour
{
	//Get Scent Controller for adding scents to its list
	public static ScentController scentController;
	CreatureFSM fsm;
	
	Vector3 lastPositionColliderLaid;
	Vector3 lastPositionParticleLaid;
	public float scentColliderInterval= 3;
	public float scentParticleInterval= 0.5f;
	
	/// <summary>
	/// Used as the scent label unless Start or LaySpokes replaces it.
	/// </summary>
	string animalDescriptor = "Elk";
	public bool centerOnParticle;
	
	public float colliderRadius = 0.5f;
	public bool autoStart = true;
	
	public float colliderLength;
	
	public float realTimeParticleSpacing = 0.5f;
	
	public float upwardBufferMovement = 2;
	
	public float distanceToFirstParticle;
	public float distanceBetweenFirstTwoParticles;
	public float distanceIncreaseBetweenParticles;
	
	//emitter for particles
	ParticleEmitter emitter;
	
	public int dropsPerCollider = 30;
	
	float currHeight;

	bool laidSpokes;
	Vector3 triggerCenter;
	float triggerRadius;
	int numberOfSpokes;
	int particlesPerFrame;
	float fanOutAngle;
	Vector3 windDirection;
	
	//-------------------------------------------
	// METHODS
	//-------------------------------------------
	void Awake()
	{
		emitter = GetComponent< ParticleEmitter >();
		// Turns off continuous emission, so particles appear only through explicit Emit calls.
		emitter.emit = false;
		
		scentController = GameObject.Find(" Scent Controller").GetComponent<ScentController>();
	}
	void Start()
	{

		//Init stuff 
		lastPositionColliderLaid = transform.position;
		lastPositionParticleLaid = transform.position;
		
		// Automatic laying is skipped for the object whose parent is the local player's creature.
		if(autoStart && DetectionRegistry.GetCreatureFSM(transform.parent) != NetworkController.GetLocalPlayer())
		{
			InvokeRepeating("LayScentCollider", 0, scentColliderInterval);
			InvokeRepeating("LayScentParticle", 0, scentParticleInterval);
			
			//Get CreatureFSM to get Animal Type
			// find parent CreatureFSM
			Transform t = transform.parent;
			// Climbs the hierarchy to the nearest ancestor that has a CreatureFSM.
			while (t && DetectionRegistry.GetCreatureFSM(t) == null)
			{
				t = t.parent;
			}
			if (t)
			{
				fsm = DetectionRegistry.GetCreatureFSM(t);
				// Builds a label such as "Male Elk". Creature types with no case below keep just
				// "Male " or "Female ".
				animalDescriptor = (fsm.GetPhysiology().sex == Sex.Male ? "Male " : "Female ");
				
				switch(fsm.GetCreatureType())
				{
				case CreatureType.Elk:
					 animalDescriptor +="Elk";
					break;
					
				case CreatureType.Hare:
					 animalDescriptor +="Hare";
					break;
					
				case CreatureType.Coyote:
					 animalDescriptor +="Coyote";
					break;
					
				case CreatureType.Wolf:
					 animalDescriptor +="Wolf";
					break;
					
				case CreatureType.Grizzly:
					 animalDescriptor +="Grizzly";
					break;
					
				case CreatureType.Cougar:
					 animalDescriptor +="Cougar";
					break;
					
				case CreatureType.Fox:
					 animalDescriptor +="Fox";
					break;
					
				case CreatureType.Housecat:
					 animalDescriptor +="Housecat";
					break;
					

				}
			}
			else
			{
				print("couldn't find a Physiology script!");
				enabled = false;	
			}
			
		}
		
		// Puts this object on the scent layer.
		gameObject.layer = Layers.scent;
	}
	
	public void LayScentCollider()
	{
		// Skips the drop if the creature moved less than about 0.32 m (the square root of 0.1), so
		// a standing creature does not stack colliders.
		if((transform.position - lastPositionColliderLaid).sqrMagnitude < 0.1f)
			return;
		
		float lifeTime = Time.time;
		
		// The collider is centred halfway along the move and spans the distance plus a radius at
		// each end. For example, a 3 m move with radius 0.5 gives length 4, centred 1.5 m behind
		// the creature.
		ScentManager.GetScentObject(DetectionRegistry.GetCreatureFSM(transform.parent), 
									(lastPositionColliderLaid + transform.position) * .5f, 
									animalDescriptor + " (Scent: " + lifeTime + ")", 
									transform, 
									scentController.transform, 
									Vector3.Distance(lastPositionColliderLaid, transform.position) + colliderRadius * 2, 
									colliderRadius, 
									animalDescriptor, 
									lifeTime,
	                                renderer as ParticleRenderer);
			
		lastPositionColliderLaid = transform.position;
	}
	
	public void LayScentParticle()
	{
		// Compares squared distances to avoid a square root; a spacing of 0.5 becomes a threshold
		// of 0.25.
		if((transform.position - lastPositionParticleLaid).sqrMagnitude > realTimeParticleSpacing * realTimeParticleSpacing)
		{
			emitter.Emit(1);
			lastPositionParticleLaid = transform.position;
		}			
	}
	
	public void LaySpokes(Vector3 trigCenter, float trigRadius, int nSpokes, int particlesPerFrame, float fanOutAngle, Vector3 windDirection, string animal)
	{
		// Serialised in OnPhotonSerializeView, so remote copies can detect the change to true and
		// run the spokes themselves.
		laidSpokes = true;
		animalDescriptor = animal;
	
		triggerCenter = trigCenter;
		triggerRadius = trigRadius;
		numberOfSpokes = nSpokes;
		this.particlesPerFrame = particlesPerFrame;
		this.fanOutAngle = fanOutAngle;
		this.windDirection = windDirection;
		StartCoroutine(LaySpokesCo());
	}
	
	public IEnumerator LaySpokesCo()
	{
		int collidersPerSpoke = Mathf.CeilToInt(triggerRadius / colliderLength);
		List<float> particleDistancesFromCenter = new List<float>();
		
		particleDistancesFromCenter.Add(distanceToFirstParticle);
		
		float distanceBetweenParticles = distanceBetweenFirstTwoParticles;
		// Gaps grow by distanceIncreaseBetweenParticles each step. With a first distance of 1, a
		// first gap of 1, an increase of 0.5 and a radius of 6, the distances are 1, 2, 3.5 and
		// 5.5, and the next one (8) stops the loop.
		while(particleDistancesFromCenter[particleDistancesFromCenter.Count - 1] + distanceBetweenParticles < triggerRadius)
		{
			particleDistancesFromCenter.Add(particleDistancesFromCenter[particleDistancesFromCenter.Count - 1] + distanceBetweenParticles);
			distanceBetweenParticles += distanceIncreaseBetweenParticles;
		}
		
		// Lifetime per metre: farther particles get less energy, as if laid earlier. With
		// maxEnergy 10 and radius 5 that is 2 per metre, so a particle at 3 m has 4 left.
		float agePerDistance = emitter.maxEnergy / triggerRadius;
		
		int numberOfParticles = numberOfSpokes * particleDistancesFromCenter.Count; 
		
		//set up the playground by clearing old particles and emitting the new ones
		emitter.ClearParticles();
		// Emits every particle at once, then repositions them through the particles array.
		emitter.Emit(numberOfParticles);
		emitter.emit = false;
		
		Particle[] particles = emitter.particles;
		
		for(int i = 0; i < numberOfSpokes; i++)
		{
			//Set transform to the proper orientation and adjust the fan from center
			transform.rotation = Quaternion.LookRotation(windDirection);
			// Integer division in numberOfSpokes/2 centres the fan. With 4 spokes and a 60 degree
			// fan the step is 15, giving offsets of -30, -15, 0 and 15 from the wind direction.
			transform.rotation *= Quaternion.AngleAxis((fanOutAngle / numberOfSpokes) * (i - numberOfSpokes/2), Vector3.up);
			
			float previousParticleY = triggerCenter.y;
			
			int collidersLaid = 0;
			
			for(int j = 0; j < particleDistancesFromCenter.Count; j++)
			{
				int particleIndex = (i * particleDistancesFromCenter.Count) + j;
				// If the array is shorter than the index, whatever has been set is written back
				// and the coroutine ends.
				if(particleIndex < 0 || particleIndex >= particles.Length)
				{
					emitter.particles = particles;
					yield break;
				}
				
				Vector3 nonGroundPosition = triggerCenter + (transform.forward * particleDistancesFromCenter[j]);
				// Probes from the previous point's ground height, so each point follows the
				// terrain from the one before it.
				Vector3 groundPosition = GroundHeightManager.GetGroundPoint(new Vector3(nonGroundPosition.x, previousParticleY, nonGroundPosition.z));
				previousParticleY = groundPosition.y;
				
				transform.position = groundPosition;
				
				//assign the particle to the right place and age it according to its position in the spoke
				particles[particleIndex].position = transform.position;
				particles[particleIndex].energy = emitter.maxEnergy - (agePerDistance * particleDistancesFromCenter[j]);
				
				// Places a collider each time the next particle passes another colliderLength
				// along the spoke, up to the second-to-last particle.
				if(j < particleDistancesFromCenter.Count - 1 && particleDistancesFromCenter[j + 1] > collidersLaid * colliderLength)
				{
					//We're this far along the spoke where we should place a scent collider so that the trail behaves correctly on long stays
					//Calculate timestamp based on the time it should have been placed
					float timestamp = Time.time - (collidersLaid * colliderLength * agePerDistance);
					
					ScentManager.GetScentObject(DetectionRegistry.GetCreatureFSM(transform.parent), 
					                            GroundHeightManager.GetGroundPoint(groundPosition + .5f * transform.forward * colliderLength), 
					                            animalDescriptor + " (Scent: " + timestamp + ")", 
					                            transform, 
					                            scentController.transform, 
					                            centerOnParticle ? colliderRadius * 2 : colliderLength + colliderRadius * 2, 
					                            colliderRadius, 
					                            animalDescriptor, 
					                            timestamp,
					                            renderer as ParticleRenderer);
					
					//we placed a collider, so increment the colliders we've laid so far
					collidersLaid++;
				}
					
				
				//Send current list of particles if this frame is supposed to be done
				if(particleIndex % particlesPerFrame == 0)
				{
					emitter.particles = particles;
					yield return null;
				}
			}
		}
		emitter.particles = particles;
	}
	
	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if(stream.isWriting)
		{
			// Reads below must follow this exact order and these types, or every later value is
			// cast wrongly.
			stream.SendNext(laidSpokes);
			stream.SendNext(animalDescriptor);
			stream.SendNext(triggerCenter);
			stream.SendNext(triggerRadius);
			stream.SendNext(numberOfSpokes);
			stream.SendNext(particlesPerFrame);
			stream.SendNext(fanOutAngle);
			stream.SendNext(windDirection);
		}
		else
		{
			// Remembers the previous flag, so the coroutine starts only when laidSpokes changes
			// from false to true, not on every update.
			bool wasLaidSpokes = laidSpokes;
			laidSpokes = (bool)stream.ReceiveNext();
			animalDescriptor = (string)stream.ReceiveNext();
			triggerCenter = (Vector3)stream.ReceiveNext();
			triggerRadius = (float)stream.ReceiveNext();
			numberOfSpokes = (int)stream.ReceiveNext();
			particlesPerFrame = (int)stream.ReceiveNext();
			fanOutAngle = (float)stream.ReceiveNext();
			windDirection = (Vector3)stream.ReceiveNext();
			
			// Rejects values that would break the coroutine: triggerRadius is a divisor, and
			// particlesPerFrame is used with modulo.
			if(laidSpokes && !wasLaidSpokes
			   && numberOfSpokes > 0
			   && particlesPerFrame > 0
			   && triggerRadius > 0 && !float.IsInfinity(triggerRadius))
			{
				StartCoroutine(LaySpokesCo());
			}
		}
	}
}

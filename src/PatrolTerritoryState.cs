/*
 * Keeps the creature inside a circular territory, stationed on the line from the territory centre
 * toward the closest player, and growls at that player once it has noticed them. Each update
 * computes a guard point, moves the private seek-target object only when that point shifts far
 * enough, walks to it, then faces the player and growls at random intervals. SetTerritoryDefiners
 * must be called first; without a territory, the update does nothing.
 */
using UnityEngine;

public class PatrolTerritoryState : CreatureStateBase
{
	public float passiveDistanceFromBorder;
	public float alertDistanceFromBorder;
	public float noticePlayerAtDistanceFromBorder;
	public float loseInterestAtDistanceFromBorder;
	public float normalSpeed;
	public float arrivalDistance;
	public float arrivalDistanceWhenCrowded;
	public float minSeekTargetMoveDistance;
	public Vector3 maxSeekTargetOffset;
	public SteeringParameters steeringParameters;
	public string growlAnimationName;
	public AudioClip[] growlSounds;
	public float minTimeBetweenGrowls;
	public float maxTimeBetweenGrowls = 1.0f;

	private SphereCollider territoryDefiner;
	private Transform seekTarget;

	private float territoryRadius;
	private bool hasNoticedPlayer;
	private bool atTarget;
	private bool facingPlayer;
	private bool growling;
	private float growlTimer;

	private float minX;
	private float maxX;
	private float minZ;
	private float maxZ;

	public void Awake()
	{
		Init();

		// Created at the world origin and owned by this state; OnDisable destroys it.
		seekTarget = new GameObject( "Patrol Territory Target" ).transform;

		foreach ( AudioClip growlSound in growlSounds )
		{
			creatureAnimator.RegisterSoundFromState( growlSound );
		}
	}

	public void SetTerritoryDefiners( SphereCollider territoryDefiner, float minX, float maxX, float minZ, float maxZ )
	{
		this.territoryDefiner = territoryDefiner;
		// World-space radius read once from the sphere's bounds.
		territoryRadius = territoryDefiner.bounds.extents.x;
		this.minX = minX;
		this.maxX = maxX;
		this.minZ = minZ;
		this.maxZ = maxZ;
	}

	public override void Enter()
	{
		hasNoticedPlayer = false;
		atTarget = false;
		facingPlayer = false;
	}

	public override void Exit()
	{
	}

	public override void ExecuteUpdate()
	{
		if ( territoryDefiner == null )
		{
			return;
		}

		CreatureFSM closestPlayer = PupManager.GetClosestPlayerTo( territoryDefiner.transform.position );
		if ( closestPlayer == null || territoryDefiner == null ) // The players could have been destroyed.
		{
			return;
		}

		// Negative while the player is inside the territory circle.
		float distanceFromBorder = HelperFunctions.FlatDistance( closestPlayer.transform.position, territoryDefiner.transform.position ) - territoryRadius;

		// Hysteresis: the player is noticed below noticePlayerAtDistanceFromBorder and stays
		// noticed while below loseInterestAtDistanceFromBorder.
		if ( !hasNoticedPlayer )
		{
			hasNoticedPlayer = distanceFromBorder < noticePlayerAtDistanceFromBorder;
		}
		else
		{
			hasNoticedPlayer = distanceFromBorder < loseInterestAtDistanceFromBorder;
		}

		// Guard point on the centre-to-player line, alertDistanceFromBorder or
		// passiveDistanceFromBorder inside the border; a radius of 20 and an alert distance of 2
		// put it 18 units from the centre.
		Vector3 seekTargetPosition = territoryDefiner.transform.position + (closestPlayer.transform.position - territoryDefiner.transform.position).normalized * (territoryRadius - (hasNoticedPlayer ? alertDistanceFromBorder : passiveDistanceFromBorder));

		// Small shifts are ignored, so the target does not jump on every small player movement.
		if ( HelperFunctions.FlatDistance( seekTarget.position, seekTargetPosition ) >= minSeekTargetMoveDistance )
		{
			Vector3 offset = new Vector3( Random.Range( -maxSeekTargetOffset.x, maxSeekTargetOffset.x ),
									Random.Range( -maxSeekTargetOffset.y, maxSeekTargetOffset.y ),
									Random.Range( -maxSeekTargetOffset.z, maxSeekTargetOffset.z ) );

			seekTarget.position = seekTargetPosition;
			seekTarget.rotation = Quaternion.LookRotation( closestPlayer.transform.position - seekTarget.position );
			// The random offset is applied in a frame facing the player, so its z part moves the
			// point toward or away from them; x and z are then clamped to the territory limits.
			seekTarget.position += seekTarget.rotation * offset;
			seekTarget.position = new Vector3( Mathf.Clamp( seekTarget.position.x, minX, maxX ),
												seekTarget.position.y,
												Mathf.Clamp( seekTarget.position.z, minZ, maxZ ) );

			// A moved target restarts the approach and cancels any growl in progress.
			atTarget = false;
			facingPlayer = false;
			growling = false;
			creatureAnimator.StopOverridingAnimation( growlAnimationName );
		}

		if ( !atTarget )
		{
			atTarget = creatureMover.MoveTowards( normalSpeed, creatureMover.defaultRotationSpeed, seekTarget, arrivalDistance, true, false, false, steeringParameters );
		}

		// Turns to the player only after arriving and only while the player is noticed; growlTimer
		// is re-randomized while facing them.
		if ( atTarget && hasNoticedPlayer )
		{
			facingPlayer = DefaultRotateTowards( closestPlayer.transform );
			if ( facingPlayer )
			{
				growlTimer = Random.Range( minTimeBetweenGrowls, maxTimeBetweenGrowls );
			}
		}

		// When a growl animation ends, the next growl waits a random time between
		// minTimeBetweenGrowls and maxTimeBetweenGrowls.
		if ( growling && !creatureAnimator.IsPlayingAnimation( growlAnimationName ) )
		{
			growling = false;
			growlTimer = Random.Range( minTimeBetweenGrowls, maxTimeBetweenGrowls );
		}
		growlTimer -= Time.deltaTime;

		if ( atTarget && hasNoticedPlayer && facingPlayer && !growling && growlTimer <= 0 )
		{
			growling = true;
			creatureAnimator.PlayOverridingAnimation( growlAnimationName, WrapMode.Once );
			creatureAnimator.PlayMouthAudio( growlSounds[Random.Range( 0, growlSounds.Length )] );
		}
	}

	public void OnCollisionEnter( Collision collision )
	{
		if ( collision.collider.GetComponent<PatrollingStrangerFSM>() != null ) // It's crowded.
		{
			// Being within arrivalDistanceWhenCrowded of the target counts as arrival when the
			// touching collider belongs to another patrolling stranger.
			if ( HelperFunctions.FlatDistance( transform.position, seekTarget.position ) < arrivalDistanceWhenCrowded )
			{
				atTarget = true;
			}
		}
	}

	public override bool IsFinished()
	{
		// True as soon as the guard point is reached, including by the crowded-arrival rule.
		return atTarget;
	}

	public void OnDisable()
	{
		if ( seekTarget != null )
		{
			Destroy( seekTarget.gameObject );
		}
	}
}

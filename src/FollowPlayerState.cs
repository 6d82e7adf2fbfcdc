using UnityEngine;

/// <summary>
/// Keeps the mate at an offset beside the player, mirrored to whichever side it is on. It stays
/// still when a grizzly is close to both the mate and the player. This state never finishes by
/// itself.
/// </summary>
public class FollowPlayerState : CreatureStateBase
{
	//target point offset, how far and which way to stay from the player
	// x is how far to the side, y is vertical, z is how far in front
	public Vector3 targetPointOffset;
	public Vector3 targetPointOffsetStalking;
	public float stalkingSpeedLimit;
	public float distanceToStopWhenApproachingPlayer;
	public float distanceToMatchSpeed; // how far from seek target to switch to speed matching
	public float distanceToUseExtraSpeed;
	public float speedWhenApproachingPlayer;
	public float extraSpeed;
	public float fullSpeed;
	public float rotationSpeed;
	public float sideChangeDelay = 2; // how long after sides change to update the seek target (so if they shuffle back & forth on the same side the mate slows down)
	public float playerRotationReactionInterval = 2; // how long after player rotates before mate rotates
	public float offsetToleranceX; // how much leeway for wobbling left/right
	public float offsetToleranceForward; // how much leeway for getting ahead of player
	public float offsetToleranceBack; // how much leeway for falling behind player
	public float minDistanceFromGrizzlies; // within this distance of a grizzly, not in follow state
	/// <summary>
	/// Saved on Enter so the player-speed branches below can restore it after a standstill cleared
	/// it.
	/// </summary>
	private bool originalAvoidPlayer = false; // once a mate has reached walk speed, flip back to avoid the player,
											  // but then flip the value back when stalking.

	private CreatureFSM player = null;
	private Transform seekTarget;
	private bool onLeftSide; // used for stalking
	private float sideTimer; // used for stalking
	/// <summary>
	/// Sampled only every playerRotationReactionInterval seconds, so the mate lags the player's
	/// turns instead of snapping with them.
	/// </summary>
	private Quaternion perceivedPlayerRotation; // used for stalking and rotating with player
	private float playerRotationTimer; // used for rotating with player

	void Awake()
	{
		Init();

		// The seek target is a separate scene object, so DefaultMoveTowards can be given a
		// Transform that this state repositions each frame.
		seekTarget = new GameObject("Follow Player Target").transform;
	}

	public void SetPlayer(CreatureFSM player)
	{
		this.player = player;
	}

	public override void Enter()
	{
		// Read before any frame of this state changes avoidPlayer, so it holds the value set
		// outside this state.
		originalAvoidPlayer = boid.avoidPlayer;
		sideTimer = 0;
		playerRotationTimer = 0;
    }

	public override void Exit()
	{
    }

	public override void ExecuteUpdate()
	{
		// if too close to a grizzly, stay still
		float grizzlyDistance;
		CreatureFSM closestGrizzly = creatureSenses.GetClosestEnemy(out grizzlyDistance);
		// Both distances must be under the limit: a grizzly near the mate but far from the player
		// does not stop following.
		if (grizzlyDistance < minDistanceFromGrizzlies &&
			Vector3.Distance(closestGrizzly.transform.position, player.transform.position) < minDistanceFromGrizzlies)
		{
			DefaultStayStill();
			return;
		}

		// update player direction perception
		playerRotationTimer -= Time.deltaTime;
		if (playerRotationTimer <= 0)
		{
			perceivedPlayerRotation = player.transform.rotation;
			playerRotationTimer = playerRotationReactionInterval;
		}

		// update side if timer is up
		sideTimer -= Time.deltaTime;
		if (sideTimer <= 0)
		{
			// Converts the mate's position into the player's perceived frame; negative x means it
			// is left of the player. Re-checking only every sideChangeDelay seconds stops the
			// target flipping when the mate shuffles around the centre line.
			onLeftSide = (Quaternion.Inverse(perceivedPlayerRotation) * (transform.position - player.transform.position)).x < 0;
			sideTimer = sideChangeDelay;
		}
		
		// set seek target
		float playerSpeed = player.GetCreatureMover().GetSpeed();
		// A standing player is approached directly, with avoidance off, so the mate can come
		// close. DefaultMoveTowards then stops it at distanceToStopWhenApproachingPlayer.
		if (playerSpeed == 0)
		{
			seekTarget.position = player.transform.position;
			boid.avoidPlayer = false;
		}
		else if (playerSpeed <= stalkingSpeedLimit)
		{
			// Mirroring only x keeps the same forward and vertical offset on either side. For
			// example, offset (2,0,1) on the left becomes (-2,0,1).
			seekTarget.position = player.transform.position + perceivedPlayerRotation *
				(onLeftSide ? new Vector3(-targetPointOffsetStalking.x, targetPointOffsetStalking.y, targetPointOffsetStalking.z) : targetPointOffsetStalking);
			boid.avoidPlayer = originalAvoidPlayer;
		}
		else
		{
			seekTarget.position = player.transform.position + perceivedPlayerRotation *
				(onLeftSide ? new Vector3(-targetPointOffset.x, targetPointOffset.y, targetPointOffset.z) : targetPointOffset);
			boid.avoidPlayer = originalAvoidPlayer;
		}

		// check if close enough to seek target
		Vector3 relativeTargetPosition = Quaternion.Inverse(perceivedPlayerRotation) * (transform.position - seekTarget.position);
		// The tolerance box is asymmetric along z: offsetToleranceBack allows lagging,
		// offsetToleranceForward allows getting ahead. The y axis is ignored.
		bool atSeekTarget = relativeTargetPosition.x >= -offsetToleranceX && relativeTargetPosition.x <= offsetToleranceX &&
							relativeTargetPosition.z >= -offsetToleranceBack && relativeTargetPosition.z <= offsetToleranceForward;

		// if there then do flocking without seeking
		if (atSeekTarget && playerSpeed != 0)
		{
			DefaultExecuteUpdate(0, player.transform.forward, boidDefaults.moveInDirection);
			return;
		}

		// otherwise seek seek target
		float moveSpeed;
		float distance = Vector3.Distance(seekTarget.position, transform.position);
		// Speed tiers by distance from the target. Close, it matches the player's speed; mid-range
		// adds extraSpeed; far, it uses fullSpeed. This relies on distanceToMatchSpeed <=
		// distanceToUseExtraSpeed.
		if (playerSpeed == 0)
		{
			moveSpeed = speedWhenApproachingPlayer;
		}
		else if (distance <= distanceToMatchSpeed)
		{
			moveSpeed = playerSpeed;
		}
		else if (distance <= distanceToUseExtraSpeed)
		{
			moveSpeed = playerSpeed + extraSpeed;
		}
		else
		{
			moveSpeed = fullSpeed;
		}

		DefaultMoveTowards(moveSpeed, rotationSpeed, seekTarget, playerSpeed == 0 ? distanceToStopWhenApproachingPlayer : 0);
	}

	public override bool IsFinished()
	{
		return false;
	}

}

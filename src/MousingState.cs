/*
 * Runs a pounce routine as a series of steps: a random run of pre-pounce animations, a pounce
 * animation chosen by whether the terrain is snowy, an airborne phase, a landing, and a final
 * achievement check. ExecuteUpdate advances MousingStep from PrePounce through StartPounce, InAir
 * and Landed to Finished, with each step driven by the current animation's state or playback time.
 * While airborne the mover is suspended; on landing the transform snaps to pivotMarker, and
 * LateUpdate keeps animationRoot aligned afterwards. CanMouseHere is a separate test of obstacles,
 * slopes and snow cover along the pounce path.
 */
using UnityEngine;

public class MousingState : CreatureStateBase
{
	public float maxSlopeAngle;
	public int minPrePounceAnimations;
	public int maxPrePounceAnimations;
	public string lastPrePounceAnimationName;
	public string[] otherPrePounceAnimationNames;
	public string grassPounceAnimationName;
	public float grassTakeOffTime;
	public float grassLandTime;
	public float grassParticlesTime;
	public float grassPounceDistance;
	public float snowSplatThreshold;
	public string snowPounceAnimationName;
	public float snowTakeOffTime;
	public float snowLandTime;
	public float snowParticlesTime;
	public float snowPounceDistance;
	public Transform animationRoot;
	public Transform pivotMarker;
	public ParticleSystem grassParticles;
	public ParticleSystem snowParticles;
	public float achievementMaxDistance;
	public float achievementMaxAngle;

	private AchievementManager achievementManager;

	private MousingStep step;
	private int prePounceAnimationsLeft;
	private string currentAnimationName;
	private int obstacleLayerMask;

	public void Awake()
	{
		Init();

		achievementManager = FindObjectOfType<AchievementManager>();
		obstacleLayerMask = LayerMask.GetMask( "Obstacles" );
	}

	public override void Enter()
	{
		step = MousingStep.PrePounce;

		// Integer Random.Range excludes the maximum, so a min of 2 and a max of 5 give 2, 3 or 4
		// pre-pounce animations.
		prePounceAnimationsLeft = Random.Range( minPrePounceAnimations, maxPrePounceAnimations );
		currentAnimationName = string.Empty;
	}

	public override void Exit()
	{
		// Undoes the landing offset on animationRoot and stops the animation and particles the
		// sequence started.
		animationRoot.localPosition = Vector3.zero;

		creatureAnimator.StopOverridingAnimation( currentAnimationName );

		grassParticles.Stop();
		snowParticles.Stop();
	}

	public override void ExecuteUpdate()
	{
		switch ( step )
		{
			case MousingStep.PrePounce:
				if ( !creatureAnimator.IsPlayingAnimation( currentAnimationName ) )
				{
					// Counts down by one per finished animation: starting from 3, this plays two
					// random otherPrePounceAnimationNames, then lastPrePounceAnimationName, then
					// the pounce; starting from 0, it goes straight to the pounce.
					switch ( prePounceAnimationsLeft )
					{
						case 0:
							step = MousingStep.StartPounce;
							currentAnimationName = LandscapeQualityManager.Main.IsTerrainSnowy() ? snowPounceAnimationName : grassPounceAnimationName;
							break;
						case 1:
							currentAnimationName = lastPrePounceAnimationName;
							break;
						default:
							currentAnimationName = otherPrePounceAnimationNames[Random.Range( 0, otherPrePounceAnimationNames.Length )];
							break;
					}

					creatureAnimator.PlayOverridingAnimation( currentAnimationName, WrapMode.Once );
					prePounceAnimationsLeft--;
				}

				DefaultStayStill();
				break;
			case MousingStep.StartPounce:
				// Stays on the ground until the pounce animation's time passes the take-off time
				// for the current terrain.
				if ( IsBetweenTakeOffAndLand() )
				{
					step = MousingStep.InAir;
					// Faces along the ground-to-ground pounce vector, suspends the mover and its
					// late update while airborne, and delays the particles by the terrain's
					// particles time.
					transform.rotation = Quaternion.LookRotation( CalculatePounceVector() );

					creatureMover.SetSuspended( true );
					creatureMover.SetLateUpdateSuspended( true );

					Invoke( "PlayParticleEffect", LandscapeQualityManager.Main.IsTerrainSnowy() ? snowParticlesTime : grassParticlesTime );
				}

				DefaultStayStill();
				break;
			case MousingStep.InAir:
				// Leaves the air once the animation time reaches the land time.
				if ( !IsBetweenTakeOffAndLand() )
				{
					step = MousingStep.Landed;

					// Moves the creature to the landing point at pivotMarker, then places
					// animationRoot so that its offset to pivotMarker ends at transform.position.
					transform.position = pivotMarker.position;
					animationRoot.position = transform.position - (pivotMarker.position - animationRoot.position);

					creatureMover.SetSuspended( false );
					creatureMover.SetLateUpdateSuspended( false );
				}
				break;
			case MousingStep.Landed:
				DefaultStayStill();

				if ( !creatureAnimator.IsPlayingAnimation( currentAnimationName ) )
				{
					step = MousingStep.Finished;

					// Runs once, on the frame the step becomes Finished.
					HandleAchievement();
				}
				break;
		}
	}

	public void LateUpdate()
	{
		// Reapplies the landing placement every frame while Landed, after the frame's Update work,
		// so animationRoot stays matched to the pivotMarker offset until the state ends.
		if ( IsStateRunning() && step == MousingStep.Landed )
		{
			animationRoot.position = transform.position - (pivotMarker.position - animationRoot.position);
		}
	}

	private void PlayParticleEffect()
	{
		if ( LandscapeQualityManager.Main.IsTerrainSnowy() )
		{
			snowParticles.Play();
		}
		else
		{
			grassParticles.Play();
		}
	}

	/// <summary>
	/// Allows the pounce only if nothing on the Obstacles layer lies along it, neither end nor the
	/// jump itself is steeper than maxSlopeAngle, and on snowy terrain both ends have snow.
	/// </summary>
	public bool CanMouseHere()
	{
		float pounceDistance = LandscapeQualityManager.Main.IsTerrainSnowy() ? snowPounceDistance : grassPounceDistance;

		Vector3 startPosition = transform.position;
		Vector3 endPosition = GroundHeightManager.GetGroundPoint( transform.position + transform.forward * pounceDistance );

		Vector3 startGroundNormal = GroundHeightManager.GetGroundNormal( startPosition );
		Vector3 endGroundNormal = GroundHeightManager.GetGroundNormal( endPosition );

		Vector3 pounceVector = CalculatePounceVector();

		bool hasObstacleInWay = Physics.Raycast( startPosition, pounceVector, pounceDistance, obstacleLayerMask );

		bool isStartTooSteep = Vector3.Angle( startGroundNormal, Vector3.up ) > maxSlopeAngle;
		bool isEndTooSteep = Vector3.Angle( endGroundNormal, Vector3.up ) > maxSlopeAngle;
		// The angle from up minus 90 is the jump's incline: a pounce vector 70 degrees from up
		// gives |70 - 90| = 20 degrees.
		bool isPounceTooSteep = Mathf.Abs( Vector3.Angle( pounceVector, Vector3.up ) - 90.0f ) > maxSlopeAngle;

		bool areConditionsWrongWithSnow = LandscapeQualityManager.Main.IsTerrainSnowy() && (
				!HasTerrainPositionSnow( startPosition )
				|| !HasTerrainPositionSnow( endPosition )
			);

		return !hasObstacleInWay && !isStartTooSteep && !isEndTooSteep && !isPounceTooSteep && !areConditionsWrongWithSnow;
	}

	private Vector3 CalculatePounceVector()
	{
		// Points from the ground under the creature to the ground pounceDistance ahead, so its
		// length and incline follow the terrain.
		return GroundHeightManager.GetGroundPoint( transform.position + transform.forward * (LandscapeQualityManager.Main.IsTerrainSnowy() ? snowPounceDistance : grassPounceDistance) ) - GroundHeightManager.GetGroundPoint( transform.position );
	}

	private bool HasTerrainPositionSnow( Vector3 worldPosition )
	{
		return SplatMapManager.Main.GetCombinedSnowSplatValue( worldPosition ) >= snowSplatThreshold;
	}

	public bool IsInAir()
	{
		return step == MousingStep.InAir;
	}

	private bool IsBetweenTakeOffAndLand()
	{
		float animationTime = creatureAnimator.GetTime( currentAnimationName );
		bool isSnowy = LandscapeQualityManager.Main.IsTerrainSnowy();
		// Strict comparisons, so a time exactly at take-off or land counts as outside the window.
		return animationTime > (isSnowy ? snowTakeOffTime : grassTakeOffTime) &&
				animationTime < (isSnowy ? snowLandTime : grassLandTime);
	}

	private void HandleAchievement()
	{
		// Measured from WolfWalker.singleton: flat distance to this creature, and the flat angle
		// between its forward and the direction to this creature; both must be within their
		// limits.
		float distance = HelperFunctions.FlatDistance( transform.position, WolfWalker.singleton.transform.position );
		float angle = HelperFunctions.FlatAngle( transform.position - WolfWalker.singleton.transform.position, WolfWalker.singleton.transform.forward );

		if ( distance <= achievementMaxDistance && angle <= achievementMaxAngle )
		{
			if ( LandscapeQualityManager.Main.IsTerrainSnowy() )
			{
				achievementManager.SawMousingFoxInSnow();
			}
			else
			{
				achievementManager.SawMousingFoxInGrass();
			}
		}
	}

	public override bool IsFinished()
	{
		return step == MousingStep.Finished;
	}
}

/*
 * Drives a perched cougar that lies idle until the nearest player comes close. It then stands up,
 * turns to face that player, and hisses at players in hissing range. ExecuteUpdate steps the
 * stance flags from lying, to standing up, to standing, and sets lookingAtPlayer once a turn
 * completes. LateUpdate then eases a head rotation toward that player on top of the animated pose.
 * Enter resets the flags so every entry starts lying down, and the state never reports itself
 * finished.
 */
using UnityEngine;

public class CougarPerchedState : CreatureStateBase
{
	public string lieIdleAnimationName;
	public string lieHissAnimationName;
	public string standUpAnimationName;
	public string standHissAnimationName;
	public AudioClip[] hissSounds;
	public float turnToFaceDistance;
	public float standUpDistance;
	public float maxFacingAngle;
	public float minTimeBetweenTurning;
	public float hissDistance;
	public float minIntervalBetweenHisses;
	public float maxIntervalBetweenHisses;
	
	public float lookAtPlayerFadeTime = 0.5f;
	public float maxLookAngleVertical = 45.0f;
	public float maxLookAngleHorizontal = 45.0f;
	public Transform headTransform;
	private AchievementManager achievementManager;
	
	private bool standingUp;
	private bool standing;
	private bool turningToFace;
	private float turningTimer;
	private float hissTimer;
	
	private bool lookingAtPlayer;
	
	private float lookAtPlayerRatio;
	
	private CreatureFSM closestPlayer;
	
	/// <summary>
	/// Every hiss clip is registered with the animator here so PlayMouthAudio can play it later.
	/// hissSounds needs at least one clip, because ExecuteUpdate indexes it with a random pick.
	/// </summary>
	public void Awake()
	{
		Init();
		achievementManager = FindObjectOfType(typeof(AchievementManager)) as AchievementManager;
		foreach(AudioClip clip in hissSounds)
		{
			creatureAnimator.RegisterSoundFromState(clip);
		}
	}
	
	public override void Enter()
	{
		turningToFace = false;
		turningTimer = 0.0f;
		lookingAtPlayer = false;
		standingUp = false;
		standing = false;
	}
	
	public override void Exit()
	{
		lookingAtPlayer = false;
	}
	
	public override void ExecuteUpdate()
	{
		turningTimer -= Time.deltaTime;
		hissTimer -= Time.deltaTime;
		bool performedAction = false;
		
		// The hiss clip follows the stance. While it plays, it blocks turning, further hisses and
		// the idle restart.
		string hissAnimation = (standing ? standHissAnimationName : lieHissAnimationName);
		
		float distance;
		closestPlayer = NetworkController.GetClosestPlayer(transform.position, out distance);
		// The trigger radius is standUpDistance while lying and turnToFaceDistance once standing.
		if(distance < (standing ? turnToFaceDistance : standUpDistance) && !creatureAnimator.IsPlayingAnimation(hissAnimation))
		{
			// A turn already under way keeps going. A new turn starts only when the player is
			// outside maxFacingAngle on the flat plane and the cooldown set after the previous
			// turn has run out.
			if(turningToFace || (HelperFunctions.FlatAngle(transform.forward, closestPlayer.transform.position - transform.position) > maxFacingAngle && turningTimer <= 0.0f))
			{
				lookingAtPlayer = false;
				// A lying cougar first plays the stand-up clip. standing becomes true only on a
				// later frame, after that clip stops, so turning never starts in the same frame as
				// standing up.
				if(!standing && !standingUp)
				{
					standingUp = true;
					creatureAnimator.PlayOverridingAnimation(standUpAnimationName, WrapMode.Once);
				}
				else if(standingUp && !creatureAnimator.IsPlayingAnimation(standUpAnimationName))
				{
					standing = true;
					standingUp = false;
				}
				if(standing)
				{
					turningToFace = !DefaultRotateTowards(closestPlayer.transform, false);		// Turn around to face the player.  If we're done, turningToFace is false.
					performedAction = true;
					if(!turningToFace)
					{
						lookingAtPlayer = true;
						turningTimer = minTimeBetweenTurning;
					}
				}
			}
		}
		// Hisses wait until turning and standing up are over. The next hiss is delayed by a random
		// interval, for example 3 to 6 seconds when the bounds are 3 and 6.
		if(distance < hissDistance && !turningToFace && !standingUp && !creatureAnimator.IsPlayingAnimation(hissAnimation) && hissTimer <= 0)
		{
			achievementManager.OnPerchedCougarProvoked();
			creatureAnimator.PlayOverridingAnimation(hissAnimation, WrapMode.Once);
			creatureAnimator.PlayMouthAudio(hissSounds[Random.Range(0, hissSounds.Length)]);
			hissTimer = Random.Range(minIntervalBetweenHisses, maxIntervalBetweenHisses);
		}
		if(!performedAction)
		{
			DefaultStayStill();
		}
		// The looping lie-idle clip is restarted whenever the cougar is lying and no hiss or idle
		// clip is playing.
		if(!standing && !standingUp && !creatureAnimator.IsPlayingAnimation(hissAnimation) && !creatureAnimator.IsPlayingAnimation(lieIdleAnimationName))
		{
			creatureAnimator.PlayOverridingAnimation(lieIdleAnimationName, WrapMode.Loop);
		}
	}
	
	public void LateUpdate()
	{
		// The ratio moves by deltaTime over the fade time each frame. With lookAtPlayerFadeTime at
		// 0.5, it goes from 0 to 1 in half a second, and back again after lookingAtPlayer clears.
		float fadeStep = Time.deltaTime / lookAtPlayerFadeTime;
		lookAtPlayerRatio = Mathf.Clamp01(lookingAtPlayer ? lookAtPlayerRatio + fadeStep : lookAtPlayerRatio - fadeStep);
		if(lookAtPlayerRatio > 0 && closestPlayer != null)
		{
			Vector3 lookDirection = (closestPlayer.transform.position - headTransform.position).normalized;
			// The head bone's forward direction is its negative local X axis.
			Vector3 skeletonForward = -headTransform.right;
			
			Vector3 playerDirProject = Vector3.ProjectOnPlane(lookDirection, headTransform.up);
			float hAngle = Vector3.Angle(skeletonForward, playerDirProject);
			// The sign of the cross product's y component tells whether the player is to the left
			// or the right, so the yaw gets a sign.
			if(Vector3.Cross(playerDirProject, skeletonForward).y < 0)
			{
				hAngle = -hAngle;
			}
			hAngle = Mathf.Clamp(hAngle, -maxLookAngleHorizontal, maxLookAngleHorizontal);
			// The yaw is applied in LateUpdate, after this frame's animated pose, and is scaled by
			// the ratio so the head blends in and out.
			headTransform.localRotation = Quaternion.Euler(0, hAngle * lookAtPlayerRatio, 0) * headTransform.localRotation;
			
			// Forward is recomputed after the yaw. Pitch is then measured in the plane around the
			// head's forward axis and turned negative when the player is lower than that
			// direction.
			skeletonForward = -headTransform.right;
			Vector3 playerDirProject2 = Vector3.ProjectOnPlane(lookDirection, headTransform.forward);
			float vAngle = Vector3.Angle(skeletonForward, playerDirProject2);
			if(lookDirection.y < skeletonForward.y)
			{
				vAngle = -vAngle;
			}
			vAngle = Mathf.Clamp(vAngle, -maxLookAngleVertical, maxLookAngleVertical);
			headTransform.localRotation = Quaternion.Euler(0, 0, vAngle * lookAtPlayerRatio) * headTransform.localRotation;
		}
	}
	
	public override bool IsFinished()
	{
		return false;
	}
}

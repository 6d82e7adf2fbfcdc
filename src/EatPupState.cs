using UnityEngine;

/// <summary>
/// A predator stalks its target pup, marking itself as the pup's aggressor (which warns the
/// players), and kills it with a bite once within killDistance. It finishes when the pup is killed,
/// gone or being carried. While posing for the predator camera it stands still.
/// </summary>
public class EatPupState : CreatureStateBase
{
	public float speed;
	public float killDistance;
	public string killAnimationName;
	public AudioClip killSound;

	private PupFSM targetPup;
	private bool hasKilledPup;
	private bool posing;

	public void Awake()
	{
		Init();
		creatureAnimator.RegisterSoundFromState(killSound);
	}

	public void SetFood(PupFSM pup)
	{
		targetPup = pup;
	}

	/// <summary>
	/// True once this predator has killed a pup; it stays true for the rest of its life.
	/// </summary>
	public bool HasKilledPup()
	{
		return hasKilledPup;
	}

	public void PoseForPredatorCamera(bool pose)
	{
		posing = pose;
	}

	public override void Enter()
	{
		if (targetPup != null && !targetPup.IsDead())
		{
			targetPup.SetAggressor(transform, true);
		}
	}

	public override void Exit()
	{
		// Another predator may have taken over the pup meanwhile.
		if (targetPup != null && targetPup.GetAggressor() == transform)
		{
			targetPup.SetAggressor(null, false);
		}
		if (!string.IsNullOrEmpty(killAnimationName))
		{
			creatureAnimator.StopOverridingAnimation(killAnimationName);
		}
		posing = false;
	}

	public override void ExecuteUpdate()
	{
		if (targetPup == null || targetPup.IsDead() || posing)
		{
			DefaultStayStill();
			return;
		}

		if (DefaultMoveTowards(speed, targetPup.transform, killDistance, false, false, true))
		{
			if (!string.IsNullOrEmpty(killAnimationName))
			{
				creatureAnimator.PlayOverridingAnimation(killAnimationName, WrapMode.Once);
			}
			if (killSound != null)
			{
				creatureAnimator.PlayMouthAudio(killSound);
			}
			targetPup.SendMessage("OnBitten", transform);
			if (targetPup.IsDead())
			{
				hasKilledPup = true;
				AchievementManager.Main.OnPupKilledByPredator();
			}
		}
	}

	public override bool IsFinished()
	{
		return targetPup == null || targetPup.IsDead() || targetPup.IsBeingCarried();
	}
}

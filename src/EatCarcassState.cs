using UnityEngine;

/// <summary>
/// Walks to the carcass and eats from it, taking foodPerSecond from the carcass and recovering as
/// much. A creature that gets hungry (Physiology.startingHunger above 0) eats until it is sated;
/// one that does not eats until its health is full and it carries extraFoodToCarry of extra food
/// (as much as its Physiology lets it carry). It also finishes when the carcass is gone, vanishing
/// or eaten up.
/// </summary>
public class EatCarcassState : CreatureStateBase
{
	public float arrivalDistance;
	public string eatAnimationName;
	public float foodPerSecond;
	public float extraFoodPerSecond;
	public float extraFoodToCarry = 1f;

	private Carcass carcass;
	private bool atCarcass;
	private bool sated;

	public void SetFood(Carcass carcass)
	{
		this.carcass = carcass;
	}

	// Physiology sends these as hunger comes and goes.
	public void OnHungry()
	{
		sated = false;
	}

	public void OnSated()
	{
		sated = true;
	}

	public override void Enter()
	{
		atCarcass = false;
	}

	public override void Exit()
	{
		creatureAnimator.StopOverridingAnimation(eatAnimationName);
	}

	public override void ExecuteUpdate()
	{
		if (IsFinished())
		{
			DefaultStayStill();
			return;
		}

		if (!atCarcass)
		{
			atCarcass = DefaultMoveTowards(carcass.transform, arrivalDistance, true, true, true);
			if (atCarcass)
			{
				creatureAnimator.PlayOverridingAnimation(eatAnimationName, WrapMode.Loop);
			}
			return;
		}

		DefaultStayStill();
		float food = Mathf.Min(foodPerSecond * Time.deltaTime, carcass.foodPoints);
		carcass.Eat(food);
		if (physiology.isFullHealth() && physiology.startingHunger <= 0f)
		{
			// Topped up to exactly the amount to carry, which the mate waits for before feeding pups.
			physiology.ExtraFood = Mathf.Min(physiology.ExtraFood + extraFoodPerSecond * Time.deltaTime, extraFoodToCarry);
		}
		else
		{
			physiology.Recover(food);
		}
	}

	private bool IsFull()
	{
		if (physiology.startingHunger > 0f)
		{
			return sated;
		}
		return physiology.isFullHealth() && physiology.ExtraFood >= Mathf.Min(extraFoodToCarry, physiology.MaxExtraFood);
	}

	public override bool IsFinished()
	{
		return carcass == null || carcass.vanishing || carcass.foodPoints <= 0f || IsFull();
	}
}

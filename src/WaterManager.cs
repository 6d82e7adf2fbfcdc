/*
 * Applies global water settings to every WaterAreaTrigger in the scene. Start collects the
 * triggers once and gives each a starting material: flat or simple, in a fast or slow variant.
 * SetWaterMode stores the mode, motion, render and flat flags and reapplies materials, Water
 * component state and audio clips to each trigger. SetAnimation and SetRender only store their
 * flags; they take effect at the next SetWaterMode, UpdateWater or SetSpeed call. Activate
 * releases triggers deferred by the flying camera.
 */
using System;
using System.Collections;
using UnityEngine;

public class WaterManager : MonoBehaviour
{
	public void Awake()
	{
	}

	public void Start()
	{
		WaterAreaTrigger[] array = (WaterAreaTrigger[])UnityEngine.Object.FindObjectsOfType(typeof(WaterAreaTrigger));
		// The trigger list is fixed here, so triggers created later are never managed.
		this.triggers = new WaterAreaTrigger[array.Length];
		for (int i = 0; i < array.Length; i++)
		{
			this.triggers[i] = array[i];
		}
		foreach (WaterAreaTrigger waterAreaTrigger in this.triggers)
		{
			if (this.forceFlat)
			{
				waterAreaTrigger.water.enabled = false;
				if (this.isFast)
				{
					waterAreaTrigger.theRenderer.sharedMaterial = this.flatWaterFast;
				}
				else
				{
					waterAreaTrigger.theRenderer.sharedMaterial = this.flatWater;
				}
			}
			else if (this.isFast)
			{
				waterAreaTrigger.theRenderer.sharedMaterial = this.fancyWaterSimpleFast;
			}
			else
			{
				waterAreaTrigger.theRenderer.sharedMaterial = this.fancyWaterSimple;
			}
		}
		// With selfStart set, the inspector values are applied at once instead of waiting for an
		// external call.
		if (this.selfStart)
		{
			this.SetWaterMode(this.currentMode, this.isMoving, this.alwaysRender, this.forceFlat);
		}
	}

	public void SetAnimation(bool moves)
	{
		this.isMoving = moves;
	}

	public void SetRender(bool render)
	{
		this.alwaysRender = render;
	}

	public void UpdateWater(int mode)
	{
		this.SetWaterMode(mode, this.isMoving, this.alwaysRender, this.forceFlat);
	}

	public void SetWaterMode(int mode, bool moving, bool render, bool isFlat)
	{
		// Calls made before Start are dropped, and their settings are not stored either.
		if (this.triggers == null)
		{
			return;
		}
		this.alwaysRender = render;
		this.currentMode = mode;
		this.isMoving = moving;
		this.forceFlat = isFlat;
		foreach (WaterAreaTrigger waterAreaTrigger in this.triggers)
		{
			if (!this.forceFlat)
			{
				// A mode above 0 gets the fancy materials and mode 0 gets the simple ones; for
				// example, mode 1 with isFast gives fancyWaterFast.
				if (this.currentMode > 0)
				{
					if (this.isFast)
					{
						waterAreaTrigger.theRenderer.sharedMaterial = this.fancyWaterFast;
					}
					else
					{
						waterAreaTrigger.theRenderer.sharedMaterial = this.fancyWater;
					}
				}
				else if (this.isFast)
				{
					waterAreaTrigger.theRenderer.sharedMaterial = this.fancyWaterSimpleFast;
				}
				else
				{
					waterAreaTrigger.theRenderer.sharedMaterial = this.fancyWaterSimple;
				}
			}
			else
			{
				waterAreaTrigger.water.enabled = false;
				if (this.isFast)
				{
					waterAreaTrigger.theRenderer.sharedMaterial = this.flatWaterFast;
				}
				else
				{
					waterAreaTrigger.theRenderer.sharedMaterial = this.flatWater;
				}
			}
			// Active triggers take the mode directly. Still water in mode 0 gets a brief run
			// through RenderWater, and other cases keep Water enabled only while moving.
			if (waterAreaTrigger.isActive)
			{
				if (!this.forceFlat)
				{
					waterAreaTrigger.water.m_WaterMode = (Water.WaterMode)this.currentMode;
					if (!this.isMoving && this.currentMode == 0)
					{
						base.StartCoroutine(this.RenderWater(waterAreaTrigger));
					}
					else
					{
						waterAreaTrigger.water.enabled = this.isMoving;
					}
				}
			}
			else
			{
				// Inactive triggers follow alwaysRender. Unless flat, they are pushed to Simple
				// mode by RenderWater.
				waterAreaTrigger.theRenderer.enabled = this.alwaysRender;
				if (!this.forceFlat)
				{
					base.StartCoroutine(this.RenderWater(waterAreaTrigger));
				}
			}
			// A clip is assigned only when one is set, and that requires an AudioSource on the
			// trigger's object.
			if (this.isFast)
			{
				if (this.fastWaterSound)
				{
					waterAreaTrigger.gameObject.audio.clip = this.fastWaterSound;
				}
			}
			else if (this.slowWaterSound)
			{
				waterAreaTrigger.gameObject.audio.clip = this.slowWaterSound;
			}
		}
	}

	public void SetSpeed(bool fast)
	{
		this.isFast = fast;
		this.SetWaterMode(this.currentMode, this.isMoving, this.alwaysRender, this.forceFlat);
	}

	public void Activate()
	{
		foreach (WaterAreaTrigger waterAreaTrigger in this.triggers)
		{
			if (waterAreaTrigger.isWaiting)
			{
				// WaterAreaTrigger.Activate clears isWaiting before its first yield, so repeated
				// calls do not restart a trigger.
				base.StartCoroutine(waterAreaTrigger.Activate(waterAreaTrigger.savedCollider));
			}
		}
	}

	/// <summary>
	/// Forces Simple mode and runs the Water component for 0.05 seconds before turning it off.
	/// </summary>
	public IEnumerator RenderWater(WaterAreaTrigger theTrigger)
	{
		theTrigger.water.m_WaterMode = Water.WaterMode.Simple;
		theTrigger.water.enabled = true;
		yield return new WaitForSeconds(0.05f);
		theTrigger.water.enabled = false;
		yield break;
	}

	public bool alwaysRender;

	public bool forceFlat;

	public bool isMoving;

	public bool isFast;

	private WaterAreaTrigger[] triggers;

	public int currentMode;

	public Material fancyWater;

	public Material fancyWaterFast;

	public Material fancyWaterSimple;

	public Material fancyWaterSimpleFast;

	public Material flatWater;

	public Material flatWaterFast;

	public AudioClip fastWaterSound;

	public AudioClip slowWaterSound;

	public bool selfStart;
}

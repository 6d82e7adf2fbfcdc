/*
 * Turns a water surface on while the local player is inside its trigger, or while any collider is
 * inside when the WaterManager self-starts. Entering plays audio, shows the renderer and, unless
 * flat water is forced, applies the manager's mode. While the flying camera is on, entry is
 * deferred by storing the collider and isWaiting for WaterManager.Activate. A Player-tagged
 * collider also hands this surface to ReplaceWaterController.
 */
using System;
using System.Collections;
using UnityEngine;

public class WaterAreaTrigger : Photon.MonoBehaviour
{
	public void Awake()
	{
		this.theRenderer = this.gameObject.GetComponent(typeof(Renderer)) as Renderer;
		this.water = (this.gameObject.GetComponent(typeof(Water)) as Water);
	}

	public void Start()
	{
		this.waterMgr = (WaterManager)UnityEngine.Object.FindObjectOfType(typeof(WaterManager));
		this.wolfCam = (WolfCamera)UnityEngine.Object.FindObjectOfType(typeof(WolfCamera));
	}

	public IEnumerator Activate(Collider coll)
	{
		if (base.audio)
		{
			// The audio range is the distance at entry; a collider 12 units from the water gives a
			// maxDistance of 12.
			base.audio.maxDistance = Vector3.Distance(base.gameObject.transform.position, coll.transform.position);
			base.audio.Play();
		}
		this.theRenderer.enabled = true;
		this.isActive = true;
		this.isWaiting = false;
		if (this.waterMgr.forceFlat)
		{
			yield break;
		}
		this.water.m_WaterMode = (Water.WaterMode)this.waterMgr.currentMode;
		if (this.water.m_WaterMode == Water.WaterMode.Simple && !this.waterMgr.alwaysRender && !this.waterMgr.isMoving)
		{
			this.water.enabled = true;
			yield return new WaitForSeconds(0.05f);
			this.water.enabled = false;
		}
		this.water.enabled = this.waterMgr.isMoving;
		yield break;
	}

	public void OnTriggerEnter(Collider coll)
	{
		if (this.waterMgr.selfStart || NetworkController.IsLocalPlayer(coll.transform))
		{
			if (coll.transform.tag == "Player" && ReplaceWaterController.Main)
			{
				this.isRendererEnabled = false;
				ReplaceWaterController.Main.ReplaceWith(base.transform, this.isStill, this.canBeUnderWater);
			}
			if (!WolfCamera.flyingCamera)
			{
				base.StartCoroutine(this.Activate(coll));
			}
			else
			{
				this.isWaiting = true;
				this.savedCollider = coll;
			}
		}
	}

	public IEnumerator OnTriggerExit(Collider coll)
	{
		if (this.waterMgr.selfStart || NetworkController.IsLocalPlayer(coll.transform))
		{
			if (base.audio)
			{
				base.audio.Stop();
				base.audio.volume = 1f;
			}
			// The surface stays visible after exit only when the manager has alwaysRender set.
			this.theRenderer.enabled = this.waterMgr.alwaysRender;
			this.isActive = false;
			if (this.waterMgr.forceFlat)
			{
				yield break;
			}
			if (this.waterMgr.alwaysRender && this.water.m_WaterMode != Water.WaterMode.Simple)
			{
				this.water.m_WaterMode = Water.WaterMode.Simple;
				if (!this.waterMgr.isMoving)
				{
					this.water.enabled = true;
				}
				yield return new WaitForSeconds(0.05f);
				this.water.enabled = false;
			}
			if (coll.transform.tag == "Player")
			{
				this.isRendererEnabled = true;
				ReplaceWaterController.Main.RemoveBy(base.transform);
			}
		}
		yield break;
	}

	public void Update()
	{
		// Runs every frame, so isRendererEnabled decides this renderer's visibility over the
		// enabled values set in Activate, OnTriggerExit and WaterManager.
		base.transform.renderer.enabled = this.isRendererEnabled;
	}

	public Renderer theRenderer;

	public Water water;

	public bool forceOn;

	public bool isActive;

	public bool canBeUnderWater = true;

	private WaterManager waterMgr;

	private WolfCamera wolfCam;

	public bool isWaiting;

	public Collider savedCollider;

	public bool isStill;

	public bool isRendererEnabled = true;
}

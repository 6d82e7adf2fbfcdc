/*
 * Drives the wolf's HUD badge: frame-based health, energy, pack and territory meters, a mate or
 * rally status icon, per-pup health icons, an experience readout and a timed full-food alert.
 * Start loads meter frames, picks the layout and hides or destroys parts by episode and
 * multiplayer mode, then rescales everything. Update swaps the badge and meter visibility as
 * missions unlock and fades pup icons by health. SetPlayerWolf must run before SetExp, GetSpeed or
 * SendWolfToListeners use the wolf.
 */
using UnityEngine;
using System.Collections;

public class WolfMeters : MonoBehaviour 
{
	public GUITexture background;
	public GUIText nameText;
	public GUITexture healthMeter;
	public Texture2D[] healthTex;
	public GUITexture energyMeter;
	public Texture2D[] energyTex;
	public GUITexture packMeter;
	public Texture2D[] packTex;
	public GUITexture territoryMeter;
	public Texture2D[] territoryTex;
	public GUITexture mateBackground;
	public Texture2D heartTex;
	public Texture2D bonusTex;
	public GUITexture[] pupStatusTex;
	public GUIText expDisplay;
	public Texture2D badgeBase;
	public Texture2D badgeBaseMultiplayer;
	public Texture2D badgeNoAffinity;
	public Texture2D badgeNoAffinityMultiplayer;
	public Texture2D badgePups;
	public Texture2D badgePupsMultiplayer;
	public AudioClip fullSound;
	
	[HideInInspector] public Physiology phys;
	[HideInInspector] public WolfWalker walker;
	
	private GameObject status, statusBG;
	private GUITexture statusTex;
	private GUITexture statusBGTex;
	private GameObject wolf;
	
	private FullFoodAlert fullMessage;
	private PupFSM[] pupListCopy;
	private Color originalPupStatusColor;
	
	public float updateRate = 0.75f;
	
	// The pixel inset of the background image when only the health and energy meters are enabled in the badge.
	public Rect smallBadgeBackgroundPixelInset;
	public Rect smallBadgeHealthPixelInset;
	public Rect smallBadgeEnergyPixelInset;
	public Rect smallBadgeRallyBonusPixelInset;
	public Vector2 smallBadgeNamePosition;
	
	public void Start() 
	{
		if (pupStatusTex.Length > 0) originalPupStatusColor = pupStatusTex[0].color;
		
		// One loop fills all four frame arrays by index, so the other arrays must be at least as
		// long as healthTex; i 0 loads the name ending 001.
		for (int i = 0; i < healthTex.Length; i++)
		{
			healthTex[i] = Resources.Load("wolfmeter_health/newhealth00" + (i + 1)) as Texture2D;
			energyTex[i] = Resources.Load("wolfmeter_energy/newstrength00" + (i + 1)) as Texture2D;
						
			if (GlobalStated.CurrentEpisode == WQEpisode.Ep2)
			{
				packTex[i] = Resources.Load("wolfmeter_pack/pack_meter00" + (i + 1)) as Texture2D;
				territoryTex[i] = Resources.Load("wolfmeter_territory/terr_meter00" + (i + 1)) as Texture2D;
			}
		}
		
		status = GameObject.Find("wolfMateStatus");
		fullMessage = FindObjectOfType(typeof(FullFoodAlert)) as FullFoodAlert;
		statusTex = status.GetComponent<GUITexture>();
		// The status icon gets full alpha and stays hidden until SetMateStatus shows it.
		statusTex.color = new Color(statusTex.color.r, statusTex.color.g, statusTex.color.b, 1);
		status.active = false;
		
		SetHealth(1);
		SetEnergy(1);
				
		// Outside Ep2, or in multiplayer other than RaisePups, the status background is hidden,
		// and in that multiplayer case pup icons are destroyed; otherwise the base badge shows
		// affinity and territory at their first frame.
		if (GlobalStated.CurrentEpisode != WQEpisode.Ep2 || (GlobalState.DoNetworking && NetworkController.multiplayerGameType != MultiplayerGameType.RaisePups))
		{
			statusBG = GameObject.Find("wolfMateStatusBG");
			if (statusBG) 
			{
				statusBG.active = false;
				statusBGTex = statusBG.GetComponent<GUITexture>();
			}
			
			if (GlobalState.DoNetworking && NetworkController.multiplayerGameType != MultiplayerGameType.RaisePups && pupStatusTex.Length > 0) {
				foreach(GUITexture tex in pupStatusTex) {
					if (tex) {
						Destroy(tex.gameObject);
					}
				}
			}
		}
		else
		{
			background.texture = badgeBase;
			SetAffinity(0);
			SetTerritory(0);
		}
		
		// Once the text is removed, SetExp returns at once.
		if (GlobalStated.CurrentEpisode == WQEpisode.Ep1 || (GlobalState.DoNetworking && NetworkController.multiplayerGameType != MultiplayerGameType.RaisePups)) 
		{
			if (expDisplay) Destroy(expDisplay.gameObject);
		}
		
		// With useBlack false and alpha 0, each pup icon takes its original color at alpha 0 and
		// stays invisible until Update sets it.
		for (int i = 0; i < pupStatusTex.Length; i++)
		{
			if (pupStatusTex[i] != null) 
			{
				SetPupStatusAlpha(i, 0, false);
			}
		}		
		
		// Swaps in the small badge layout before rescaling so the scaled values apply to it.
		if (GlobalState.DoNetworking && NetworkController.multiplayerGameType != MultiplayerGameType.RaisePups && GlobalStated.CurrentEpisode == WQEpisode.Ep2)
		{
			background.pixelInset = smallBadgeBackgroundPixelInset;
			healthMeter.pixelInset = smallBadgeHealthPixelInset;
			energyMeter.pixelInset = smallBadgeEnergyPixelInset;
			statusTex.pixelInset = smallBadgeRallyBonusPixelInset;
			nameText.transform.localPosition = smallBadgeNamePosition;
		}
		
		GUIScaleManager.RescaleGUITexture(background);
		GUIScaleManager.RescaleGUITexture(healthMeter);
		GUIScaleManager.RescaleGUITexture(energyMeter);
		GUIScaleManager.RescaleGUITexture(packMeter);
		GUIScaleManager.RescaleGUITexture(territoryMeter);
		GUIScaleManager.RescaleGUITexture(mateBackground);
		GUIScaleManager.RescaleGUITexture(statusTex);
		GUIScaleManager.RescaleGUITexture(statusBGTex);
		
		GUIScaleManager.RescaleGUIText(expDisplay);
		GUIScaleManager.RescaleGUIText(nameText);
		
		foreach(GUITexture t in pupStatusTex) {
			GUIScaleManager.RescaleGUITexture(t);
		}
	}
	
	public void Update()
	{
		// Only in scene index 2 outside Ep1, single-player or RaisePups: no extra meters until
		// MarkTerritoryMission unlocks, then territory only, then both once TrainPupsMission
		// unlocks.
		if (GlobalStated.CurrentEpisode != WQEpisode.Ep1 && Application.loadedLevel ==  2)
		{
			if (!GlobalState.DoNetworking || NetworkController.multiplayerGameType == MultiplayerGameType.RaisePups)
			{
				if(!MarkTerritoryMission.Main.MissionIsUnlocked) {
                    if(background != null) {
					    background.texture = GlobalState.DoNetworking ? badgeBaseMultiplayer : badgeBase;
                    }
					packMeter.enabled = false;
					territoryMeter.enabled = false;
				}
				else if(!TrainPupsMission.Main.MissionIsUnlocked) {
                    if(background != null) {
					    background.texture = GlobalState.DoNetworking ? badgeNoAffinityMultiplayer : badgeNoAffinity;
                    }
					packMeter.enabled = false;
					territoryMeter.enabled = true;
				}
				else {
					background.texture = GlobalState.DoNetworking ? badgePupsMultiplayer : badgePups;
					packMeter.enabled = true;
					territoryMeter.enabled = true;
				}
			}
		}
		
		// Rebuilt only when missing or shorter than the live pup list, so it never shrinks and may
		// hold null entries, which count as zero health below.
		if(pupListCopy == null || pupListCopy.Length < PupManager.Pups.Count) {
			pupListCopy = PupManager.Pups.ToArray();
		}
		
		if(pupListCopy.Length > 0) {
			for (int i = 0; i < pupStatusTex.Length; i++) {
				// Icons past the known pups or for null pups get 0, which shows black at half
				// alpha.
				float health = i < pupListCopy.Length && pupListCopy[i] != null ? pupListCopy[i].GetPhysiology().getHealthFraction() : 0;
				SetPupStatusAlpha(i, health, true);
			}
		}
	}
	
	public void SendWolfToListeners()
	{
		FindObjectOfType<QualityMenu>().SetWolf(wolf);
	}
	
	public void SetPlayerWolf(GameObject theWolf)
	{
		wolf = theWolf;
		phys = wolf.GetComponent<Physiology>();
		walker = wolf.GetComponent<WolfWalker>();
		
		SendWolfToListeners();
		SetExp();
	}
	
	public string GetName() {
		return nameText.text;
	}
	
	public void SetName(string myName) {
		nameText.text = myName;
	}
	
	public void SetExp() 
	{
		if (!expDisplay) return;
		
		if (phys)
		{
			// Alignment 0 adds no padding, so the value prints at its own width.
			expDisplay.text = string.Format("{0,0}", 
				wolf.GetComponent<Physiology>().Experience);
		}
	}
	
	public float GetSpeed() {
		return walker.gallopSpeed;
	}
	
	/// <summary>
	/// Run as a coroutine: plays fullSound on this object's AudioSource and shows the alert for
	/// three seconds.
	/// </summary>
	public IEnumerator ShowFullMessage() 
	{		
		audio.clip = fullSound;
		audio.Play();
		
		fullMessage.enabled = true;

		yield return new WaitForSeconds(3);
		
		fullMessage.enabled = false;
	}
	
	public void SetMateStatus(bool isVisible)
	{
		// Multiplayer uses the bonus icon and keeps its background hidden; single-player uses the
		// heart, with the background following isVisible.
		if (GlobalState.DoNetworking) {
			statusTex.texture = bonusTex;
			if(statusBG) {
				statusBG.active = false;
			}
		} else {
			statusTex.texture = heartTex;					
			if (statusBG) {
				statusBG.active = isVisible;
			}				
		}
		status.active = isVisible;
	}
	
	public void SetStatusAlpha(float alpha)
	{
		Color temp = statusTex.color;
		// Lerping halfway to 0 halves the value: alpha 1 gives 0.5.
		temp.a = Mathf.Lerp(alpha, 0, 0.5f);
		statusTex.color = temp;
	}
	
	public void SetPupStatusAlpha(int index, float alpha, bool useBlackWhenZeroAlpha)
	{
		// A pup at 0.8 health gets its original color at alpha 0.4; at zero with useBlack true it
		// shows black at 0.5.
		if (alpha > 0 || !useBlackWhenZeroAlpha) {
			Color temp = originalPupStatusColor;
			temp.a = Mathf.Lerp(alpha, 0, 0.5f);
			pupStatusTex[index].color = temp;
		} else {
			Color temp = Color.black;
			temp.a = 0.5f;
			pupStatusTex[index].color = temp;
		}
	}

	public void SetHealth(float percent)
	{
		int index = 0;
		
		// Maps a fraction in [0,1] to a frame. With 5 frames, 0.5 rounds 2.5 to 2 and gives index
		// 1, while 1.0 gives index 4. A fraction above 1 is held at the last frame.
		index = Mathf.Clamp(Mathf.RoundToInt(healthTex.Length * percent) - 1, 0, healthTex.Length - 1);
		
		healthMeter.texture = healthTex[index];
	}

	public void SetEnergy(float percent)
	{		
		int index = 0;
		
		index = Mathf.Clamp(Mathf.RoundToInt(energyTex.Length * percent) - 1, 0, energyTex.Length - 1);
		
		energyMeter.texture = energyTex[index];
	}
	
	public void SetAffinity(float percent)
	{		
		int index = 0;
		
		// Same mapping as SetHealth; percent 0 gives -1, clamped to the first frame, which Start
		// relies on.
		index = Mathf.Clamp(Mathf.RoundToInt(packTex.Length * percent) - 1, 0, packTex.Length - 1);
		
		packMeter.texture = packTex[index];
	}
	
	public void SetTerritory(float percent)
	{		
		int index = 0;
		
		index = Mathf.Clamp(Mathf.RoundToInt(territoryTex.Length * percent) - 1, 0, territoryTex.Length - 1);
		
		territoryMeter.texture = territoryTex[index];
	}
}

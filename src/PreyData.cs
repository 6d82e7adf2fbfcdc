using UnityEngine;

/// <summary>
/// HUD health bar and name of the current target, plus an arrow over non-wolf targets.
/// </summary>
public class PreyData : MonoBehaviour {
    public float animationTime = 0.5f;
    public GUIText nameText;
	
    public GUITexture lifeMeter;
    public GUITexture lifeMeterEmpty;
    public GUITexture lifeMeterBackground;
	
	private float LMXMin;
	private float LMXMax;
	
	public GameObject currentTargetArrow;
	
	public float mobileY;
	public float mobileXOffset;
	
	private GUIObject gui;
	
	public static PreyData singleton = null;
	
	public void Start() {
		singleton = this;
		
		this.gui = GetComponent<GUIObject>();
		
		if (GUIScaleManager.IsMobile())
		{
			GameObject b = (VCButtonBase.GetInstance("pause") as VCButtonGuiTexture).upStateObject; // A.K.A. Let's hack into the PAUSE button's GO and steal it's position
			float b1W = b.GetComponent<GUITexture>().pixelInset.width; // Store the pause-button-texture's actual width (with mobile scaling into account)
			// The pause button's x is a viewport fraction measured from the left, so 1 minus x
			// times the GUI width gives its distance from the right edge.
			float b1Xf = (1 - b.transform.position.x) * GUIScaleManager.GetGUIWidth(false); // Store the pause-button's X-offset from the right side of the screen (since we stole the pause button's position, we can use x=1 for it's rightmost edge)
			float b1Xoff = b1Xf - b1W/2; // Store the pause-button's offset from the right-most edge of the screen, to the middle of the texture
			
			// For example, a 60-wide button whose centre sits 50 from the right gives an offset of
			// 20 and a background width of 100.
			float b1Width = b1W + b1Xoff * 2; // Store the pause-button's background texture width
			
			float pL = this.lifeMeterBackground.pixelInset.width; 
			
			// The meter's centre is placed left of the pause button area by the button width plus
			// half the meter width, then turned into a fraction of the reference size.
			transform.position = new Vector3( (((float)GUIScaleManager.GetReferenceWidth()) - b1Width - pL/2 + mobileXOffset) / ((float)GUIScaleManager.GetReferenceWidth()), mobileY / ((float)GUIScaleManager.GetReferenceHeight()), transform.position.z );
		
			GUIScaleManager.RescaleGUIText(this.nameText, false, true, true, false, false, false);
			GUIScaleManager.RescaleGUITexture(this.lifeMeter, false, true, true, false, false, false);
			GUIScaleManager.RescaleGUITexture(this.lifeMeterEmpty, false, true, true, false, false, false);
            GUIScaleManager.RescaleGUITexture(this.lifeMeterBackground, false, true, true, false, false, false);
		}
		else
		{
			GUIScaleManager.RescaleGUIText(this.nameText, false, true, true, false, true, false);
			GUIScaleManager.RescaleGUITexture(this.lifeMeter, false, true, true, false, true, false);
			GUIScaleManager.RescaleGUITexture(this.lifeMeterEmpty, false, true, true, false, true, false);
            GUIScaleManager.RescaleGUITexture(this.lifeMeterBackground, false, true, true, false, true, false);
		}
		
		// LMXMin and LMXMax store the full meter span once, after rescaling, and SetLifeBar maps
		// health into that range.
		if(lifeMeter) {
			LMXMin = lifeMeter.pixelInset.xMin;
			LMXMax = lifeMeter.pixelInset.xMax;
		}
		
		gui.Init();
	}
	
	public void Update() {
	    ActionZone th = Cursor3D.singleton.activeActionZone;
	    if(th && th.transform.parent && th.transform.parent.tag == "SocialWolf") {
	        currentTargetArrow.active = false;
	       
	        CreatureFSM cff = DetectionRegistry.GetCreatureFSM(th.transform.parent);
	        
	        if(cff != null) {
	        	Physiology p = cff.GetPhysiology();
	        	string nameForLifebar = "";
	        	
	        	// A social wolf with no Physiology leaves the bar and arrow as they were last
	        	// frame.
	        	if(!p)
	        		return;
	        	
	        	// Other creature types under a SocialWolf parent get an empty name.
	        	if(cff.GetCreatureType() == CreatureType.Wolf)
		        {
		        	nameForLifebar = p.packName + " " + p.sex.ToString();
		        }
	        	
	        	SetLifeBar(nameForLifebar, p.getHealthFraction());
	        	gui.visible = true;
	        }
	    }
        else if(th && !MissionFSM.main.GetSocialActive())
        {
        	string nameForLifebar = th.zoneName;
        	
        	// The name is read before this rename, so the new proper name only shows the next time
        	// this target is shown.
        	if(th.zoneName == "Wolf Pup") { // You should never get to see the prey data of a pup anyway as they are now in pack people
        		th.zoneName = th.transform.parent.GetComponent<Physiology>().ProperName;
        	}
        	
        	
        	SetLifeBar(nameForLifebar, th.getLifebarValue());
			gui.visible = true;
			
			currentTargetArrow.active = true;
			currentTargetArrow.transform.position = Camera.main.WorldToViewportPoint( th.getUIHotpoint() );
			currentTargetArrow.transform.position = new Vector3( currentTargetArrow.transform.position.x, currentTargetArrow.transform.position.y, -10 );
        }
		else {
			gui.visible = false;
			currentTargetArrow.active = false;
		}
	}
	
	/// <summary>
	/// myAmount is a fraction from 0 to 1. The bar moves 20% of the way toward the target each
	/// call; for example, it goes from 100 toward 50 as 90, 82, 75.6 and so on.
	/// </summary>
	public void SetLifeBar(string myName, float myAmount){
		nameText.text = myName;
		
		float lmpIxMax = Mathf.Lerp(LMXMin, LMXMax, myAmount);
		
		Rect p = lifeMeter.pixelInset;
		// The clamp keeps the bar inside its span even when myAmount falls outside 0 to 1.
		p.xMax = Mathf.Clamp(Mathf.Lerp(lifeMeter.pixelInset.xMax, lmpIxMax, 0.2f), LMXMin, LMXMax);
		
		lifeMeter.pixelInset = p;
	}
}

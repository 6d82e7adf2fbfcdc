using UnityEngine;

/// <summary>
/// Shows a description of the scent the scent camera is looking at in a small GUI box.
/// </summary>
public class RaycastForScents : MonoBehaviour
{
    string scentText;
	Rect windowRect;
	public int windowWidth = 100;
	public int windowHeight = 50;
	public int screenMargin = 30;
	
	public bool doGUIStuff;
	
	//Reference to camera for scents
	GameObject scentCam;
	float maxDist;
	
	// how long after looking away will the window remain, showing old info
	public float holdDuration = 1;
	float holdTimer;
	
	WolfCamera wolfCamera;
	
	public void SetWolfCamera(GameObject player)
	{
		wolfCamera = player.GetComponent<WolfCamera>();
	}
	
	void Start ()
	{
		// Adjust position of scent info window when the control pad is on screen
		// Ideally we'd be able to position the scent label relative to the pause button without
		// hardcoding the pause button's X axis.
		// We don't know positions of other buttons, but since we're adjusting the scent label relative to the pause button,
		// we can assume no extra buttons are ever drawn between these two buttons
		
		// Calculate scent label's position
		if (GUIScaleManager.IsMobile())
		{
			GameObject obj = (VCButtonBase.GetInstance("pause") as VCButtonGuiTexture).upStateObject;
			float buttonWidth = obj.guiTexture.pixelInset.width; // get pause button's width
			float guiPosition = (1-obj.transform.position.x) * GUIScaleManager.GetGUIWidth(false); // get pause button's x position at GUI scale
			// Assumes the pause button's pivot is at its horizontal centre.
			float buttonRightPosition = guiPosition - (buttonWidth/2); // where the pause button ends (assumes its pivot is halfway)
			float scentInfoWidth = buttonWidth + buttonRightPosition*2; // this is used to draw the window later
			 
			windowRect = new Rect(GUIScaleManager.GetGUIWidth(false) - windowWidth - scentInfoWidth,screenMargin,windowWidth,windowHeight);
		}
		else
			windowRect = new Rect(GUIScaleManager.GetGUIWidth() - windowWidth - screenMargin,screenMargin,windowWidth,windowHeight);
		
		//Get scent Cam, set maxdist
		scentCam = GameObject.Find("Scent Camera");
		maxDist = scentCam.camera.farClipPlane;
		
		//Start off with the script disabled
		enabled = false;
	}
	
	void Update ()
	{
		ScentInfoBase si = null;
        
		RaycastHit hit = new RaycastHit();
		Vector3 forward = scentCam.transform.TransformDirection(Vector3.forward);
		
		if (Physics.Raycast(scentCam.transform.position, forward, out hit, maxDist, Layers.CreateInclusiveMask(new int[] { Layers.scent })))
		{
			si = (hit.collider.GetComponent<ScentInfoBase>());
			
			if ( si )
            	scentText = si.GetDescriptionString();
            		
			// Each hit refreshes the hold time, so the text persists holdDuration seconds after
			// looking away.
			holdTimer = holdDuration;	
		}
		else
		{
			holdTimer -= Time.deltaTime;
			if (holdTimer <= 0)
			{
				// When nothing is hit and the hold runs out, rain shows "No Scent" instead of an
				// empty box.
				if (WeatherManager.IsRaining)
					 scentText = "No Scent";
				else
					scentText = "";
			}
		}
	}
	
	void OnGUI ()
	{
		if(WindowManager.isLocked || WindowManager.otherIsOpen) return;
		
		GUI.matrix = GUIScaleManager.GetMatrix(!GUIScaleManager.IsMobile());
		GUI.skin = GUIScaleManager.GetSkin();
        GUI.Box (windowRect,scentText,"scent_info");
	}
}

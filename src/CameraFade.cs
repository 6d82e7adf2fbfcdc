/*
 * Draws a full-screen overlay of one flat colour and fades its alpha to move between states,
 * removing itself once the fade is done. OnGUI changes the alpha and draws the overlay, while
 * Update checks thresholds and switches state. A component that starts black waits fadeInDelay
 * seconds (or, with fadeInViaCommand, a FadeIn call), then fades out to Normal. A component that
 * does not start black first fades from transparent to opaque. FlashWhite starts a short white
 * flash that ends in Normal, at which point the component destroys itself.
 */
using UnityEngine;

public class CameraFade : MonoBehaviour
{
	//Delay before starting the fade in process, in seconds.
	public float fadeInDelay = 2.0f;
	//Duration of the fade, in seconds
	public float fadeDuration = 2.0f;
	
	public bool fadeInViaCommand = false;
	
	public bool startBlack = false;
	
    private GUIStyle m_BackgroundStyle = new GUIStyle();
   private Texture2D m_FadeTexture;
	private Color m_CurrentScreenOverlayColor = new Color(0.196f, 0.161f, 0.11f, 1f);
	
   private enum FadeState { None, FadeToBlack, Black, FadeIn, Normal, FadeToWhite};
	
	private FadeState fadeState = FadeState.None;
	
    public bool black = false;
	public bool finished = false;
	
	public bool drawOnTopOfGUI = true;
	
	void Awake()
	{
		// A 1x1 texture used as the style background is stretched over the whole screen, so one
		// SetPixel recolours the entire overlay.
		m_FadeTexture = new Texture2D(1, 1);
		m_BackgroundStyle.normal.background = m_FadeTexture;
		if(startBlack)
		{
			m_CurrentScreenOverlayColor = new Color(0.196f, 0.161f, 0.11f, 1f);
		}
		else 
		{
			m_CurrentScreenOverlayColor=  new Color(0.196f, 0.161f, 0.11f, 0f);
		}
		SetScreenOverlayColor(m_CurrentScreenOverlayColor);
		// A component that does not start black begins at alpha 0 and fades up to opaque through
		// FadeToBlack.
		fadeState = startBlack ? FadeState.Black : FadeState.FadeToBlack;
		
	}
 
	
	
   void OnGUI()
   {
      // Set the depth of the GUI so that it draws over everything.
      GUI.depth = drawOnTopOfGUI ? -10000 : 10000;
	  
      float deltaTime = Time.unscaledDeltaTime;
	  // Caps each step at 0.05 s, so a hitch does not skip the fade ahead. A 0.5 s frame with
	  // fadeDuration 2 moves alpha by only 0.025.
	  deltaTime = Mathf.Min(deltaTime, 0.05f);
	  // OnGUI runs for several events per frame; alpha only advances on the repaint pass.
	  if(Event.current.type != EventType.Repaint) deltaTime = 0f;
	  
	  switch(fadeState)
	  {
		case FadeState.FadeToBlack:
		  // Alpha rises by deltaTime/fadeDuration per repaint. With fadeDuration 2 at 60 frames
		  // per second, that is about 120 repaints to reach 1.
		  m_CurrentScreenOverlayColor = new Color(0.196f, 0.161f, 0.11f, m_CurrentScreenOverlayColor.a + deltaTime / fadeDuration);
		  SetScreenOverlayColor(m_CurrentScreenOverlayColor);
		  GUI.Label(new Rect(-10,-10, Screen.width + 10, Screen.height + 10), m_FadeTexture, m_BackgroundStyle);
		  break;
		  
		case FadeState.FadeToWhite:
			  // Alpha rises at twice the unscaled elapsed time.
			  m_CurrentScreenOverlayColor = new Color(255f, 250f, 255f, m_CurrentScreenOverlayColor.a + deltaTime * 2.0f);
			  SetScreenOverlayColor(m_CurrentScreenOverlayColor);
			  GUI.Label(new Rect(-10,-10, Screen.width + 10, Screen.height + 10), m_FadeTexture, m_BackgroundStyle);
			  break;
		  
	   case FadeState.FadeIn:
		  // Alpha can dip slightly below 0 before Update sees it and switches to Normal.
		  m_CurrentScreenOverlayColor = new Color(0.196f, 0.161f, 0.11f, m_CurrentScreenOverlayColor.a - deltaTime / fadeDuration);
		  SetScreenOverlayColor(m_CurrentScreenOverlayColor);
		  GUI.Label(new Rect(-10,-10, Screen.width + 10, Screen.height + 10), m_FadeTexture, m_BackgroundStyle);
		  break;
		  
		case FadeState.Black:
		  GUI.Label(new Rect(-10,-10, Screen.width + 10, Screen.height + 10), m_FadeTexture, m_BackgroundStyle);
		  break;
      
      }
   }
   
   public void FadeIn()
   {
	   fadeState = FadeState.FadeIn;
   }
	
   void Update()
   {
      float deltaTime = Time.unscaledDeltaTime;
	  deltaTime = Mathf.Min(deltaTime, 0.05f);
	  
	  switch(fadeState)
	  {
		case FadeState.FadeToBlack:
		  // The state changes here and not in OnGUI, so a repaint may push alpha a little past 1
		  // before Black takes over.
		  if(m_CurrentScreenOverlayColor.a >= 1.0f)
		  {
			  fadeState = FadeState.Black;
			  black = true;
		  }
		  break;
		  
		case FadeState.FadeIn:
		  if(m_CurrentScreenOverlayColor.a <= 0.0f)
		  {
			  fadeState = FadeState.Normal;
			  black = false;
			  finished = true;
		  }
		  break;
		  
		case FadeState.Black:
			// When fadeInViaCommand is set, the overlay stays black until FadeIn is called.
			if(!fadeInViaCommand)
			{
			  fadeInDelay -= deltaTime;
			  if(fadeInDelay <= 0.0f)
			  {
				  fadeState = FadeState.FadeIn;
			  }
			}
			break;
			
		case FadeState.FadeToWhite:
			  // Reuses fadeInDelay as the flash timer; FlashWhite sets it to 0.15 s of unscaled
			  // time.
			  fadeInDelay -= deltaTime;
			  if(fadeInDelay <= 0.0f)
			  {
				  fadeState = FadeState.Normal;
				  black = false;
				  finished = true;
			  }
			break;
			
		case FadeState.Normal:
			// Removes only this component. Normal has no case in OnGUI, so nothing is drawn before
			// the removal.
			Destroy(this);
		    break;
     
      }
    }
   
   public void SetScreenOverlayColor(Color newScreenOverlayColor)
   {
      m_CurrentScreenOverlayColor = newScreenOverlayColor;
      m_FadeTexture.SetPixel(0, 0, m_CurrentScreenOverlayColor);
      // Apply uploads the changed pixel, and without it the overlay keeps its old colour.
      m_FadeTexture.Apply();
   }
   
   public void FlashWhite()
   {
	   //Set the state to FadeToWhite and make the delay a few frames long
	   fadeState = FadeState.FadeToWhite;
	   fadeInDelay = 0.15f;
   }
}

using System.Collections;
using UnityEngine;

/*
 * The controller for the text chat window.
 * 
 * Its core capability is to store the transcript of the chat session.
 * 
 * It also manages the windows used for
 *  - showing global commands
 *  - showing help with global commands
 * 
 * Only add this to wolf-controlled objects otherwise there will be 
 * multiple instances in multiplayer.
 */

public class TextChatController : Photon.MonoBehaviour
{		
	// implementation globals
	public bool debugMode = false;	    // turn this on to simulate chat during single player
	/// <summary>
	/// Cached instance for Main, cleared in OnDisable.
	/// </summary>
	static TextChatController main;
	public bool beepEnabled = false;
	
	// state globals
	Rect windowRect;
	public int cornerOffset = 5;
	public int windowWidth = 200;
	public int windowHeight = 225;
	public int windowStartV;
	public bool doGUIStuff = false;
	
	bool focusChat = false;    // when the chat window opens this gets tripped to force it in focus
	
	// gui I/O
	ArrayList chatLines = new ArrayList();   // the transcript as it were, each line is an entry in the ArrayList
	public string chatTranscript;  // literal transcript buffer
	public string chatText = "";
	public int maxChatLines = 100; // how many lines of text to hold in the transcript buffer
	
	Vector2 scrollPosition = Vector2.zero;
	public int buttonWidth = 100;
	public int buttonVSpace = 7;
	public OptionsMenu mainMenu;
	public string gameName = "pack or forum name";
	private string windowName;
	
	private WorldMap map;
	private QualityMenu qualityMenu;


	public Vector2 ScrollPosition
	{
		get{return scrollPosition;}
		set{scrollPosition = value;}
	}

	public string WindowName
	{
		get{return windowName;}
		set{windowName = value;}
	}
	
	private CombuAccountRoot combuAccountRoot;
	
	// array of strings that if found at the end of a sentence/text will be filtered
	public string[] endings;
	// crappy array of strings that kind of imply its a kill statement
	public string[] killStrings = {"(s)","[s]","*","@","$"};  // filter for the kill sound
	
	/// <summary>
	/// Static, so it is shared by every instance and read by other scripts to tell whether typing
	/// is in progress.
	/// </summary>
	public static bool chatActive = false;   // flag that some window is in focus and that chatting is disabled
	KeyboardLegendWindow help;
	HelpWindow textHelp;
	public int activeHeight = 200;
	Rect activeRect;

	public AudioClip sendSound;
	public float sendSoundVol = 0.8f;

	public float scaleDownRatio = 0.5f;
	
	public static TextChatController Main
	{
		get
		{
			if(main == null)
				main = FindObjectOfType<TextChatController>();
			return main;
		}
	}
	
	public void OnDisable()
	{
		main = null;	
	}
	
	public void Awake()
	{
		qualityMenu = FindObjectOfType<QualityMenu>();
		combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
	}
	
	public void Start(){		
		// only allow chat for multiplayer
		bool connected = true;
		// With connected fixed to true, chat stays on only when networking is on and lexicon chat
		// is in use; debugMode keeps it on anyway.
		if( !GlobalState.DoNetworking
			|| (!ChatModes.UsesLexiconChat && (!ChatModes.UsesVoiceChat || connected)) )
		{			
			if( debugMode == false )
			{
				enabled = false;
				return;
			}
		}

	    audio.volume = sendSoundVol;

		map = FindObjectOfType(typeof(WorldMap))                 as WorldMap;
		help = FindObjectOfType(typeof(KeyboardLegendWindow))    as KeyboardLegendWindow;
		textHelp = FindObjectOfType(typeof(HelpWindow))          as HelpWindow;

		// Sends the kill markers to Lexicon before any message is filtered.
		Lexicon.PopulateKillStrings(killStrings);
	}


    public void SetGameName(string nm)
    {
        gameName = nm;
		windowName = gameName+" Chat";
    }
	
	public bool FocusChat
	{
		get{return focusChat;}
		set{focusChat = value;}
	}
 
    public void Update()
    {
		// By resetting the input axes while chat is active
		// (it could be considered a text field)
		// we make sure that all of the forward, backward,
		// strafe, mouse button, etc. axes are always
		// neutralized while typing in chat.
		if(chatActive)
		{
			// Runs every frame while typing so movement keys typed as text do not move the wolf.
			Input.ResetInputAxes();
		}
		
		if( GlobalState.DoNetworking || photonView.isMine || debugMode )
		{   
			if( !chatActive )
			{
				if(map == null || !map.doGUIStuff)
                {
                	// Chat does not open while the account window is open.
                	if(!combuAccountRoot.IsOpen())
                    {
						if(Input.GetButtonDown("Chat Toggle") || 
							(VCButtonBase.GetInstance("chat") != null && VCButtonBase.GetInstance("chat").PressEndedThisFrame) )
						{
							Activate();
						}
               		}
               	}
            }
		}
    }

    public void Activate()
    {
	    chatActive = true;
		WindowManager.UnlockCursor();
		
		focusChat = true; // force the chat window for doGUI to have focus
		
		// Stop the camera from rotating while in chat
		// and also disable WolfWalker's joystick since
		// using a physical keyboard might trigger it.
		WolfWalker.singleton.joystick.enabled = false;
		WolfWalker.singleton.GetComponent<CreatureMover>().SetSuspended( true );
	}
	
	public void Deactivate()
    {
        chatActive = false;
		WindowManager.RelockCursor();
		
		WolfWalker.singleton.joystick.enabled = true;
		WolfWalker.singleton.GetComponent<CreatureMover>().SetSuspended( false );
	}
        
    // same as println but with filter
    public void fprint(string wname, string msg)
    {
        string fmsg = Lexicon.Filter(msg, endings);

        // A message that Lexicon fully filters out is dropped rather than shown.
        if(fmsg != Lexicon.FilteredStr)
            println(wname+": "+fmsg, true);
    }
	
    // print to the chat buffer. playSound triggers a sound effect on the send end
    public void print(string msg, bool playSound)
    {
		if(ChatModes.EnableSound && playSound)
		{
       		audio.PlayOneShot(sendSound);
		}
		
        UnityEngine.Debug.Log(msg);
        chatLines.Add(msg);
        // Trimming keeps the newest maxChatLines entries and rebuilds the transcript; with 100
        // lines a 101st removes the oldest one.
        if( chatLines.Count > maxChatLines){
            chatLines.RemoveRange(0, chatLines.Count-maxChatLines);
            chatTranscript = "";
            foreach(string ss in chatLines){
                if(chatTranscript.Length > 0)
                    chatTranscript += "\n";
                chatTranscript += ss;
            }
        }else{
            if(chatTranscript == null)
                chatTranscript = "";
           
            if(chatTranscript.Length > 0)
                chatTranscript += "\n";
            
            chatTranscript += msg;
        }   
        // A very large y scrolls the view to the bottom so the newest line shows.
        scrollPosition.y = 65535f;  
    }
	
    public void println(string msg, bool playSound)
    {
		print(msg, playSound);
    }
	
	/// <summary>
	/// Called by remote peers; incoming text goes through the filter.
	/// </summary>
	[RPC]
	public void SendChatMessage( string wname, string message )
	{
		fprint( wname, message );
	}

}

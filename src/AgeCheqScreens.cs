/*
 * Runs a birth-date check and, for players under 13, a parental-PIN check before handing off to
 * combuLoginAndRegister.Open. Open either reuses a stored birth date or shows the age screen.
 * SubmitAge stores day, month and year in PlayerPrefs, and EvaluateAge routes the player from
 * there. A PIN is passed through SendMessage to SubmitPinJavascript, and the answer returns
 * through OnInvalidPin, OnAppNotAuthorized, OnAppAuthorized or OnUnknownError. Each of these hides
 * loadingIndicator and picks the next screen. pinWasAutosubmitted is shared state: it tells those
 * callbacks whether the PIN came from PlayerPrefs or from a field, which changes the screen they
 * fall back to.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Text;
using System.Net;
using System.Net.Mail;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Collections;

public class AgeCheqScreens : MonoBehaviour
{
	public GameObject ageCheqRoot;
	public GameObject ageInputScreen;
	public uGUI_Popup monthDropdown;
	public InputField dateField;
	public uGUI_Popup yearDropdown;
	public Button ageScreenBackButton, submitAgeButton;
	
	public GameObject under13Screen;
	public Button ageCheqWebsiteButton;
	public string parentEmailSubject = "WolfQuest parental permission request";
	[Multiline] public string parentEmailBody = "Your child like to create a player account for the WolfQuest game. Since they are under the age of 13, we are required by United States law to obtain parental consent first. Here's how to grant that:\n1) Create a Parent Account on the AgeCheq website: <https://parent.agecheq.com/logon.htm?appid=YOUR_AGECHEQ_APP_ID>\n2) Then click 'Add a Child' and create a PIN for your child. 3) The WolfQuest game should then be displayed on that child’s page in your Parent Dashboard. Click the green 'Authorize this Game' button, and then click the green 'Authorize for [child]' button near the top of the page.\n4) Give that PIN to your child to input into the game, and now they\u00A0can register their account!";
	public string ageCheqWebsiteUrl;
	public string ageCheqCheckUrl = "https://api.agecheq.com";
	public string emailCheckUrl = "https://host.example";
	public string smtpHost = "mail.example";
	public int smtpPort = 587;
	public InputField parentEmailField;
	public Button sendEmailButton, under13BackButton, toPinScreenButton;
	public GameObject emailSentDialog;
	public Button emailSentCloseButton;
	
	public GameObject enterPinScreen;
	public Button pinScreenWebsiteButton;
	public InputField pinScreenPinField;
	public Button pinScreenBackButton, pinScreenSubmitButton;
	
	public GameObject waitingForParentScreen;
	public Button waitingForParentWebsiteButton, waitingForParentBackButton;
	
	public GameObject pinNotRecognizedScreen;
	public InputField pinNotRecognizedPinField;
	public Button pinNotRecognizedBackButton, pinNotRecognizedSubmitButton;
	
	public GameObject loadingIndicator;
	public AudioClip errorSound;
	Splash splash;
	OptionsMenu options;
	CombuAccountRoot combuAccountRoot;
	CombuLoginAndRegister combuLoginAndRegister;
	/// <summary>
	/// Only EvaluateAge sets this true, when it replays a saved PIN. Both PIN submit buttons clear
	/// it before calling SubmitPin.
	/// </summary>
	bool pinWasAutosubmitted = false;
	
	public void Awake()
	{
		// Fills splash and options for the scene that is already loaded. Unity itself calls
		// OnLevelWasLoaded only on later level loads.
		OnLevelWasLoaded(Application.loadedLevel);
		combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
		combuLoginAndRegister = FindObjectOfType<CombuLoginAndRegister>();
		SetupEvents();
	}
	
	public void OnLevelWasLoaded( int level )
	{
		splash = FindObjectOfType<Splash>();
		options = FindObjectOfType<OptionsMenu>();
	}
	
	public void Start()
	{
		Reset();
	}
	
	/// <summary>
	/// Hides every panel, clears both dropdowns and all text fields, and restores normal field
	/// colours. It relies on combuAccountRoot, which Awake sets before Start calls this.
	/// </summary>
	void Reset()
	{
		ageCheqRoot.SetActive( false );
		ageInputScreen.SetActive( false );
		monthDropdown.SelectItem(0);
		dateField.text = string.Empty;
		yearDropdown.SelectItem(0);
		under13Screen.SetActive( false );
		parentEmailField.text = string.Empty;
		emailSentDialog.SetActive( false );
		combuAccountRoot.ApplyNormalColors( parentEmailField );
		enterPinScreen.SetActive( false );
		pinScreenPinField.text = string.Empty;
		combuAccountRoot.ApplyNormalColors( pinScreenPinField );
		waitingForParentScreen.SetActive( false );
		pinNotRecognizedScreen.SetActive( false );
		pinNotRecognizedPinField.text = string.Empty;
		combuAccountRoot.ApplyNormalColors( pinNotRecognizedPinField );
	}
	
	public void Open()
	{
		Reset();
		// The connectivity check runs alongside the rest of Open and does not gate it. A failure
		// only surfaces later as a generic error.
		StartCoroutine( CheckInternetCoroutine( ageCheqCheckUrl ) );
				
		// Only the day key is tested. SubmitAge writes all three date keys together, so this key
		// stands for a complete stored birth date.
		if( PlayerPrefs.HasKey( "agecheq_date_of_birth_day" ) )
			EvaluateAge();
		else
		{
			ageCheqRoot.SetActive( true );
			ageInputScreen.SetActive( true );
		}
	}
		
	/// <summary>
	/// Waits one frame, then requests url up to 10 times and stops at the first answer without an
	/// error. An error is reported only if the final attempt still failed.
	/// </summary>
	IEnumerator CheckInternetCoroutine( string url )
	{
		yield return null;
		WWW www = null;
		int tries = 0;
		bool succeeded = false;
		while( !succeeded && tries < 10 )
		{
			www = new WWW( url );
			yield return www;
			if( www.error == null )
				succeeded = true;
			tries++;
		}
		if( www.error != null )
			combuAccountRoot.HandleGenericError( "Error checking internet connection: ", www.error, true );
	}
	
	void SetupEvents()
	{
		// Returns to whatever opened the flow. If a Splash exists in the scene its GUI is shown
		// again; otherwise OptionsMenu is re-enabled.
		ageScreenBackButton.onClick.AddListener( ()=>
		{
			ageInputScreen.SetActive(false);
			ageCheqRoot.SetActive(false);
			if( splash != null )
				splash.ToggleGUI(true);//	for second click
			else
				options.enabled = true;
		});
		
		submitAgeButton.onClick.AddListener( SubmitAge );
		ageCheqWebsiteButton.onClick.AddListener( ()=>{ Application.OpenURL( ageCheqWebsiteUrl ); } );
		sendEmailButton.onClick.AddListener( SendEmailToParent );
		emailSentCloseButton.onClick.AddListener( ()=>{ emailSentDialog.SetActive( false ); } );
		
		under13BackButton.onClick.AddListener( ()=>
		{
			under13Screen.SetActive(false);
			ageCheqRoot.SetActive(false);
			if( splash != null )
				splash.ToggleGUI(true);//	for second click
			else
				options.enabled = true;
		});
		
		toPinScreenButton.onClick.AddListener( ()=>
		{
			under13Screen.SetActive(false);
			enterPinScreen.SetActive(true);
		});
		pinScreenWebsiteButton.onClick.AddListener( ()=>{ Application.OpenURL( ageCheqWebsiteUrl ); } );
		pinScreenBackButton.onClick.AddListener( ()=>
		{
			enterPinScreen.SetActive( false );
			under13Screen.SetActive( true );
		});
		// With the flag cleared, a failed result shows pinNotRecognizedScreen or
		// waitingForParentScreen instead of falling back to under13Screen.
		pinScreenSubmitButton.onClick.AddListener( ()=>
		{
			pinWasAutosubmitted = false;
			SubmitPin(pinScreenPinField.text, pinScreenPinField);
		});
		
		waitingForParentWebsiteButton.onClick.AddListener( ()=>{ Application.OpenURL( ageCheqWebsiteUrl ); } );
		waitingForParentBackButton.onClick.AddListener( ()=>
		{
			waitingForParentScreen.SetActive( false );
			enterPinScreen.SetActive( true );
		});
		
		pinNotRecognizedBackButton.onClick.AddListener( ()=>
		{
			pinNotRecognizedScreen.SetActive( false );
			under13Screen.SetActive( true );
		});
		pinNotRecognizedSubmitButton.onClick.AddListener( ()=>
		{
			pinWasAutosubmitted = false;
			SubmitPin(pinNotRecognizedPinField.text, pinNotRecognizedPinField);
		});
	}
	
	void SubmitAge()
	{
		combuAccountRoot.ApplyNormalColors( dateField );
		int validDate;
		bool isValid = true;
		bool parsed = Int32.TryParse( dateField.text, out validDate );
		// Accepts any whole number from 1 to 31, whatever month is selected. Text that does not
		// parse, 0, or 32 marks the field red and plays errorSound.
		if( !parsed || validDate < 1 || validDate > 31 )
		{
			isValid = false;
			combuAccountRoot.ApplyErrorColors( dateField );
		}
		
		if( !isValid )
		{
			audio.PlayOneShot( errorSound );
			return;
		}
		
		PlayerPrefs.SetInt( "agecheq_date_of_birth_day", validDate );
		// The month is stored 1-based, so dropdown index 0 is saved as 1.
		PlayerPrefs.SetInt( "agecheq_date_of_birth_month", monthDropdown.GetSelectedIndex() + 1 );
		// If allItems[1] parses to N, then thisYear is N+1 and index k stores N+1−k. For example,
		// index 1 stores N and index 3 stores N−2.
		int thisYear = int.Parse( yearDropdown.allItems[1] ) + 1;
		PlayerPrefs.SetInt( "agecheq_date_of_birth_year", thisYear - yearDropdown.GetSelectedIndex() );
		
		EvaluateAge();
	}
	
	void EvaluateAge()
	{
		if( IsUnderage() )
		{
			// agecheq_pin is written only by OnAppAuthorized. It is replayed with a null field, so
			// SubmitPin skips the empty-PIN check.
			if( PlayerPrefs.HasKey( "agecheq_pin" ) )
			{
				pinWasAutosubmitted = true;
				SubmitPin( PlayerPrefs.GetString( "agecheq_pin" ), null );
			}
			else
			{
				ageCheqRoot.SetActive( true );
				ageInputScreen.SetActive( false );
				under13Screen.SetActive( true );
			}
		}
		else
		{
			// Leaves both ageCheqRoot and the age screen hidden before the login or registration
			// screen opens.
			ageCheqRoot.SetActive( true );
			ageInputScreen.SetActive( false );
			ageCheqRoot.SetActive( false );
			combuLoginAndRegister.Open();
		}
	}
	
	/// <summary>
	/// Computes age in whole years: the year difference, minus one if this year's birthday is still
	/// ahead, all in local time. For example, with the birthday at month 6 day 15 and today at
	/// month 6 day 14, thirteen years on, age is 12 and the result is true. If no keys are stored,
	/// each reads 0, so age equals the current year and the result is false.
	/// </summary>
	public bool IsUnderage()
	{
		int x = PlayerPrefs.GetInt( "agecheq_date_of_birth_year" );
		int y = PlayerPrefs.GetInt( "agecheq_date_of_birth_month" );
		int z = PlayerPrefs.GetInt( "agecheq_date_of_birth_day" );
		
		int age = DateTime.Now.Year - x;
		if( DateTime.Now.Month < y || ( DateTime.Now.Month == y && DateTime.Now.Day < z ) )
			age--;
		
		return age < 13;
	}
	
	void SendEmailToParent()
	{
		// Started for its error report only; the send below goes ahead whatever the check finds.
		StartCoroutine( CheckInternetCoroutine(emailCheckUrl) );
		combuAccountRoot.ApplyNormalColors( parentEmailField );
		bool isValid = true;
		int atIndex = parentEmailField.text.IndexOf( "@" );
		// Only requires an "@" that is neither first nor last. "a@b" passes; "@b", "a@" and an
		// empty field (IndexOf −1) fail.
		if( atIndex == -1 || atIndex == 0 || atIndex == parentEmailField.text.Length - 1 )
		{
			combuAccountRoot.ApplyErrorColors( parentEmailField );
			isValid = false;
		}
		
		if( !isValid )
		{
			audio.PlayOneShot( errorSound );
			return;
		}
		
		try
		{
		MailMessage mail = new MailMessage();
		mail.From = new MailAddress("game@mail.example");
		mail.To.Add( parentEmailField.text );
		mail.Subject = parentEmailSubject;
		mail.Body = parentEmailBody;
		
		SmtpClient smtpServer = new SmtpClient( smtpHost );
		smtpServer.Port = smtpPort;
		smtpServer.Credentials = new System.Net.NetworkCredential("game@mail.example", "YOUR_SMTP_PASSWORD") as ICredentialsByHost;
		smtpServer.EnableSsl = true;
		ServicePointManager.ServerCertificateValidationCallback = delegate(System.Object s, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) { return sslPolicyErrors == SslPolicyErrors.None; };
		// Sends synchronously on the main thread; a failure is reported below and the sent dialog
		// does not appear.
		smtpServer.Send(mail);
		}
		catch( Exception e )
		{
			combuAccountRoot.ApplyErrorColors( parentEmailField );
			audio.PlayOneShot( errorSound );
			combuAccountRoot.HandleGenericError( "Error sending e-mail: ", e.Message, false );
			return;
		}
		
		emailSentDialog.SetActive( true );
	}
	
	/// <summary>
	/// A null pinInputField means the PIN came from PlayerPrefs, so no field is checked or
	/// coloured. Otherwise an empty PIN is rejected with error colours and a sound.
	/// </summary>
	void SubmitPin( string pin, InputField pinInputField )
	{
		bool isValid = true;
		if( pinInputField != null )
		{
			combuAccountRoot.ApplyNormalColors( pinInputField );
			if( pin == string.Empty )
			{
				combuAccountRoot.ApplyErrorColors( pinInputField );
				isValid = false;
			}
		}
				
		if( !isValid )
		{
			audio.PlayOneShot( errorSound );
			return;
		}
		
		// Stays visible until one of the four result callbacks below hides it.
		loadingIndicator.SetActive( true );
		// Calls SubmitPinJavascript on the components of this same GameObject. The outcome is
		// expected back through the public On... methods.
		SendMessage( "SubmitPinJavascript", pin );
	}
	
	/// <summary>
	/// After a manual submit the player sees pinNotRecognizedScreen. A replayed saved PIN falls
	/// back to under13Screen, because no PIN screen was shown. agecheq_pin stays in PlayerPrefs.
	/// </summary>
	public void OnInvalidPin()
	{
		loadingIndicator.SetActive( false );
		ageCheqRoot.SetActive( true );
		
		if( !pinWasAutosubmitted )
		{
			enterPinScreen.SetActive( false );
			pinNotRecognizedScreen.SetActive( true );
		}
		else
		{
			enterPinScreen.SetActive( false );
			under13Screen.SetActive( true );
		}
	}
	
	/// <summary>
	/// pinNotRecognizedScreen is also hidden because the submit may have come from that screen's
	/// button.
	/// </summary>
	public void OnAppNotAuthorized()
	{
		loadingIndicator.SetActive( false );
		ageCheqRoot.SetActive( true );

		if( !pinWasAutosubmitted )
		{
			enterPinScreen.SetActive( false );
			pinNotRecognizedScreen.SetActive( false );
			waitingForParentScreen.SetActive( true );
		}
		else
		{
			enterPinScreen.SetActive( false );
			under13Screen.SetActive( true );
		}
	}
	
	/// <summary>
	/// Saving the PIN lets a later Open skip the PIN screens through EvaluateAge. The flow is then
	/// hidden and login or registration opens.
	/// </summary>
	public void OnAppAuthorized( string pin )
	{
		loadingIndicator.SetActive( false );
		PlayerPrefs.SetString( "agecheq_pin", pin );
		ageCheqRoot.SetActive( true );
		
		enterPinScreen.SetActive( false );
		pinNotRecognizedScreen.SetActive( false );
		ageCheqRoot.SetActive( false );
		combuLoginAndRegister.Open();
	}
	
	/// <summary>
	/// Only the loading indicator is hidden; whichever screen was showing stays up so the player
	/// can retry.
	/// </summary>
	public void OnUnknownError( string error )
	{
		loadingIndicator.SetActive( false );
		combuAccountRoot.HandleGenericError( "Error from AgeCheq query:", error, false );
	}
}

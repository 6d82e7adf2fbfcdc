/*
 * Drives the account screens on top of the Combu backend: login, registration, password recovery
 * and reset, manual activation, and the Steam and limited-version variants. Open picks the first
 * screen from the game variant and the login state. Button listeners wired once in SetupEvents
 * then move between screens, and every move goes through CloseAll, so only one screen shows and
 * its fields start empty. Network steps run as coroutines that retry WWW requests up to ten times,
 * and Combu callbacks either show a specific alert or pass the error to
 * CombuAccountRoot.HandleGenericError. Every successful login ends in OnLogin, and Update drives
 * the timeouts, the deferred Steam check and the key length limit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CombuLoginAndRegister : MonoBehaviour {
    public GameObject loginScreen;
    public InputField loginUsernameField;
    public InputField loginPasswordField;
    public Toggle hidePasswordToggle;
    public GameObject loginFailedAlert;
    public GameObject registrationLinkAlert;
    public Button recoverPasswordButton;
    public Button resetPasswordButton;
    public Toggle loginAutomaticallyToggle;
    public Button loginButton;
    public Button toRegisterButton;
    public Button backFromLoginButton;

    public GameObject registerScreen;
    public InputField registerUsernameField;
    public GameObject usernameTakenAlert;
    public GameObject usernameNeedsLettersAlert;
    public InputField registerPasswordField;
    public InputField registerEmailField;
    public InputField registerEmailRetypeField;
    public GameObject emailTakenAlert;
    public GameObject emailsNotMatchingAlert;
    public GameObject invalidEmailAlert;
    public GameObject keyPanel;
    public InputField keyField;
    public Button whereIsKeyButton;
    public GameObject invalidKeyAlert;
    public GameObject keyUnknownProblemAlert;
    public string registerKeyUrl;
    public GameObject registerSteamPanel;
    public GameObject registerBottomPanelStandalone;
    public Button backFromRegisterButtonStandalone;
    public Button registerButtonStandalone;
    public GameObject registerBottomPanelMobile;
    public Button backFromRegisterButtonMobile;
    public Button registerButtonMobile;
    public AudioClip blinkSound;

    public GameObject alreadyRegisteredPanel;
    public Text alreadyRegisteredText;
    public Button alreadyRegisteredCloseButton;
    /// <summary>
    /// Holds the original text of alreadyRegisteredText, captured in Awake, so that each
    /// "[username]" replacement starts from the template rather than from a previously filled-in
    /// name.
    /// </summary>
    private string alreadyRegisteredFormula;

    public GameObject registrationCompletedScreen;
    public Button backFromRegistrationCompletedButton;
    public Button toLoginFromRegistrationCompletedButton;
    public Button registrationCompletedManualActivationButton;

    public GameObject registrationFailedScreen;
    public Button backFromRegistrationFailedButton;
    public Button manualActivationButton;
    public GameObject toHideWhenManualActivationButtonShown;

    public GameObject manualActivationScreen;
    public Button manualActivationUrlButton;
    public string manualActivationUrl;
    public Button manualActivationCloseButton;

    public GameObject recoverPasswordScreen;
    public GameObject recoverRequestSection;
    public InputField recoverEmailField;
    public Button recoverSendButton;
    public Button recoverBackButton;
    public GameObject recoverEmailNotFoundAlert;
    public GameObject recoverConfirmationSection;
    public Button recoverDoneButton;

    public GameObject resetPasswordScreen;
    public InputField resetUsernameField;
    public InputField resetPasswordField;
    public InputField resetCodeField;
    public Button resetBackButton;
    public Button resetOKButton;
    public Toggle resetLoginAutomaticallyToggle;
    public GameObject resetUserDoesNotExistAlert;
    public GameObject invalidResetCodeAlert;

    public GameObject fullVersionNeeded;
    public Button fullVersionNeededBuyButton;
    public Button fullVersionNeededBackButton;

    public GameObject whereIsKeyDialog;
    public Button recoverKeyButton;
    public Button buyKeyButton;
    public Button whereIsKeyCloseButton;

    public GameObject loadingIndicator;
    public string steamApiUrl;
    /// <summary>
    /// Address fetched by CheckInternetCoroutine; any request that comes back without an error
    /// counts as being online.
    /// </summary>
    public string internetCheckUrl = "http://www.gamesite.example";
    /// <summary>
    /// Counts as a purchase in CheckSteamPurchaseCoroutine only when Application.isEditor is true
    /// as well.
    /// </summary>
    public bool cheatPurchase;

    private Splash splash;
    private OptionsMenu options;
    private CombuAccountRoot combuAccountRoot;
    private AchievementManager achievementManager;
    private CombuFriendsList combuFriendsList;
    private CombuPacks combuPacks;
    private CombuMessages combuMessages;
    private CombuNews combuNews;
    private CombuFileSynchronization combuFileSynchronization;
    private BuyScreen buyScreen;
    private IAPScreen iapScreen;
    /// <summary>
    /// Length in seconds of one blink cycle for the register username field; the field is hidden
    /// during the first half of each cycle while nameBlinkTimer is positive.
    /// </summary>
    public float nameBlinkDuration = 0.5f;
    public int nameBlinkRepeats = 3;
    /// <summary>
    /// Counts down in unscaled seconds while the register screen is open; the username field blinks
    /// only while it is above zero.
    /// </summary>
    private float nameBlinkTimer;
    /// <summary>
    /// True from the start of LoginAutomaticallyCoroutine until its Combu callback runs, or until
    /// the coroutine gives up waiting for initialization.
    /// </summary>
    private bool isLoggingInAutomatically;
    public float initializationTimeout = 10f;
    private float initializationTimer;
    public float loginTimeout = 15f;
    /// <summary>
    /// Set to loginTimeout when a login or registration request is sent and zeroed by that
    /// request's callback; if Update counts it down to zero first, a timeout error is reported.
    /// </summary>
    private float loginTimer;
    /// <summary>
    /// Set in Start for a first Steam launch and consumed by Update once SteamManager is
    /// initialized, which is when the Steam link check can run.
    /// </summary>
    private bool checkSteamLinkingWhenInitialized;
    private bool checkingSteamLinking;
    /// <summary>
    /// Set when the Steam ID has no linked Combu account; the next successful manual login then
    /// links the two and clears it.
    /// </summary>
    private bool needsToLinkSteamAccount;
    private bool bannedFromPublicTextChat;
    private bool publicTextChatAgeLimitOverridden;

    /// <summary>
    /// Static, so it survives scene reloads: automatic login and the deferred Steam check are
    /// attempted only on the first Start in the process.
    /// </summary>
    private static bool isStartingFirstTime = true;

    /// <summary>
    /// Calls OnLevelWasLoaded by hand so splash and options are cached before the first scene-load
    /// callback arrives. The CombuAccountRoot and other components must exist before SetupEvents
    /// runs and before the first CloseAll in Start.
    /// </summary>
    public void Awake() {
        OnLevelWasLoaded(Application.loadedLevel);

        combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
        achievementManager = FindObjectOfType<AchievementManager>();
        combuFriendsList = FindObjectOfType<CombuFriendsList>();
        combuPacks = FindObjectOfType<CombuPacks>();
        combuMessages = FindObjectOfType<CombuMessages>();
        combuNews = FindObjectOfType<CombuNews>();
        combuFileSynchronization = FindObjectOfType<CombuFileSynchronization>();
        buyScreen = FindObjectOfType<BuyScreen>();
        iapScreen = FindObjectOfType<IAPScreen>();

        SetupEvents();

        alreadyRegisteredFormula = alreadyRegisteredText.text;
    }

    public void Start() {
        // Start hides every screen. Non-Steam full versions log in automatically when the last
        // login asked for it. First-run Steam full versions only raise a flag, because Steam may
        // not be initialized yet.
        CloseAll();

        if(isStartingFirstTime &&
            PlayerPrefs.GetInt("log_in_automatically") == 1 && !GameVariantManager.IsLimitedVersion() && !GameVariantManager.IsSteamVersion()) {
            StartCoroutine(LoginAutomaticallyCoroutine(false, false));
        }

        if(isStartingFirstTime && GameVariantManager.IsSteamVersion() && !GameVariantManager.IsLimitedVersion()) {
            checkSteamLinkingWhenInitialized = true;
        }

        isStartingFirstTime = false;
    }

    /// <summary>
    /// Looks the splash and options menu up again after each scene load, because only one of them
    /// may exist in a given scene. The back buttons use splash when it is present and options
    /// otherwise.
    /// </summary>
    public void OnLevelWasLoaded(int level) {
        splash = FindObjectOfType<Splash>();
        options = FindObjectOfType<OptionsMenu>();
    }

    public void OnTitleGUIShown() {
        CloseAll();
        combuFileSynchronization.OnTitleGUIShown();
        combuFriendsList.OnTitleGUIShown();
    }

    /// <summary>
    /// Wires every button and toggle to its action. It must run only once, since AddListener adds a
    /// listener on each call and a second call would run every action twice.
    /// </summary>
    private void SetupEvents() {
        hidePasswordToggle.onValueChanged.AddListener(
            delegate (bool toggled) {
                // Switching the content type masks or shows the typed password, and the choice is
                // saved so OpenLoginScreen restores it next time.
                loginPasswordField.contentType = toggled ? InputField.ContentType.Password : InputField.ContentType.Standard;
                PlayerPrefs.SetInt("hide_password", toggled ? 1 : 0);
            }
        );

        recoverPasswordButton.onClick.AddListener(
            delegate {
                OpenScreen(recoverPasswordScreen, recoverRequestSection);
            }
        );

        resetPasswordButton.onClick.AddListener(
            delegate {
                OpenScreen(resetPasswordScreen);

                // Steam builds hide the auto-login toggle, because they log in through the Steam
                // link. Other builds show the saved choice and default to on when nothing has been
                // saved yet.
                if(GameVariantManager.IsSteamVersion()) {
                    resetLoginAutomaticallyToggle.gameObject.SetActive(false);
                } else if(!PlayerPrefs.HasKey("log_in_automatically")) {
                    resetLoginAutomaticallyToggle.isOn = true;
                } else {
                    resetLoginAutomaticallyToggle.isOn = PlayerPrefs.GetInt("log_in_automatically") == 1;
                }
            }
        );

        loginButton.onClick.AddListener(Login);

        toRegisterButton.onClick.AddListener(
            delegate {
                OpenRegisterScreenOrBlockDialog();
            }
        );

        backFromLoginButton.onClick.AddListener(
            delegate {
                CloseAll();
                if(splash != null) {
                    splash.ToggleGUI(true);
                } else {
                    options.enabled = true;
                }
            }
        );

        alreadyRegisteredCloseButton.onClick.AddListener(
            delegate {
                alreadyRegisteredPanel.SetActive(false);
            }
        );

        backFromRegisterButtonStandalone.onClick.AddListener(
            delegate {
                OpenScreen(loginScreen);
            }
        );

        backFromRegisterButtonMobile.onClick.AddListener(
            delegate {
                OpenScreen(loginScreen);
            }
        );

        registerButtonStandalone.onClick.AddListener(Register);
        registerButtonMobile.onClick.AddListener(Register);

        whereIsKeyButton.onClick.AddListener(
            delegate {
                whereIsKeyDialog.SetActive(true);
            }
        );

        backFromRegistrationCompletedButton.onClick.AddListener(
            delegate {
                Debug.Log("CL: Opening register screen from backFromRegistrationCompletedButton");
                // On mobile the registration flow returns to login rather than to a blank register
                // form. OpenRegisterScreenOrBlockDialog blocks a second registration from the same
                // device.
                if(GUIScaleManager.IsMobile()) {
                    OpenScreen(loginScreen);
                } else {
                    OpenScreen(registerScreen);
                }
            }
        );
        
        toLoginFromRegistrationCompletedButton.onClick.AddListener(
            delegate {
                OpenScreen(loginScreen);
            }
        );

        registrationCompletedManualActivationButton.onClick.AddListener(
            delegate {
                Application.OpenURL(manualActivationUrl);
            }
        );

        backFromRegistrationFailedButton.onClick.AddListener(
            delegate {
                Debug.Log("CL: Opening register screen from backFromRegistrationFailedButton");
                OpenScreen(registerScreen);
            }
        );

        manualActivationButton.onClick.AddListener(
            delegate {
                OpenScreen(manualActivationScreen);
            }
        );

        manualActivationUrlButton.onClick.AddListener(
            delegate {
                Application.OpenURL(manualActivationUrl);
            }
        );

        manualActivationCloseButton.onClick.AddListener(
            delegate {
                OpenScreen(loginScreen);
            }
        );

        recoverSendButton.onClick.AddListener(SendPasswordRecoveryEmail);

        recoverBackButton.onClick.AddListener(
            delegate {
                OpenScreen(loginScreen);
            }
        );

        recoverDoneButton.onClick.AddListener(
            delegate {
                OpenScreen(loginScreen);
            }
        );

        resetBackButton.onClick.AddListener(
            delegate {
                OpenScreen(loginScreen);
            }
        );

        resetOKButton.onClick.AddListener(ResetPassword);

        fullVersionNeededBuyButton.onClick.AddListener(
            delegate {
                // Opens the purchase screen first; CloseAll then hides only this component's
                // panels, so the purchase screen stays visible.
                iapScreen.Open();
                CloseAll();
            }
        );

        fullVersionNeededBackButton.onClick.AddListener(
            delegate {
                CloseAll();
                if(splash != null) {
                    splash.ToggleGUI(true);
                } else {
                    options.enabled = true;
                }
            }
        );

        recoverKeyButton.onClick.AddListener(
            delegate {
                Application.OpenURL(GameVariantManager.SupportUrl);
            }
        );

        buyKeyButton.onClick.AddListener(
            delegate {
                CloseAll();
                iapScreen.Open();
            }
        );

        whereIsKeyCloseButton.onClick.AddListener(
            delegate {
                whereIsKeyDialog.SetActive(false);
            }
        );
    }

    /// <summary>
    /// Choosing the register bottom panel and key panel here means a later change of
    /// GUIScaleManager.IsMobile only takes effect on the next Open.
    /// </summary>
    public void Open() {
        keyPanel.SetActive(!GameVariantManager.IsSteamVersion() && !GUIScaleManager.IsMobile());

        registerBottomPanelStandalone.SetActive(!GUIScaleManager.IsMobile());
        registerBottomPanelMobile.SetActive(!registerBottomPanelStandalone.activeSelf);

        registerSteamPanel.SetActive(GameVariantManager.IsSteamVersion());

        // Checks run in this order: a limited version always gets the buy prompt, a logged-in user
        // goes straight to the account root, and an unlinked Steam user starts the link check.
        // Everyone else, including a Steam user already known to need linking, gets the login
        // form.
        if(GameVariantManager.IsLimitedVersion()) {
            OpenScreen(fullVersionNeeded);
        } else if(IsLoggedIn()) {
            combuAccountRoot.Open();
        } else if(GameVariantManager.IsSteamVersion() && !needsToLinkSteamAccount) {
            // Skips the check while an automatic login or an earlier check is still running, so
            // repeated Opens do not start parallel requests.
            if(!isLoggingInAutomatically && !checkingSteamLinking) {
                StartCoroutine(CheckSteamLinkingAndAutologinCoroutine(true));
            }
        } else {
            OpenLoginScreen();
        }
    }

    private void OpenLoginScreen() {
        // The connectivity check runs in the background; the login screen opens right away without
        // waiting for it.
        StartCoroutine(CheckInternetCoroutine());

        if(GameVariantManager.IsSteamVersion()) {
            loginAutomaticallyToggle.gameObject.SetActive(false);
        } else if(!PlayerPrefs.HasKey("log_in_automatically")) {
            loginAutomaticallyToggle.isOn = true;
        } else {
            loginAutomaticallyToggle.isOn = PlayerPrefs.GetInt("log_in_automatically") == 1;
        }

        hidePasswordToggle.isOn = PlayerPrefs.GetInt("hide_password", 0) == 1;
        loginPasswordField.contentType = hidePasswordToggle.isOn ? InputField.ContentType.Password : InputField.ContentType.Standard;

        UpdateManualActivationButton();

        OpenScreen(loginScreen);
    }

    private void OpenRegisterScreenOrBlockDialog() {
        // On mobile, once any account has been registered from this device, the register button
        // shows the saved username instead of the form. For example, a template "Already
        // registered as [username]" with a saved name "kim" becomes "Already registered as kim".
        if(GUIScaleManager.IsMobile() && PlayerPrefs.HasKey("username_registered_from_this_device")) {
            alreadyRegisteredPanel.SetActive(true);
            alreadyRegisteredText.text = alreadyRegisteredFormula.Replace("[username]", PlayerPrefs.GetString("username_registered_from_this_device"));
        } else {
            OpenScreen(registerScreen);
        }
    }

    /// <summary>
    /// The manual activation button appears only after a registration has succeeded on this device,
    /// and it takes the place of the object it hides.
    /// </summary>
    private void UpdateManualActivationButton() {
        manualActivationButton.gameObject.SetActive(
            PlayerPrefs.GetInt("has_registered_at_least_one_account", 0) == 1
        );
        toHideWhenManualActivationButtonShown.SetActive(!manualActivationButton.gameObject.activeSelf);
    }

    private void OpenScreen(GameObject screenToOpen) {
        CloseAll();
        screenToOpen.SetActive(true);
    }

    private void OpenScreen(GameObject screenToOpen, GameObject sectionToOpen) {
        CloseAll();
        screenToOpen.SetActive(true);
        sectionToOpen.SetActive(true);
    }

    private IEnumerator CheckInternetCoroutine() {
        // Waits one frame before the first request.
        yield return null;

        WWW www = null;
        int tries = 0;
        bool succeeded = false;

        // Retries on any error, up to 10 requests. After the loop, www holds the last attempt, so
        // an error is reported only when all ten failed.
        while(!succeeded && tries < 10) {
            www = new WWW(internetCheckUrl);
            yield return www;
            if(www.error == null) {
                succeeded = true;
            }
            tries++;
        }

        if(www.error != null) {
            combuAccountRoot.HandleGenericError("Error checking internet connection: ", www.error, true);
        }
    }

    /// <summary>
    /// Turns off every screen, section and alert owned by this component, empties every input field
    /// and restores its normal colours. OpenScreen relies on this so that only one screen is
    /// visible, and stale input or alerts never carry over. The loading indicator, the key panel
    /// and the register bottom panels are left as they are.
    /// </summary>
    private void CloseAll() {
        loginScreen.SetActive(false);
        loginUsernameField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(loginUsernameField);
        loginPasswordField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(loginPasswordField);
        loginFailedAlert.SetActive(false);
        registrationLinkAlert.SetActive(false);

        registerScreen.SetActive(false);
        registerUsernameField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(registerUsernameField);
        usernameTakenAlert.SetActive(false);
        usernameNeedsLettersAlert.SetActive(false);
        registerPasswordField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(registerPasswordField);
        registerEmailField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(registerEmailField);
        registerEmailRetypeField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(registerEmailRetypeField);
        emailTakenAlert.SetActive(false);
        emailsNotMatchingAlert.SetActive(false);
        invalidEmailAlert.SetActive(false);
        keyField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(keyField);
        invalidKeyAlert.SetActive(false);
        keyUnknownProblemAlert.SetActive(false);

        alreadyRegisteredPanel.SetActive(false);

        registrationCompletedScreen.SetActive(false);
        registrationFailedScreen.SetActive(false);

        manualActivationScreen.SetActive(false);

        recoverPasswordScreen.SetActive(false);
        recoverRequestSection.SetActive(false);
        recoverEmailField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(recoverEmailField);
        recoverEmailNotFoundAlert.SetActive(false);
        recoverConfirmationSection.SetActive(false);

        resetPasswordScreen.SetActive(false);
        resetUsernameField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(resetUsernameField);
        resetPasswordField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(resetPasswordField);
        resetCodeField.text = string.Empty;
        combuAccountRoot.ApplyNormalColors(resetCodeField);
        resetUserDoesNotExistAlert.SetActive(false);
        invalidResetCodeAlert.SetActive(false);

        fullVersionNeeded.SetActive(false);

        whereIsKeyDialog.SetActive(false);
    }

    public bool IsLoggedIn() {
        return Combu.CombuManager.localUser != null && Combu.CombuManager.localUser.authenticated;
    }

    public bool IsLoggingInAutomatically() {
        // Also true while a Steam link check is pending or running, because that check may end in
        // an automatic login.
        return isLoggingInAutomatically || checkSteamLinkingWhenInitialized || checkingSteamLinking;
    }

    /// <summary>
    /// Clears earlier error marks, then checks every field before returning, so both empty fields
    /// are highlighted together.
    /// </summary>
    private void Login() {
        combuAccountRoot.ApplyNormalColors(loginUsernameField);
        combuAccountRoot.ApplyNormalColors(loginPasswordField);
        loginFailedAlert.SetActive(false);
        registrationLinkAlert.SetActive(false);

        bool valid = true;
        if(loginUsernameField.text == string.Empty) {
            combuAccountRoot.ApplyErrorColors(loginUsernameField);
            valid = false;
        }

        if(loginPasswordField.text == string.Empty) {
            combuAccountRoot.ApplyErrorColors(loginPasswordField);
            valid = false;
        }

        if(!valid) {
            // Plays the clip on this object's audio source as feedback for a rejected form.
            audio.PlayOneShot(blinkSound);
            return;
        }

        loadingIndicator.SetActive(true);
        // Starts the countdown that Update turns into a timeout error if the callback does not
        // arrive in time.
        loginTimer = loginTimeout;

        Combu.CombuManager.platform.Authenticate(loginUsernameField.text, loginPasswordField.text,
            delegate(bool success, string error) {
                loginTimer = 0f;
                loadingIndicator.SetActive(false);

                if(success) {
                    Debug.Log("LI: Login state: " + Combu.CombuManager.localUser.state + " > " + Combu.CombuManager.localUser.lastSeen);
                    // The form is read before CloseAll empties it; calling CloseAll first would
                    // save empty credentials.
                    OnLogin(loginUsernameField.text, loginPasswordField.text, loginAutomaticallyToggle.isOn);
                    CloseAll();
                    combuAccountRoot.Open();
                    // Completes the Steam flow: the link check found no Combu account, so the
                    // account just used for login is linked to this Steam ID.
                    if(GameVariantManager.IsSteamVersion() && needsToLinkSteamAccount) {
                        LinkSteamAccount();
                    }
                } else if(error == "You must activate your account by following the link in the email") {
                    registrationLinkAlert.SetActive(true);
                } else if(error == "Credentials are invalid") {
                    loginFailedAlert.SetActive(true);
                } else {
                    combuAccountRoot.HandleGenericError("Error logging in: ", error, false);
                }
            }
        );
    }

    /// <summary>
    /// Asks the Steam API endpoint whether this Steam ID already has a Combu account. It then logs
    /// in automatically or marks the account for linking. With fromButton set it opens the login
    /// screen when there is no match, and errors from the automatic login are shown to the user.
    /// </summary>
    private IEnumerator CheckSteamLinkingAndAutologinCoroutine(bool fromButton) {
        if(!SteamManager.Initialized) {
            combuAccountRoot.HandleGenericError("Error logging in with Steam: ", "SteamManager not initialized", false);
            // Returns before checkingSteamLinking is set, so a later Open can try again.
            yield break;
        }

        bool succeeded = false;
        int tries = 0;

        WWW www = null;
        checkingSteamLinking = true;

        while(!succeeded && tries < 10) {
            www = new WWW(steamApiUrl + "?action=getcombu&steamid=" + Steamworks.SteamUser.GetSteamID().ToString());
            yield return www;
            // Only the exact "couldn't connect to host" error triggers another try. Any other
            // error ends the loop at once and is reported below.
            if(www.error != "couldn't connect to host") {
                succeeded = true;
            }
            tries++;
        }

        if(www.error != null) {
            combuAccountRoot.HandleGenericError("WWW error checking steam linking: ", www.error, false);
        } else {
            Hashtable json = MiniJsonExtensions.hashtableFromJson(www.text);
            // The response must carry an "error" field that parses as an integer, and 0 means
            // success; "match_found" is parsed as a boolean.
            if(int.Parse(json["error"].ToString()) == 0) {
                if(bool.Parse(json["match_found"].ToString())) {
                    StartCoroutine(LoginAutomaticallyCoroutine(true, fromButton));
                } else {
                    needsToLinkSteamAccount = true;

                    if(fromButton) {
                        OpenLoginScreen();
                    }
                }
            } else {
                combuAccountRoot.HandleGenericError("Json error checking steam linking: ", json["error"] + ": " + json["error_message"], false);
            }
        }

        checkingSteamLinking = false;
    }

    /// <summary>
    /// Waits for Combu to initialize, then authenticates either through the Steam platform link or
    /// with the username and password saved in PlayerPrefs. withSteam picks the method, and
    /// fromButton decides whether failures are shown to the user or only logged.
    /// </summary>
    private IEnumerator LoginAutomaticallyCoroutine(bool withSteam, bool fromButton) {
        isLoggingInAutomatically = true;

        // The wait uses unscaled time, so a paused game does not stretch it. With
        // initializationTimeout 10 at 60 frames per second, it polls for about 600 frames.
        initializationTimer = initializationTimeout;
        while(!Combu.CombuManager.isInitialized && initializationTimer > 0f) {
            initializationTimer -= Time.unscaledDeltaTime;
            yield return null;
        }

        // Gives up silently when the time runs out, even if initialization finished on that same
        // frame, and clears the flag so IsLoggingInAutomatically reports false.
        if(!Combu.CombuManager.isInitialized || initializationTimer <= 0f) {
            isLoggingInAutomatically = false;
            yield break;
        }

        if(withSteam) {
            Combu.CombuManager.localUser.AuthenticatePlatform("Steam", Steamworks.SteamUser.GetSteamID().ToString(),
                delegate(bool success, string error) {
                    Debug.Log("LI: Login state: " + Combu.CombuManager.localUser.state + " > " + Combu.CombuManager.localUser.lastSeen);
                    isLoggingInAutomatically = false;

                    if(success) {
                        // Steam logins store an empty password and always turn automatic login on.
                        OnLogin(Combu.CombuManager.localUser.userName, string.Empty, true);
                        if(fromButton) {
                            combuAccountRoot.Open();
                        }
                    } else {
                        Debug.LogError("Combu Steam autologin error: " + error);
                        if(fromButton) {
                            combuAccountRoot.HandleGenericError("Error autologging in with Steam: ", error, true);
                        }
                    }
                }
            );
        } else {
            Combu.CombuManager.platform.Authenticate(PlayerPrefs.GetString("last_username"), PlayerPrefs.GetString("last_password"),
                delegate(bool success, string error) {
                    Debug.Log("LI: Login state: " + Combu.CombuManager.localUser.state + " > " + Combu.CombuManager.localUser.lastSeen);
                    isLoggingInAutomatically = false;

                    if(success) {
                        OnLogin(PlayerPrefs.GetString("last_username"), PlayerPrefs.GetString("last_password"), true);
                    } else {
                        Debug.LogError("Combu autologin error: " + error);
                        if(fromButton) {
                            combuAccountRoot.HandleGenericError("Error autologging in: ", error, false);
                        }
                    }
                }
            );
        }
    }

    /// <summary>
    /// Runs after every successful login, manual, automatic, Steam or after a reset. It saves the
    /// credentials and the auto-login choice to PlayerPrefs for LoginAutomaticallyCoroutine, tells
    /// each Combu-dependent component about the login, and reads the chat flags from the user's
    /// custom data.
    /// </summary>
    private void OnLogin(string username, string password, bool loginAutomatically) {
        PlayerPrefs.SetString("last_username", username);
        PlayerPrefs.SetString("last_password", password);
        PlayerPrefs.SetInt("log_in_automatically", loginAutomatically ? 1 : 0);

        achievementManager.OnLogin();
        combuFriendsList.OnLogin();
        combuPacks.OnLogin();
        combuMessages.OnLogin();
        combuNews.OnLogin();
        combuFileSynchronization.OnLogin();

        HandlePublicTextChatBan();
        HandlePublicTextChatAgeLimitOverride();
    }

    /// <summary>
    /// A user without the key gets it added as 0, and the change is pushed to the server; a failed
    /// push is only logged. An existing value counts as banned only when it is the string "1". A
    /// value stored as a number gives null through "as string" and reads as not banned.
    /// </summary>
    private void HandlePublicTextChatBan() {
        if(!Combu.CombuManager.localUser.customData.ContainsKey("banned_from_public_text_chat")) {
            bannedFromPublicTextChat = false;
            Combu.CombuManager.localUser.customData.Add("banned_from_public_text_chat", 0);
            Combu.CombuManager.localUser.Update(
                delegate(bool success, string error) {
                    if(!success) {
                        Debug.LogError("Error initializing banned_from_public_text_chat value: " + error);
                    }
                }
            );
        } else {
            bannedFromPublicTextChat = Combu.CombuManager.localUser.customData["banned_from_public_text_chat"] as string == "1";
        }
    }

    private void HandlePublicTextChatAgeLimitOverride() {
        if(!Combu.CombuManager.localUser.customData.ContainsKey("public_text_chat_age_limit_overridden")) {
            publicTextChatAgeLimitOverridden = false;
            Combu.CombuManager.localUser.customData.Add("public_text_chat_age_limit_overridden", 0);
            Combu.CombuManager.localUser.Update(
                delegate(bool success, string error) {
                    if(!success) {
                        Debug.LogError("Error initializing public_text_chat_age_limit_overridden value: " + error);
                    }
                }
            );
        } else {
            publicTextChatAgeLimitOverridden = Combu.CombuManager.localUser.customData["public_text_chat_age_limit_overridden"] as string == "1";
        }
    }

    /// <summary>
    /// Clears earlier marks, then runs every check before returning, so the user sees all problems
    /// at once. An empty username fails both the emptiness check and the letter check, so the
    /// needs-letters alert shows as well.
    /// </summary>
    private void Register() {
        combuAccountRoot.ApplyNormalColors(registerUsernameField);
        combuAccountRoot.ApplyNormalColors(registerPasswordField);
        combuAccountRoot.ApplyNormalColors(registerEmailField);
        combuAccountRoot.ApplyNormalColors(registerEmailRetypeField);
        combuAccountRoot.ApplyNormalColors(keyField);
        usernameTakenAlert.SetActive(false);
        usernameNeedsLettersAlert.SetActive(false);
        emailTakenAlert.SetActive(false);
        emailsNotMatchingAlert.SetActive(false);
        invalidEmailAlert.SetActive(false);
        invalidKeyAlert.SetActive(false);
        keyUnknownProblemAlert.SetActive(false);

        bool valid = true;
        string usernameToCheck = registerUsernameField.text;
        // Rejects any name that Lexicon.FilteredName would change.
        if(usernameToCheck == string.Empty || usernameToCheck != Lexicon.FilteredName(usernameToCheck)) {
            combuAccountRoot.ApplyErrorColors(registerUsernameField);
            valid = false;
        }
        bool hasLetter = false;
        foreach(char c in usernameToCheck) {
            if(char.IsLetter(c)) {
                hasLetter = true;
            }
        }
        if(!hasLetter) {
            combuAccountRoot.ApplyErrorColors(registerUsernameField);
            usernameNeedsLettersAlert.SetActive(true);
            valid = false;
        }

        if(registerPasswordField.text == string.Empty) {
            combuAccountRoot.ApplyErrorColors(registerPasswordField);
            valid = false;
        }

        if(registerEmailField.text == string.Empty) {
            combuAccountRoot.ApplyErrorColors(registerEmailField);
            valid = false;
        }

        if(registerEmailField.text != registerEmailRetypeField.text) {
            combuAccountRoot.ApplyErrorColors(registerEmailField);
            combuAccountRoot.ApplyErrorColors(registerEmailRetypeField);
            emailsNotMatchingAlert.SetActive(true);
            valid = false;
        }

        // A key is required only on desktop builds that are not Steam builds, matching where Open
        // shows the key panel.
        if(keyField.text == string.Empty && !GameVariantManager.IsSteamVersion() && !GUIScaleManager.IsMobile()) {
            combuAccountRoot.ApplyErrorColors(keyField);
            valid = false;
        }

        if(!valid) {
            audio.PlayOneShot(blinkSound);
            return;
        }

        // A key activated during an earlier attempt that then failed, for example because the
        // username was taken, is not submitted again. The flag is deleted only after a
        // registration succeeds.
        if(PlayerPrefs.HasKey("key_successfully_activated")) {
            PerformRegistration();
        } else {
            StartCoroutine(RegisterCoroutine());
        }
    }

    /// <summary>
    /// Checks that the user is entitled to register before creating the account: a Steam purchase
    /// check on Steam, nothing on mobile, and key activation on desktop.
    /// </summary>
    private IEnumerator RegisterCoroutine() {
        loadingIndicator.SetActive(true);

        if(GameVariantManager.IsSteamVersion()) {
            yield return StartCoroutine(CheckSteamPurchaseCoroutine());
        } else if(GUIScaleManager.IsMobile()) {
            PerformRegistration();
        } else {
            yield return StartCoroutine(SubmitKeyCoroutine());
        }
    }

    private IEnumerator SubmitKeyCoroutine() {
        bool succeeded = false;
        int tries = 0;
        WWW keyWWW = null;

        while(!succeeded && tries < 10) {
            WWWForm keyForm = new WWWForm();
            keyForm.AddField("action", "register");
            keyForm.AddField("k", keyField.text);
            keyWWW = new WWW(registerKeyUrl, keyForm);
            yield return keyWWW;
            if(keyWWW.error != "couldn't connect to host") {
                succeeded = true;
            }
            tries++;
        }

        loadingIndicator.SetActive(false);

        // The key server answers in plain text; only "Key has been activated." leads to
        // registration. Both invalid replies show the same alert, and anything else shows the
        // unknown-problem alert and is logged.
        if(keyWWW.error != null) {
            combuAccountRoot.HandleGenericError("Error registering key: ", keyWWW.error, false);
        } else if(keyWWW.text == "Key not valid.") {
            invalidKeyAlert.SetActive(true);
        } else if(keyWWW.text == "Request not valid.") {
            invalidKeyAlert.SetActive(true);
        } else if(keyWWW.text == "Key has been activated.") {
            PlayerPrefs.SetInt("key_successfully_activated", 1);
            PerformRegistration();
        } else {
            keyUnknownProblemAlert.SetActive(true);
            Debug.LogError("Error received from key server: " + keyWWW.text);
        }
    }

    /// <summary>
    /// Waits without limit for Steam to initialize, then asks the Steam API endpoint whether this
    /// Steam ID bought the game. Registration goes ahead only on a purchase or in the editor with
    /// cheatPurchase.
    /// </summary>
    private IEnumerator CheckSteamPurchaseCoroutine() {
        while(!SteamManager.Initialized) {
            yield return null;
        }

        bool succeeded = false;
        int tries = 0;
        WWW www = null;

        while(!succeeded && tries < 10) {
            www = new WWW(steamApiUrl + "?action=check_purchase&id=" + Steamworks.SteamUser.GetSteamID().ToString());
            yield return www;
            if(www.error != "couldn't connect to host") {
                succeeded = true;
            }
            tries++;
        }

        loadingIndicator.SetActive(false);

        if(www.error != null) {
            combuAccountRoot.HandleGenericError("Error checking Steam purchase: ", www.error, false);
        } else {
            Hashtable json = MiniJsonExtensions.hashtableFromJson(www.text);
            if(int.Parse(json["error"].ToString()) == 0) {
                if(bool.Parse(json["user_purchased"].ToString()) || (Application.isEditor && cheatPurchase)) {
                    PerformRegistration();
                } else {
                    combuAccountRoot.HandleGenericError(string.Empty, "You need to purchase the game on Steam before you can register an account.", false);
                }
            } else {
                Debug.LogError("Json error checking Steam purchase: " + json["error"] + ": " + json["error_message"]);
            }
        }
    }

    /// <summary>
    /// Builds a new Combu user from the register form, with both chat flags set to 0, and sends it.
    /// On success it records on this device that an account was registered and under which name;
    /// those prefs drive the manual activation button and the mobile re-registration block.
    /// </summary>
    private void PerformRegistration() {
        loadingIndicator.SetActive(true);

        Combu.User newUser = new Combu.User();
        newUser.userName = registerUsernameField.text;
        newUser.password = registerPasswordField.text;
        newUser.email = registerEmailField.text;
        newUser.customData["banned_from_public_text_chat"] = 0;
        newUser.customData["public_text_chat_age_limit_overridden"] = 0;
        loginTimer = loginTimeout;

        newUser.Update(
            delegate(bool success, string error) {
                loginTimer = 0f;
                loadingIndicator.SetActive(false);

                if(success) {
                    PlayerPrefs.DeleteKey("key_successfully_activated");
                    PlayerPrefs.SetInt("has_registered_at_least_one_account", 1);
                    PlayerPrefs.SetString("username_registered_from_this_device", newUser.userName);
                    UpdateManualActivationButton();
                    OpenScreen(registrationCompletedScreen);
                } else if(error == "A valid email is required") {
                    invalidEmailAlert.SetActive(true);
                } else if(error == "Email already registered") {
                    emailTakenAlert.SetActive(true);
                } else if(error == "This username has already been taken") {
                    usernameTakenAlert.SetActive(true);
                } else {
                    combuAccountRoot.HandleGenericError("Error registering account: ", error, false);
                }
            }
        );
    }

    /// <summary>
    /// Clears the flag before the request, so a failed link is only logged and not retried on the
    /// next login.
    /// </summary>
    private void LinkSteamAccount() {
        needsToLinkSteamAccount = false;
        Combu.CombuManager.localUser.LinkPlatform("Steam", Steamworks.SteamUser.GetSteamID().ToString(),
            delegate(bool success, string error) {
                if(success) {
                    StartCoroutine(SubmitSteamLink());
                } else {
                    Debug.LogError("Error linking Steam account: " + error + "(steam id: " + Steamworks.SteamUser.GetSteamID().ToString() + ", username: " + Combu.CombuManager.localUser.userName);
                }
            }
        );
    }

    /// <summary>
    /// Reports the new Steam-to-Combu link to the Steam API endpoint, using the same retry rule as
    /// the other Steam requests. The result is only logged.
    /// </summary>
    private IEnumerator SubmitSteamLink() {
        bool succeeded = false;
        int tries = 0;
        WWW www = null;

        while(!succeeded && tries < 10) {
            www = new WWW(steamApiUrl + "?action=link_accounts&steamid=" + Steamworks.SteamUser.GetSteamID().ToString() + "&combuid=" + Combu.CombuManager.localUser.userName);
            yield return www;
            if(www.error != "couldn't connect to host") {
                succeeded = true;
            }
            tries++;
        }

        if(www.error != null) {
            Debug.LogError("WWW error submitting Steam link info: " + www.error + ", URL: " + www.url);
        } else {
            Hashtable json = MiniJsonExtensions.hashtableFromJson(www.text);
            if(int.Parse(json["error"].ToString()) == 0) {
                Debug.Log("Steam link successfully submitted");
            } else {
                Debug.LogError("Json error submitting Steam link info: " + json["error"] + ": " + json["error_message"]);
            }
        }
    }

    private void SendPasswordRecoveryEmail() {
        combuAccountRoot.ApplyNormalColors(recoverEmailField);

        bool valid = true;
        int atPos = recoverEmailField.text.IndexOf("@");
        // An empty field gives -1 and is rejected by the same check.
        if(atPos == -1 || atPos == 0 || atPos == recoverEmailField.text.Length - 1) {
            combuAccountRoot.ApplyErrorColors(recoverEmailField);
            valid = false;
        }
        if(!valid) {
            audio.PlayOneShot(blinkSound);
            return;
        }

        Combu.User.ResetPassword(recoverEmailField.text,
            delegate(bool success, string error) {
                if(success) {
                    OpenScreen(recoverPasswordScreen, recoverConfirmationSection);
                } else {
                    combuAccountRoot.HandleGenericError("Error sending password recovery email: ", error, false);
                }
            }
        );
    }

    /// <summary>
    /// Sends the username, the emailed code and the new password. On success it logs in with the
    /// new password at once, so the user lands in the account root without going back to the login
    /// form.
    /// </summary>
    private void ResetPassword() {
        combuAccountRoot.ApplyNormalColors(resetUsernameField);
        combuAccountRoot.ApplyNormalColors(resetPasswordField);
        combuAccountRoot.ApplyNormalColors(resetCodeField);
        invalidResetCodeAlert.SetActive(false);
        resetUserDoesNotExistAlert.SetActive(false);

        bool valid = true;

        if(resetUsernameField.text == string.Empty) {
            combuAccountRoot.ApplyErrorColors(resetUsernameField);
            valid = false;
        }
        if(resetPasswordField.text == string.Empty) {
            combuAccountRoot.ApplyErrorColors(resetPasswordField);
            valid = false;
        }
        if(resetCodeField.text == string.Empty) {
            combuAccountRoot.ApplyErrorColors(resetCodeField);
            valid = false;
        }

        if(!valid) {
            audio.PlayOneShot(blinkSound);
            return;
        }

        loadingIndicator.SetActive(true);

        // The reset goes through ChangePassword with 0L as its first argument; the username and
        // code identify the account.
        Combu.User.ChangePassword(0L, resetUsernameField.text, resetCodeField.text, resetPasswordField.text,
            delegate(bool success, string error) {
                loadingIndicator.SetActive(false);

                if(success) {
                    Combu.CombuManager.platform.Authenticate(resetUsernameField.text, resetPasswordField.text,
                        delegate(bool loginSuccess, string loginError) {
                            Debug.Log("LI: Login state: " + Combu.CombuManager.localUser.state + " > " + Combu.CombuManager.localUser.lastSeen);
                            if(loginSuccess) {
                                // Stores the new password and the reset screen's auto-login
                                // choice, just as a normal login does.
                                OnLogin(resetUsernameField.text, resetPasswordField.text, resetLoginAutomaticallyToggle.isOn);
                                CloseAll();
                                combuAccountRoot.Open();
                            } else {
                                combuAccountRoot.HandleGenericError("Error logging in after resetting password: ", loginError, false);
                                OpenScreen(loginScreen);
                            }
                        }
                    );
                } else if(error == "Code is not valid") {
                    invalidResetCodeAlert.SetActive(true);
                } else if(error == "User does not exist") {
                    resetUserDoesNotExistAlert.SetActive(true);
                } else {
                    combuAccountRoot.HandleGenericError("Error resetting password: ", error, false);
                }
            }
        );
    }

    public void Update() {
        // Re-evaluated every frame, so the buy button follows IAPScreen.CanOpen while the prompt
        // is open.
        fullVersionNeededBuyButton.interactable = iapScreen.CanOpen();
        if(checkSteamLinkingWhenInitialized && SteamManager.Initialized) {
            checkSteamLinkingWhenInitialized = false;
            StartCoroutine(CheckSteamLinkingAndAutologinCoroutine(false));
        }

        if(registerScreen.activeSelf) {
            nameBlinkTimer -= Time.unscaledDeltaTime;

            // Hidden during the first half of each cycle while the timer runs. With
            // nameBlinkDuration 0.5, a timer of 1.2 gives 1.2 % 0.5 = 0.2, which is below 0.25, so
            // the field is hidden; a timer of 1.3 gives 0.3, so it shows.
            bool toBlink = nameBlinkTimer > 0f && (nameBlinkTimer % nameBlinkDuration) < (nameBlinkDuration / 2f);
            if(!toBlink) {
                SetUsernameAlpha(1f);
            } else {
                SetUsernameAlpha(0f);
            }

            // Cuts any key input, typed or pasted, to its first 8 characters.
            if(keyField.text.Length > 8) {
                keyField.text = keyField.text.Substring(0, 8);
            }
        }

        // The timeout counts scaled time and only while the login or register screen is visible,
        // so a paused game or another open screen stops it. On expiry, every screen closes and a
        // timeout error is reported.
        if(registerScreen.activeSelf || loginScreen.activeSelf) {
            if(loginTimer > 0f) {
                loginTimer -= Time.deltaTime;
                if(loginTimer <= 0f) {
                    CloseAll();
                    loadingIndicator.SetActive(false);
                    combuAccountRoot.HandleGenericError("Timeout logging in or registering", "Timeout", true);
                }
            }
        }
    }

    /// <summary>
    /// ColorBlock is a struct, so the copy is changed and then assigned back; changing
    /// registerUsernameField.colors in place would not reach the field. Only the alpha of the
    /// normal, highlighted and pressed colours changes.
    /// </summary>
    private void SetUsernameAlpha(float alpha) {
        ColorBlock fieldColor = registerUsernameField.colors;
        Color originalNormal = fieldColor.normalColor;
        fieldColor.normalColor = new Color(originalNormal.r, originalNormal.g, originalNormal.b, alpha);
        Color originalHighlighted = fieldColor.highlightedColor;
        fieldColor.highlightedColor = new Color(originalHighlighted.r, originalHighlighted.g, originalHighlighted.b, alpha);
        Color originalPressed = fieldColor.pressedColor;
        fieldColor.pressedColor = new Color(originalPressed.r, originalPressed.g, originalPressed.b, alpha);
        registerUsernameField.colors = fieldColor;
    }

    /// <summary>
    /// Reflects the value read by the last OnLogin and stays false until a login has happened.
    /// </summary>
    public bool IsBannedFromPublicTextChat() {
        return bannedFromPublicTextChat;
    }

    public bool IsPublicTextChatAgeLimitOverridden() {
        return publicTextChatAgeLimitOverridden;
    }
}

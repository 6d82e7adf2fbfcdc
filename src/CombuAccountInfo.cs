/*
 * Keeps an account info panel in step with the signed-in Combu local user and handles password
 * change, the auto-login preference and logout. Awake caches the scene's managers and wires the UI
 * listeners. Update refreshes the readouts each time the info section becomes visible. Password
 * change and logout are asynchronous: the loading indicator is shown before the request and hidden
 * in the callback. On logout, the callback closes the listed objects, hands control back to the
 * splash GUI or the options menu, and then calls OnLogout on each cached manager.
 */
using UnityEngine;
using Combu;
using UnityEngine.UI;

public class CombuAccountInfo : MonoBehaviour
{
	public GameObject accountScreen;
	public GameObject accountInfoSection;
	public GameObject[] toCloseOnLogout;
	public Text usernameReadout;
	public Text emailReadout;
	public InputField passwordField;
	public Button changePasswordButton;
	public GameObject passwordConfirmationDialog;
	public Button passwordConfirmationCloseButton;
	public Toggle logInAutomaticallyToggle;
	public Button logoutButton;
	public GameObject loadingIndicator;
	public AudioClip errorSound;

	private Splash splash;
	private OptionsMenu options;

	private CombuAccountRoot combuAccountRoot;
	private AchievementManager achievementManager;
	private CombuFriendsList combuFriendsList;
	private CombuPacks combuPacks;
	private CombuMessages combuMessages;
	private CombuNews combuNews;
	private CombuFileSynchronization combuFileSynchronization;

	/// <summary>
	/// Holds the section's visibility from the previous frame, so Update can spot the
	/// hidden-to-visible change.
	/// </summary>
	private bool screenActive = false;

	public void Awake()
	{
		// Called directly so splash and options are also found for the scene that is already
		// loaded.
		OnLevelWasLoaded(Application.loadedLevel);
		combuAccountRoot = FindObjectOfType<CombuAccountRoot>();
		achievementManager = FindObjectOfType<AchievementManager>();
		combuFriendsList = FindObjectOfType<CombuFriendsList>();
		combuPacks = FindObjectOfType<CombuPacks>();
		combuMessages = FindObjectOfType<CombuMessages>();
		combuNews = FindObjectOfType<CombuNews>();
		combuFileSynchronization = FindObjectOfType<CombuFileSynchronization>();
		SetupEvents();
	}

	private void SetupEvents()
	{
		changePasswordButton.onClick.AddListener(ChangePassword);
		passwordConfirmationCloseButton.onClick.AddListener(delegate
		{
			passwordConfirmationDialog.SetActive(false);
		});
		logInAutomaticallyToggle.onValueChanged.AddListener(ToggleLogInAutomatically);
		logoutButton.onClick.AddListener(delegate { Logout(true); });
	}

	public void OnLevelWasLoaded(int level)
	{
		splash = FindObjectOfType<Splash>();
		options = FindObjectOfType<OptionsMenu>();
	}

	public void Start()
	{
		// On the Steam variant both controls are hidden, so their listeners cannot be triggered
		// from this UI there.
		logInAutomaticallyToggle.gameObject.SetActive(!GameVariantManager.IsSteamVersion());
		logoutButton.gameObject.SetActive(!GameVariantManager.IsSteamVersion());
	}

	public void Update()
	{
		// Reset runs once per opening: hidden on frame 1 and visible on frame 2 resets, but still
		// visible on frame 3 does not, because screenActive is then true.
		if (!screenActive && accountInfoSection.activeInHierarchy)
		{
			Reset();
		}

		screenActive = accountInfoSection.activeInHierarchy;
	}

	private void Reset()
	{
		usernameReadout.text = CombuManager.localUser.userName;
		emailReadout.text = (CombuManager.localUser.email == null) ? "null" : CombuManager.localUser.email;
		// The toggle is on only when the stored value is exactly 1; a missing key reads as 0, so
		// it shows off.
		logInAutomaticallyToggle.isOn = PlayerPrefs.GetInt("log_in_automatically") == 1;
		combuAccountRoot.ApplyNormalColors(passwordField);
		passwordConfirmationDialog.SetActive(false);
	}

	private void ChangePassword()
	{
		// Clears any earlier error highlight before the input is checked again.
		combuAccountRoot.ApplyNormalColors(passwordField);
		bool validInput = true;

		if (passwordField.text == string.Empty)
		{
			combuAccountRoot.ApplyErrorColors(passwordField);
			validInput = false;
		}

		if (!validInput)
		{
			// Empty input stops here, so no request is sent to the server.
			audio.PlayOneShot(errorSound);
			return;
		}

		loadingIndicator.SetActive(true);

		// The callback still reads passwordField.text, so the field is cleared only at its end, on
		// both success and failure.
		CombuManager.localUser.ChangePassword(passwordField.text, (bool success, string error) =>
		{
			loadingIndicator.SetActive(false);

			if (success)
			{
				passwordConfirmationDialog.SetActive(true);
				PlayerPrefs.SetString("last_password", passwordField.text);
			}
			else
			{
				// The shared handler picks the dialog from the error text.
				combuAccountRoot.HandleGenericError("Password change error: ", error);
			}

			passwordField.text = string.Empty;
		});
	}

	private void ToggleLogInAutomatically(bool toggled)
	{
		PlayerPrefs.SetInt("log_in_automatically", toggled ? 1 : 0);
	}

	public void Logout(bool wasFromButton)
	{
		// The timer-driven logout from CombuAccountRoot passes false, so no indicator is shown;
		// the callback hides it either way.
		if(wasFromButton)
			loadingIndicator.SetActive(true);

		CombuManager.platform.Logout(() =>
		{
			loadingIndicator.SetActive(false);

			foreach (GameObject go in toCloseOnLogout)
			{
				go.SetActive(false);
			}

			// Same choice as the account root's done button: the splash GUI if a Splash exists,
			// otherwise the options menu is re-enabled.
			if (splash != null)
			{
				splash.ToggleGUI(true);
			}
			else
			{
				options.enabled = true;
			}

			// Managers are notified only after the UI has been closed.
			achievementManager.OnLogout();
			combuFriendsList.OnLogout();
			combuPacks.OnLogout();
			combuMessages.OnLogout();
			combuNews.OnLogout();
			combuFileSynchronization.OnLogout();
		});
	}
}

/*
 * Owns the account GUI root and the shared error dialogs. Awake hides the root and every dialog,
 * and Open shows the root and resets the tabs and dialogs. HandleGenericError sorts an error by
 * lowercase substrings into a no-internet dialog, a connection dialog or an unknown-error dialog.
 * Timed dialogs count down in Update, and a connection error makes the timer's expiry log out
 * through CombuAccountInfo. The done button and the unknown-error close button return control to
 * the splash GUI when present, otherwise they re-enable the options menu.
 */
using UnityEngine;
using UnityEngine.UI;
using Combu;
using Steamworks;

public class CombuAccountRoot : MonoBehaviour
{
	public GameObject accountGUIRoot;
	public uGUITabSwitcher tabSwitcher;
	public Button doneButton;
	public GameObject noInternetErrorDialog;
	public GameObject connectionErrorDialog;
	public GameObject steamErrorDialog;
	public Button steamErrorCloseButton;
	public GameObject unknownErrorDialog;
	public Text unknownErrorMessageReadout;
	public Button unknownErrorCloseButton;
	public float errorDialogDuration = 3.0f;
	public ColorBlock errorInputFieldColors;
	public ColorBlock normalInputFieldColors;

	private Splash splash;
	private OptionsMenu options;

	private CombuAccountInfo combuAccountInfo;
	/// <summary>
	/// Seconds left on a timed dialog; zero or below means none is pending.
	/// </summary>
	private float errorDialogTimer = 0;
	/// <summary>
	/// Set only by connection errors, and cleared by the no-internet dialog or once the logout has
	/// run.
	/// </summary>
	private bool logOutOnTimer = false;
	private bool openMainGuiAfterUnknown = false;

	public void Awake()
	{
		combuAccountInfo = FindObjectOfType<CombuAccountInfo>();

		OnLevelWasLoaded(Application.loadedLevel);
		SetupEvents();

		accountGUIRoot.SetActive(false);
		noInternetErrorDialog.SetActive(false);
		connectionErrorDialog.SetActive(false);
		steamErrorDialog.SetActive(false);
		unknownErrorDialog.SetActive(false);
	}

	private void SetupEvents()
	{
		doneButton.onClick.AddListener(delegate
		{
			if (splash != null)
			{
				splash.ToggleGUI(true);
			}
			else
			{
				options.enabled = true;
			}

			accountGUIRoot.SetActive(false);
		});

		steamErrorCloseButton.onClick.AddListener(delegate
		{
			steamErrorDialog.SetActive(false);
		});

		unknownErrorCloseButton.onClick.AddListener(delegate
		{
			unknownErrorDialog.SetActive(false);

			if (openMainGuiAfterUnknown)
			{
				if (splash != null)
				{
					splash.ToggleGUI(true);
				}
				else
				{
					options.enabled = true;
				}
			}
		});
	}

	public void OnLevelWasLoaded(int level)
	{
		splash = FindObjectOfType<Splash>();
		options = FindObjectOfType<OptionsMenu>();
	}

	public void Start()
	{
		// A Steam build whose Steam layer did not initialize shows this dialog at start; Open's
		// Reset hides it again.
		if (GameVariantManager.IsSteamVersion() && !SteamManager.Initialized)
		{
			steamErrorDialog.SetActive(true);
		}
	}

	public void Open()
	{
		accountGUIRoot.SetActive(true);
		Reset();
	}

	private void Reset()
	{
		tabSwitcher.Reset();
		noInternetErrorDialog.SetActive(false);
		connectionErrorDialog.SetActive(false);
		steamErrorDialog.SetActive(false);
		unknownErrorDialog.SetActive(false);
	}

	public bool IsOpen()
	{
		// Uses activeSelf, so it reports the root's own flag even if a parent is inactive.
		return accountGUIRoot.activeSelf;
	}

	public void HandleGenericError(string leadIn, string error, bool openMainGuiIfUnknown = false)
	{
		// Checked first because this text also contains "resolve host", which would otherwise
		// match the connection branch below.
		if (error.ToLower().Contains("could not resolve host"))
		{
			DisplayNoInternetError();
		}
		else if (error.ToLower().Contains("connect to host")
			|| error.ToLower().Contains("resolve host")
			|| error.ToLower().Contains("failed connect to server")
			|| error.ToLower().Contains("timed out")
			|| (error.ToLower().Contains("internet connection") && error.ToLower().Contains("offline")))
		{
			connectionErrorDialog.SetActive(true);
			errorDialogTimer = errorDialogDuration;
			logOutOnTimer = true;
		}
		else
		{
			// This dialog is not timed; it stays until its close button is pressed, and the
			// message is also logged.
			unknownErrorDialog.SetActive(true);
			// Overwritten by each unknown error, so the latest caller decides what the close
			// button reopens.
			openMainGuiAfterUnknown = openMainGuiIfUnknown;
			unknownErrorMessageReadout.text = leadIn + error;
			Debug.LogError(leadIn + error);
		}
	}

	public void DisplayNoInternetError()
	{
		noInternetErrorDialog.SetActive(true);
		errorDialogTimer = errorDialogDuration;
		logOutOnTimer = false;
	}

	public void ApplyErrorColors(InputField inputField)
	{
		inputField.colors = errorInputFieldColors;
	}

	public void ApplyNormalColors(InputField inputField)
	{
		inputField.colors = normalInputFieldColors;
	}

	public void Update()
	{
		float oldTimer = errorDialogTimer;
		// Unscaled time keeps the countdown running even when Time.timeScale is 0.
		errorDialogTimer -= Time.unscaledDeltaTime;

		// Fires only on the frame the timer crosses zero: with 0.5 left and a 0.5 s frame it
		// reaches 0 and fires; the next frame has oldTimer 0, so it does not repeat.
		if (errorDialogTimer <= 0 && oldTimer > 0)
		{
			noInternetErrorDialog.SetActive(false);
			connectionErrorDialog.SetActive(false);

			if (logOutOnTimer)
			{
				// Passes false so no loading indicator is shown for this automatic logout.
				combuAccountInfo.Logout(false);
				logOutOnTimer = false;
			}
		}
	}
}

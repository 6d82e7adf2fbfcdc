/*
 * Drives the wolf emote menu through either the mobile or the standalone panel, chosen once in
 * Awake. Each toggle is wired to play its WolfAction when switched on and, through an EventHelper
 * added at setup, to publish its description while hovered. Update opens or closes the panel when
 * the Emote Panel button is released, plays numbered emotes while that button is held, keeps the
 * toggles' interactable state in step with WolfWalker.CanPlayEmote, and counts down a delay before
 * showing a tutorial. The static Main lookup lets other code ask whether the menu is open.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class EmotePanelEntry
{
	public GameObject emotePanel;
	public Toggle growlToggle;
	public Toggle tailConfidentToggle;
	public Toggle earsForwardToggle;
	public Toggle whineToggle;
	public Toggle grinToggle;
	public Toggle wagTailToggle;
	public Toggle playBowToggle;
	public Toggle rollOverToggle;
	public Toggle tailSubmissiveToggle;
	public Toggle avertGazeToggle;
	public GameObject descriptionPanel;
	public Text descriptionReadout;
}

public class EmoteManager : MonoBehaviour
{
	public EmotePanelEntry standalonePanel;
	public EmotePanelEntry mobilePanel;
	public float delayBeforeTutorialSP = 30f;
	public float delayBeforeTutorialMP = 120f;
	public string growlDescription;
	public string tailConfidentDescription;
	public string earsForwardDescription;
	public string whineDescription;
	public string grinDescription;
	public string wagTailDescription;
	public string playBowDescription;
	public string rollOverDescription;
	public string tailSubmissiveDescription;
	public string avertGazeDescription;

	private EmotePanelEntry panel;
	private float tutorialTimer;
	private bool showTutorial;
	private bool ignoreNextRelease;
	private string hoveredDescription;
	private Toggle activeToggle;
	private bool interactable;

	private static EmoteManager main;
	private static EmoteManager Main
	{
		get
		{
			// Lazily finds and caches the instance, but skips the search while scene index 0 is
			// loaded.
			if (main == null && Application.loadedLevel != 0)
				main = FindObjectOfType<EmoteManager>();
			return main;
		}
	}

	public void OnDisable()
	{
		// Clears the cache so the next Main call searches again instead of returning a disabled
		// instance.
		main = null;
	}

	public void Awake()
	{
		panel = GUIScaleManager.IsMobile() ? mobilePanel : standalonePanel;
		SetupEvents();
	}

	private void SetupEvents()
	{
		// Growl and whine toggles may be absent from a panel. The other toggles are dereferenced
		// without a check.
		if (panel.growlToggle != null)
			SetupToggle(panel.growlToggle, WolfAction.Snarl, growlDescription);
		SetupToggle(panel.tailConfidentToggle, WolfAction.TailConfident, tailConfidentDescription);
		SetupToggle(panel.earsForwardToggle, WolfAction.EarsForward, earsForwardDescription);
		if (panel.whineToggle != null)
			SetupToggle(panel.whineToggle, WolfAction.Whine, whineDescription);
		SetupToggle(panel.grinToggle, WolfAction.Grin, grinDescription);
		SetupToggle(panel.wagTailToggle, WolfAction.WagTail, wagTailDescription);
		SetupToggle(panel.playBowToggle, WolfAction.Bow, playBowDescription);
		SetupToggle(panel.rollOverToggle, WolfAction.RollOver, rollOverDescription);
		SetupToggle(panel.tailSubmissiveToggle, WolfAction.TailSubmissive, tailSubmissiveDescription);
		SetupToggle(panel.avertGazeToggle, WolfAction.AvertGaze, avertGazeDescription);
	}

	private void SetupToggle(Toggle emoteToggle, WolfAction wolfAction, string description)
	{
		emoteToggle.onValueChanged.AddListener(delegate(bool toggled)
		{
			if (toggled)
			{
				// Remembered so Update can switch this toggle back off once emotes become playable
				// again.
				activeToggle = emoteToggle;
				WolfWalker.singleton.PlayEmote(wolfAction);
			}
		});
		// The hover listeners set and clear the shared hoveredDescription, which Update copies
		// into the description panel.
		EventHelper eventHelper = emoteToggle.gameObject.AddComponent<EventHelper>();
		eventHelper.Init();
		eventHelper.onHoverStay.AddListener(delegate
		{
			hoveredDescription = description;
		});
		eventHelper.onHoverExit.AddListener(delegate
		{
			hoveredDescription = null;
		});
	}

	public void Start()
	{
		// In networked play the countdown starts here with the multiplayer delay. Otherwise it
		// starts only when OnMateGained is called.
		if (Application.loadedLevel != 0 && GlobalState.DoNetworking)
		{
			tutorialTimer = delayBeforeTutorialMP;
			showTutorial = true;
		}
		// Both panels start hidden, not just the selected one.
		standalonePanel.emotePanel.SetActive(false);
		mobilePanel.emotePanel.SetActive(false);
	}

	public void OnMateGained(bool wasLoaded)
	{
		// With the default values, a loaded mate waits 120 seconds and a new one waits 30.
		tutorialTimer = (wasLoaded ? delayBeforeTutorialMP : delayBeforeTutorialSP);
		showTutorial = true;
	}

	public static bool IsMenuOpen()
	{
		return Main != null && Main.panel.emotePanel.activeSelf;
	}

	public void Update()
	{
		if (Application.loadedLevel != 0 && !WindowManager.isLocked)
		{
			if (SocialController.IsSocialEncounterOn())
			{
				panel.emotePanel.SetActive(false);
				return;
			}
			// A release of either the input button or the on-screen virtual button toggles the
			// panel.
			bool vCPress = VCButtonBase.GetInstance("Emote Panel") && VCButtonBase.GetInstance("Emote Panel").PressEndedThisFrame;
			if (Input.GetButtonUp("Emote Panel") || vCPress)
			{
				hoveredDescription = null;
				// A release that ends a held-button emote shortcut is consumed instead of toggling
				// the menu.
				if (!ignoreNextRelease)
				{
					panel.emotePanel.SetActive(!panel.emotePanel.activeSelf);
					if (panel.emotePanel.activeSelf)
					{
						if (WolfWalker.singleton != null && WolfWalker.singleton.CanPlayEmote(true))
							panel.descriptionPanel.SetActive(false);
						WindowManager.UnlockCursor();
					}
					else
					{
						WindowManager.RelockCursor();
					}
				}
				else
				{
					ignoreNextRelease = false;
				}
			}
			// While the panel button is held, Emote 1 to 8 play emotes directly and mark the
			// coming release to be ignored.
			if (Input.GetButton("Emote Panel"))
			{
				if (Input.GetButtonDown("Emote 1"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.TailConfident);
					ignoreNextRelease = true;
				}
				if (Input.GetButtonDown("Emote 2"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.EarsForward);
					ignoreNextRelease = true;
				}
				if (Input.GetButtonDown("Emote 3"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.Grin);
					ignoreNextRelease = true;
				}
				if (Input.GetButtonDown("Emote 4"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.WagTail);
					ignoreNextRelease = true;
				}
				if (Input.GetButtonDown("Emote 5"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.Bow);
					ignoreNextRelease = true;
				}
				if (Input.GetButtonDown("Emote 6"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.RollOver);
					ignoreNextRelease = true;
				}
				if (Input.GetButtonDown("Emote 7"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.TailSubmissive);
					ignoreNextRelease = true;
				}
				if (Input.GetButtonDown("Emote 8"))
				{
					WolfWalker.singleton.PlayEmote(WolfAction.AvertGaze);
					ignoreNextRelease = true;
				}
			}
		}
		// Runs even in scene 0 or while the window lock is held, so the toggles always reflect
		// emote availability.
		bool wasInteractable = interactable;
		interactable = (WolfWalker.singleton != null && WolfWalker.singleton.CanPlayEmote(true));
		if (panel.growlToggle != null)
			panel.growlToggle.interactable = interactable;
		panel.tailConfidentToggle.interactable = interactable;
		panel.earsForwardToggle.interactable = interactable;
		if (panel.whineToggle != null)
			panel.whineToggle.interactable = interactable;
		panel.grinToggle.interactable = interactable;
		panel.wagTailToggle.interactable = interactable;
		panel.playBowToggle.interactable = interactable;
		panel.rollOverToggle.interactable = interactable;
		panel.tailSubmissiveToggle.interactable = interactable;
		panel.avertGazeToggle.interactable = interactable;
		// On the frame emotes become playable again, the last fired toggle is switched off and
		// then forgotten. Setting it off plays nothing, since the listener only acts on true.
		if (!wasInteractable && interactable && activeToggle != null)
			activeToggle.isOn = false;
		if (interactable && activeToggle != null)
			activeToggle = null;
		if (WolfWalker.singleton != null && WolfWalker.singleton.CanPlayEmote(true))
		{
			panel.descriptionPanel.SetActive(hoveredDescription != null);
			panel.descriptionReadout.text = hoveredDescription;
		}
		if (showTutorial)
		{
			tutorialTimer -= Time.deltaTime;
			// The tutorial fires once, with a different tutorial id for single player and for
			// networked play.
			if (tutorialTimer <= 0f)
			{
				if (!GlobalState.DoNetworking)
					StartCoroutine(FindObjectOfType<QuestAlert>().ShowTutorial(40));
				else
					StartCoroutine(FindObjectOfType<QuestAlert>().ShowTutorial(39));
				showTutorial = false;
			}
		}
	}
}

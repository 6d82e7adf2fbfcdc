/*
 * Runs the in-app purchase panel. Awake wires the buttons, subscribes to the Unibiller events,
 * starts billing and saves each price Text as a template. OnBillerReady sets the flag that CanOpen
 * checks, and Open shows the panel and refreshes it. Purchase and restore callbacks refresh the
 * panel again through UpdatePurchases, which reads purchase counts from Unibiller and puts
 * localized prices into the templates. Owning the combo counts as owning both the coats and the
 * bodies.
 */
using System;
using Unibill;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class IAPScreen : MonoBehaviour
{
	public GameObject rootPanel;
	public uGUITabSwitcher tabSwitcher;
	public Text fullGamePriceReadout;
	public Text coatsPriceReadout;
	public Text bodiesPriceReadout;
	public Text comboPriceReadout;
	public Button buyFullGameButton;
	public Button buyCoatsButton;
	public Button buyBodiesButton;
	public Button buyComboButton;
	public Button restoreButton;
	public GameObject fullGameBoughtIndicator;
	public GameObject coatsBoughtIndicator;
	public GameObject bodiesBoughtIndicator;
	public Button closeButton;

	private Splash splash;
	private bool initialized;

	private string fullGamePriceFormat;
	private string coatsPriceFormat;
	private string bodiesPriceFormat;
	private string comboPriceFormat;

	// Product IDs
	public static string fullGameID = "com.brimemex.wqcomplete";
	public static string coatsID = "com.brimemex.wqcoats";
	public static string bodiesID = "com.brimemex.wqbodies";
	public static string comboID = "com.brimemex.wqcombo";

	public void Awake()
	{
		SetupEvents();
		// Called by hand so the splash is found for the scene that is already loaded; the close
		// button needs it.
		OnLevelWasLoaded(Application.loadedLevel);

		// Hook up events
		Unibiller.onBillerReady += OnBillerReady;
		Unibiller.onTransactionsRestored += OnTransactionsRestored;
		Unibiller.onPurchaseFailed += OnFailed;
		Unibiller.onPurchaseCompleteEvent += OnPurchased;
		Unibiller.onPurchaseDeferred += OnDeferred;

		Unibiller.Initialise();

		// The templates are saved once, before UpdatePurchases ever writes prices, so later
		// refreshes still find the "[PRICE]" placeholder to replace.
		fullGamePriceFormat = fullGamePriceReadout.text;
		coatsPriceFormat = coatsPriceReadout.text;
		bodiesPriceFormat = bodiesPriceReadout.text;
		comboPriceFormat = comboPriceReadout.text;
	}

	private void OnBillerReady(UnibillState state) {
		// After a critical error the flag stays false, so CanOpen keeps returning false.
		if(state != UnibillState.CRITICAL_ERROR) {
			initialized = true;
		}
	}

	// Setups the events.
	private void SetupEvents() {
		buyFullGameButton.onClick.AddListener(() => Buy(fullGameID));
		buyCoatsButton.onClick.AddListener(() => Buy(coatsID));
		buyBodiesButton.onClick.AddListener(() => Buy(bodiesID));
		buyComboButton.onClick.AddListener(() => Buy(comboID));
		restoreButton.onClick.AddListener(Restore);
		// Hides the panel and turns the splash GUI back on, using the splash found at the last
		// level load.
		closeButton.onClick.AddListener(()=> {
			rootPanel.SetActive(false);
			splash.ToggleGUI(true);
		});
	}
	
	// Finds the splash screen of the loaded level
	public void OnLevelWasLoaded(int level)
	{
		splash = FindObjectOfType<Splash>();
	}

	public void Start() 
	{
		// The panel starts hidden; only Open or OpenExtras shows it.
		rootPanel.SetActive(false);
	}

	public bool CanOpen() {
		return initialized && GameVariantManager.UsesIAP();
	}

	public void Open()
	{
		rootPanel.SetActive(true);
		UpdatePurchases();
	}

	public void OpenExtras()
	{
		Open();
		// Open runs first so the panel is active and refreshed before tab index 1 is forced.
		tabSwitcher.Force(1);
	}

	// Updates the purchases and UI state.
	private void UpdatePurchases()
	{
		// A count above zero means owned; restored or completed purchases show up here after the
		// callbacks fire.
		var fullGamePurchased = Unibiller.GetPurchaseCount(fullGameID) > 0;
		var coatsPurchased = Unibiller.GetPurchaseCount(coatsID) > 0;
		var bodiesPurchased = Unibiller.GetPurchaseCount(bodiesID) > 0;
		var comboPurchased = Unibiller.GetPurchaseCount(comboID) > 0;

		buyFullGameButton.gameObject.SetActive(!fullGamePurchased);
		fullGameBoughtIndicator.SetActive(fullGamePurchased);
		fullGamePriceReadout.text = fullGamePriceFormat.Replace("[PRICE]", Unibiller.GetPurchasableItemById(fullGameID).localizedPriceString);
		
		// The combo covers coats. With combo owned and coats not, the button is hidden and the
		// bought indicator is shown.
		buyCoatsButton.gameObject.SetActive(!coatsPurchased && !comboPurchased);
		coatsBoughtIndicator.SetActive(coatsPurchased || comboPurchased);
		coatsPriceReadout.text = coatsPriceFormat.Replace("[PRICE]", Unibiller.GetPurchasableItemById(coatsID).localizedPriceString);
		
		buyBodiesButton.gameObject.SetActive(!bodiesPurchased && !comboPurchased);
		bodiesBoughtIndicator.SetActive(bodiesPurchased || comboPurchased);
		bodiesPriceReadout.text = bodiesPriceFormat.Replace("[PRICE]", Unibiller.GetPurchasableItemById(bodiesID).localizedPriceString);
		
		// The combo is offered only while none of coats, bodies or combo is owned, so buying
		// either single pack removes it.
		buyComboButton.gameObject.SetActive(!coatsPurchased && !bodiesPurchased && !comboPurchased);
		comboPriceReadout.text = comboPriceFormat.Replace("[PRICE]", Unibiller.GetPurchasableItemById(comboID).localizedPriceString);
	}
	
	// Starts a purchase.
	private void Buy(string id) {
		// The result arrives later through OnPurchased, OnFailed or OnDeferred, not as a return
		// value.
		Unibiller.initiatePurchase(id, string.Empty);
	}
	
	// Restores all transactions.
	private void Restore() {
		Unibiller.restoreTransactions();
	}
	
	// Is called after restoring is complete
	private void OnTransactionsRestored(bool successful) {
		if(successful) {
			Debug.Log("IAP: OnTransactionsRestored");
		} else {
			Debug.LogError("Failed to restore transactions!");
		}
		
		// The panel is refreshed even after a failed restore, so it shows whatever Unibiller
		// reports as owned.
		UpdatePurchases();
	}
	
	// Handle purchase failure
	private void OnFailed(PurchaseFailedEvent e) {
		Debug.LogError("Purchase of " + e.PurchasedItem.Id + " failed, reason: " + e.Reason);
	}
	
	// Handle a completed purchase.
	private void OnPurchased(PurchaseEvent e) {
		Debug.Log("IAP: Purchase successful: " + e.PurchasedItem.Id);
		UpdatePurchases();
	}
	
	// Handle a deffered purchase.
	private void OnDeferred(PurchasableItem item) {
		Debug.Log ("IAP: Purchase deferred: " + item.Id);
	}
}

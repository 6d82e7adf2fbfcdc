// Stand-in for Unibill's Unibiller: a store that answers unpaid. It is ready at once, counts no purchases, fails
// every purchase and restores nothing; only a test's own call records a purchase.
using System;
using System.Collections.Generic;
using Unibill;

public static class Unibiller
{
	static readonly Dictionary<string, int> purchases = new Dictionary<string, int>();
	static readonly Dictionary<string, PurchasableItem> items = new Dictionary<string, PurchasableItem>();

	public static event Action<UnibillState> onBillerReady;
	public static event Action<PurchaseEvent> onPurchaseCompleteEvent;
	public static event Action<PurchaseFailedEvent> onPurchaseFailed;
	public static event Action<PurchasableItem> onPurchaseDeferred;
	public static event Action<bool> onTransactionsRestored;

	internal static void Reset()
	{
		purchases.Clear();
		items.Clear();
		onBillerReady = null;
		onPurchaseCompleteEvent = null;
		onPurchaseFailed = null;
		onPurchaseDeferred = null;
		onTransactionsRestored = null;
	}

	public static void Initialise()
	{
		if (onBillerReady != null)
		{
			onBillerReady(UnibillState.SUCCESS);
		}
	}

	public static int GetPurchaseCount(string id)
	{
		int count;
		purchases.TryGetValue(id, out count);
		return count;
	}

	// The store lists whatever product the game asks for, with no price.
	public static PurchasableItem GetPurchasableItemById(string id)
	{
		PurchasableItem item;
		if (!items.TryGetValue(id, out item))
		{
			item = new PurchasableItem(id);
			items[id] = item;
		}
		return item;
	}

	public static void initiatePurchase(string id, string developerPayload)
	{
		if (onPurchaseFailed != null)
		{
			onPurchaseFailed(new PurchaseFailedEvent(GetPurchasableItemById(id), PurchaseFailureReason.BILLING_UNAVAILABLE));
		}
	}

	public static void restoreTransactions()
	{
		if (onTransactionsRestored != null)
		{
			onTransactionsRestored(true);
		}
	}

	// Records a purchase of the product; only tests call this.
	public static void RecordPurchaseForTest(string id)
	{
		purchases[id] = GetPurchaseCount(id) + 1;
	}
}

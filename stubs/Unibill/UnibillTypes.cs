// Stand-in for the Unibill types that the game's store screen reads: the biller's state, products and purchase events.
namespace Unibill
{
	public enum PurchaseFailureReason
	{
		BILLING_UNAVAILABLE,
	}
}

public enum UnibillState
{
	SUCCESS,
	CRITICAL_ERROR,
}

public class PurchasableItem
{
	internal PurchasableItem(string id)
	{
		Id = id;
		localizedPriceString = "-";
	}

	public string Id { get; private set; }

	public string localizedPriceString { get; private set; }
}

public class PurchaseEvent
{
	public PurchasableItem PurchasedItem { get; private set; }
}

public class PurchaseFailedEvent
{
	internal PurchaseFailedEvent(PurchasableItem item, Unibill.PurchaseFailureReason reason)
	{
		PurchasedItem = item;
		Reason = reason;
	}

	public PurchasableItem PurchasedItem { get; private set; }

	public Unibill.PurchaseFailureReason Reason { get; private set; }
}

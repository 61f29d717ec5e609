// Stand-in for the billing plugin's GooglePurchase: a purchase the store reports (product and state).
public class GooglePurchase
{
	public enum GooglePurchaseState
	{
		Purchased
	}

	public string productId { get; private set; }
	public GooglePurchaseState purchaseState { get; private set; }

	public GooglePurchase(string productId, GooglePurchaseState purchaseState)
	{
		this.productId = productId;
		this.purchaseState = purchaseState;
	}
}

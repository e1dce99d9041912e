// Stand-in for the Prime31 Google billing plug-in: a purchase as the store reports it.
namespace Prime31
{
	public class GooglePurchase
	{
		public enum GooglePurchaseState
		{
			Purchased
		}

		public string packageName;
		public string productId;
		public GooglePurchaseState purchaseState;
	}
}

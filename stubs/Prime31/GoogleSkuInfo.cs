// Stand-in for the Prime31 Google billing plug-in: a product as the store lists it.
namespace Prime31
{
	public class GoogleSkuInfo
	{
		internal string productId;
		internal string title;
		internal string description;
		internal string price;
		internal string priceCurrencyCode;
	}
}

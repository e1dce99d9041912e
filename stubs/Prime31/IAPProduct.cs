// Stand-in for the Prime31 cross-store billing plug-in: a product with its store texts and price.
namespace Prime31
{
	public class IAPProduct
	{
		public string productId;
		public string title;
		public string description;
		public string price;
		public string currencyCode;

		public IAPProduct(GoogleSkuInfo _info)
		{
			productId = _info.productId;
			title = _info.title;
			description = _info.description;
			price = _info.price;
			currencyCode = _info.priceCurrencyCode;
		}
	}
}

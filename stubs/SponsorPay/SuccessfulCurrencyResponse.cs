// Stand-in for the SponsorPay (Fyber) rewarded video SDK: the coins earned since the last request.
namespace SponsorPay
{
	public class SuccessfulCurrencyResponse
	{
		public double DeltaOfCoins;
	}
}

// Stand-in for the SponsorPay (Fyber) rewarded video SDK: the error of a failed request.
namespace SponsorPay
{
	public class RequestError
	{
		public string Message;
	}
}

// Stand-in for the Adjust attribution SDK: an event to track, named by its token.
namespace com.adjust.sdk
{
	public class AdjustEvent
	{
		internal readonly string eventToken;
		internal double revenue;
		internal string currency;

		public AdjustEvent(string _eventToken)
		{
			eventToken = _eventToken;
		}

		public void setRevenue(double _amount, string _currency)
		{
			revenue = _amount;
			currency = _currency;
		}
	}
}

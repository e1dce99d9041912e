// Stand-in for the Adjust attribution SDK: the attribution data passed to the changed-delegate.
namespace com.adjust.sdk
{
	public class AdjustAttribution
	{
	}
}

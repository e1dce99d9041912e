// Stand-in for the Prime31 plug-ins: the error that their failure events carry.
namespace Prime31
{
	public class P31Error
	{
		public string message;

		public override string ToString()
		{
			return message;
		}
	}
}

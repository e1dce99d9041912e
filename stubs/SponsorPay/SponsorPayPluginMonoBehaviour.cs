// Stand-in for the SponsorPay (Fyber) rewarded video SDK: gives the one plug-in instance.
using UnityEngine;

namespace SponsorPay
{
	public class SponsorPayPluginMonoBehaviour : MonoBehaviour
	{
		private static SponsorPayPlugin pluginInstance;

		public static SponsorPayPlugin PluginInstance
		{
			get
			{
				if (pluginInstance == null)
					pluginInstance = new SponsorPayPlugin();
				return pluginInstance;
			}
		}
	}
}

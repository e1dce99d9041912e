// Stand-in for the SponsorPay (Fyber) rewarded video SDK: the plug-in's kept object, which gives the one
// plug-in instance and steps its video each frame. A fresh start of the program gives a fresh plug-in.
using UnityEngine;

namespace SponsorPay
{
	public class SponsorPayPluginMonoBehaviour : MonoBehaviour
	{
		private static SponsorPayPluginMonoBehaviour behaviour;
		private SponsorPayPlugin plugin;

		public static SponsorPayPlugin PluginInstance
		{
			get
			{
				if (behaviour == null) {
					behaviour = new GameObject("SponsorPayPluginMonoBehaviour").AddComponent<SponsorPayPluginMonoBehaviour>();
					DontDestroyOnLoad(behaviour.gameObject);
					behaviour.plugin = new SponsorPayPlugin();
				}
				return behaviour.plugin;
			}
		}

		void Update()
		{
			plugin.Step(Time.unscaledDeltaTime);
		}
	}
}

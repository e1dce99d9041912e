// Stand-in for the Fiksu marketing SDK: the call is only logged.
using UnityEngine;

public static class FiksuBinding
{
	public static void FiksuRegistrationEvent(string _username)
	{
		Debug.Log("[Fiksu] FiksuRegistrationEvent " + _username);
	}
}

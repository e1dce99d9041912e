/*
 * Concrete notification manager adding two bonus time settings, both defaulting to 1.
 */
using UnityEngine;

public class RunbotNotificationManager : NotificationManager
{

	public float XpBonusTime = 1.0f;
	public float BatteriesBonusTime = 1;
}

/*
 * Abstract base holding inspector-editable definitions of local notifications and a flag for
 * scheduling a random one. Each LocalNotificationWraper entry is serializable, and its field
 * defaults apply to newly added entries.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class NotificationManager : MonoBehaviour  
{

	private Dictionary<string,LocalNotificationWraper> notificationsDictionary = new Dictionary<string, LocalNotificationWraper>();
	
 


	public enum BONUS_TYPES
	{
		XP,Batteries
	};

	[System.Serializable]
	public class LocalNotificationWraper
	{
		public string notificationNameID;
		
		public string alertAction ;
		
		public string alertBody;
		
		public bool hasAction = true;
	
		public int applicationIconBadgeNumber = 1;
		
		public bool repeatEachDay;
		
		public int fireDateInDays = 1;
		
		public int repeatEachNDays = 3;
		
		public int numberOfRepetitions = 10;
		
		public string soundName = "Notification.caf";
		
	}
	
	
	public LocalNotificationWraper [] localNotificationsDefinition;
	
	public bool scheduleRandomNotification = true;
}

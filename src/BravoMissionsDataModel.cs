/*
 * Holds saved mission progress per id (value, locked level, times assigned) plus the ids occupying
 * mission slots.
 */
using UnityEngine;
using System.Collections.Generic;

public class BravoMissionsDataModel
{
	public class MissionData 
	{
		public float	currentValue;
		public int		lockedLevel = -1;
		public int		timesAssigned = 0;
	}

	public Dictionary<string, MissionData> missions = new Dictionary<string, MissionData>();
	public string[] assignedMissions;
}

/*
 * On Start, shows this bonus badge with its XP and battery labels according to the active time
 * bonuses reported by the save data, and hides the whole badge when no bonus is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheckActiveBonus : MonoBehaviour {
	
	public GameObject bonusBatteriesText;
	public GameObject bonusXPText;
	
	// Use this for initialization
	void Start () {
		CheckState();
	}
	
	private void CheckState() {
			
			// Both labels start hidden, so only the bonus types found in the list turn theirs on.
			bonusBatteriesText.SetActive(false);
			bonusXPText.SetActive(false);
			
			List<RunbotSaveGame.TIME_BONUS_TYPES> activeBonusList = Blackboard.Instance.saveData.CheckIfThereIsAnyActiveBonus();
			if
				(activeBonusList.Count == 0) {
				
					
					gameObject.SetActive(false);
			}
			else 
				{
				
					// If the list holds only types other than XP and Batteries, the badge stays in
					// its current active state with both labels hidden.
					foreach (RunbotSaveGame.TIME_BONUS_TYPES bonusType in activeBonusList) 
					{
						if (bonusType == RunbotSaveGame.TIME_BONUS_TYPES.XP)
						{
							
						
							gameObject.SetActive(true);
							bonusXPText.SetActive(true);
						}
					
					
						else if(bonusType == RunbotSaveGame.TIME_BONUS_TYPES.Batteries)
						
						{
							
							gameObject.SetActive(true);
							bonusBatteriesText.SetActive(true);
						}
					}
				}
		}
	}

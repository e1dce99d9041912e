/*
 * Passes a mission's reward quantity to the bank for the configured coin type, and adds 3 to the
 * saved XP multiplier on each reward.
 */
using UnityEngine;

public class RunbotMoneyReward : BravoAbstractReward {
	
	private const float MULTIPLIER_XP_INCREASE = 3f;	
	
	public RunbotSaveGame.COIN_TYPES coinType;
	
	public override void GiveReward(BravoMission _achievement)
	{
		Blackboard.Instance.saveData.SetBankData(coinType, _achievement.GetReward().quantity);
		Blackboard.Instance.saveData.currentMuliplierXP += MULTIPLIER_XP_INCREASE;//increase de accumulated multiplier
	}
}

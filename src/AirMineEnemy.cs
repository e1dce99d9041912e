/*
 * Enemy component for air mines whose difficulty-change and screen-removal hooks do nothing.
 */
using UnityEngine;

public class AirMineEnemy : EnemyAbstract
{
	public override void OnDifficultyChange (MinMax _difficulty)
	{
	
	}

	public override void RemoveFronScreen (float _timeToRemove)
	{
	
	}
}

/*
 * Maps each obstacle kind to the player actions that clear it and answers whether a given action
 * clears a given obstacle. The lookup is a static table keyed by obstacle. Obstacles missing from
 * the table, such as FreeFall or Land, never match any action. Dodge also checks the player's
 * current running path, so a sideways action toward the side the player already occupies fails
 * even though the table lists it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ActionTypes : MonoBehaviour {
	
	public enum ACTIONS {
		Up,
		Down,
		Right,
		Left,
		Tap,
		IgnoreAll,
		UpRightJump,
		UpRightSide,
		UpLeftJump,
		UpLeftSide,
		DownLeftSlide,
		DownLeftSide,
		DownRightSlide,
		DownRightSide,
		None
	}

	public enum OBSTACLES {
		JumpMedium,
		JumpHigh,
		JumpWithHands,
		SlideUnder,
		Dodge,
		ChangeDirectionRight,
		ChangeDirectionLeft,
		ChangeDirectionBoth,
		JumpDownLow,
		JumpDownHigh,
		JumpChangeZone,
		FreeFall,
		FlyDown,
		FlyStraight,
		Land,
		EnemySpawn
	}

	/// <summary>
	/// Only nine of the sixteen obstacle kinds have an entry. Dodge and ChangeDirectionBoth share
	/// the same ten actions, but only Dodge gets the path check.
	/// </summary>
	private static Dictionary<OBSTACLES, List<ACTIONS>> obstacleActions = new Dictionary<OBSTACLES, List<ACTIONS>>
	{ 
		{ OBSTACLES.JumpMedium,		 	new List<ACTIONS> { ACTIONS.Up, ACTIONS.UpRightJump, ACTIONS.UpRightSide, ACTIONS.UpLeftJump, ACTIONS.UpLeftSide } 	}, 
		{ OBSTACLES.JumpHigh, 			new List<ACTIONS> { ACTIONS.Up, ACTIONS.UpRightJump, ACTIONS.UpRightSide, ACTIONS.UpLeftJump, ACTIONS.UpLeftSide } 	}, 
		{ OBSTACLES.JumpWithHands, 		new List<ACTIONS> { ACTIONS.Up, ACTIONS.UpRightJump, ACTIONS.UpRightSide, ACTIONS.UpLeftJump, ACTIONS.UpLeftSide } 	}, 
		{ OBSTACLES.JumpChangeZone, 	new List<ACTIONS> { ACTIONS.Up, ACTIONS.UpRightJump, ACTIONS.UpRightSide, ACTIONS.UpLeftJump, ACTIONS.UpLeftSide } 	}, 
		{ OBSTACLES.SlideUnder, 		new List<ACTIONS> { ACTIONS.Down, ACTIONS.DownLeftSlide, ACTIONS.DownLeftSide, ACTIONS.DownRightSlide, ACTIONS.DownRightSide } 	}, 
		{ OBSTACLES.ChangeDirectionLeft,new List<ACTIONS> { ACTIONS.Left, ACTIONS.DownLeftSlide, ACTIONS.DownLeftSide, ACTIONS.UpLeftJump, ACTIONS.UpLeftSide } 	}, 
		{ OBSTACLES.ChangeDirectionRight,new List<ACTIONS> { ACTIONS.Right, ACTIONS.DownRightSide, ACTIONS.DownRightSlide, ACTIONS.UpRightJump, ACTIONS.UpRightSide } }, 
		{ OBSTACLES.ChangeDirectionBoth,new List<ACTIONS> { ACTIONS.Left,ACTIONS.Right, ACTIONS.DownRightSlide, ACTIONS.DownRightSide,ACTIONS.DownLeftSide, ACTIONS.DownLeftSlide,ACTIONS.UpRightJump, ACTIONS.UpRightSide,ACTIONS.UpLeftJump, ACTIONS.UpLeftSide } }, 
		{ OBSTACLES.Dodge,				new List<ACTIONS> { ACTIONS.Left,ACTIONS.Right, ACTIONS.DownRightSlide, ACTIONS.DownRightSide,ACTIONS.DownLeftSide, ACTIONS.DownLeftSlide,ACTIONS.UpRightJump, ACTIONS.UpRightSide,ACTIONS.UpLeftJump, ACTIONS.UpLeftSide } }
	};
	
	/// <summary>
	/// Returns true only when _action is listed for _obstacle. For example, JumpHigh with
	/// UpLeftSide returns true, JumpHigh with Down returns false, and Land with any action returns
	/// false because Land has no entry.
	/// </summary>
	public static bool CompareActionVsObstacle(ACTIONS _action, OBSTACLES _obstacle) {
		
		if (obstacleActions.ContainsKey(_obstacle)) {

			if (_obstacle == OBSTACLES.Dodge) {
				// The player is looked up by tag on every Dodge query, which needs an object
				// tagged Player with a RunBotController.
				RunBotController _runbotController = GameObject.FindWithTag("Player").GetComponent<RunBotController>();

				// On the Right path a rightward action cannot dodge, so Dodge with Right returns
				// false there. The Left path likewise rejects leftward actions. Any other path
				// falls through to the table.
				if (_runbotController.GetCurrentPath() == GameMode.RUNNING_PATHS.Right && IsRight(_action)) {
					return false;
				} else if(_runbotController.GetCurrentPath() == GameMode.RUNNING_PATHS.Left && IsLeft(_action))	{
					return false;
				}
			}

			if (obstacleActions[_obstacle].Contains(_action)) {
				return true;
			} else {
				return false;
			}
		}
		return false;
	}

	/// <summary>
	/// True for the five actions with a rightward part. Tap, IgnoreAll and None count as neither
	/// right nor left.
	/// </summary>
	private static bool IsRight(ACTIONS _action) {
		if(_action == ACTIONS.DownRightSide || _action == ACTIONS.DownRightSlide || _action == ACTIONS.Right || _action == ACTIONS.UpRightJump || _action == ACTIONS.UpRightSide) {
			return true;
		}
		return false;
	}

	private static bool IsLeft(ACTIONS _action) {
		if(_action == ACTIONS.DownLeftSide || _action == ACTIONS.DownLeftSlide || _action == ACTIONS.Left || _action == ACTIONS.UpLeftJump || _action == ACTIONS.UpLeftSide) {
			return true;
		}
		return false;
	}
}

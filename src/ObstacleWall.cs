/*
 * Raises the wall by animation. A value of 0 plays Medium and needs a hand jump; 1 plays Medium
 * then High at faster speeds and needs a dodge.
 */
using UnityEngine;

public class ObstacleWall : MonoBehaviour
{
	public Obstacle mediumWall;
	
	public void Toggle(int _top)
	{
		if (_top == 0)
		{
			animation.Play("Medium");
			
			mediumWall.obstacleType = ActionTypes.OBSTACLES.JumpWithHands;
        }else if (_top == 1)
		{
			animation["Medium"].speed = 3;
			animation["High"].speed = 5;

			animation.Play("Medium");
			animation.PlayQueued("High");

			mediumWall.obstacleType = ActionTypes.OBSTACLES.Dodge;
		}
	}
}

/*
 * Switches the top and bottom beams on or off and sets the parent obstacle's type to match. A lit
 * bottom beam means Dodge; otherwise the type is SlideUnder.
 */
using UnityEngine;

public class ObstacleRay : MonoBehaviour
{
	public GameObject topRay;
	public GameObject bottomRay;
	
	private Obstacle obstacle;
	
	private void Awake()
	{
		obstacle =  transform.parent.GetComponent<Obstacle>();	
	}

	/// <summary>
	/// Each argument turns its beam on when it is 1; any other value turns the beam off.
	/// </summary>
	public void Toggle(int _topRay, int _bottomRay)
	{
		if (_topRay == 1)
		{
			topRay.SetActive(true);
		}
		else
		{
			topRay.SetActive(false);
		}
	
		if (_bottomRay == 1)
		{
			bottomRay.SetActive(true);
			obstacle.obstacleType = ActionTypes.OBSTACLES.Dodge;
		}else{
			bottomRay.SetActive(false);
			
			if(obstacle == null)
			{
				obstacle = transform.parent.GetComponent<Obstacle>();
			}
			
			obstacle.obstacleType = ActionTypes.OBSTACLES.SlideUnder;
		}
	}
}

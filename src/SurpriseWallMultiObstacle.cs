/*
 * Surprise obstacle that raises one, two or three walls in a random pattern. RandomInitialization
 * works out the wall count from which fields are set, then passes values from a fixed table to
 * ObstacleWall.Toggle, where 0 means medium and 1 means high. Reset rewinds both animations on
 * each wall, reactivates the walls and puts the trigger at triggerDistance, which defaults to -14.
 */
using UnityEngine;

public class SurpriseWallMultiObstacle : SurpriseObstacle
{
	public ObstacleWall obstacleWall1;
	public ObstacleWall obstacleWall2;
	public ObstacleWall obstacleWall3;
	public SurpriseTrigger surpriseTrigger;
	public float triggerDistance = -14;
	
	//Combinations for two walls
	private int[][] twoWallsCombinations = {new int[] {0, 0}, new int[] {1, 0}, new int[] {0, 1}};
	
	//Combinations for three walls
	private int[][] threeWallsCombinations = {new int[] {0, 0, 0}, new int[] {1, 0, 0}, new int[] {0, 0, 1}, new int[] {0, 1, 0}, new int[] {1, 0, 1}};
	
	/// <summary>
	/// Only the field patterns 1, 1–2 and 1–2–3 are recognised; any other assignment sets no walls.
	/// For three walls, index 4 gives {1,0,1}: the outer walls high and the middle one medium. With
	/// two or three walls the tables never raise every wall high.
	/// </summary>
	public override void RandomInitialization()
	{	
		//Check for only one wall
		if (obstacleWall1 != null && obstacleWall2 == null && obstacleWall3 == null)
		{
			// Float Random.Range includes both ends, and the two branches split at 0.5, so each
			// height is equally likely.
			float randomWall = Random.Range(0f, 1f);
			
			if (randomWall <= 0.5f)
			{
				obstacleWall1.Toggle(0);
			}
			else if (randomWall > 0.5f)
			{
				obstacleWall1.Toggle(1);
			}
		}
		//Check for two walls
		else if (obstacleWall1 != null && obstacleWall2 != null && obstacleWall3 == null)
		{
			int randomCombination = Random.Range(0, twoWallsCombinations.Length);
			
			int[] combination = twoWallsCombinations[randomCombination];
			
			obstacleWall1.Toggle(combination[0]);
			obstacleWall2.Toggle(combination[1]);
		}
		//Check for three walls
		else if (obstacleWall1 != null && obstacleWall2 != null && obstacleWall3 != null)
		{
			int randomCombination = Random.Range(0, threeWallsCombinations.Length);
			
			int[] combination = threeWallsCombinations[randomCombination];
			
			obstacleWall1.Toggle(combination[0]);
			obstacleWall2.Toggle(combination[1]);
			obstacleWall3.Toggle(combination[2]);
		}
	}
	
	public override void Reset()
	{
		ResetAnimation(obstacleWall1);
		ResetAnimation(obstacleWall2);
		ResetAnimation(obstacleWall3);
		
		if(obstacleWall1 != null){
			obstacleWall1.gameObject.SetActive(true);
		}
		if(obstacleWall2 != null){
			obstacleWall2.gameObject.SetActive(true);
		}
		if(obstacleWall3 != null){
			obstacleWall3.gameObject.SetActive(true);
		}

		surpriseTrigger.transform.localPosition = Vector3.forward * triggerDistance;
	}

	/// <summary>
	/// Sampling both clips at time 0 puts the wall back in their first-frame pose.
	/// </summary>
	private void ResetAnimation(ObstacleWall _obstacleWall){
		if(_obstacleWall != null)
		{
			_obstacleWall.gameObject.SampleAnimation(_obstacleWall.animation.GetClip("Medium"), 0);
			_obstacleWall.gameObject.SampleAnimation(_obstacleWall.animation.GetClip("High"), 0);
		}
	}

	void Update()
	{
		// Editor-only shortcut: pressing Space rewinds the first wall's animation.
		if(Application.isEditor && Input.GetKeyDown(KeyCode.Space))
		{
			ResetAnimation(obstacleWall1);
		}
	}
}

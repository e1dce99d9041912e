/*
 * Fills this slot with one obstacle picked at random, taken from the module manager's pool, and
 * parents it at the local origin. Initialize does nothing while the slot already has a child, so
 * an attached obstacle is not replaced.
 */
using UnityEngine;

public class ObstacleContainer : AbstractTrackElement
{
	public GameObject[] obstaclesContained;
	
	private AbstractTrackElement instancedObstacle;
	
	public override void Initialize()
	{
		GameObject chosenObstacle = obstaclesContained[Random.Range(0, obstaclesContained.Length)];
		
		if(transform.GetChildCount() > 0){
			return;
		}
		if(instancedObstacle != null){
			instancedObstacle.gameObject.SetActive(false);
		}
		
		//Spawn obstacle
		instancedObstacle = ModulesManager.Instance.GetObstacleFromPool(chosenObstacle.GetComponent<AbstractTrackElement>());

		instancedObstacle.transform.parent = transform;
		instancedObstacle.transform.localPosition = Vector3.zero;
		instancedObstacle.transform.localRotation = Quaternion.identity;
	}
}

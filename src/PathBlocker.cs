/*
 * When the player enters the trigger, tells its RunBotController either to unblock all paths or to
 * apply a path mask together with the unblockPath flag.
 */
using UnityEngine;

public class PathBlocker : MonoBehaviour
{
	public GameMode.RUNNING_PATHS pathPosition;
	public bool singlePath;
	public bool unblockPath;
	public bool unblockAll;
	
	void OnTriggerEnter(Collider _collider)
	{
		if(_collider.CompareTag("Player"))
		{
			if(unblockAll)
			{
				_collider.GetComponent<RunBotController>().UnblockAllPaths();
			}
			else
			{
				// Single-path blockers keep Vector3.one. Otherwise a Left position gives (0,0,1)
				// and any other position gives (1,0,0).
				Vector3 pathBlockMask = Vector3.one;
				
				if(!singlePath)
				{
					if(pathPosition == GameMode.RUNNING_PATHS.Left)
					{
						pathBlockMask = new Vector3(0,0,1); 
					}
					else
					{
						pathBlockMask = new Vector3(1,0,0); 
					}
				}
				
				_collider.GetComponent<RunBotController>().BlockPath(pathBlockMask, unblockPath);
			}
		}
	}
}

/*
 * Each frame places this object at the player's position plus a horizontal offset between the
 * current module and the matching entry in modules. Nothing moves while GameDirector has no
 * current module.
 */
using UnityEngine;

public class ProbesHelper : MonoBehaviour 
{

	private Transform myTransform;
	private Transform playerTransform;

	public Transform[] modules;

	void Start ()
	{
		playerTransform = GameObject.FindGameObjectWithTag("Player").transform;
		myTransform = transform;
	}

	void Update () 
	{
		Vector3 offset = Vector3.zero;
		Module currModule = GameDirector.Instance.currentModule;
		if(currModule != null)
		{
			// Every entry must carry a Module component. The first entry whose moduleId matches
			// sets the offset, and with no match the offset stays zero.
			foreach(Transform m in modules)
			{
				if(m.GetComponent<Module>().moduleId == currModule.moduleId)
				{
					offset = currModule.gameObject.transform.position;
					offset = m.position - offset;
					// Zeroes Y so only the XZ gap counts: an entry at (10,3,5) and a module at
					// (4,0,1) give (6,0,4).
					offset.Scale(new Vector3(1,0,1));
					break;
				}
			}

			switch(GameMode.Instance.GetGameDirection())
			{
			case GameMode.GAME_DIRECTION.Right :
				myTransform.position = playerTransform.position + offset;
				break;
			case GameMode.GAME_DIRECTION.Left :
				myTransform.position = -playerTransform.position + offset;
				break;
			case GameMode.GAME_DIRECTION.Forward :
				myTransform.position = new Vector3(-playerTransform.position.z, playerTransform.position.y, -playerTransform.position.x) + offset;
				break;
			case GameMode.GAME_DIRECTION.Back :					
				myTransform.position = new Vector3(playerTransform.position.z, playerTransform.position.y, playerTransform.position.x) + offset;
				break;
			}

			myTransform.position = playerTransform.position + offset;
			
		}
	}
}

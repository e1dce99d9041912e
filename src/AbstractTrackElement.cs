/*
 * Base class for poolable track elements: Start runs Initialize only in the editor, being active
 * counts as in use, and Disable destroys the object in edit mode but deactivates it during play.
 */
using UnityEngine;

public abstract class AbstractTrackElement : MonoBehaviour {

	protected virtual void Start () {
		if(Application.isEditor)
		{
			Initialize();
		}
	}
	
	public bool IsInUse()
	{
		return gameObject.activeSelf;
	}
	public void Disable()
	{
		if(!Application.isPlaying){
			if(gameObject != null){
				DestroyImmediate (gameObject, false );
			}
		}else{
			ModulesManager.Instance.DisableObstacle(this);
			gameObject.SetActive(false);
		}
	}
	
	public abstract void Initialize();
}

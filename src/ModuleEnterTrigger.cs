/*
 * Trigger volume placed as a child of a Module. The first collider tagged Player that enters asks
 * GameDirector to load the module after the parent, and later entries are ignored until Reset
 * clears the used flag. ForceTriggerEnter loads it without that check, and OnDrawGizmos shows the
 * box collider as a translucent green cube.
 */
using UnityEngine;

public class ModuleEnterTrigger : MonoBehaviour {

	private Module currentModule;
	private bool used = false;
	// Use this for initialization
	void Awake () {
		currentModule = transform.parent.GetComponent<Module>();
		if(currentModule == null){
			Debug.LogError("The module: " + transform.parent.name + " must habe the script Module attached");
		}
	}


	void OnTriggerEnter(Collider _collider)
	{
		if(_collider.gameObject.CompareTag("Player") && !used)
		{
			used = true;
			GameDirector.Instance.LoadNextModule(currentModule);
		}
		
	}

	public void ForceTriggerEnter(){
		used = true;
		GameDirector.Instance.LoadNextModule(currentModule);
	}

	public void SetAsUsed()
	{
		used = true;
	}
	
	void OnDrawGizmos() 
	{
		BoxCollider col = gameObject.GetComponent<BoxCollider>();
	    Gizmos.color = new Color(0, 1, 0, 0.3f);
	    Gizmos.matrix = transform.localToWorldMatrix;
	    Gizmos.DrawCube(col.center, col.size);
	}
	
	public void Reset()
	{
		used = false;
	}
}

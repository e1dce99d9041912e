using UnityEngine;

/// <summary>
/// Change zone trigger.
/// 
/// It's a trigger that indicates that from the next module, the zone will be changed. It will trigger 
/// to the module where is also attached to use the ChangeZone method, and it will change somewhere
/// white a position and direction without coming back to that Module.
/// 
/// This useful for create 1080p to WhiteRoom and back to 1080p
/// </summary>
public class ChangeZoneTrigger : MonoBehaviour 
{
	public ModulesManager.ZONE newZone;
	public Transform _nextModulePosition;
	public Vector3 gameDirection;

	private Module module;

	/// <summary>
	/// Looks up the owning Module on the parent, because ChangeZone needs the module this trigger
	/// sits in.
	/// </summary>
	void Awake()
	{
		module = transform.parent.GetComponent<Module>();
		// A missing Module is only logged; the trigger will still call ChangeZone, passing a null
		// module.
		if(module == null)
		{
			Debug.LogError("Change zone trigger must have a parent with Module script attached");
		}
	}

	/// <summary>
	/// Raises the trigger enter event.
	/// </summary>
	/// <param name="_collider">_collider.</param>
	void OnTriggerEnter( Collider _collider )
	{
		if(_collider.gameObject.CompareTag("Player"))
		{
			// Asks for the zone change with the position and direction of the next module, so the
			// track continues from there rather than coming back through this module.
			ModulesManager.Instance.ChangeZone( newZone, module, _nextModulePosition.position, gameDirection );
		}
	}
}

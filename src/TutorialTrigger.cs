using UnityEngine;

/// <summary>
/// This trigger is used to enable certain Tutorial in the game. Actually it sends a message to the 
/// TutorialManager that enables the bonus tutorial.
/// </summary>
public class TutorialTrigger : MonoBehaviour
{
	public string methodName;
	public float delay;

	/// <summary>
	/// Fires once per instance; later entries are ignored.
	/// </summary>
	private bool used;

	void OnTriggerEnter( Collider _collier )
	{
		if( _collier.CompareTag( "Player" ) && used == false)
		{
			used = true;
			// Calls the TutorialManager method named in methodName after delay seconds.
			TutorialManager.Instance.Invoke(methodName, delay);
		}
	}
}

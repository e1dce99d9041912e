using UnityEngine;

/// <summary>
/// Abstract item. This class is responsable for initializing the items 
/// </summary>
/// <seealso> PowerUp | PowerItem </seealso>
public abstract class AbstractItem : MonoBehaviour{

	protected string currentModule;


	/// <summary>
	/// Initialize this instance.
	/// </summary>
	public abstract void Initialize(string _currentModule);
	/// <summary>
	/// Disable the specified _moule.
	/// </summary>
	/// <param name='_moule'>
	/// _moule.
	/// </param>
	public virtual void Disable (string _moule) {
		// In play mode only the module that placed the item may hide it; in the editor the item is
		// destroyed at once.
		if (Application.isPlaying) {
			if (_moule == currentModule) {
				this.gameObject.SetActive (false);
			}
		}else {
			DestroyImmediate(this.gameObject);
		}
	}

}

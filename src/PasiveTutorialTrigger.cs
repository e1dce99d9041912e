/*
 * When the player enters, picks a passive tutorial from the signs of pasiveTutorialType's
 * components. Any exit hides every passive arrow.
 */
using UnityEngine;

public class PasiveTutorialTrigger : AbstractTrackElement
{
	// [0,0,1] = right , [0,1,0] = up, [1,0,0] = left, [1,0,1] = both.
	public Vector3 pasiveTutorialType;

	void OnTriggerEnter(Collider _collider)
	{
		if(_collider.CompareTag("Player"))
		{
			// y is checked first, so [1,1,1] still gives Up; x and z only count when y is 0, and
			// any other mix is logged as unknown.
			if(pasiveTutorialType.y > 0)
			{
				TutorialManager.Instance.Invoke("PassiveTutorialUp", 0);
			}
			else if(pasiveTutorialType.y < 0)
			{
				TutorialManager.Instance.Invoke("PassiveTutorialDown", 0);
			}
			else if(pasiveTutorialType.x > 0 && pasiveTutorialType.z > 0)
			{
				TutorialManager.Instance.Invoke("PassiveTutorialBoth", 0);
			}
			else if(pasiveTutorialType.x == 0 && pasiveTutorialType.z > 0)
			{
				TutorialManager.Instance.Invoke("PassiveTutorialRight", 0);
			}
			else if(pasiveTutorialType.x > 0 && pasiveTutorialType.z == 0)
			{
				TutorialManager.Instance.Invoke("PassiveTutorialLeft", 0);
			}
			else
			{
				Debug.LogError("UKNOW PASIVE TUTORIAL TYPE");
			}
		}
	}

	void OnTriggerExit()
	{
		GameHud.Instance.DisableAllPasiveArrows();
	}

	public override void Initialize ()
	{
		
	}
}

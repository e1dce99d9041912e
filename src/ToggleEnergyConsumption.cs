/*
 * When the player enters, sets its energyLoss flag to this trigger's setting; leaving changes
 * nothing.
 */
using UnityEngine;

/// <summary>
/// Toggle energy consumption.
/// </summary>
public class ToggleEnergyConsumption : MonoBehaviour
{
	public bool enableEnergyConsumtion;

	void OnTriggerEnter(Collider _collider)
	{
		if(_collider.CompareTag("Player"))
		{
			_collider.GetComponent<RunbotPlayer>().energyLoss = enableEnergyConsumtion;
		}
	}
}

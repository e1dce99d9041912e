using UnityEngine;

/// <summary>
/// Shows a count of upgrades in one shop category that the player can currently buy, and hides
/// itself when there are none.
/// </summary>
public class UpgradesAvailableBadge : MonoBehaviour {
	
	public RunbotSaveGame.SHOP_CATEGORIES category;
	TextMesh quantityIndicator;

	void Awake ()
	{
		quantityIndicator = GetComponentInChildren<TextMesh>();
		// Hidden until the first real count so the badge never flashes a stale number.
		UpdateBadge(0,0);
	}
	
	void OnEnable()
	{
		// Recounts on every enable because the banks may have changed while the badge was
		// inactive.
		UpdateBadge(0,0);
		
		//subscribe to the events for battery and bravo coins change
		Blackboard.Instance.saveData.onBatteryBankChangedEvent += UpdateBadge;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent += UpdateBadge;
		
		//subscribe to the event for unsubscribe from the blackboard static events when the scene change
		Blackboard.Instance.onSceneISGoingToBeLoaded += UnSubscribe;		
	}
	
	void OnDisable()
	{
		UnSubscribe();
	}
	
	/// <summary>
	/// The two event arguments are ignored; the count is always recomputed from the save data, so
	/// callers may pass zeros.
	/// </summary>
	public void UpdateBadge(int _current, int _amount)
	{
		int numberOfUpgrades = Blackboard.Instance.saveData.GetPurchasablesUpgradeOfCategory(category);
		
		// Zero or a negative count hides both the badge and its number.
		if(numberOfUpgrades <= 0)
		{
			renderer.enabled = false;
			
			if(quantityIndicator != null)
			{
				quantityIndicator.renderer.enabled = false;
			}
		}
		else
		{
			renderer.enabled = true;
			
			if(quantityIndicator != null)
			{
				quantityIndicator.renderer.enabled = true;
				// The number is wrapped in a black rich-text colour tag.
				quantityIndicator.text = "<color=#000000FF>" + numberOfUpgrades.ToString() + "</color>";
			}
		}
	}
	
	/// <summary>
	/// Runs on disable and before a scene load so the save data's events do not keep references to this badge
	/// after it is destroyed.
	/// </summary>
	void UnSubscribe()
	{
		Blackboard.Instance.onSceneISGoingToBeLoaded -= UnSubscribe;
		Blackboard.Instance.saveData.onBatteryBankChangedEvent -= UpdateBadge;
		Blackboard.Instance.saveData.onCoinsBankChangedEvent -= UpdateBadge;
	}
}

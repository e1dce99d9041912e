/*
 * The screen shown before each run, while the game is REFILLING, where the rechargeable upgrades
 * can be bought up and recharged with battery cells before the run reads them. Each slot pairs a
 * buy entry with the row that shows that upgrade's charges, redrawn after every purchase. The info
 * button shows what the screen is for, and the play button closes it and starts the run. Open skips
 * the screen and starts the run at once during the tutorial or when no slot has a level left to
 * buy.
 */
using UnityEngine;

public class Refill : MonoBehaviour
{
	[System.Serializable]
	public class RefillSlot
	{
		public RunbotShopItemFillScreen item;
		public RefillFillableElements chargesDisplay;
	}

	public RefillSlot[] slots;
	public SpriteBorderButton playButton;
	public SpriteBorderButton infoButton;
	public RefillInfoPopUp infoPopUp;

	/// <summary>
	/// Localization keys of the info pop-up's texts.
	/// </summary>
	public string infoTitleKey;
	public string infoDescriptionKey;

	#region Unity functions
	private void OnEnable()
	{
		playButton.onTouch += PlayButton;
		infoButton.onTouch += InfoButton;
		foreach (RefillSlot slot in slots)
		{
			slot.item.OnPurchaseSuccess += PurchaseSuccess;
		}
	}

	private void OnDisable()
	{
		playButton.onTouch -= PlayButton;
		infoButton.onTouch -= InfoButton;
		foreach (RefillSlot slot in slots)
		{
			slot.item.OnPurchaseSuccess -= PurchaseSuccess;
		}
	}
	#endregion

	/// <summary>
	/// Returns true when the screen is shown; the run then starts from its play button. Otherwise
	/// the run has already been started.
	/// </summary>
	public bool Open()
	{
		if (Blackboard.Instance.showTutorial || !CanBuySomething())
		{
			GameMode.Instance.StartPlaying();
			return false;
		}

		gameObject.SetActive(true);
		foreach (RefillSlot slot in slots)
		{
			UpdateSlot(slot);
		}
		return true;
	}

	#region Handlers
	private void PlayButton(InputManager.TouchCollision _collisionInfo)
	{
		gameObject.SetActive(false);
		GameMode.Instance.StartPlaying();
	}

	private void InfoButton(InputManager.TouchCollision _collisionInfo)
	{
		LocalizationManager localization = LocalizationManager.getInstance();
		infoPopUp.SetInfo(localization.GetText(infoTitleKey), localization.GetText(infoDescriptionKey));
	}

	private void PurchaseSuccess(RunbotShopItemFillScreen _item)
	{
		foreach (RefillSlot slot in slots)
		{
			if (slot.item == _item)
			{
				UpdateSlot(slot);
			}
		}
	}
	#endregion

	#region Helpers
	/// <summary>
	/// A slot shows one charge place per bought level, filled up to the saved charges.
	/// </summary>
	private void UpdateSlot(RefillSlot _slot)
	{
		RunbotSaveGame.ROBOT_UPGRADES upgradeType = _slot.item.upgradeType;
		// A level of -1 means not bought yet, the same as 0.
		int level = Mathf.Max(0, Blackboard.Instance.saveData.GetUpgradeLevel(upgradeType));
		_slot.chargesDisplay.Initialize(level, Blackboard.Instance.saveData.GetCharges(upgradeType), upgradeType);
	}

	private bool CanBuySomething()
	{
		foreach (RefillSlot slot in slots)
		{
			if (Blackboard.Instance.robotUpgradesDefinition.GetNextAttributeLevelData(slot.item.upgradeType) != null)
			{
				return true;
			}
		}
		return false;
	}
	#endregion
}

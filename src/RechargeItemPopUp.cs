/*
 * Popup that shows a recharge-kit description and an icon for one robot upgrade. Initialize shows
 * it only when that upgrade's level is 1 or lower. It hides all five icons, fills the localized
 * text with the upgrade's name, then enables the matching icon. The close button hides the popup
 * again, and its handler is subscribed only while the popup is enabled.
 */
using UnityEngine;

public class RechargeItemPopUp : MonoBehaviour 
{
	public BravoText itemDescription;
	public GameObject reactiveArmor;
	public GameObject autoShoot;
	public GameObject jetpack;
	public GameObject magneticField;
	public GameObject autoShield;
	public SpriteBorderButton closeButton;

	private void OnEnable()
	{
		closeButton.onTouch += Close;
	}

	private void OnDisable()
	{
		closeButton.onTouch -= Close;
	}

	public void Initialize(RunbotSaveGame.ROBOT_UPGRADES _upgradeType)
	{
		// Levels above 1 return early and leave the popup in whatever active state it already had.
		if(Blackboard.Instance.saveData.GetUpgradeLevel(_upgradeType) > 1)
			return;

		gameObject.SetActive(true);
		reactiveArmor.gameObject.SetActive(false);
		autoShoot.gameObject.SetActive(false);
		jetpack.gameObject.SetActive(false);
		magneticField.gameObject.SetActive(false);
		autoShield.gameObject.SetActive(false);

		itemDescription.SetKey("RECHARGE_KIT_DESCRIPTION",new string[]{"[UPGRADE]"},new string[]{LocalizationManager.getInstance().GetText(_upgradeType.ToString())});

		switch(_upgradeType)
		{
		case RunbotSaveGame.ROBOT_UPGRADES.DefenseReactiveArmor:
			reactiveArmor.gameObject.SetActive(true);
			break;
		case RunbotSaveGame.ROBOT_UPGRADES.WeaponsAutoTargetMissiles:
			autoShoot.gameObject.SetActive(true);
			break;
		case RunbotSaveGame.ROBOT_UPGRADES.SystemsJetpack:
			jetpack.gameObject.SetActive(true);
			break;
		case RunbotSaveGame.ROBOT_UPGRADES.SystemMagneticField:
			magneticField.gameObject.SetActive(true);
			break;
		case RunbotSaveGame.ROBOT_UPGRADES.DefenseAutoShield:
			autoShield.gameObject.SetActive(true);
			break;
		// Upgrades without an icon hide the popup again right after it was shown and its text was
		// set.
		default:
			gameObject.SetActive(false);
			break;
		}
	}

	public void Close(InputManager.TouchCollision _touch)
	{
		gameObject.SetActive(false);
	}
}

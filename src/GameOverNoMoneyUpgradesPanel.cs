/*
 * Lists the upgrades returned by UpgradesShopManager in a scroll list that is built once, and
 * shows a notice when the list is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOverNoMoneyUpgradesPanel : GameOverPanel 
{
	public RunbotShopItem referenceItem;
	public ScrollList scrollList;
	public CustomSoftClip softClip;

	public BravoText noAvailibleUpgrades;

	public override void Open(bool _forceRefresh = false)
	{
		if (!opened)
		{
			opened = true;
			this.gameObject.SetActive(true);
			List<GameObject> noMoneyUpgrades = UpgradesShopManager.Instance.GetNoMoneyAvailibleUpgrades(referenceItem, "Recomended Upgrades");
			if (noMoneyUpgrades.Count > 0)
			{
				noAvailibleUpgrades.gameObject.SetActive(false);
			}
			else
			{
				noAvailibleUpgrades.gameObject.SetActive(true);
			}
			for(int i = 0; i < noMoneyUpgrades.Count; ++i)
			{
				GameObject o = noMoneyUpgrades[i];
				// Odd rows hide their BaseColorVariation child to alternate row colours. Each item
				// moves down 300 units per index, so i = 2 sits 600 below the first.
				if (i % 2 != 0)
				{
					o.transform.FindChild("BaseColorVariation").gameObject.SetActive(false);
				}
				o.SetActive(true);
				o.transform.position += Vector3.down * i * 300;
			}
			scrollList.InitializeScrollList(noMoneyUpgrades);
			if (noMoneyUpgrades.Count <= 3)
			{
				// Scrolling is turned off for three or fewer items.
				scrollList.disableScroll = true;
			}

			referenceItem.gameObject.SetActive(false);
		}
		softClip.UpdateClip();
	}

	void Update()
	{
		// While the HUD tweens the panel, the clip is refreshed every frame; EndMoving adds a
		// final refresh.
		if (moving)
		{
			softClip.UpdateClip();
		}
	}

	public override void EndMoving ()
	{
		base.EndMoving ();
		
		softClip.UpdateClip();
	}
}

/*
 * Same once-only scroll-list setup as the no-money upgrades panel, filled here with upgrades on
 * sale. Scrolling is disabled for two or fewer items. The soft clip is refreshed on every Open,
 * each frame while moving, and when movement ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOverSalesPanel : GameOverPanel 
{
	public RunbotShopItem referenceItem;
	public ScrollList scrollList;
	public RunbotShopItem recomendedUpgradeItem;
	public CustomSoftClip softClip;

	public override void Open(bool _forceRefresh = false)
	{
		if (!opened)
		{
			opened = true;
			this.gameObject.SetActive(true);
			List<GameObject> onSaleUpgrades = UpgradesShopManager.Instance.GetUpgradesOnSale(referenceItem, "Sales");

			for(int i = 0; i < onSaleUpgrades.Count; ++i)
			{
				GameObject o = onSaleUpgrades[i];
				if (i % 2 != 0)
				{
					o.transform.FindChild("BaseColorVariation").gameObject.SetActive(false);
				}
				o.SetActive(true);
				// Items are stacked 300 units apart, and odd rows drop their BaseColorVariation
				// child.
				o.transform.position += Vector3.down * i * 300;
			}

			scrollList.InitializeScrollList(onSaleUpgrades);
			if (onSaleUpgrades.Count <= 2)
			{
				scrollList.disableScroll = true;
			}
			referenceItem.gameObject.SetActive(false);
		}
		softClip.UpdateClip();
	}

	void Update()
	{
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

/*
 * Fills the game-over upgrades list on the first Open: it fetches the available upgrades using a
 * reference item, stacks them vertically, hands them to a scroll list and hides the reference
 * item. The soft clip is refreshed on every Open, on each frame while the panel moves, and when
 * movement ends.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameOverUpgradesPanel : GameOverPanel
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
            gameObject.SetActive(true);
            List<GameObject> availibleUpgrades = UpgradesShopManager.Instance.GetAllAvailibleUpgrades(referenceItem, "Available Upgrades");

            if (availibleUpgrades.Count > 0)
            {
                noAvailibleUpgrades.gameObject.SetActive(false);
            }
            else
            {
                noAvailibleUpgrades.gameObject.SetActive(true);
            }

            for (int i = 0; i < availibleUpgrades.Count; i++)
            {
                GameObject upgrade = availibleUpgrades[i];
                // Odd rows hide their BaseColorVariation child, which gives alternating row
                // colours.
                if (i % 2 != 0)
                {
                    upgrade.transform.FindChild("BaseColorVariation").gameObject.SetActive(false);
                }
                upgrade.SetActive(true);
                // Each row moves 300 units down per index, so row 2 sits 600 below its starting
                // position.
                upgrade.transform.position += new Vector3(0, -1f, 0) * i * 300f;
            }
            scrollList.InitializeScrollList(availibleUpgrades);
            // With three or fewer rows scrolling is turned off; with more, the scroll list keeps
            // its own setting.
            if (availibleUpgrades.Count <= 3)
            {
                scrollList.disableScroll = true;
            }

            referenceItem.gameObject.SetActive(false);            
        }
        softClip.UpdateClip();
    }

    private void Update()
    {
        if (moving)
        {
            softClip.UpdateClip();
        }
    }

    public override void EndMoving()
    {
        base.EndMoving();
        softClip.UpdateClip();
    }
}

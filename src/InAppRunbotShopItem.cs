/// <summary>
/// Shop item holding a coin reward and two ids; GetAdjustId returns androidAdjustId.
/// </summary>
public class InAppRunbotShopItem : BravoShopItem 
{
	public RunbotSaveGame.COIN_TYPES coinType;
	public int quantity;
	public string iosAdjustId;
	public string androidAdjustId;

	public string GetAdjustId(){
		return androidAdjustId;
	}
}

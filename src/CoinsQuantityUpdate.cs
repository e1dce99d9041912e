/*
 * Keeps a BravoText showing the player's battery cells or bravo coins, depending on coinType.
 * OnEnable reads the current amount and subscribes UpdateText to the matching bank-change event
 * and UnSubscribe to the scene-load event. UnSubscribe removes both handlers and runs from
 * OnDisable or before a scene loads. SetColor is a property the tween configs target by name, so
 * tweening it recolors the text.
 */
using UnityEngine;

public class CoinsQuantityUpdate : MonoBehaviour 
{
	public RunbotSaveGame.COIN_TYPES coinType;
	public ParticleSystem particleEffect;
	
	private TweenConfig greenTween;
	private TweenConfig redTween;
	private TweenConfig scaleTween;
	
	private Tween tween1;
	private Tween tween2;
	private Tween tween3;
	
	private Color color;
	public Color SetColor
	{
		get
		{
			return color;
		}
		
		set
		{
			color = value;
			GetComponent<BravoText>().SetColor(color);
		}
	}
	
	private void Awake()
	{
		// Each config ping-pongs over two iterations, so the color or the 1.2× scale goes out and
		// comes back.
		greenTween = new TweenConfig().colorProp("SetColor", Color.green, false);
		greenTween.loopType = LoopType.PingPong;
		greenTween.setIterations(2);
		
		redTween = new TweenConfig().colorProp("SetColor", Color.red, false);
		redTween.loopType = LoopType.PingPong;
		redTween.setIterations(2);
		
		scaleTween = new TweenConfig().scale(transform.localScale * 1.2f, false);
		scaleTween.loopType = LoopType.PingPong;
		scaleTween.setIterations(2);
	}
	
	private void OnEnable()
	{
		// Writes the backing field directly instead of going through SetColor, so the text is not
		// recolored.
		color = GetComponent<BravoText>().GetColor();
		
		int number = 0;
		
		if(coinType == RunbotSaveGame.COIN_TYPES.Soft)
		{
		Blackboard.Instance.saveData.onBatteryBankChangedEvent += new RunbotSaveGame.BatteryBankChanged(UpdateText);
			number = Blackboard.Instance.saveData.batteryCells;
		}
		else
		{
		Blackboard.Instance.saveData.onCoinsBankChangedEvent += new RunbotSaveGame.BravoCoinsBankChanged(UpdateText);
			number = Blackboard.Instance.saveData.bravoCoins;
		}
		
		// Handlers are removed on scene load and in OnDisable, so enabling the object again
		// subscribes only once.
		Blackboard.Instance.onSceneISGoingToBeLoaded += new Blackboard.SceneISGoingToBeLoaded(UnSubscribe);
		GetComponent<BravoText>().SetText(number.ToString());
	}
	
	private void OnDisable()
	{
		UnSubscribe();
	}
	
	private void UpdateText(int _currentMoney, int _operationQuantity)
	{
		
		// Only an actual change updates the text and plays the particles. The shown text must hold
		// an integer, or int.Parse throws.
		if(int.Parse(GetComponent<BravoText>().GetText()) != _currentMoney)
		{
			GetComponent<BravoText>().SetText(_currentMoney.ToString());
			
			if(particleEffect != null)
				particleEffect.Play();
		}
	}
	
	private void UnSubscribe()
	{
		// Removing a delegate that is not subscribed does nothing in C#. That makes a second call,
		// after both a scene load and OnDisable, harmless.
		Blackboard.Instance.onSceneISGoingToBeLoaded -= new Blackboard.SceneISGoingToBeLoaded(UnSubscribe);
		
		if(coinType == RunbotSaveGame.COIN_TYPES.Soft)
			Blackboard.Instance.saveData.onBatteryBankChangedEvent -= new RunbotSaveGame.BatteryBankChanged(UpdateText);
		else
			Blackboard.Instance.saveData.onCoinsBankChangedEvent -= new RunbotSaveGame.BravoCoinsBankChanged(UpdateText);
	}
}

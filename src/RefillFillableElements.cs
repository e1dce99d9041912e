/*
 * Shows a row of charge sprites for one robot upgrade. The first maxCharges slots appear filled or
 * empty by the available count. Slots past the maximum are hidden or tinted and labelled with the
 * rank that unlocks them. UpdateCharges then fills or empties slots as the count changes.
 */
using UnityEngine;

public class RefillFillableElements : MonoBehaviour {
	
	public exSprite[] charges;
	public BravoText[] requiredRankTexts;
	public Color enabledColor;
	public Color disabledColor;
	public Color notAvailibleColor;
	public bool showNotAvailibles;

	public Texture2D textureIfEmpty;
	public Texture2D textureIfFilled;

	private int availibleCharges;
	private int maxCharges;
	
	private RunbotSaveGame.ROBOT_UPGRADES upgradeType;

	private TweenConfig enableTweenConfig = new TweenConfig().scale(Vector3.one*1.2f,false);
	private TweenConfig disableTweenConfig = new TweenConfig().scale(Vector3.one*0.8f,false);
	
	void Awake() {
		// Both tween configs loop ping-pong for two iterations, scaling out and back to the start.
		enableTweenConfig.loopType = LoopType.PingPong;
		enableTweenConfig.setIterations(2);
		
		disableTweenConfig.loopType = LoopType.PingPong;
		disableTweenConfig.setIterations(2);
	}

	public void Initialize (int _maxCharges, int _charges, RunbotSaveGame.ROBOT_UPGRADES _upgradeType) {
		availibleCharges = _charges;
		maxCharges = _maxCharges;
		
		// Slots from _maxCharges upward exceed the current maximum. Slot index i shows the rank
		// for level i+1, so index 3 shows the rank for level 4.
		for(int i = _maxCharges; i < charges.Length;i++) {
			if(showNotAvailibles == false) {
				charges[i].gameObject.SetActive(false);
			}else {
				charges[i].color = notAvailibleColor;
				
				int rankRequired = Blackboard.Instance.GetComponent<RobotUpgradesDefinition>().GetAttributeInfo(_upgradeType,(i+1)).rankRequired;
				requiredRankTexts[i].SetText("RK "+rankRequired);
			}
		}
		
		// For example, max 4 with 2 charges fills slots 0 and 1 and empties 2 and 3. Rank labels
		// are hidden for every slot within the maximum.
		for(int i = 0; i < maxCharges; i++) {
			if(i < _charges) {
				EnableEffect(charges[i]);
			}else {
				DisableEffect(charges[i]);
			}
			requiredRankTexts[i].gameObject.SetActive(false);
		}
	}

	public void UpdateCharges(int _quantity) {
		// Any change that would put the count outside 0 to maxCharges is ignored entirely.
		if(availibleCharges+_quantity > maxCharges || availibleCharges+_quantity < 0)return;
		
		if(_quantity > 0) {
			// Fills upward from the first empty slot: 1 available plus 2 fills slots 1 and 2.
			for(int i = availibleCharges; i < availibleCharges+_quantity; i++) {
				EnableEffect(charges[i]);
			}
		}else if(_quantity < 0) {
			// Empties downward from the last filled slot: 3 available with -2 empties slots 2 and
			// 1.
			for(int i = availibleCharges-1; i > (availibleCharges-1)+_quantity; i--) {
				DisableEffect(charges[i]);
		
			}
		}
		
		availibleCharges+=_quantity;
	}

	private void EnableEffect(exSprite _charge) {
		if(textureIfFilled != null) {
			if(_charge.atlas != null) {
				// With an atlas, the sprite is switched to the atlas entry named like the texture;
				// otherwise the material's texture is replaced.
				_charge.SetSprite(_charge.atlas,_charge.atlas.GetIndexByName(textureIfFilled.name),false);
			}else {
				_charge.renderer.material.mainTexture = textureIfFilled;
			}
		}
		
		_charge.color  =enabledColor;
	}

	private void DisableEffect(exSprite _charge) {
		
		if(textureIfEmpty != null) {
			if(_charge.atlas != null) {
				_charge.SetSprite(_charge.atlas,_charge.atlas.GetIndexByName(textureIfEmpty.name),false);
			}else {
				_charge.renderer.material.mainTexture = textureIfEmpty;
			}
		}
		
		_charge.color = disabledColor;
	}
}

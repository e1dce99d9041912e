/*
 * Steps back one level in the customization menu on Escape, either out of the menu or from a
 * category to the category list.
 */
using UnityEngine;

public class CustomizeMainMenuState : FSM<BackButtonManager>.FSMState {
	
	public override void Init(){
		owner = BackButtonManager.Instance;
	}
	
	public override void Enter(){
		Debug.Log("Enter CustomizeMainMenuState");
	}
	
	public override void Execute(){
		if(Input.GetKeyUp(KeyCode.Escape)){
			CustomizationMenu customizationMenu = owner.getCustomizationMenu();
			if(customizationMenu != null){
				// Which path runs depends on IsShowingCategories, and the matching button must be
				// active; if it is not, the press does nothing.
				if(customizationMenu.IsShowingCategories && customizationMenu.backButton.gameObject.activeSelf){
					customizationMenu.BackAction();
				}else if(!customizationMenu.IsShowingCategories && customizationMenu.backToCategory.gameObject.activeSelf){
					customizationMenu.BackToCategoryAction(null);
				}
			}
		}
	}
}

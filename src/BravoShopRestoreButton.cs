/*
 * Button that asks the shop singleton to restore purchases when touched; it deactivates itself in
 * Awake, so it stays hidden until other code activates it.
 */
using UnityEngine;

public class BravoShopRestoreButton : MonoBehaviour {


    public SpriteBorderButton restoreButton;
	// Use this for initialization
	void Awake () {

        gameObject.SetActive(false);
	}
    private void OnEnable()
    {
        restoreButton.onTouch += Restore ;
    }

    private void  OnDisable()
    {
        restoreButton.onTouch -= Restore;
    }

    private void Restore(InputManager.TouchCollision _touch)
    {
        BravoShop.Instance.RestoreProducts();
    }


}

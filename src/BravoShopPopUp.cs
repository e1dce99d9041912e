/*
 * Shop window that switches the back-button state to the shop state on Open, and on closing
 * switches it back to the main-menu state and tells the shop singleton it closed.
 */
using UnityEngine;


public class BravoShopPopUp : MonoBehaviour {


    public SpriteBorderButton closeButton;

    protected virtual void OnEnable()
    {
        closeButton.onTouch += CloseAction;

    }

    protected virtual void OnDisable()
    {
        closeButton.onTouch -= CloseAction;


    }

    public void Open()
    {

        BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.shopMainMenuState);
        gameObject.SetActive(true);

    }

    /// <summary>
    /// Touch handler for the close button; the public overload below does the same work without a
    /// touch.
    /// </summary>
    private void CloseAction(InputManager.TouchCollision _collisionInfo)
    {
        CloseAction();
    }

    public void CloseAction()
    {
        BackButtonManager.Instance.ChangeState(BackButtonManager.Instance.mainMenuState);
        gameObject.SetActive(false);
        BravoShop.Instance.Close();
    }



}

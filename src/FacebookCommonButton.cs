/*
 * Base for Facebook-linked buttons that switch between a logged-in and a logged-out state. Start
 * picks the state from BravoFacebookManager.IsLogged. While logged out, the object waits for
 * Prime31's session-opened event; while logged in, it waits for the manager's logout event. The
 * button's touch handler is attached only while logged in. OnEnable deactivates the object on any
 * platform other than iPhone, Android and the Windows and OSX editors. Subclasses supply the
 * action for a press.
 */
using UnityEngine;

public abstract class FacebookCommonButton : MonoBehaviour
{
    public SpriteBorderButton facebookActionButton = null;

    protected abstract void FacebookButtonPressed(InputManager.TouchCollision _collisionInfo);
    /// <summary>
    /// When true, logging out hides the whole object; when false, it stays visible with its button
    /// disabled.
    /// </summary>
    public bool disableIfNotLogged = true;

    protected virtual void Start()
    {
        if (!BravoFacebookManager.IsLogged)
        {
            LogoutSucceed();
        }
        else
        {
            LoginSucceed();
        }
    }
    protected virtual void OnEnable()
    {
        if (Application.platform != RuntimePlatform.IPhonePlayer &&
            Application.platform != RuntimePlatform.Android &&
            Application.platform != RuntimePlatform.WindowsEditor &&
            Application.platform != RuntimePlatform.OSXEditor)
        {
            gameObject.SetActive(false);
            return;
        }
    }
    protected virtual void OnDisable()
    {
    }

    protected virtual void LoginSucceed()
    {
        gameObject.SetActive(true);
        facebookActionButton.setState(SpriteBorderButton.ButtonState.Normal);

        facebookActionButton.onTouch += new SpriteBorderButton.TouchHandler(FacebookButtonPressed);

        Prime31.FacebookManager.sessionOpenedEvent -= LoginSucceed;
        BravoFacebookManager.Instance.LogOutEvent += LogoutSucceed;
    }

    public virtual void LogoutSucceed()
    {
        if (disableIfNotLogged)
        {
            gameObject.SetActive(false);
        }
        facebookActionButton.setState(SpriteBorderButton.ButtonState.Disabled);

        facebookActionButton.onTouch -= FacebookButtonPressed;

        Prime31.FacebookManager.sessionOpenedEvent += LoginSucceed;
        BravoFacebookManager.Instance.LogOutEvent -= LogoutSucceed;
    }

    /// <summary>
    /// Removes every subscription the state handlers may have left, because the static session
    /// event would otherwise keep pointing at this destroyed component.
    /// </summary>
    protected virtual void OnDestroy()
    {
        facebookActionButton.onTouch -= FacebookButtonPressed;

        Prime31.FacebookManager.sessionOpenedEvent -= LoginSucceed;
        BravoFacebookManager.Instance.LogOutEvent -= LogoutSucceed;
    }
}

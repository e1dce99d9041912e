/*
 * Shows a login button while the player is logged out of Facebook, and hides it once a session
 * opens. This is the reverse of the shared button base. Start picks the state from
 * BravoFacebookManager.IsLogged. LogoutSucceed attaches the touch handler, waits for Prime31's
 * session-opened event and activates the object. LoginSucceeded removes both of those, listens for
 * the manager's logout event and deactivates the object. A press starts a read-permission login,
 * sends analytics tagged with the loaded level's name and raises the FACEBOOK_LOGIN mission
 * counter.
 */
using System.Collections.Generic;
using UnityEngine;

public class FacebookLoginButton : MonoBehaviour
{
    public SpriteBorderButton loginButton = null;

    private void Start ()
    {
        if (BravoFacebookManager.IsLogged)
        {
            LoginSucceeded();
        }
        else
        {
            LogoutSucceed();
        }
    }

    private void OnEnable()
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

    private void LoginButtonPressed(InputManager.TouchCollision _collisionInfo)
    {
        Prime31.FacebookCombo.loginWithReadPermissions(BravoFacebookManager.Instance.readPermissions);

		BravoAnalytics.Instance.LogGAEvent("Facebook:Login:Scene:"+Application.loadedLevelName);

		BravoAnalytics.Instance.LogEventWithParameters("FacebookLogin", new Dictionary<string, string> {{"Level: ",Application.loadedLevelName }}, false);

        // In the editor, a session is opened directly with a fixed token string and the manager's
        // info is marked ready, so the logged-in flow also runs there.
        if(Application.isEditor)
        {
            (FindObjectOfType(typeof(Prime31.FacebookManager)) as Prime31.FacebookManager).sessionOpened("AAA");
            (FindObjectOfType(typeof(BravoFacebookManager)) as BravoFacebookManager).SetAllInfoReady();
        }
        // The counter rises on every press, whether or not the login later succeeds.
        BravoMissionManager.Instance.IncreaseValue("FACEBOOK_LOGIN", 1.0f);
    }

    public void LoginSucceeded()
    {
        Debug.Log("LOGIN SUCCEEDED");

        loginButton.onTouch -= LoginButtonPressed;
        
        Prime31.FacebookManager.sessionOpenedEvent -= LoginSucceeded;
        BravoFacebookManager.Instance.LogOutEvent += LogoutSucceed;

        // The object subscribes to logout before it deactivates, so the hidden component still
        // hears the event and LogoutSucceed can reactivate it.
        gameObject.SetActive(false);
    }

    public void LogoutSucceed()
    {
		Debug.Log("LOGOUT SUCCEEDED");

		loginButton.onTouch += LoginButtonPressed;
		
		Prime31.FacebookManager.sessionOpenedEvent += LoginSucceeded;
        BravoFacebookManager.Instance.LogOutEvent -= LogoutSucceed;

		gameObject.SetActive(true);
    }

    /// <summary>
    /// Drops any subscription that is still held, including the static session event.
    /// </summary>
    private void OnDestroy()
    {
		loginButton.onTouch -= LoginButtonPressed;

		Prime31.FacebookManager.sessionOpenedEvent -= LoginSucceeded;
        BravoFacebookManager.Instance.LogOutEvent -= LogoutSucceed;
    }
}

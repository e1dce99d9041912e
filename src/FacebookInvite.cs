/*
 * A Facebook button that opens an app invite dialog when pressed and records a "FacebookInvite"
 * analytics event.
 */
using Prime31;
using System.Collections.Generic;
using UnityEngine;

public class FacebookInvite : FacebookCommonButton
{
    /// <summary>
    /// Both fields are localization keys and are looked up through LocalizationManager.
    /// </summary>
    public string inviteMsgKey;
    public string title;

    protected override void Start()
    {
        base.Start();
    }
    protected override void OnEnable()
    {
        base.OnEnable();
    }
    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// This runs only while the player is logged in, because the base class attaches it to the
    /// button in LoginSucceed.
    /// </summary>
    protected override void FacebookButtonPressed(InputManager.TouchCollision _collisionInfo)
    {
        Dictionary<string, object> dicParams = new Dictionary<string, object>();
        dicParams.Add("app_id", BravoFacebookManager.Instance.facebookAppId);
        dicParams.Add("message", LocalizationManager.getInstance().GetText(inviteMsgKey));
        dicParams.Add("title", LocalizationManager.getInstance().GetText(title));
        dicParams.Add("filters", "['app_non_users']");

        FacebookCombo.showAppInviteDialog("https://store.example/app/runbot", null);

        // BravoAnalytics
        BravoAnalytics.Instance.LogGAEvent("FacebookInvite");
    }
}

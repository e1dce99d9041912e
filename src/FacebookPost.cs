/*
 * Opens a Facebook share dialog built from fields set in the inspector, then records the outcome
 * in analytics. A press builds the share parameters and subscribes to Prime31's share-succeeded
 * and share-failed events. Whichever event fires logs events tagged with the player rank from
 * Blackboard and removes both subscriptions. The failure path also calls DialogDidNotCompleted. As
 * a result, an error is recorded both as an error and as a canceled post.
 */
using System.Collections.Generic;
using Prime31;
using UnityEngine;

public class FacebookPost : FacebookCommonButton
{
    public string postMessageSetInCode;

    public string linkNameKey;
    public string linkUrl;

    public string imageUrl;

    public string titleKey;

    /// <summary>
    /// This runs only while the player is logged in, because the base class attaches it to the
    /// button in LoginSucceed.
    /// </summary>
    protected override void FacebookButtonPressed(InputManager.TouchCollision _collisionInfo)
    {
        Dictionary<string, object> dicParams = new Dictionary<string, object>();

        // The keys contentURL, title, imageURL and description are what showFacebookShareDialog
        // receives; only the title goes through localization.
        dicParams.Add("contentURL", linkUrl);
        dicParams.Add("title", LocalizationManager.getInstance().GetText(titleKey));
        dicParams.Add("imageURL", imageUrl);
        dicParams.Add("description", postMessageSetInCode);

        FacebookCombo.showFacebookShareDialog(dicParams);

        // Any earlier subscriptions are removed before adding them again, so each result is
        // reported once; they are removed again when a result arrives.
        Prime31.FacebookManager.shareDialogSucceededEvent -= this.DialogCompletedOK;
        Prime31.FacebookManager.shareDialogFailedEvent -= this.DialogDidNotCompletedError;
        Prime31.FacebookManager.shareDialogSucceededEvent += this.DialogCompletedOK;
        Prime31.FacebookManager.shareDialogFailedEvent += this.DialogDidNotCompletedError;
    }

    public void DialogCompletedOK(string _url)
    {
        // true.ToString() gives "True", so the event name is "Facebook:Post:Posted:True".
        BravoAnalytics.Instance.LogGAEvent("Facebook:Post:Posted:"+true.ToString());
        BravoAnalytics.Instance.LogGAEvent("Facebook:Post:Rank", Blackboard.Instance.GetPlayerRank());

		BravoAnalytics.Instance.LogRelationalEvent("aaa Posted score to FB", new Dictionary<string, string> { { "Posted score to FB", "Yes" } }, new Dictionary<string, float> { { "Player Rank", Blackboard.Instance.GetPlayerRank() } });

        // Quitar la subscripcion
        FacebookManager.shareDialogSucceededEvent -= this.DialogCompletedOK;
        FacebookManager.shareDialogFailedEvent -= this.DialogDidNotCompletedError;
    }
    /// <summary>
    /// No event in this class calls this method; the error handler does. It records a "Canceled"
    /// result and drops both subscriptions.
    /// </summary>
    public void DialogDidNotCompleted()
    {
        // false.ToString() gives "False", so the event name ends in ":False".
        BravoAnalytics.Instance.LogGAEvent("Facebook:Post:Posted:"+false.ToString());
        BravoAnalytics.Instance.LogGAEvent("Facebook:Post:Rank", Blackboard.Instance.GetPlayerRank());

 		BravoAnalytics.Instance.LogRelationalEvent("aaa Posted score to FB", new Dictionary<string, string> { { "Posted score to FB", "Canceled" } }, new Dictionary<string, float> { { "Player Rank", Blackboard.Instance.GetPlayerRank() } });

        // Quitar la subscripcion
        FacebookManager.shareDialogSucceededEvent -= this.DialogCompletedOK;
        FacebookManager.shareDialogFailedEvent -= this.DialogDidNotCompletedError;
    }

    /// <summary>
    /// Records the error's message as the result, then calls DialogDidNotCompleted. That call logs
    /// a second, "Canceled" result and removes the subscriptions.
    /// </summary>
    public void DialogDidNotCompletedError(Prime31.P31Error _error)
    {
        BravoAnalytics.Instance.LogGAEvent("Facebook:Post:Posted:Error");
        BravoAnalytics.Instance.LogGAEvent("Facebook:Post:Rank", Blackboard.Instance.GetPlayerRank());

		BravoAnalytics.Instance.LogRelationalEvent("aaa Posted score to FB", new Dictionary<string, string> { { "Posted score to FB", _error.message } }, new Dictionary<string, float> { { "Player Rank", Blackboard.Instance.GetPlayerRank() } });

        Debug.LogError("[FACEBOOK] Error posting: " + _error);
        DialogDidNotCompleted();
    }
}

/*
 * Offers to double the run's batteries by watching a rewarded video. Open fills the labels and
 * subscribes the buttons once. A touch on the watch button subscribes to FyberManager's three
 * outcome events and requests a video, and whichever outcome arrives removes all three handlers. A
 * watched video credits the bank, refreshes and pulses its label and marks the video as watched in
 * GameMode. An aborted video greys out and disables the button, and no video shows a notice that
 * the close button hides.
 */
using UnityEngine;

public class GameOverWatchVideoPanel : GameOverPanel
{
    public SpriteBorderButton watchVideoButton;
    public SpriteBorderButton noVideoAvailableCloseButton;
    public TextMesh earnedBatteries;
    public TextMesh totalBatteries;
    public TextMesh bankBatteries;
    public GameObject noVideosAvailable;
    public Transform baterriesParent;
    public AudioClip clip;
    private int batteries;
    private TweenConfig scaleTween;

    public override void Open(bool _forceRefresh)
    {
        if (!opened)
        {
            opened = true;
            gameObject.SetActive(true);
            noVideosAvailable.gameObject.SetActive(false);
            watchVideoButton.onTouch += HandleonTouch;
            noVideoAvailableCloseButton.onTouch += NoVideosCloseTouch;
            batteries = GameMode.Instance.GetPowerItems(GameMode.COIN_TYPE.Total);
            // Example: 40 batteries show "40 x 2 = " next to a total of 80.
            earnedBatteries.text = string.Format("{0} x 2 = ", batteries);
            totalBatteries.text = (batteries * 2).ToString();
            bankBatteries.text = Blackboard.Instance.saveData.batteryCells.ToString();
            // Built here and reused by HandleOnVideoWatched to pulse the bank label.
            scaleTween = new TweenConfig().scale(baterriesParent.transform.localScale * 1.15f);
            scaleTween.loopType = LoopType.PingPong;
            scaleTween.setIterations(2);
        }
    }

    private void HandleonTouch(InputManager.TouchCollision _collisionInfo)
    {
        // Removing before adding keeps exactly one subscription of each handler, even if the
        // button is touched again before a result arrives.
        FyberManager.Instance.OnVideoWatched -= HandleOnVideoWatched;
        FyberManager.Instance.OnNoVideosAvailable -= HandleOnNoVideosAvailable;
        FyberManager.Instance.OnVideoAborted -= HandleOnVideoAborted;
        FyberManager.Instance.OnVideoWatched += HandleOnVideoWatched;
        FyberManager.Instance.OnNoVideosAvailable += HandleOnNoVideosAvailable;
        FyberManager.Instance.OnVideoAborted += HandleOnVideoAborted;
        BravoAnalytics.Instance.LogGAEvent("Watch Video From Game Over Clicked");
        FyberManager.Instance.WatchVideo();
    }

    private void HandleOnVideoAborted()
    {
        FyberManager.Instance.OnVideoWatched -= HandleOnVideoWatched;
        FyberManager.Instance.OnNoVideosAvailable -= HandleOnNoVideosAvailable;
        FyberManager.Instance.OnVideoAborted -= HandleOnVideoAborted;
        watchVideoButton.Enable = false;
        watchVideoButton.GetComponent<exSpriteBorder>().color = Color.grey;
    }

    private void HandleOnVideoWatched(double _coinsDelta)
    {
        FyberManager.Instance.OnVideoWatched -= HandleOnVideoWatched;
        FyberManager.Instance.OnNoVideosAvailable -= HandleOnNoVideosAvailable;
        FyberManager.Instance.OnVideoAborted -= HandleOnVideoAborted;
        watchVideoButton.Enable = false;
        watchVideoButton.GetComponent<exSpriteBorder>().color = Color.grey;
        // Passes the run's battery count read in Open to SetBankData, then re-reads the bank for
        // the label.
        Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Soft, batteries);
        bankBatteries.text = Blackboard.Instance.saveData.batteryCells.ToString();
        Go.to(baterriesParent, 0.15f, scaleTween);
        SoundManager.Instance.Play2DSound(clip);
        GameMode.Instance.videoWatched = true;
        BravoAnalytics.Instance.LogGAEvent("Watch Video From Game Over Success");
    }

    private void HandleOnNoVideosAvailable()
    {
        FyberManager.Instance.OnVideoWatched -= HandleOnVideoWatched;
        FyberManager.Instance.OnNoVideosAvailable -= HandleOnNoVideosAvailable;
        FyberManager.Instance.OnVideoAborted -= HandleOnVideoAborted;
        // Leaves the watch button enabled, so another attempt can be made after the notice is
        // closed.
        noVideosAvailable.gameObject.SetActive(true);
    }

    private void NoVideosCloseTouch(InputManager.TouchCollision _collisionInfo)
    {
        noVideosAvailable.gameObject.SetActive(false);
    }
}

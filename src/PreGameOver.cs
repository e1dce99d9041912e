/*
 * Runs the ten-second window after the player dies, offering a paid revive, a revive for watching
 * a video, a shop and a button that shortens the wait; when time runs out the game-over screen
 * opens. OnEnable resets the timer, reads the revive cost and colours it by whether the player can
 * pay. Update counts down in game time only after Open has set opened and while paused is false.
 * Watching a video or opening the shop pauses the countdown, and video callbacks, a ten-second
 * watchdog, the no-video panel and the shop-closed event unpause it. Each way out logs analytics
 * events before acting.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class PreGameOver : MonoBehaviour
{
    public BravoText countDown;
    public SpriteBorderButton reviveButton;
    public SpriteBorderButton watchVideoButton;
    public MeshButton speedUpCountDownButton;
    public BravoText reviveCost;
    public BravoText tips;
    public AudioClip countDownSound;
    
    /// <summary>
    /// Seconds left before the die path runs; set to 10 in OnEnable and reduced by frame time and
    /// by speed-up touches.
    /// </summary>
    float timer = 0;
    RunbotPlayer player;
    /// <summary>
    /// Freezes the countdown while a video or the shop is open.
    /// </summary>
    bool paused = false;
   [HideInInspector] public int reviveCostQuantity = 0;

    /// <summary>
    /// Next whole second at which a tick sound and pulse play; it starts at 9, so the first tick
    /// comes when the timer drops to 9.
    /// </summary>
    int secondsCounter = 0;
    private TweenConfig scaleTween;
    private TweenConfig scaleTween2;

    bool waitingVideo = false;
    /// <summary>
    /// Watchdog for a video that never reports back: after 10 seconds of waiting, the countdown is
    /// unpaused.
    /// </summary>
    float waitingVideoCountDOwn = 10f;
    FyberManager.VideoWatchedHandler videoWatchedHandler = null;
	
	public GameObject noVideoAvailable;
	public SpriteBorderButton noVideoAvailableCloseButton;
    void Awake()
    {
        noVideoAvailable.gameObject.SetActive(false);
        scoresResume = GetComponent<ScoresResume>();
        
    	scaleTween = new TweenConfig().scale(countDown.transform.localScale * 1.15f, false);
        scaleTween.loopType = LoopType.PingPong;
		scaleTween.setIterations(2);
		
		scaleTween2 = new TweenConfig().scale(Vector3.one * 1.15f, false);
        scaleTween2.loopType = LoopType.PingPong;
		scaleTween2.setIterations(2);        
    }
    ScoresResume scoresResume;
    /// <summary>
    /// Set only by Open and cleared in OnDisable, so enabling the object any other way leaves the
    /// countdown idle.
    /// </summary>
    bool opened = false;
    public void Open()
    {
        this.gameObject.SetActive(true);
        opened = true;
    }

    void OnEnable()
    {
        reviveButton.onTouch += ReviveButton;
        watchVideoButton.onTouch += WatchVideo;
        speedUpCountDownButton.onTouch += SpeedUpCountDown;
        if (FyberManager.Instance != null)
        {
            FyberManager.Instance.OnNoVideosAvailable += HandleOnNoVideosAvailable;
            FyberManager.Instance.OnVideoAborted += HandleOnVideoAborted;
        }
        // The revive cost is read again on each enable, so it can differ between deaths.
        reviveCostQuantity = GameMode.Instance.runbotPlayer.GetReviveCost();
        timer = 10;
        secondsCounter = 9;
        reviveCost.SetText(reviveCostQuantity);
        if (Blackboard.Instance.saveData.bravoCoins < reviveCostQuantity)
        {
            reviveCost.SetColor(Color.red);
        } else
        {
            reviveCost.SetColor(Color.white);
        }
        
        

        // On the first play the paid revive is hidden.
        if (Blackboard.Instance.firstTime)
        {
            reviveButton.gameObject.SetActive(false);
        }

        // The video revive is offered only when the cost is 1 or less; otherwise its button is
        // greyed and its collider disabled so touches miss it.
        if (reviveCostQuantity > 1)
        {
            watchVideoButton.gameObject.GetComponent<exSpriteBorder>().color = Color.grey;
            watchVideoButton.GetComponent<BoxCollider>().enabled = false;
        }

        if (BravoShop.Instance != null)
        {
            BravoShop.Instance.onPurchaseSuccesfull += OnShopPurchasedOk;        
        }
    }

    void OnDisable()
    {
        reviveButton.onTouch -= ReviveButton;
        watchVideoButton.onTouch -= WatchVideo;
        speedUpCountDownButton.onTouch -= SpeedUpCountDown;

        if (FyberManager.Instance != null)
        {
            FyberManager.Instance.OnNoVideosAvailable -= HandleOnNoVideosAvailable;
            FyberManager.Instance.OnVideoAborted -= HandleOnVideoAborted;
            // Removes any pending video handler, so a reward that arrives after the window closes
            // cannot run it.
            FyberManager.Instance.OnVideoWatched -= videoWatchedHandler;
        }
        
        if (BravoShop.Instance != null)
        {
            BravoShop.Instance.onPurchaseSuccesfull -= OnShopPurchasedOk;        
        }
		
        opened = false;
    }
    
    public void Update()
    {
        
        if (!paused && opened)
        {
            // Checked before the decrement, so the die path runs on the frame after the timer
            // reaches zero, and the return skips the rest of the countdown work that frame.
            if (timer <= 0)
            {
                DieButton(null);
                return;
            }
            countDown.SetText(GetFloatFormated(timer));
            timer -= Time.deltaTime;
            // Only one second is consumed per frame, so if a speed-up skips several whole seconds,
            // the ticks catch up over the following frames.
            if (timer <= secondsCounter)
            {
				SoundManager.Instance.Play2DSound(countDownSound);
                secondsCounter--;
                
                Go.to(countDown.transform, 0.15f, scaleTween);                
                // True only when the counter has just dropped to 2, once the timer passes 3
                // seconds; the red colour then stays for the rest of the countdown.
                if (secondsCounter <= 2 && secondsCounter > 1)
                {
                    countDown.SetColor(Color.red);
                }
                
                // With strictly more coins than the cost, the revive and video buttons also pulse
                // on each tick.
                if (Blackboard.Instance.saveData.bravoCoins > reviveCostQuantity)
                {
                    Go.to(countDown.transform, 0.15f, scaleTween);
                    Go.to(reviveButton.transform, 0.15f, scaleTween2);
                    Go.to(watchVideoButton.transform, 0.15f, scaleTween2);
                }
            }
            
        }
        
        if (opened && waitingVideo)
        {
            // Counts down only while waitingVideo is set and the window is open; reaching zero
            // resumes the countdown and stops the wait.
            waitingVideoCountDOwn -= Time.deltaTime;
            if (waitingVideoCountDOwn <= 0)
            {
                Debug.LogError("[ERROR] SECURITY COUNTER FOR DELAYED VIDEOS");
                waitingVideoCountDOwn = 10f;                
                paused = false;                
                waitingVideo = false;
            }
        }
    }

    void DieButton(InputManager.TouchCollision _collisionInfo)
    {
        // Deactivating first runs OnDisable, which detaches the handlers and clears opened before
        // the game-over screen opens.
        this.gameObject.SetActive(false);
        int bravoCoins = 0;
        if (GameMode.Instance.GetBravoCoins(GameMode.COIN_TYPE.Total) > 0)
        {
            bravoCoins = Mathf.Max(Blackboard.Instance.saveData.bravoCoins - GameMode.Instance.GetBravoCoins(GameMode.COIN_TYPE.Old), 0);
        }
        GameHud.Instance.gameOver.Open();
        
        // These three flags and the rank are logged both as separate events and as one relational
        // event, with the flags recorded as 1 or 0.
        bool hasBravoCoins = Blackboard.Instance.saveData.bravoCoins >= reviveCostQuantity;
        bool nearRecordCount = scoresResume.IsNearPersonalRecord();
        bool nearFriendCount = scoresResume.IsNearFriendRecord();
        BravoAnalytics.Instance.LogGAEvent("Game Over:Die:Has BravoCoins:" + hasBravoCoins);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Die:Near Record:" + nearRecordCount);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Die:Near Friend:" + nearFriendCount);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Die:Rank", Blackboard.Instance.GetPlayerRank());
        BravoAnalytics.Instance.LogRelationalEvent("GameOver Button", new Dictionary<string, string>()
        {
            {"Button", "Die"}
        }, new Dictionary<string, float>()
        {
            {"Has BravoCoins", System.Convert.ToInt32(hasBravoCoins)},
            {"Near record", System.Convert.ToInt32(nearRecordCount)},
            {"Near friend", System.Convert.ToInt32(nearFriendCount)},
            {"Rank", Blackboard.Instance.GetPlayerRank()}
        });    
    }

    void ReviveButton(InputManager.TouchCollision _collisionInfo)
    {
        bool hasBravoCoins = Blackboard.Instance.saveData.bravoCoins >= reviveCostQuantity;
        bool nearRecordCount = scoresResume.IsNearPersonalRecord();
        bool nearFriendCount = scoresResume.IsNearFriendRecord();
        BravoAnalytics.Instance.LogGAEvent("Game Over:Revive:Counter");
        BravoAnalytics.Instance.LogGAEvent("Game Over:Revive:Has BravoCoins:" + hasBravoCoins);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Revive:Near Record:" + nearRecordCount);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Revive:Near Friend:" + nearFriendCount);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Revive:Rank", Blackboard.Instance.GetPlayerRank());
        BravoAnalytics.Instance.LogGAEvent("Game Over:Revive:BravoCoins Spent", reviveCostQuantity);        
        
        BravoAnalytics.Instance.LogRelationalEvent("GameOver Button", new Dictionary<string, string>()
        {
            {"Button", "Revive"}
        }, new Dictionary<string, float>()
        {
            {"Has BravoCoins", System.Convert.ToInt32(hasBravoCoins)},
            {"Near record", System.Convert.ToInt32(nearRecordCount)},
            {"Near friend", System.Convert.ToInt32(nearFriendCount)},
            {"Rank", Blackboard.Instance.GetPlayerRank()}
        });   

        BravoAnalytics.Instance.LogRelationalEvent("Revive", new Dictionary<string, string>()
        {
            {"Cost", reviveCostQuantity.ToString()}
        }, new Dictionary<string, float>()
        {
            {"Rank", Blackboard.Instance.GetPlayerRank()}
        });          
        
        // Paying deducts the cost as a negative amount of the hard currency; without enough coins,
        // the shop opens instead and the countdown pauses.
        if (Blackboard.Instance.saveData.bravoCoins >= reviveCostQuantity)
        {
            Blackboard.Instance.saveData.SetBankData(RunbotSaveGame.COIN_TYPES.Hard, -reviveCostQuantity);
            this.gameObject.SetActive(false);
            GameMode.Instance.Revive();     
            BravoMissionManager.Instance.IncreaseValue("REVIVE", 1);  
            // Both revive mission counters advance by one per paid revive.
            BravoMissionManager.Instance.IncreaseValue("REVIVE_IN_A_PLAY", 1);  
        }
        else
        {
            OpenShop(null);
        }        
    }
    
    void WatchVideo(InputManager.TouchCollision _collisionInfo)
    {
        BravoAnalytics.Instance.LogGAEvent("Game Over:Revive Watch Video:Clicked");
        FyberManager.Instance.WatchVideo();
        // The countdown pauses while the video plays; if nothing clears waitingVideo within 10
        // seconds, the watchdog in Update resumes it.
        waitingVideo = true;
        waitingVideoCountDOwn = 10f;
        paused = true;
        
        // Kept in a field so the lambda can unsubscribe itself after it first fires, and so an
        // earlier handler that never fired is removed here.
        if (videoWatchedHandler != null)
            FyberManager.Instance.OnVideoWatched -= videoWatchedHandler;
         	videoWatchedHandler = (_coinsDelta)=>
            {
                FyberManager.Instance.OnVideoWatched -= videoWatchedHandler;
                
                // Runs once per successful video: it unsubscribes itself, logs, revives, hides the
                // window and clears the waiting state.
                bool hasBravoCoins = Blackboard.Instance.saveData.bravoCoins >= reviveCostQuantity;
                bool nearRecordCount = scoresResume.IsNearPersonalRecord();
                bool nearFriendCount = scoresResume.IsNearFriendRecord();
                BravoAnalytics.Instance.LogGAEvent("Game Over:Revive Watch Video:Counter");
                BravoAnalytics.Instance.LogGAEvent("Game Over:Revive Watch Video:Has BravoCoins:" + hasBravoCoins);
                BravoAnalytics.Instance.LogGAEvent("Game Over:Revive Watch Video:Near Record:" + nearRecordCount);
                BravoAnalytics.Instance.LogGAEvent("Game Over:Revive Watch Video:Near Friend:" + nearFriendCount);
                BravoAnalytics.Instance.LogGAEvent("Game Over:Revive Watch Video:Rank", Blackboard.Instance.GetPlayerRank());
                

                GameMode.Instance.Revive();
                gameObject.SetActive(false);
                paused = false;
                waitingVideo = false;
        	};
 	    
		// Removing before adding keeps at most one copy of this handler attached, even if the same
		// delegate is already subscribed.
		FyberManager.Instance.OnVideoWatched -= videoWatchedHandler;
		FyberManager.Instance.OnVideoWatched += videoWatchedHandler;
    }
	
	void HandleOnNoVideosAvailable ()
	{
        // The countdown resumes while the no-video panel shows; its close handler is attached here
        // and detached when touched.
        waitingVideo = false;
		noVideoAvailable.gameObject.SetActive(true);
		noVideoAvailableCloseButton.onTouch += HandleonTouch;
		paused = false;
	}
	
	void HandleonTouch (InputManager.TouchCollision _collisionInfo)
	{
		noVideoAvailable.gameObject.SetActive(false);
		noVideoAvailableCloseButton.onTouch -= HandleonTouch;
		paused = false;
        waitingVideo = false;
	}
    
    void HandleOnVideoAborted ()
    {
        // Setting the timer to 0 sends the next Update straight to the die path.
        waitingVideo = false;
        paused = false;
        timer = 0;
    }
    
    void OpenShop(InputManager.TouchCollision _collisionInfo)
    {
        // In the premium version the shop does not open and the countdown is not paused.
        if (Blackboard.Instance.premiumVersion)
            return;
        BravoShop.Instance.Open("Pre Game Over Window");
        paused = true;
        // ShopClosed detaches itself, so each opening attaches one handler for one close.
        BravoShop.Instance.OnShopCloseEvent += ShopClosed;
    }   
    
    void SpeedUpCountDown(InputManager.TouchCollision _collisionInfo)
    {
        // Each touch removes 1.5 seconds, so 6.2 becomes 4.7, and the die path can be reached
        // sooner.
        timer -= 1.5f;        
    }
    
    void ShopClosed()
    {
        BravoShop.Instance.OnShopCloseEvent -= ShopClosed;
        paused = false;
    }
 
    string GetFloatFormated(float _float)
    {
        string f = _float.ToString(System.Globalization.CultureInfo.InvariantCulture);
        if (f.Contains("."))
            f = f.Substring(0, f.IndexOf(".") + 2);
        return f;
    } 
 
    void OnShopPurchasedOk(BravoShopItem _item)
    {
        // After any shop purchase the cost colour is refreshed, turning white once the player can
        // pay.
        if (Blackboard.Instance.saveData.bravoCoins < reviveCostQuantity)
        {
            reviveCost.SetColor(Color.red);
        } else
        {
            reviveCost.SetColor(Color.white);
        }        
    }
}

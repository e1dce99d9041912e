/*
 * Plays the game-over score sequence. Open starts OpenAnimation on GameMode's coroutine host,
 * which reveals the panels with scale tweens and then counts up the run's energy cells, special
 * coins and distance in turn, adding each counted amount to the bank totals on screen. While
 * distance counts, experience is derived from it and the experience bar and rank label advance.
 * Each new rank is registered with the rank-upgrade window, which is opened and pauses the count
 * until its OnClose callback resumes it. Holding the primary mouse button during a count jumps it
 * to its final value, and save-data bank events keep the bank labels current while the panel is
 * enabled.
 */
using UnityEngine;
using System.Collections;
using Prime31;

public class GameOverScoresPanel : GameOverPanel
{
    public exSpriteBorder credits, specialCoinsParent, scoresBoard;
    public BravoText highScoreTitle, highScoreValue, creditsValue, specialCoinsValue, playerRank;
    public ExperienceBar experienceBar;
    public string energyCellsKey, specialCoinsKey, scoresKey, newHighScnresKey;
    public AudioClip countSound, countSound2, levelUpSound, highScoreSound, appearSound;
    public Color energyCellsColors, metersColor, bravoCoinsColor, highscoresColor;
    public exSprite[] elementsToChangeColorOnHighScore;
    public GameObject tutorialHighlight;
    public Transform[] objectsToScaleInitially;
    public CheckActiveMultipliers batteriesMultiplier, xpMultiplier;
    public BravoText socreMultiplierInLastPlay;
    private ExperienceModule experienceModule;
    /// <summary>
    /// ApplyTween starts targets at (0.2, 0.1, 1). This config widens x to 1 while keeping the thin
    /// height, and scaleVertically then raises y to 1, so panels open sideways first and then
    /// downward.
    /// </summary>
    private TweenConfig scaleHorizontally = new TweenConfig().scale(new Vector3(1f, 0.1f, 1f));
    private TweenConfig scaleVertically = new TweenConfig().scale(new Vector3(1f, 1f, 1f));
    /// <summary>
    /// Ranks gained this run: OpenAnimation sets it to the rank from saved experience minus the
    /// rank from the experience held before the run.
    /// </summary>
    private int newLevelsQuantity;
    /// <summary>
    /// How many of the gained ranks have already been registered with the rank-upgrade window; both
    /// the count loop and OpenRankWindowBeforeExiting start registering after this many.
    /// </summary>
    private int levelsProcessed;
    /// <summary>
    /// True while the rank window opened by OpenNewRankWindow is showing; the distance count waits
    /// on it frame by frame.
    /// </summary>
    private bool paused;
    /// <summary>
    /// Set once OpenRankWindowBeforeExiting has opened the rank window; after that the distance
    /// count finishes in one step and registers no more ranks.
    /// </summary>
    private bool cancelled;

    private void Awake()
    {
        experienceModule = Blackboard.Instance.GetComponent<ExperienceModule>();
        // Shows the multiplier prefixed with "x", so a multiplier of 2 reads "x2".
        socreMultiplierInLastPlay.SetText(string.Format("x{0}", GameMode.Instance.GetCurrentScoreMultiplier()));
    }

    private void OnEnable()
    {
        // The shop may be absent, so its subscription is skipped when there is no instance; the
        // save-data events are subscribed in every case.
        if (BravoShop.Instance != null)
        {
            BravoShop.Instance.onPurchaseSuccesfull += PurchaseSuccesfull;
        }
        
        Blackboard.Instance.saveData.onBatteryBankChangedEvent += OnBatteriesChanged;
        Blackboard.Instance.saveData.onCoinsBankChangedEvent += OnCoinsChanged;
    }

    private void OnDisable()
    {
        // Removes the save-data handlers added in OnEnable so a disabled panel stops rewriting its
        // bank labels.
        Blackboard.Instance.saveData.onBatteryBankChangedEvent -= OnBatteriesChanged;
        Blackboard.Instance.saveData.onCoinsBankChangedEvent -= OnCoinsChanged;
    }

    public override void Open(bool _forceRefresh = false)
    {
        // The opened flag makes repeated calls start the sequence only once.
        if (!opened)
        {
            opened = true;
            gameObject.SetActive(true);
            // The coroutine runs on GameMode rather than on this object, so it keeps running while
            // OpenNewRankWindow deactivates this GameObject; a coroutine owned by an inactive
            // object would be stopped.
            GameMode.Instance.StartCoroutine(OpenAnimation());
            Everyplay.StopRecording();
        }
    }

    private void OnBatteriesChanged(int _currentAmount, int _newAmount)
    {
        // Shows the first argument, _currentAmount, and ignores _newAmount.
        creditsValue.SetText(_currentAmount.ToString());
    }

    private void OnCoinsChanged(int _currentAmount, int _newAmount)
    {
        specialCoinsValue.SetText(_currentAmount.ToString());
    }

    /// <summary>
    /// Truncates rather than rounds to one decimal by cutting the string one character past the
    /// dot: 12.345 gives "12.3" and 7 gives "7". It uses the current culture's formatting, so when
    /// no dot is present the full string is returned.
    /// </summary>
    private string ParseFloat(float _float)
    {
        string floatString = _float.ToString();
        int dotIndex = floatString.IndexOf('.');
        if (dotIndex != -1)
        {
            floatString = floatString.Substring(0, dotIndex + 2);
        }
        return floatString;
    }

    /// <summary>
    /// Registers every gained rank not yet registered, then tries to open the rank window. Example:
    /// old rank 3, newLevelsQuantity 4 and levelsProcessed 1 give level 4 and levelsLimit 7, so
    /// ranks 5, 6 and 7 are registered. Once cancelled is set it returns false and does nothing; a
    /// successful open sets cancelled.
    /// </summary>
    private bool OpenRankWindowBeforeExiting()
    {
        if (cancelled)
        {
            return false;
        }
        int level = (int)experienceModule.GetRank(GameMode.Instance.GetOldExperience()) + levelsProcessed;
        int levelsLimit = level + (newLevelsQuantity - levelsProcessed);
        for (int i = level + 1; i <= levelsLimit; i++)
        {
            GameHud.Instance.rankReatchedUpgradeAvailible.RegisterRankNewUpgradeAvailible(i);
        }
        bool opened = OpenNewRankWindow();
        if (opened)
        {
            cancelled = true;
        }
        return opened;
    }

    private bool OpenNewRankWindow()
    {
        // Never opens the window on a first-time run.
        if (Blackboard.Instance.firstTime)
        {
            return false;
        }
        // Only when the window actually opens does this panel hide itself, subscribe
        // OnNewRankWindowClosed and set paused so the distance count waits.
        bool opened = GameHud.Instance.rankReatchedUpgradeAvailible.Open();
        if (opened)
        {
            GameHud.Instance.rankReatchedUpgradeAvailible.OnClose += OnNewRankWindowClosed;
            gameObject.SetActive(false);
            paused = true;
        }
        return opened;
    }

    private void OnNewRankWindowClosed()
    {
        // Removes its own subscription so it runs once per window open, then shows the panel again
        // and lets the count continue.
        GameHud.Instance.rankReatchedUpgradeAvailible.OnClose -= OnNewRankWindowClosed;
        gameObject.SetActive(true);
        paused = false;
    }

    private void PurchaseSuccesfull(BravoShopItem _item)
    {
        // Compares by reference against each multiplier's shop item; a purchase matching neither
        // is ignored.
        if (_item == batteriesMultiplier.shopItem)
        {
            batteriesMultiplier.EnableMultiplierIcon();
        }
        else if (_item == xpMultiplier.shopItem)
        {
            xpMultiplier.EnableMultiplierIcon();
        }
    }

    /// <summary>
    /// The order is fixed: read totals, reveal panels, count energy cells, count special coins,
    /// count distance with experience, handle a high score, call UpdateGameDataOnlyOnce, then make
    /// a final rank-window attempt.
    /// </summary>
    private IEnumerator OpenAnimation()
    {
        // Total values are this run's earnings. Old values are the bank amounts shown before
        // counting starts, and each counted unit is added to the Old figure on screen.
        int energyCells = GameMode.Instance.GetPowerItems(GameMode.COIN_TYPE.Total);
        int specialCoins = GameMode.Instance.GetBravoCoins(GameMode.COIN_TYPE.Total);
        int currentCredits = GameMode.Instance.GetPowerItems(GameMode.COIN_TYPE.Old);
        int currentSpecialCoins = GameMode.Instance.GetBravoCoins(GameMode.COIN_TYPE.Old);
        float meters = GameMode.Instance.GetDistance();
        float accumulatedExperience = GameMode.Instance.GetOldExperience();
        // With double coins purchased, only the energy cells are doubled; special coins are not.
        if (Blackboard.Instance.saveData.doubleCoinsPurchased)
        {
            energyCells *= 2;
        }
        int currentLevel = (int)(experienceModule.GetRank(accumulatedExperience));
        // Example: experience before the run at rank 3 and saved experience at rank 5 give
        // newLevelsQuantity 2.
        newLevelsQuantity = (int)(experienceModule.GetRank(Blackboard.Instance.saveData.playerExperience)) - currentLevel;
        creditsValue.SetText(currentCredits);
        specialCoinsValue.SetText(currentSpecialCoins);

        for (int i = 0; i < objectsToScaleInitially.Length; i++)
        {
            Transform transformToAnimate = objectsToScaleInitially[i];
            // Each ApplyTween with 0.15 s lasts 2 * 0.15 + 0.05 = 0.35 s, which matches the waits
            // between stages.
            ApplyTween(transformToAnimate, 0.15f);
        }

        yield return new WaitForSeconds(0.35f);
        ApplyTween(credits.transform, 0.15f);
        ApplyTween(specialCoinsParent.transform, 0.15f);
        SoundManager.Instance.Play2DSound(appearSound, 1f, 0.15f);

        yield return new WaitForSeconds(0.35f);
        creditsValue.gameObject.SetActive(true);
        batteriesMultiplier.EnableMultiplierIcon();
        specialCoinsValue.gameObject.SetActive(true);
        creditsValue.UpdateScale();
        specialCoinsValue.UpdateScale();
        highScoreValue.SetText(0);

        ApplyTween(scoresBoard.transform, 0.15f);
        socreMultiplierInLastPlay.transform.parent.gameObject.SetActive(true);
        SoundManager.Instance.Play2DSound(appearSound, 1f, 0.15f);

        yield return new WaitForSeconds(0.35f);
        yield return new WaitForSeconds(0.25f);
        highScoreValue.gameObject.SetActive(true);
        highScoreTitle.gameObject.SetActive(true);

        highScoreTitle.SetKey(energyCellsKey);
        ApplyColorTotext(highScoreValue, energyCellsColors);
        // A pulse: scale up by 15% and back over two ping-pong iterations.
        TweenConfig scaleTween = new TweenConfig().scale(highScoreValue.transform.localScale * 1.15f);
        scaleTween.loopType = LoopType.PingPong;
        scaleTween.setIterations(2);
        Go.to(highScoreValue.transform, 0.15f, scaleTween);
        if (energyCells > 0)
        {
            SoundManager.Instance.Play2DSound(appearSound, 1f, 0.15f);
        }
        // ENERGY CELLS ANIMATION
        bool batteryCellsCountSkip = false;
        bool bravoCoinsCountSkip = false;
        bool scoresCountSkip = false;
        int auxCounter = 0;
        float time = 1.5f;
        float intervals = 0.05f;
        // Step sizes the count to take about time seconds at one tick per interval: 300 cells give
        // 300 * 0.05 / 1.5 = 10 per tick, or 30 ticks. Totals under 30 give a step below 1, which
        // the loop raises to 1.
        float step = energyCells * intervals / time;
        if (energyCells > 0)
        {
            yield return new WaitForSeconds(0.5f);
        }
        while (auxCounter < energyCells)
        {
            if (step < 1f)
            {
                step = 1f;
            }
            // Trims the last tick so the counter lands exactly on the total: at 295 of 300 with
            // step 10, step becomes 5.
            if (auxCounter + (int)step > energyCells)
            {
                step = energyCells - auxCounter;
            }
            // Holding the button adds the whole remainder to the bank figure at once and ends the
            // loop after this tick.
            if (Input.GetMouseButton(0))
            {
                currentCredits += energyCells - auxCounter;
                auxCounter = energyCells;
                batteryCellsCountSkip = true;
                BravoAnalytics.Instance.LogGAEvent("Battery Cells Count Cancelled");
            }
            else
            {
                auxCounter += (int)step;              
                currentCredits += (int)step;
            }
            highScoreValue.SetText(auxCounter);
            creditsValue.SetText(currentCredits);
            yield return new WaitForSeconds(intervals);
            SoundManager.Instance.Play2DSound(countSound);
        }

        // Once counting ends, colours the updated bank label and pulses it.
        ApplyColorTotext(creditsValue, energyCellsColors);
        scaleTween = new TweenConfig().scale(creditsValue.transform.localScale * 1.15f);
        scaleTween.loopType = LoopType.PingPong;
        scaleTween.setIterations(2);
        Go.to(creditsValue.transform, 0.15f, scaleTween);

        // SPECIAL COINS ANIMATION
        yield return new WaitForSeconds(0.35f);

        // The same title and value labels are reused for coins, so the key, value and colour are
        // switched before counting.
        highScoreTitle.SetKey(specialCoinsKey);         
        highScoreValue.SetText(0);
        scaleTween = new TweenConfig().scale(highScoreValue.transform.localScale * 1.15f);
        scaleTween.loopType = LoopType.PingPong;
        scaleTween.setIterations(2);
        Go.to(highScoreValue.transform, 0.15f, scaleTween);
        if (specialCoins > 0)
        {
            SoundManager.Instance.Play2DSound(appearSound, 1f, 0.15f);
        }
        auxCounter = 0;
        time = 0.5f;
        intervals = 0.05f;
        // Coins count faster: with time 0.5, a total of 50 gives 50 * 0.05 / 0.5 = 5 per tick, or
        // 10 ticks.
        step = specialCoins * intervals / time;
        ApplyColorTotext(highScoreValue, bravoCoinsColor);
        if (specialCoins > 0)
        {
            yield return new WaitForSeconds(0.5f);
        }
        
        while (auxCounter < specialCoins)
        {
            if (step < 1f)
            {
                step = 1f;
            }
            if (auxCounter + (int)step > specialCoins)
            {
                step = specialCoins - auxCounter;
            }
            if (Input.GetMouseButton(0))
            {
                currentSpecialCoins += specialCoins - auxCounter;
                auxCounter = specialCoins;
                bravoCoinsCountSkip = true;
                BravoAnalytics.Instance.LogGAEvent("Bravo Coins Count Cancelled");
            }
            else
            {
                auxCounter += (int)step;               
                currentSpecialCoins += (int)step;
            }
            highScoreValue.SetText(auxCounter);
            specialCoinsValue.SetText(currentSpecialCoins);
            yield return new WaitForSeconds(intervals);
            SoundManager.Instance.Play2DSound(countSound);
        }
        ApplyColorTotext(specialCoinsValue, bravoCoinsColor);
        scaleTween = new TweenConfig().scale(specialCoinsValue.transform.localScale * 1.15f);
        scaleTween.loopType = LoopType.PingPong;
        scaleTween.setIterations(2);
        Go.to(specialCoinsValue.transform, 0.15f, scaleTween);


        // SCORES ANIMATION 
        yield return new WaitForSeconds(0.15f);

        float nextLevelExperience = experienceModule.GetLevelExp(currentLevel + 1);
        float levelExperience = experienceModule.GetLevelExp(currentLevel);
        // Bar fill is the fraction of the current rank's span already earned. With thresholds 1000
        // and 1500 and 1200 experience, progress is 200 / 500 = 0.4. At topLevel it is pinned to
        // 1.
        float progress = (accumulatedExperience - levelExperience) / (nextLevelExperience - levelExperience);
        if (currentLevel == experienceModule.topLevel)
        {
            progress = 1f;
        }
        experienceBar.gameObject.SetActive(true);
        xpMultiplier.EnableMultiplierIcon();
        experienceBar.SetPercentage(progress);
        playerRank.SetText(currentLevel);
        highScoreTitle.SetKey(scoresKey);
        highScoreValue.SetText(0f.ToString());

        ApplyColorTotext(highScoreValue, metersColor);
        float metersCounter = 0;
        time = 2.5f;
        intervals = 0.05f;
        // Distance counts over about 2.5 s, so 500 metres give 10 per tick. Unlike the coin
        // counters, step stays fractional here.
        step = meters * intervals / time;
        // short pause
        yield return new WaitForSeconds(0.5f);
        while (metersCounter < meters)
        {
            if (step < 1f) 
            {
                step = 1f;
            }
            if (metersCounter + step > meters)
            {
                step = meters - metersCounter;
            }
            // cancelled forces the same jump as a held button.
            if (Input.GetMouseButton(0) || cancelled)
            {
                step = meters - metersCounter;
                scoresCountSkip = true;
                BravoAnalytics.Instance.LogGAEvent("Scores Count Cancelled");
            }
            metersCounter += step;
            // Experience is earned per step of distance, so a skip grants the whole remainder in
            // one tick. The clamp keeps the total within the experience needed for the maximum
            // level.
            float experiencePointsToAdd = RunbotSaveGame.GetExperienceBasedOnGamePoints(step);
            accumulatedExperience += experiencePointsToAdd;
            accumulatedExperience = Mathf.Clamp(accumulatedExperience, 0f, experienceModule.maxExperienceToMaxLevel);
            // Rank-ups are handled only below topLevel. If the window from an earlier rank-up is
            // still open, the loop first waits for it to close.
            if (accumulatedExperience >= experienceModule.GetLevelExp(currentLevel + 1) && currentLevel < experienceModule.topLevel)
            {
                while (paused)
                {
                    Debug.Log("Pause 1");
                    yield return new WaitForEndOfFrame();
                }
                // GetRank on the new total can jump several ranks in one tick, for example after a
                // skip.
                currentLevel = (int)experienceModule.GetRank(accumulatedExperience);
                scaleTween = new TweenConfig().scale(playerRank.transform.parent.localScale * 1.4f);
                scaleTween.loopType = LoopType.PingPong;
                scaleTween.setIterations(2);
                Go.to(playerRank.transform.parent, 0.15f, scaleTween);
                playerRank.SetText(currentLevel);
                playerRank.SetColor(new Color(32.0f/255.0f, 231.0f/255.0f, 163.0f/255.0f, 1));
                SoundManager.Instance.Play2DSound(levelUpSound);

                // Registers each rank between the pre-run rank and the new rank that is not yet
                // registered, advancing levelsProcessed. Example: pre-run rank 3, levelsProcessed
                // 0 and new rank 5 register 4 and 5. OpenNewRankWindow may then pause the count.
                if (!cancelled)
                {
                    int originallevel = (int)experienceModule.GetRank(GameMode.Instance.GetOldExperience());
                    for (int i = levelsProcessed; i < currentLevel - originallevel; i++)
                    {
                        levelsProcessed++;
                        int level = originallevel + levelsProcessed;
                        GameHud.Instance.rankReatchedUpgradeAvailible.RegisterRankNewUpgradeAvailible(level);
                    }
                    OpenNewRankWindow();
                }
                // Waits while the window just opened, so the bar and counter resume only after it
                // closes.
                while (paused)
                {
                    Debug.Log("Pause 2");
                    yield return new WaitForEndOfFrame();
                }
            }
            // Recomputed every tick with the possibly new rank, so after a rank-up the bar
            // restarts from that rank's threshold.
            levelExperience = experienceModule.GetLevelExp(currentLevel);
            nextLevelExperience = experienceModule.GetLevelExp(currentLevel + 1);
            progress = (accumulatedExperience - levelExperience) / (nextLevelExperience - levelExperience);
            if (currentLevel >= experienceModule.topLevel)
            {
                progress = 1f;
            }
            experienceBar.SetPercentage(progress);
            highScoreValue.SetText(ParseFloat(metersCounter));
            SoundManager.Instance.Play2DSound(countSound2);
            yield return new WaitForSeconds(intervals);
        }
        // Each skip flag is appended to the event name as True or False.
        BravoAnalytics.Instance.LogGAEvent("Game Over:Animation:Battery Cells Skipped:" + batteryCellsCountSkip);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Animation:BravoCoins Skipped:" + bravoCoinsCountSkip);
        BravoAnalytics.Instance.LogGAEvent("Game Over:Animation:Scores Skipped:" + scoresCountSkip);
        // A run longer than the stored best recolours the board and its listed sprites, posts the
        // distance as an integer score and requests the score list.
        if (meters > Blackboard.Instance.saveData.bestRecord)
        {
            highScoreTitle.SetKey(newHighScnresKey);
            scaleTween = new TweenConfig().scale(scoresBoard.transform.localScale * 1.15f);
            scaleTween.loopType = LoopType.PingPong;
            scaleTween.setIterations(2);
            Go.to(scoresBoard.transform, 0.15f, scaleTween);
            foreach (exSprite sprite in elementsToChangeColorOnHighScore)
            {
                sprite.color = highscoresColor;
            }
            scoresBoard.color = highscoresColor;
            ApplyColorTotext(highScoreValue, highscoresColor);
            SoundManager.Instance.Play2DSound(highScoreSound);
            GameHud.Instance.facebookScores.PostFacebookScores((int)meters);
            GameHud.Instance.facebookScores.RequestScores(BravoFacebookManager.Instance.facebookAppId, true);
        }
        GameMode.Instance.UpdateGameDataOnlyOnce(true);

        yield return new WaitForSeconds(0.5f);
        // Last attempt to show the rank window; it does nothing on a first-time run or when the
        // window does not open.
        OpenNewRankWindow();
    }

    /// <summary>
    /// Activates the target, collapses it to (0.2, 0.1, 1), then plays the two scale configs in
    /// sequence with a 0.05 s gap, each lasting _duration.
    /// </summary>
    private void ApplyTween(Transform _target, float _duration)
    {
        _target.gameObject.SetActive(true);
        _target.localScale = new Vector3(0.2f, 0.1f, 1);
        Tween horizontalTween = new Tween(_target, _duration, scaleHorizontally);
        Tween verticalTween = new Tween(_target, _duration, scaleVertically);
        TweenChain tweenChain = new TweenChain();
        tweenChain.append(horizontalTween).appendDelay(0.05f).append(verticalTween);
        tweenChain.play();
    }

    private void ApplyColorTotext(BravoText _text, Color _color)
    {
        // The colour is rebuilt from RGB only, so alpha becomes 1 whatever _color's alpha is.
        _text.SetColor(new Color(_color.r, _color.g, _color.b));
    }
}

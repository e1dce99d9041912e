// Ads, rewarded video, analytics and recording, each through the game's code in front of the service
// stand-ins; what the services answer comes back by the callbacks the game listens to.
using System.Collections.Generic;
using System.Threading;
using com.adjust.sdk;
using com.gi.adslibrary;
using SponsorPay;
using UnityEngine;
using Xunit;

public class ServicesTests : GameTest
{
	/// <summary>
	/// Collects the text of every Unity log message. The tests assert on exact message strings.
	/// </summary>
	readonly List<string> log = new List<string>();

	public ServicesTests()
	{
		// xUnit builds a new instance for each test, so each test registers its own callback into
		// a fresh list.
		Application.RegisterLogCallback((_text, _stack, _type) => log.Add(_text));
	}

	[Fact]
	public void TheInterstitialIsCachedShownAndDismissedThenWaitsTheServersInterval()
	{
		string url;
		// The served JSON sets the full-screen interval to 2. Its address comes back in url for
		// LoadServerData.
		Serve("{\"versionNumber\": 2, \"intersitialOpenTime\": 2}", out url);
		Make("ServerData", go => go.AddComponent<LoadServerData>().serverURL = url);
		AdsManager ads = AdsManager.Instance;
		// The 5 ms sleep on each check gives the download real time to finish. The test waits up
		// to 10 s of loop time for the interval to read 2 from the server.
		Assert.True(Loop.RunUntil(() => { Thread.Sleep(5); return ads.timeToPassBetweenFullScreenAds == 2f; }, 10f, Frame));
		int shown = 0, dismissed = 0;
		ads.onInterstitialShown += () => shown++;
		ads.onInterstitialDismiss += () => dismissed++;
		ads.ShowBanner(true);
		Assert.True(AdsLibBinding.BannerShown);

		// The ad must be cached before ShowFullScreenAd will show it.
		ads.CacheFullScreenAd();
		Assert.True(GAdsLibManager.IsInterstitialCached());
		ads.ShowFullScreenAd(false, false);
		Assert.True(ads.isShowingInterstitial && shown == 1);
		// Showing the interstitial also tracks an Adjust event with this token.
		Assert.Contains("YOUR_ADJUST_EVENT_TOKEN", Adjust.trackedEventTokens);
		// Closing the ad from the binding side is what clears isShowingInterstitial and raises
		// onInterstitialDismiss.
		AdsLibBinding.CloseInterstitial();
		Assert.False(ads.isShowingInterstitial);
		Assert.Equal(1, dismissed);

		// A second show within the server's 2 s interval is refused: shown stays at 1 and "too
		// soon" is logged.
		ads.CacheFullScreenAd();
		ads.ShowFullScreenAd(false, false);
		Assert.Equal(1, shown);
		Assert.Contains("[AdsManager.ShowFullScreenAd] too soon...", log);
	}

	[Fact]
	public void WithAndroidAdsOffOnTheServerOrBoughtAwayNoAdIsServed()
	{
		Make("ServerData", go => go.AddComponent<LoadServerData>());
		// Replaces the loaded server data so Android ads read as turned off.
		LoadServerData.Instance.serverDataSave = new ServerDataSave { enableAndroidAds = false };
		AdsManager ads = AdsManager.Instance;
		int dismissed = 0;
		ads.onInterstitialDismiss += () => dismissed++;
		ads.ShowBanner(true);
		ads.CacheFullScreenAd();
		ads.ShowFullScreenAd(false, false);
		Assert.Contains("[AdsManager.OnInterstitialFailedCached] no ad", log);
		// With its first argument true, the failed show still raises onInterstitialDismiss once,
		// so listeners waiting for a dismissal are released.
		ads.ShowFullScreenAd(true, false);
		Assert.Contains("[AdsManager.OnInterstitialFailed] no ad", log);
		Assert.Equal(1, dismissed);
		Assert.False(AdsLibBinding.BannerShown || ads.isShowingInterstitial);

		// Once ads are bought away, a show with both flags set does not reach the ads library at
		// all: no "[AdsLib]" line is logged.
		Blackboard.Instance.RemoveAds();
		log.Clear();
		ads.ShowFullScreenAd(true, true);
		Assert.DoesNotContain(log, l => l.StartsWith("[AdsLib]"));
	}

	[Fact]
	public void AFinishedVideoRaisesTheCreditedCoinsAndAClosedOneRaisesAborted()
	{
		// requestCoins is set before the first frame, when the manager starts.
		FyberManager fyber = Make("Fyber", go => go.AddComponent<FyberManager>().requestCoins = true).GetComponent<FyberManager>();
		Loop.Step(Frame);
		// Each finished video pays 30.
		SponsorPayPluginMonoBehaviour.PluginInstance.coinsPerVideo = 30;
		List<double> watched = new List<double>();
		int aborted = 0;
		fyber.OnVideoWatched += _coins => watched.Add(_coins);
		fyber.OnVideoAborted += () => aborted++;

		fyber.WatchVideo();
		// No credit arrives in the first 10 s. The coins come later, through OnVideoWatched.
		Loop.Run(10f);
		Assert.Empty(watched);
		Assert.True(Loop.RunUntil(() => watched.Count > 0, 10f, Frame));
		Assert.Equal(new double[] { 30 }, watched);

		fyber.WatchVideo();
		Loop.Run(5f);
		// Closing the video 5 s in raises OnVideoAborted once. Even after 15 s more there is no
		// second credit.
		SponsorPayPluginMonoBehaviour.PluginInstance.CloseVideo();
		Loop.Run(15f);
		Assert.Equal(1, aborted);
		Assert.Single(watched);
	}

	[Fact]
	public void AfterARetryOnlyTheGameScenesNewVideoManagerAnswersAndItsVideoPays()
	{
		Loop.RegisterScene("Game", () => new GameObject("FyberManager").AddComponent<FyberManager>().requestCoins = true);
		// The Game scene is loaded twice, so the first FyberManager is replaced by the second
		// scene's.
		Application.LoadLevel("Game");
		Loop.Step(Frame);
		Application.LoadLevel("Game");
		Loop.Step(Frame);
		SponsorPayPluginMonoBehaviour.PluginInstance.coinsPerVideo = 25;
		List<double> watched = new List<double>();
		FyberManager.Instance.OnVideoWatched += _coins => watched.Add(_coins);
		FyberManager.Instance.WatchVideo();
		Assert.True(Loop.RunUntil(() => watched.Count > 0, 20f, Frame));
		Assert.Equal(new double[] { 25 }, watched);
		// Exactly one "OFFERS AVAILABLE" line and no error show that only the surviving manager
		// answered.
		Assert.Single(log, l => l == "OFFERS AVAILABLE");
		Assert.DoesNotContain(log, l => l.Contains("[ERROR]"));
	}

	[Fact]
	public void AnalyticsSendDesignEventsWithValuesAndAdjustStartsWithItsSettings()
	{
		// 300 s played is the 5-minute mark that triggers the "First 5 minutes" design events. The
		// battery balance of 1500 is sent as their value.
		Blackboard.Instance.saveData.totalPlayedSeconds = 300;
		Blackboard.Instance.saveData.batteryCells = 1500;
		Loop.Step(Frame);
		// Two frames are stepped so the analytics can react to the new totals.
		Loop.Step(Frame);
		Assert.Contains("[GameAnalytics] NewEvent First 5 minutes:Battery Balance 1500", log);
		// Only one rank event is sent.
		Assert.Single(log, l => l.StartsWith("[GameAnalytics] NewEvent First 5 minutes:Rank"));
		Assert.NotNull(GameObject.Find("BravoAnalytics(Clone)"));

		Make("Adjust", go => {
			Adjust adjust = go.AddComponent<Adjust>();
			adjust.environment = AdjustEnvironment.Production;
			adjust.eventBuffering = true;
			go.AddComponent<AutoAdjustSetter>().androidToken = "android-token";
		});
		// AutoAdjustSetter starts Adjust with the Android token, the environment and buffering
		// taken from the Adjust component.
		Assert.Contains("[Adjust] start android-token Production log Info buffered", log);
	}

	/// <summary>The pause menu's mission list, which this test does not look at.</summary>
	class MissionList : GameOverMissionsPanel
	{
		/// <summary>
		/// Opening does nothing, so the pause menu can open without a built missions panel.
		/// </summary>
		public override void Open(bool _forceRefresh = false) { }
	}

	static GameObject Idle(string _name, params System.Type[] _components)
	{
		// The object is made inactive right after creation, so the components handed in stay
		// dormant. Each one only fills a field.
		GameObject go = new GameObject(_name, _components);
		go.SetActive(false);
		return go;
	}

	[Fact]
	public void TheRunIsRecordedWithItsPausesAndTheGameOverButtonPlaysItWithTheRunsMetadata()
	{
		Blackboard.Instance.demoVersion = true;
		Make("Everyplay", go => {
			BravoEveryplayManager e = go.AddComponent<BravoEveryplayManager>();
			e.autoDisableEveryplayPerDevice = false;
			e.enableEveryplay = true;
		});
		GameMode mode = Make("GameMode", go => {
			GameMode m = go.AddComponent<GameMode>();
			m.difficulty = new MinMax();
			go.AddComponent<PursuitVoices>();
			m.enabled = false;
		}).GetComponent<GameMode>();
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		PauseMenu pause = Make("Pause", go => {
			go.transform.parent = new GameObject("Hud").transform;
			PauseMenu p = go.AddComponent<PauseMenu>();
			p.continueButton = p.retryButton = p.exitButton = Idle("Button").AddComponent<SpriteBorderButton>();
			p.menuPauseElements = new GameObject("PauseElements");
			p.missionPanelAnchor = new GameObject("Anchor").transform;
			GameObject count = Idle("CountDown");
			count.AddComponent<TextMesh>();
			p.countDown = count.AddComponent<BravoTextMesh>();
			p.missionPanel = Idle("Missions").AddComponent<MissionList>();
		}).GetComponent<PauseMenu>();

		mode.gameState = GameMode.GAME_STATE.RUNNING;
		// Recording starts with play. The run is 2 s, then the pause stays open for 1 s, then 2 s
		// more.
		mode.StartPlaying();
		Loop.Run(2f);
		pause.Open();
		Loop.Run(1f);
		pause.ContinueAction();
		Loop.Run(2f);
		Assert.True(Everyplay.IsRecording && !Everyplay.IsPaused);
		pause.Close(true, false);
		// The recording measures 4 s out of 5, so the second spent paused is not counted.
		// Precision is one decimal.
		Assert.Equal(4f, Everyplay.LastRecordingLength, 1);

		Camera hud = Make("HudCamera", go => {
			go.AddComponent<Camera>().orthographic = true;
			go.AddComponent<InputManager>();
			// An orthographic camera at z -10 looking at the origin, with InputManager turning
			// mouse input into button presses.
			go.transform.position = new Vector3(0, 0, -10);
		}).camera;
		GameObject button = Make("EveryplayButton", go => {
			go.AddComponent<BoxCollider>();
			go.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(2, 2);
			go.AddComponent<SpriteBorderButton>();
		});
		GameOverLeaderboardPanel panel = Make("Leaderboard", go => {
			GameOverLeaderboardPanel p = go.AddComponent<GameOverLeaderboardPanel>();
			p.everyPlayButton = button.GetComponent<SpriteBorderButton>();
			p.postScores = Idle("Post").AddComponent<FacebookPost>();
			p.reward = Idle("Reward").AddComponent<FacebookReward>();
			p.facebookText = Idle("Text", typeof(TextMesh)).AddComponent<BravoTextMesh>();
			p.loginBackground = new GameObject("Login");
		}).GetComponent<GameOverLeaderboardPanel>();
		// Opening the panel writes the run's metadata to the recording, with difficulty "Casual"
		// for this mode.
		panel.Open();
		Assert.Equal("Casual", Everyplay.Metadata["Difficulty"]);
		// The button's world position is projected to screen pixels. Pressing for one frame and
		// releasing on the next counts as a click.
		Input.mousePosition = hud.WorldToScreenPoint(button.transform.position);
		Input.SetMouseButton(0, true);
		Loop.Step(Frame);
		Input.SetMouseButton(0, false);
		Loop.Step(Frame);
		Assert.Contains("[Everyplay] PlayLastRecording: playing 4.0 s", log);
	}
}

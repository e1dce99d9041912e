// Facebook through the sign-in stand-in: a login call opens the session a frame later as a user who
// accepts would, and the graph answers from the player, the friends a test adds and the scores posted.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

/// <summary>
/// Tests the game's Facebook components by building the kept manager and the buttons a test needs,
/// tapping them through an orthographic HUD camera, stepping the loop frame by frame and checking
/// the manager's statics, object active states, save data and the captured log lines. Sign-in state
/// lives in statics, so the constructor and Dispose both reset it through SignedOut. The log
/// callback is registered for the life of each test and removed at teardown.
/// </summary>
public class FacebookTests : GameTest, IDisposable
{
	/// <summary>
	/// Every logged message text in arrival order; tests only check whether an exact line is
	/// present, not where it falls.
	/// </summary>
	readonly List<string> log = new List<string>();
	/// <summary>
	/// Built by the first Tap and reused by later taps in the same test.
	/// </summary>
	Camera hud;

	public FacebookTests()
	{
		// A previous test may have left Instance pointing at an object from its scene, which
		// Manager() would then return instead of building a new one.
		SignedOut.Forget();
		Application.RegisterLogCallback((_text, _stack, _type) => log.Add(_text));
	}

	public new void Dispose()
	{
		// The callback closes over this instance's list; clearing it keeps later tests' messages
		// out of it.
		Application.RegisterLogCallback(null);
		base.Dispose();
		SignedOut.Forget();
	}

	/// <summary>The game keeps its sign-in state in statics; this puts them as at a fresh start of the program.</summary>
	public class SignedOut : BravoFacebookManager
	{
		/// <summary>
		/// Subclassing gives access to the manager's statics. Nulling Instance makes the next
		/// Manager() call build a fresh object.
		/// </summary>
		public static void Forget() { Instance = null; IsLogged = HasAccesToken = AllInfoReady = false; UserId = UserName = null; }
	}

	/// <summary>The kept Facebook object as the scene holds it.</summary>
	public static BravoFacebookManager Manager()
	{
		// Tests that call both Manager() and LogIn() get the same object, so its components are
		// added only once.
		if (BravoFacebookManager.Instance != null) return BravoFacebookManager.Instance;
		return Make("Facebook", go => {
			go.AddComponent<BravoFacebookManager>().facebookAppId = "app";
			go.AddComponent<RunbotFacebookActions>();
		}).GetComponent<BravoFacebookManager>();
	}

	/// <summary>Signs in through the game's manager, as its login button does.</summary>
	public static void LogIn()
	{
		FacebookCombo.loginWithReadPermissions(Manager().readPermissions);
		// Fails the test if the player's info isn't read within one second of frames, for example
		// if the session never opens.
		Assert.True(Loop.RunUntil(() => BravoFacebookManager.AllInfoReady, 1f, Frame));
	}

	/// <summary>
	/// Callers place buttons at x 0, 3 and 6 so that their colliders never overlap under the one
	/// camera.
	/// </summary>
	static SpriteBorderButton Button(GameObject _go, float _x)
	{
		_go.AddComponent<exSpriteBorder>();
		_go.AddComponent<MeshRenderer>().material.mainTexture = new Texture2D(2, 2);
		_go.AddComponent<BoxCollider>();
		_go.transform.position = new Vector3(_x, 0, 0);
		return _go.AddComponent<SpriteBorderButton>();
	}

	void Tap(Component _button)
	{
		// The camera sits at z -10 facing the z 0 plane where every button is placed.
		if (hud == null) hud = Make("HudCamera", go => {
			go.AddComponent<Camera>().orthographic = true;
			go.AddComponent<InputManager>();
			go.transform.position = new Vector3(0, 0, -10);
		}).camera;
		// Projecting the button's world position puts the pointer over its collider.
		Input.mousePosition = hud.WorldToScreenPoint(_button.transform.position);
		// The press and the release fall on separate frames, so the button sees a down and then an
		// up.
		Input.SetMouseButton(0, true);
		Loop.Step(Frame);
		Input.SetMouseButton(0, false);
		Loop.Step(Frame);
	}

	static FacebookLoginButton LoginButton()
	{
		return Make("Login", go => go.AddComponent<FacebookLoginButton>().loginButton = Button(go, 0)).GetComponent<FacebookLoginButton>();
	}

	[Fact]
	public void TheLoginButtonSignsInWithReadThenPublishPermissionsReadsThePlayerAndPostsTheBestRecord()
	{
		// Set before login so that the score posted after publish permissions are granted is 420.
		Blackboard.Instance.saveData.bestRecord = 420;
		Manager();
		FacebookLoginButton login = LoginButton();
		// One frame lets the new components start; the session is still closed at this point.
		Loop.Step(Frame);
		Assert.False(FacebookCombo.isSessionValid());
		Tap(login.loginButton);
		Assert.True(Loop.RunUntil(() => BravoFacebookManager.AllInfoReady, 1f, Frame));
		// The login button hides one frame after the info is ready, not in the same frame.
		Loop.Step(Frame);
		Assert.False(login.gameObject.activeSelf);
		Assert.Equal("10001", BravoFacebookManager.UserId);
		Assert.Equal(Environment.UserName, BravoFacebookManager.UserName);
		Assert.Contains("[Facebook] loginWithPublishPermissions publish_actions", log);
		Assert.Contains("[FACEBOOK] Score post suceeded? True", log);
	}

	[Fact]
	public void LogoutEndsTheSessionClearsThePlayerAndShowsTheLoginButtonAgain()
	{
		LogIn();
		FacebookLoginButton login = LoginButton();
		// Placed at x 3, so the tap misses the login button at x 0.
		FacebookLogoutButton logout = Make("Logout", go => go.AddComponent<FacebookLogoutButton>().facebookActionButton = Button(go, 3)).GetComponent<FacebookLogoutButton>();
		Loop.Step(Frame);
		Assert.False(login.gameObject.activeSelf);
		Tap(logout.facebookActionButton);
		// The logout completes within the tap's two frames, with no further waiting.
		Assert.False(FacebookCombo.isSessionValid());
		Assert.False(BravoFacebookManager.IsLogged || BravoFacebookManager.AllInfoReady);
		Assert.Null(BravoFacebookManager.UserId);
		Assert.True(login.gameObject.activeSelf);
		Assert.False(logout.gameObject.activeSelf);
		// Logging in again must bring the logout button back, so visibility follows the session in
		// both directions.
		Tap(login.loginButton);
		Assert.True(Loop.RunUntil(() => BravoFacebookManager.AllInfoReady, 1f, Frame));
		Assert.True(logout.gameObject.activeSelf);
	}

	static FacebookScoreRow Row(string _name, Transform _parent)
	{
		return Make(_name, go => {
			go.transform.parent = _parent;
			go.AddComponent<TextMesh>();
			go.AddComponent<MeshRenderer>();
			FacebookScoreRow row = go.AddComponent<FacebookScoreRow>();
			row.facebookPicture = go;
			// A null parent marks the player's own row, which gets a position text in place of a
			// name text. The picture is the row's own object, so its texture name is what the
			// assertions compare.
			if (_parent != null) row.userName = go.AddComponent<BravoTextMesh>();
			else row.leaderboardPosition = go.AddComponent<BravoTextMesh>();
		}).GetComponent<FacebookScoreRow>();
	}

	static string[] Names(FacebookScores _scores)
	{
		// The player row is created without a parent, so it never appears among these names.
		return Array.ConvertAll(_scores.GetComponentsInChildren<FacebookScoreRow>(), _row => _row.GetComponent<TextMesh>().text);
	}

	[Fact]
	public void FriendsScoresFillTheRowsAndThePlayersScoreIsPostedAndShownInPlace()
	{
		// Ranks work out as Ann 900, Bob 800, Cid 700, the player 650, then Dan 600, which puts
		// the player fourth and explains the "4." asserted below.
		FacebookManager.addFriend("a", "Ann", 900);
		FacebookManager.addFriend("b", "Bob", 800);
		FacebookManager.addFriend("c", "Cid", 700);
		FacebookManager.addFriend("d", "Dan", 600);
		Blackboard.Instance.saveData.bestRecord = 650;
		Manager();
		FacebookScores scores = Make("Scores", go => {
			FacebookScores s = go.AddComponent<FacebookScores>();
			// With two rows only Ann and Bob fit, so the player's fourth place is shown in the
			// separate row.
			s.maxRows = 2;
			s.rowSeparation = 1;
			s.exampleRow = Row("Row", go.transform);
			s.userScoreRow = Row("PlayerRow", null);
		}).GetComponent<FacebookScores>();
		Loop.Step(Frame);
		// The table stays hidden while no one is signed in.
		Assert.False(scores.gameObject.activeSelf);
		LogIn();
		Loop.Run(0.2f);
		Assert.Equal(new[] { "Ann", "Bob" }, Names(scores));
		Assert.Equal("a", scores.GetComponentInChildren<FacebookScoreRow>().renderer.material.mainTexture.name);
		Assert.True(scores.userScoreRow.gameObject.activeSelf);
		Assert.Equal("4.", scores.userScoreRow.GetComponent<TextMesh>().text);
		Assert.Equal(BravoFacebookManager.UserId, scores.userScoreRow.renderer.material.mainTexture.name);
		// 1000 beats Ann's 900, so the player enters the table first and the separate player row
		// hides.
		scores.PostFacebookScores(1000);
		Loop.Run(0.2f);
		Assert.Equal(new[] { Environment.UserName, "Ann", "Bob" }, Names(scores));
		Assert.False(scores.userScoreRow.gameObject.activeSelf);

		// After another refresh the table goes with its scene; a picture that comes later no longer
		// reaches it.
		scores.PostFacebookScores(1000);
		Loop.Run(0.2f);
		GameObject.Destroy(scores.gameObject);
		Loop.Step(Frame);
		// The texture is cleared so that the assertion below can tell whether the picture request
		// wrote to the row.
		scores.userScoreRow.renderer.material.mainTexture = null;
		BravoFacebookManager.Instance.RequestProfilePicture(BravoFacebookManager.UserId);
		Assert.Null(scores.userScoreRow.renderer.material.mainTexture);
	}

	[Fact]
	public void ShareSharesAndPaysItsRewardOnEachSuccessButNotOnCancel()
	{
		LogIn();
		int batteries = Blackboard.Instance.saveData.batteryCells;
		FacebookPost post = Make("Share", go => {
			FacebookReward reward = go.AddComponent<FacebookReward>();
			reward.buttonOpenDialog = Button(go, 3);
			// A DIALOG reward of 50 pays on each successful share: two successes and one cancel
			// below give +100.
			reward.rewardType = FacebookReward.ACTION_TO_REWARD.DIALOG;
			reward.quantity = 50;
			go.AddComponent<FacebookPost>().facebookActionButton = reward.buttonOpenDialog;
		}).GetComponent<FacebookPost>();
		Loop.Step(Frame);
		Tap(post.facebookActionButton);
		Loop.Step(Frame);
		Assert.Contains("[GameAnalytics] NewEvent Facebook:Post:Posted:True", log);
		// Makes the next dialog report a cancel; the reward must not be paid for it.
		FacebookManager.userCancels = true;
		Tap(post.facebookActionButton);
		Loop.Step(Frame);
		Assert.Contains("[GameAnalytics] NewEvent Facebook:Post:Posted:Error", log);
		FacebookManager.userCancels = false;
		Tap(post.facebookActionButton);
		Loop.Step(Frame);
		Assert.Equal(batteries + 100, Blackboard.Instance.saveData.batteryCells);
	}

	[Fact]
	public void TheImageButtonRendersItsCameraToPngAndPostsIt()
	{
		LogIn();
		FacebookPostImageButton button = Make("PostImage", go => {
			FacebookPostImageButton b = go.AddComponent<FacebookPostImageButton>();
			b.facebookActionButton = Button(go, 3);
			// The camera is on its own object, which the button deactivates after posting.
			b.cameraToPost = new GameObject("PhotoCamera").AddComponent<Camera>();
		}).GetComponent<FacebookPostImageButton>();
		Loop.Step(Frame);
		Tap(button.facebookActionButton);
		Loop.Step(Frame);
		Assert.Contains("Posted", log);
		Assert.False(button.cameraToPost.gameObject.activeSelf);
	}

	[Fact]
	public void TheInviteButtonOpensTheInviteDialog()
	{
		LogIn();
		FacebookInvite invite = Make("Invite", go => go.AddComponent<FacebookInvite>().facebookActionButton = Button(go, 3)).GetComponent<FacebookInvite>();
		Loop.Step(Frame);
		Tap(invite.facebookActionButton);
		Assert.Contains("[Facebook] showAppInviteDialog https://store.example/app/runbot", log);
		Assert.Contains("[GameAnalytics] NewEvent FacebookInvite", log);
	}

	static FacebookReward LoginReward(FacebookLoginButton _login)
	{
		return Make("LoginReward", go => {
			FacebookReward reward = go.AddComponent<FacebookReward>();
			reward.buttonOpenDialog = _login.loginButton;
			reward.rewardType = FacebookReward.ACTION_TO_REWARD.LOGIN;
			reward.quantity = 500;
			reward.rewardId = "loginReward";
			// With oneTime and a rewardId, a second login pays nothing; the test that follows
			// checks the total stays at +500.
			reward.oneTime = true;
		}).GetComponent<FacebookReward>();
	}

	[Fact]
	public void TheLoginRewardIsPaidOnceWhenTheUserAcceptsAndNotOnCancel()
	{
		Manager();
		FacebookLoginButton login = LoginButton();
		FacebookReward reward = LoginReward(login);
		int batteries = Blackboard.Instance.saveData.batteryCells;
		Loop.Step(Frame);
		FacebookManager.userCancels = true;
		// A cancelled login leaves the player signed out and the login button still showing.
		Tap(login.loginButton);
		Loop.Run(0.2f);
		Assert.False(BravoFacebookManager.IsLogged);
		Assert.True(login.gameObject.activeSelf);
		Assert.Contains("[FACEBOOK] Error with dialog: The user cancelled the login", log);
		FacebookManager.userCancels = false;
		Tap(login.loginButton);
		Assert.True(Loop.RunUntil(() => BravoFacebookManager.AllInfoReady, 1f, Frame));
		Assert.Equal(batteries + 500, Blackboard.Instance.saveData.batteryCells);
		Assert.False(reward.gameObject.activeSelf);
		// Logging out directly and then logging in again exercises the oneTime rule without a new
		// reward object.
		BravoFacebookManager.Instance.LogOut();
		Tap(login.loginButton);
		Assert.True(Loop.RunUntil(() => BravoFacebookManager.AllInfoReady, 1f, Frame));
		Assert.Equal(batteries + 500, Blackboard.Instance.saveData.batteryCells);
	}

	/// <summary>
	/// Resets the sign-in statics and rebuilds a main-menu set of objects, then runs half a second
	/// for the reminder to decide whether to show. Tests call it again after Loop.Quit to act as a
	/// new session while the saved game carries over.
	/// </summary>
	internal static FacebookLogingPopupReminder Reminder()
	{
		SignedOut.Forget();
		Manager();
		Make("BackButtonManager", go => go.AddComponent<BackButtonManager>());
		FacebookLoginButton login = LoginButton();
		FacebookReward reward = LoginReward(login);
		GameObject daily = new GameObject("DailyRewards");
		daily.SetActive(false);
		daily.AddComponent<RunbotDailyRewards>().dailyRewardPopUp = new GameObject("DailyRewardPopUp");
		daily.GetComponent<RunbotDailyRewards>().dailyRewardPopUp.transform.parent = daily.transform;
		FacebookLogingPopupReminder reminder = Make("FacebookPopUp", go => {
			go.AddComponent<TextMesh>();
			go.AddComponent<MeshRenderer>();
			FacebookLogingPopupReminder r = go.AddComponent<FacebookLogingPopupReminder>();
			r.enableFacebookPopUp = true;
			r.facebookText = go.AddComponent<BravoTextMesh>();
			// Placed at x 6, clear of the login button at x 0.
			r.closeButton = Make("Close", c => Button(c, 6)).GetComponent<SpriteBorderButton>();
			r.loginButton = login.loginButton;
			r.reward = reward;
			r.dailyRewards = daily.GetComponent<RunbotDailyRewards>();
		}).GetComponent<FacebookLogingPopupReminder>();
		Loop.Run(0.5f);
		return reminder;
	}

	[Fact]
	public void TheLoginReminderShowsFromTheSecondSessionUntilTheLoginRewardIsTaken()
	{
		// In the first session the reminder stays off.
		Assert.False(Reminder().Enabled);
		// Saving with the tutorial done and then quitting makes the next Reminder() call a second
		// session.
		Blackboard.Instance.showTutorial = false;
		Blackboard.Instance.SaveGame();
		Loop.Quit();
		FacebookLogingPopupReminder reminder = Reminder();
		Assert.True(reminder.Enabled);
		Assert.Equal(Vector3.zero, reminder.transform.position);
		// While the reminder shows, the back button manager's state machine is in the reminder's
		// state.
		Assert.Same(BackButtonManager.Instance.facebookPopUpMainMenuState, BackButtonManager.Instance.Fsm.GetCurrentState());
		Tap(reminder.loginButton);
		Assert.True(Loop.RunUntil(() => BravoFacebookManager.AllInfoReady, 1f, Frame));
		Assert.False(reminder.gameObject.activeSelf);
		Loop.Quit();
		// Once the login reward has been taken, later sessions no longer show the reminder.
		Assert.False(Reminder().Enabled);
	}
}

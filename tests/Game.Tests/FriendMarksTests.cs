// Friends' marks in a run: a player signed in before the run sees a mark on the track ahead each
// time the run passes a friend's score; on the main menu the back key closes the login reminder.
using System;
using System.Collections.Generic;
using Prime31;
using UnityEngine;
using Xunit;

public class FriendMarksTests : GameTest, IDisposable
{
	readonly List<string> log = new List<string>();

	public FriendMarksTests()
	{
		FacebookTests.SignedOut.Forget();
	}

	public new void Dispose()
	{
		Application.RegisterLogCallback(null);
		base.Dispose();
		FacebookTests.SignedOut.Forget();
	}

	/// <summary>The run's scene with the HUD's friends' table and the mark, signed in before it loads.</summary>
	RunScene Scene(out FacebookFriendMark _mark)
	{
		FacebookTests.LogIn();
		RunScene s = RunScene.Build();
		Application.RegisterLogCallback((_text, _stack, _type) => { log.Add(_text); if (_type == LogType.Error || _type == LogType.Exception) s.errors.Add(_text); });
		s.hud.facebookScores = Make("FacebookScores", go => go.AddComponent<FacebookScores>().exampleRow = Make("Row", r => r.AddComponent<FacebookScoreRow>()).GetComponent<FacebookScoreRow>()).GetComponent<FacebookScores>();
		_mark = Make("FriendMark", go => {
			go.AddComponent<AudioSource>();
			go.AddComponent<SphereCollider>();
			FacebookFriendMark m = go.AddComponent<FacebookFriendMark>();
			GameObject spin = new GameObject("Spin");
			spin.transform.parent = go.transform;
			m.photo = new GameObject("Photo").AddComponent<MeshRenderer>();
			m.photo.transform.parent = spin.transform;
			m.explodeParticles = new GameObject("Explode").AddComponent<ParticleSystem>();
			m.explodeParticles.transform.parent = go.transform;
			m.sound = new AudioClip { name = "FriendPassed" };
		}).GetComponent<FacebookFriendMark>();
		s.gameMode.facebookFriendMark = _mark.gameObject;
		return s;
	}

	[Fact]
	public void OnceTheRunPassesAFriendsScoreTheMarkShowsTheirPictureTwoUnitsBeforeTheNextModule()
	{
		// New players post a best record of zero, as the player here does on signing in: they get no mark.
		FacebookManager.addFriend("z", "Zed", 0);
		FacebookManager.addFriend("y", "Yan", 0);
		FacebookManager.addFriend("a", "Ann", 20);
		FacebookManager.addFriend("b", "Bob", 40);
		FacebookFriendMark mark;
		RunScene s = Scene(out mark);
		s.StartRun();
		Loop.Run(2.5f, Frame);
		// The score counts from two seconds into the level, half of each 30-long module at this difficulty.
		for (Module m = s.startModule; s.gameMode.GetDistance() < 20; m = s.director.lastModule) s.Enter(m);
		Loop.Step(Frame);
		Near(new Vector3(88, 2, 0), mark.transform.position);
		Assert.Equal("a", mark.photo.material.mainTexture.name);
		s.Enter(s.director.lastModule);
		Loop.Step(Frame);
		Near(new Vector3(118, 2, 0), mark.transform.position);
		Assert.Equal("b", mark.photo.material.mainTexture.name);
		Assert.DoesNotContain(log, _line => _line.StartsWith("[FACEBOOK] SETUP FRIEND PROFILE: Zed") || _line.StartsWith("[FACEBOOK] SETUP FRIEND PROFILE: Yan"));
		// The player runs through it: it bursts with its sound.
		mark.gameObject.SendMessage("OnTriggerEnter", s.player.collider);
		Assert.True(mark.explodeParticles.gameObject.activeSelf);
		Assert.True(mark.audio.isPlaying);
		Assert.Empty(s.errors);
	}

	[Fact]
	public void EscapeOnTheMainMenuClosesTheLoginReminderAndGivesTheBackKeyBackToTheMenu()
	{
		Loop.RegisterScene("MainMenu", () => { });
		Application.LoadLevel("MainMenu");
		Blackboard.Instance.firstTime = false;
		FacebookLogingPopupReminder reminder = FacebookTests.Reminder();
		Assert.True(reminder.Enabled);
		Application.RegisterLogCallback((_text, _stack, _type) => log.Add(_text));
		Key(KeyCode.Escape);
		Assert.False(reminder.gameObject.activeSelf);
		Assert.Same(BackButtonManager.Instance.mainMenuState, BackButtonManager.Instance.Fsm.GetCurrentState());
		Assert.Contains("[GameAnalytics] NewEvent Facebook:Reminder:Close", log);
		// Back on the main menu within the reminder's minute, it stays away.
		Application.LoadLevel("MainMenu");
		Assert.False(FacebookTests.Reminder().Enabled);
	}
}

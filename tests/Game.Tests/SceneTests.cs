// Scene changes go through SceneLoader: the kept Blackboard hears of it first, the loading screen
// covers the load, and the new scene is in place when OnSceneLoaded is raised.
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class SceneTests : GameTest
{
	[Fact]
	public void LoadingASceneWarnsTheBlackboardShowsTheLoadingScreenThenRaisesOnSceneLoaded()
	{
		List<string> heard = new List<string>();
		Loop.RegisterScene("MainMenu", () => new GameObject("MainMenu"));
		GameObject old = new GameObject("Old");
		Blackboard.Instance.onSceneISGoingToBeLoaded += () => heard.Add("going:" + Application.loadedLevelName);
		System.Action loaded = () => heard.Add("loaded:" + Application.loadedLevelName + ":" + (GameObject.Find("MainMenu") != null));
		SceneLoader.OnSceneLoaded += loaded;
		try {
			SceneLoader.LoadScene("MainMenu");
			Loop.Step(Frame);
			Assert.NotNull(Object.FindObjectOfType<RunbotSceneTransition>());
			Assert.Equal(new[] { "going:" }, heard);
			Assert.True(Loop.RunUntil(() => Application.loadedLevelName == "MainMenu", 2f, Frame));
		}
		finally {
			SceneLoader.OnSceneLoaded -= loaded;
		}
		Assert.Equal(new[] { "going:", "loaded:MainMenu:True" }, heard);
		Assert.True(old == null);
		Assert.True(Blackboard.Instance != null);
		Assert.True(Loop.RunUntil(() => Object.FindObjectOfType<RunbotSceneTransition>() == null, 2f, Frame));
	}
}

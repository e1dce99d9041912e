/*
 * The one way the game changes scene. Before the load it tells the kept Blackboard, so the objects
 * listening to the kept save can let go of it. The loading screen (the SceneTransition prefab in
 * Resources) enters, the scene loads behind it, and once the new scene is in place OnSceneLoaded is
 * raised, the caller's own callback runs and the loading screen exits. The first load makes a kept
 * object that hears the engine's OnLevelWasLoaded message.
 */
using System;
using UnityEngine;

public class SceneLoader : MonoBehaviour
{
	public static event Action OnSceneLoaded;

	private static SceneLoader instance;

	private Action pendingCallback;
	private SceneTransition transition;

	/// <summary>
	/// Every caller passes false for _option and nothing tells what true would mean, so it changes
	/// nothing: the scene always replaces the loaded one.
	/// </summary>
	public static void LoadScene(string _sceneName, bool _option = false, Action _onSceneLoaded = null)
	{
		if (instance == null)
		{
			instance = new GameObject("SceneLoader").AddComponent<SceneLoader>();
			DontDestroyOnLoad(instance.gameObject);
		}

		Debug.Log("Loading scene: " + _sceneName);

		Blackboard blackboard = Blackboard.GetInstance();
		if (blackboard != null)
		{
			blackboard.StartingLoadingScene();
		}

		instance.pendingCallback = _onSceneLoaded;

		// A new loading screen each load: it fades in from its Awake and out in Exit.
		GameObject transitionObject = (GameObject)Instantiate(Resources.Load("SceneTransition"));
		DontDestroyOnLoad(transitionObject);
		instance.transition = transitionObject.GetComponent<SceneTransition>();
		instance.StartCoroutine(instance.transition.Enter(() => Application.LoadLevel(_sceneName)));
	}

	private void OnLevelWasLoaded(int _level)
	{
		Action callback = pendingCallback;
		pendingCallback = null;

		if (OnSceneLoaded != null)
		{
			OnSceneLoaded();
		}

		if (callback != null)
		{
			callback();
		}

		if (transition != null)
		{
			SceneTransition finished = transition;
			transition = null;
			StartCoroutine(finished.Exit(() => Destroy(finished.gameObject)));
		}
	}
}

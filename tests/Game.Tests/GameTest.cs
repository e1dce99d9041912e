// Each test starts the program afresh: no objects, time at zero, and a persistent-data folder of its
// own for the save and PlayerPrefs.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected const float Frame = 1f / 30f;
	protected readonly string dataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Environment.SetEnvironmentVariable(Application.PersistentDataPathVariable, dataPath);
		Loop.Reset();
	}

	public void Dispose()
	{
		Loop.Reset();
		if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
	}

	/// <summary>A scene object: made inactive, given its components and fields, then woken.</summary>
	protected static GameObject Make(string _name, Action<GameObject> _setUp)
	{
		GameObject go = new GameObject(_name);
		go.SetActive(false);
		_setUp(go);
		go.SetActive(true);
		return go;
	}
}

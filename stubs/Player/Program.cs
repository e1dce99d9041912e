// The start: a console program that does the engine's part and no more. It makes the first scene's
// object (a GameObject with MenuSplash, as the splash scene holds it), runs frames of simulated
// time until the splash has handed over to the next scene, and prints the game's log on the way.
using System;
using System.IO;
using UnityEngine;

public static class Program
{
	const float FrameTime = 1f / 30f;

	public static int Main(string[] _args)
	{
		Loop.RegisterScene("MenuSplash", BuildSplash);
		Application.LoadLevel("MenuSplash");

		bool handedOver = Loop.RunUntil(() => Application.loadedLevelName != "MenuSplash", 30f, FrameTime);
		Loop.Run(1f, FrameTime);

		Console.WriteLine("[Player] scene now: " + Application.loadedLevelName + " after " + Time.time.ToString("0.0") + " s");
		string dataPath = Application.persistentDataPath;
		string saveFile = Path.Combine(dataPath, Environment.UserName + ".json");
		Loop.Quit();
		foreach (string file in Directory.GetFiles(dataPath)) Console.WriteLine("[Player] written: " + file);
		if (!File.Exists(saveFile)) Console.WriteLine("[Player] the save " + saveFile + " is written by SaveGame once the tutorial is over");
		return handedOver ? 0 : 1;
	}

	/// <summary>The splash scene: the logos that fade and the MenuSplash that hands over.</summary>
	public static void BuildSplash()
	{
		GameObject camera = new GameObject("Main Camera", typeof(Camera));
		camera.tag = "MainCamera";
		GameObject logo = new GameObject("BravoLogo", typeof(MeshRenderer));
		GameObject splash = new GameObject("MenuSplash");
		// Built inactive and woken once its fields are set, as a scene's objects are.
		splash.SetActive(false);
		MenuSplash menuSplash = splash.AddComponent<MenuSplash>();
		menuSplash.bravoSplashElements = new Renderer[] { logo.renderer };
		menuSplash.fadeSpeed = 2f;
		menuSplash.targetColor = new Color(1f, 1f, 1f, 0f);
		splash.SetActive(true);
	}
}

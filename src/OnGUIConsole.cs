/*
 * On-screen log viewer that records every message passed to Unity's log callback and draws them,
 * colored by severity, in a scroll view over the top half of the screen. Buttons hide the view or
 * clear the list, and only one instance survives across scenes.
 */
using UnityEngine;
using System.Collections.Generic;

public class OnGUIConsole : MonoBehaviour
{
	/// <summary>
	/// Grows with every log message until Clear is pressed.
	/// </summary>
	List<MyLog> logs = new List<MyLog>();
	private Vector2 scrollPosition;
	private bool hide;
	
	private void Awake()
	{
		// Destroys the GameObject of every other console, so the newest one to wake is the one
		// kept.
		foreach (Object instance in FindObjectsOfType(typeof(OnGUIConsole)))
		{
			if (instance != null && (instance as OnGUIConsole).gameObject != gameObject)
				Destroy((instance as OnGUIConsole).gameObject);
		}
		
		Application.RegisterLogCallback(HandleHandleLogCallbackhandler);
		DontDestroyOnLoad(gameObject);
	}
	
	private void HandleHandleLogCallbackhandler(string condition, string stackTrace, LogType type)
	{
		logs.Add(new MyLog(condition, stackTrace, type));
	}
	
	private void OnGUI()
	{
		if (GUI.Button(new Rect(0, 0, 60, 30), "Hide"))
		{
			hide = !hide;
		}
	
		if (GUI.Button(new Rect(65, 0, 60, 30), "Clear"))
		{
			logs.Clear();
		}
		
		if (GUI.Button(new Rect(130, 0, 75, 30), "Resources"))
		{
		
		}
		
		if (!hide)
		{
			// Content height is at least 3500 pixels and grows by 95 pixels per entry so every log
			// is reachable by scrolling.
			scrollPosition = GUI.BeginScrollView(new Rect(0, 0,Screen.width, Screen.height/ 2f), scrollPosition, new Rect(0, 0, Screen.width, Mathf.Max(3500, 32 + logs.Count * 95)));
			for (int i = 0; i < logs.Count; i++)
			{
				MyLog log = logs[i];
			
				 // GUI.color stays set for the next widget, so each entry sets it again to match
				 // its own severity.
				 if (log.type == LogType.Error || log.type == LogType.Exception)
				{
						GUI.color = Color.red;
				}
				else if (log.type == LogType.Warning)
				{
						GUI.color = Color.yellow;
				}
			    else
			    {
					GUI.color = Color.white;
				}
				
				// Entry i starts at 32 + i * 95 and is 90 pixels tall, leaving 5 pixels between
				// entries below the 30-pixel buttons; for example, entry 2 starts at 222.
				GUI.TextArea(new Rect(0, 32 + i * 95, Screen.width, 90), log.condition + " " + log.stackTrace + " ");
			}
			
			GUI.EndScrollView();
		}
	}
	
	private class MyLog
	{
		public string condition;
		public string stackTrace;
		public LogType type;
		
		public MyLog(string _condition, string _stack, LogType _type)
		{
			condition = _condition;
			stackTrace = _stack;
			type = _type;
		}
	}
}

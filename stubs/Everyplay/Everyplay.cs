// Stand-in for the Everyplay recording SDK: it keeps one recording's state (started, paused, resumed,
// stopped) and its metadata. A stopped recording, a blank video of the recorded real time, becomes the
// last recording, which PlayLastRecording plays; Show opens the (empty) Everyplay window. Nothing is
// uploaded, so UploadDidComplete is never raised.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void UploadDidCompleteDelegate(int _videoId);

	public static event UploadDidCompleteDelegate UploadDidComplete;

	public static bool IsRecording { get; private set; }
	public static bool IsPaused { get; private set; }
	/// <summary>Seconds of the last stopped recording; -1 when there is none.</summary>
	public static float LastRecordingLength { get; private set; } = -1f;
	public static Dictionary<string, object> Metadata { get; private set; } = new Dictionary<string, object>();

	static float recorded;
	static float since;

	public static void StartRecording()
	{
		Debug.Log("[Everyplay] StartRecording");
		IsRecording = true;
		IsPaused = false;
		recorded = 0f;
		since = Time.realtimeSinceStartup;
		Metadata = new Dictionary<string, object>();
	}

	public static void PauseRecording()
	{
		Debug.Log("[Everyplay] PauseRecording");
		if (!IsRecording || IsPaused) return;
		recorded += Time.realtimeSinceStartup - since;
		IsPaused = true;
	}

	public static void ResumeRecording()
	{
		Debug.Log("[Everyplay] ResumeRecording");
		if (!IsRecording || !IsPaused) return;
		since = Time.realtimeSinceStartup;
		IsPaused = false;
	}

	public static void StopRecording()
	{
		if (!IsRecording) return;
		if (!IsPaused) recorded += Time.realtimeSinceStartup - since;
		IsRecording = false;
		LastRecordingLength = recorded;
		Debug.Log("[Everyplay] StopRecording: " + recorded.ToString("0.0") + " s recorded");
	}

	public static void PlayLastRecording()
	{
		Debug.Log(LastRecordingLength < 0f ? "[Everyplay] PlayLastRecording: no recording" : "[Everyplay] PlayLastRecording: playing " + LastRecordingLength.ToString("0.0") + " s");
	}

	public static void Show()
	{
		Debug.Log("[Everyplay] Show: window opened");
	}

	public static void SetMetadata(Dictionary<string, object> _dict)
	{
		Debug.Log("[Everyplay] SetMetadata with " + (_dict != null ? _dict.Count : 0) + " values");
		if (_dict != null) foreach (KeyValuePair<string, object> pair in _dict) Metadata[pair.Key] = pair.Value;
	}

	public static void SetDisableSingleCoreDevices(bool _state)
	{
		Debug.Log("[Everyplay] SetDisableSingleCoreDevices " + _state);
	}
}

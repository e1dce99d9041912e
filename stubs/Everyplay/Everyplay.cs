// Stand-in for the Everyplay recording SDK: the calls are only logged; no video is ever recorded or
// uploaded.
using System.Collections.Generic;
using UnityEngine;

public static class Everyplay
{
	public delegate void UploadDidCompleteDelegate(int _videoId);

	public static event UploadDidCompleteDelegate UploadDidComplete;

	public static void StartRecording()
	{
		Debug.Log("[Everyplay] StartRecording");
	}

	public static void PauseRecording()
	{
		Debug.Log("[Everyplay] PauseRecording");
	}

	public static void ResumeRecording()
	{
		Debug.Log("[Everyplay] ResumeRecording");
	}

	public static void StopRecording()
	{
		Debug.Log("[Everyplay] StopRecording");
	}

	public static void PlayLastRecording()
	{
		Debug.Log("[Everyplay] PlayLastRecording");
	}

	public static void Show()
	{
		Debug.Log("[Everyplay] Show");
	}

	public static void SetMetadata(Dictionary<string, object> _dict)
	{
		Debug.Log("[Everyplay] SetMetadata with " + (_dict != null ? _dict.Count : 0) + " values");
	}

	public static void SetDisableSingleCoreDevices(bool _state)
	{
		Debug.Log("[Everyplay] SetDisableSingleCoreDevices " + _state);
	}
}

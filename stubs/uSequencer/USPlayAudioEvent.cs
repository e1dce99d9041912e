// Stand-in for the uSequencer cut-scene plug-in: an event that plays audioClip on the affected
// object's audio source.
using UnityEngine;

public class USPlayAudioEvent : USEventBase
{
	public AudioClip audioClip;

	private AudioSource source;

	public override void FireEvent()
	{
		if (audioClip == null)
			return;

		GameObject owner = AffectedObject != null ? AffectedObject : gameObject;
		source = owner.GetComponent<AudioSource>();
		if (source == null)
			source = owner.AddComponent<AudioSource>();

		source.clip = audioClip;
		source.Play();
	}

	public override void ProcessEvent(float _runningTime)
	{
	}

	public override void StopEvent()
	{
		if (source != null)
			source.Stop();
	}
}

// Stand-in for the uSequencer cut-scene plug-in: Play runs the USEventBase events found under the
// sequencer over its Duration, firing each at its FireTime and stopping them all at the end.
using UnityEngine;

public class USSequencer : MonoBehaviour
{
	/// <summary>Length in seconds; 0 lasts until the last event ends.</summary>
	public float Duration;

	private USEventBase[] events = new USEventBase[0];
	private bool[] fired = new bool[0];
	private bool[] ended = new bool[0];
	private float runningTime;
	private float playDuration;
	private bool playing;

	public bool IsPlaying
	{
		get { return playing; }
	}

	public void Play()
	{
		events = GetComponentsInChildren<USEventBase>(true);
		fired = new bool[events.Length];
		ended = new bool[events.Length];
		runningTime = 0f;

		playDuration = Duration;
		if (playDuration <= 0f)
		{
			foreach (USEventBase sequencerEvent in events)
				playDuration = Mathf.Max(playDuration, sequencerEvent.FireTime + sequencerEvent.Duration);
		}

		playing = true;
	}

	private void Update()
	{
		if (!playing)
			return;

		runningTime += Time.deltaTime;

		for (int i = 0; i < events.Length; i++)
		{
			USEventBase sequencerEvent = events[i];
			if (sequencerEvent == null || ended[i] || runningTime < sequencerEvent.FireTime)
				continue;

			float eventTime = runningTime - sequencerEvent.FireTime;

			if (!fired[i])
			{
				fired[i] = true;
				sequencerEvent.FireEvent();
			}

			if (sequencerEvent.Duration > 0f && eventTime < sequencerEvent.Duration)
			{
				sequencerEvent.ProcessEvent(eventTime);
			}
			else
			{
				// The last call lands exactly on the event's end.
				sequencerEvent.ProcessEvent(Mathf.Max(sequencerEvent.Duration, 0f));
				ended[i] = true;
			}
		}

		if (runningTime >= playDuration)
		{
			playing = false;
			for (int i = 0; i < events.Length; i++)
			{
				if (fired[i] && events[i] != null)
					events[i].StopEvent();
			}
		}
	}
}

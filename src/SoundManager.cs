/*
 * Plays the game's sound effects through pooled AudioSources and keeps their shared volume. The
 * static Instance builds the object on first use and keeps it across scene loads. 2D sounds use
 * sources on the manager itself; 3D sounds at a position use sources on child objects moved to
 * that position. Every sound plays at its own volume times the shared volume, which SetVolume can
 * fade in real time, so a fade also runs while the game is paused.
 */
using System.Collections;
using UnityEngine;

public class SoundManager : MonoBehaviour
{
	private const int MAX_2D_SOUNDS = 10;
	private const int MAX_3D_SOUNDS = 10;

	private static SoundManager instance;

	public static SoundManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("SoundManager").AddComponent<SoundManager>();
			}
			return instance;
		}
	}

	public float volume = 1.0f;

	private AudioSourcePool audioSourcePool2D;
	private AudioSourcePool audioSourcePool3D;

	private bool fading;
	private float fadeFromVolume;
	private float fadeToVolume;
	private float fadeStartTime;
	private float fadeTime;

	#region Unity functions
	private void Awake()
	{
		if (instance == null)
		{
			instance = this;
		}
		DontDestroyOnLoad(gameObject);
		PrepareAudioSources();
	}

	private void OnApplicationQuit()
	{
		instance = null;
	}

	private void Update()
	{
		if (fading)
		{
			float progress = Mathf.Clamp01((Time.realtimeSinceStartup - fadeStartTime) / fadeTime);
			volume = Mathf.Lerp(fadeFromVolume, fadeToVolume, progress);
			if (progress >= 1f)
			{
				fading = false;
			}
		}
	}
	#endregion

	#region Volume
	/// <summary>
	/// Sets the shared volume at once, or fades to it over _fadeTime seconds of real time.
	/// </summary>
	public void SetVolume(float _volume, float _fadeTime = 0)
	{
		if (_fadeTime <= 0f)
		{
			fading = false;
			volume = _volume;
			return;
		}

		fadeFromVolume = volume;
		fadeToVolume = _volume;
		fadeStartTime = Time.realtimeSinceStartup;
		fadeTime = _fadeTime;
		fading = true;
	}
	#endregion

	#region Playing
	/// <summary>
	/// Creates the pooled sources the first time; later calls keep the ones already made.
	/// </summary>
	public void PrepareAudioSources()
	{
		if (audioSourcePool2D == null)
		{
			audioSourcePool2D = new AudioSourcePool(MAX_2D_SOUNDS, gameObject, false);
		}
		if (audioSourcePool3D == null)
		{
			audioSourcePool3D = new AudioSourcePool(MAX_3D_SOUNDS, gameObject, true);
		}
	}

	public void Play2DSound(AudioClip _clip, float _pitch = 1, float _delay = 0, float _volume = 1)
	{
		if (_delay > 0f)
		{
			StartCoroutine(Play2DSoundDelayed(_clip, _pitch, _delay, _volume));
			return;
		}

		AudioSource source = audioSourcePool2D.getAudioSource();
		source.loop = false;
		source.clip = _clip;
		source.pitch = _pitch;
		source.volume = _volume * volume;
		source.Play();
	}

	private IEnumerator Play2DSoundDelayed(AudioClip _clip, float _pitch, float _delay, float _volume)
	{
		yield return new WaitForSeconds(_delay);
		Play2DSound(_clip, _pitch, 0f, _volume);
	}

	/// <summary>
	/// Plays the clip on the caller's own source, at the shared volume, leaving its pitch, loop and
	/// distances as the caller set them.
	/// </summary>
	public void Play3DSound(AudioClip _clip, AudioSource _source)
	{
		_source.clip = _clip;
		_source.volume = volume;
		_source.Play();
	}

	/// <summary>
	/// Plays the clip once from a pooled source placed at _position.
	/// </summary>
	public void Play3DSound(AudioClip _clip, float _minDistance, float _maxDistance, Vector3 _position)
	{
		AudioSource source = audioSourcePool3D.getAudioSource();
		source.transform.position = _position;
		source.minDistance = _minDistance;
		source.maxDistance = _maxDistance;
		source.loop = false;
		source.clip = _clip;
		source.pitch = 1f;
		source.volume = volume;
		source.Play();
	}
	#endregion
}

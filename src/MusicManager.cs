/*
 * Keeps one looping music player that survives scene loads, reached through the static Instance,
 * which builds the object on first use. Awake adds the AudioSource and applies the saved volume,
 * and Start plays a clip set in the Inspector. Volume and pitch go straight to the source or
 * through iTween tweens that call back by method name each frame, and ForceSet cancels those
 * tweens. The stopped flag separates an explicit Stop from a mute at zero volume.
 */
using UnityEngine;

/*
 * Singleton Music Manager
 **/
public class MusicManager : MonoBehaviour
{
	public AudioClip songToPlay;
	
	/// <summary>
	/// Set by Awake of the first copy; a later copy does not replace it.
	/// </summary>
	private static MusicManager instance;
	public float volume = 1.0f;
	public float pitch = 1.0f;
	private bool stopped = true;
	
	/*
	 * Return the current instance or funds a new one if there's not
	 **/
	public static MusicManager Instance
	{
		get
		{ 
			if(instance == null)
				instance = new GameObject("MusicManager").AddComponent<MusicManager>();
			
			return instance;
		}
	}

	public void OnApplicationQuit()
	{
		instance = null;
	}

	/*
	 * Destroy the object if there is already an instance, and if this is the first instance, start playing
	 **/
	void Awake()
	{

		//Only 1 MusicManager
		if (instance == null)
		{
			//If I am the first instance, make me the singleton
			instance = this;
			
			// link a new AudioSouce for our Music
			gameObject.AddComponent<AudioSource>();
			audio.loop = true;

            //set the volume to whatever you saved
            ChangeVolume(Blackboard.Instance.saveData.musicVolume);
		}
		else if (instance != this)
		{
			Destroy(gameObject);
			return;
		}
		
		// Cool stuff, this will persist between scenes. SUCH AWESOME!
		DontDestroyOnLoad(gameObject);

		if (FindObjectsOfType(typeof(MusicManager)).Length > 1)
			Debug.LogError("Only a music manager can exist in the scene");
	}

	void Start()
	{
		// Start the Music if there is one on this object
		if(songToPlay != null && audio != null)
			Play();
	}

	public void ForceSet(float _volume, float _pitch)
	{
		// Cancels running fades first, so a tween's next update does not overwrite the values set
		// here.
		iTween.Stop(gameObject);
		
		SetVolume(_volume);
		SetPitch (_pitch);
	}

	public void SetVolume(float _volume)
	{
		// Equal values return early, so when the saved volume is 1.0 the call from Awake leaves
		// the source at its own default.
		if(_volume != volume)
		{
			volume = _volume;
			// this changes the audio source volume while the game plays
			audio.volume = _volume;
			
			if(_volume == 0.0f)
			{
				//Mute
				audio.Pause();
			}
			else
			{
				// If we turn sound back on, play the music again
				if(!audio.isPlaying && !stopped)
					audio.Play();
			}
		}
	}

	public void SetVolume(float _volume, float _time)
	{
		// Starts from the current volume and ignores time scale, so the fade still runs while the
		// game is paused; each step goes through ChangeVolume.
		iTween.ValueTo(gameObject, iTween.Hash("time",		_time,
		                                       "onupdate",	"ChangeVolume",
		                                       "from",		volume,"to",_volume,
		                                       "ignoretimescale", true));
	}
	
	public void SetPitch(float _pitch)
	{
		pitch = _pitch;
		// this changes the audio source pitch while the game plays
		audio.pitch = _pitch;
	}
	
	public void SetPitch(float _from, float _to,float _time,float _delay = 0.0f, bool _ignoreTimeScale = false)
	{
		iTween.ValueTo(gameObject, iTween.Hash("time",		_time,
		                                       "onupdate",	"SetPitch",
		                                       "from",		_from,  "to",	_to,
		                                       "delay",		_delay,
		                                       "ignoretimescale", _ignoreTimeScale));
	}

    /*
     * Set the song to play and play it
     **/
    public void Play()
    {
        if (songToPlay == null)
        {
            Debug.Log("Song yo play must be setted");
            return;
        }
        audio.clip = songToPlay;

        audio.Stop();
        audio.Play();
        stopped = false;
    }

    public void Play(AudioClip _newSong)
    {

        // Replays when the clip differs, when none was set, or when nothing is playing; passing
        // the clip that is already playing does nothing.
        if ((songToPlay != null && _newSong != songToPlay) || (songToPlay == null || !audio.isPlaying))
        {
            songToPlay = _newSong;
            Play();
        }
    }

	/*
	 * Stop the current music
	 **/
	public void Stop()
	{
		// A source paused by zero volume is not playing, but it is still marked stopped so raising
		// the volume later does not resume it.
		if(audio.isPlaying)
		{
			audio.Stop();
		}
		stopped = true;
	}

	private void ChangeVolume(float _newVolume)
	{
		SetVolume(_newVolume);
	}
}

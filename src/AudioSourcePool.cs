/*
 * Adds a fixed number of AudioSource components up front and lends them out again and again.
 * getAudioSource prefers a silent source, then one that is not looping, then the one handed out
 * longest ago. It then moves the chosen source to the back of the list.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Audio source pool. this pool allow to manage multiple AudioSource created on a GameObject that is passed on the constructor
/// </summary>
public class AudioSourcePool {

    /// <summary>
    /// Ordered by last handout, so the front is the source handed out longest ago.
    /// </summary>
    private LinkedList<AudioSource> audioSources; //List of audio sources

    /// <summary>
    /// Constructor for the pool
    /// </summary>
    /// <param name="_maxsounds">Max sounds that can be played at the same time</param>
    /// <param name="_parent">The game object that will be the parent for the list of AudioSource</param>
    public AudioSourcePool(int _maxsounds, GameObject _parent, bool createAsSeparateGameObjects) {
        audioSources = new LinkedList<AudioSource>(); //creates a new linked list
        // With separate objects, each source gets its own child placed at the parent's position.
        // Otherwise all sources sit on the parent itself.
        for (int i = 0; i < _maxsounds; i++) { //creates on instance for each AudioSource that can be needed
			GameObject theParent = null;
			if(createAsSeparateGameObjects){
				theParent = new GameObject("AudioSource" + i);
				theParent.transform.position = _parent.transform.position;
				theParent.transform.parent = _parent.transform;
			} else {
				theParent = _parent;
			}

            AudioSource audioSource = theParent.AddComponent(typeof(AudioSource)) as AudioSource;
            audioSources.AddLast(audioSource); //Adds the instance to the list
        }
    }

    /// <summary>
    /// Gets the Audio source.
    /// </summary>
    /// <returns>The instance for the requested AudioSource.</returns>
    public AudioSource getAudioSource() {
        AudioSource audioSource = null;
        //search for an AudioSource that is not reproducing nothing yet
        foreach (AudioSource _audioSource in audioSources) { 
            if (!_audioSource.isPlaying) {
                audioSource = _audioSource;
                break;
            }
        }

        //if all the AudioSources are in use, search for one that is not already set for 'looped' audio clips
        if (audioSource == null) {
            // Reaching this point means every source is playing, so the non-looping source chosen
            // here has its current sound cut off by the caller's next play.
            foreach(AudioSource _audioSource in audioSources) {
                if (!_audioSource.loop) {
                    audioSource = _audioSource;
                    break;
                }
            }
        }

		//else use the first AudioSource on the queue (will be the one being used longer)
        if (audioSource == null) {
            // Reached only when every source is playing a looped clip.
            audioSource = audioSources.First.Value; //use the first one
        }
		//put first the AudioSource in uset in the back of the queue
        audioSources.Remove(audioSource);
        audioSources.AddLast(audioSource);
        return audioSource;
    }

    public void setVolume(float newVolume) {}

    /// <summary>
    /// Frees the resources for all the AudioSources
    /// </summary>
    public void FreeResources() {
        // Only the clips are dropped; the AudioSource components and any child objects stay in
        // place.
        foreach (AudioSource _audioSource in audioSources) {
            _audioSource.clip = null;
        } 
    }
}

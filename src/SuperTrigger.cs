/*
 * When a collider with allowedTag enters (or any collider if allowedTag is empty), starts one
 * coroutine for each entry across seven arrays. Each coroutine waits its entry's delay, then turns
 * its script, object, animation, particles, sound or method on or off according to the entry's
 * enable flag. With once set, the trigger fires a single time; otherwise every qualifying enter
 * fires all entries again.
 */
using UnityEngine;


/// <summary>
/// Super trigger.
/// 
/// Method aimed to activate different types of triggerable classes
/// 
/// </summary>
public class SuperTrigger : MonoBehaviour
{
    /// <summary>
    /// Shared base: delay is the number of seconds to wait before TriggeIt, and enable chooses
    /// between each subclass's start and stop actions.
    /// </summary>
    public abstract class BaseTriggerable
    {
        public float delay;

        public abstract void TriggeIt();

        public bool enable = true;

        public float GetDelay()
        {
            return delay;
        }
    }

    [System.Serializable]
    public class MonoBehaviourTrigger : BaseTriggerable
    {
        public MonoBehaviour script;

        public override void TriggeIt()
        {
            if (enable)
            {
                script.enabled = true;
            }
            else
            {
                script.enabled = false;
            }
        }

        
    }

    [System.Serializable]
    public class GameObjectTrigger : BaseTriggerable
    {
        public GameObject gameObject;
        
        public override void TriggeIt()
        {
            if (enable)
            {
                gameObject.SetActive(true);
            }
            else
            {
                gameObject.SetActive(false);
            }
        }
    }

    [System.Serializable]
    public class AnimationTrigger : BaseTriggerable
    {
        public Animation animation;

        public override void TriggeIt()
        {
            if (enable)
            {
                animation.Play();
            }
            else
            {
                animation.Stop();
            }
        }
    }

    [System.Serializable]
    public class ParticleTrigger : BaseTriggerable
    {
        public ParticleSystem particleSystem;

        public override void TriggeIt()
        {
            if (enable)
            {
                // On enable, the object is activated before Play; on disable, it is deactivated
                // and Stop(true) also stops child systems.
                particleSystem.gameObject.SetActive(true);
                particleSystem.Play();
            }
            else
            {
                particleSystem.gameObject.SetActive(false);
                particleSystem.Stop(true);
            }
        }
    }

    [System.Serializable]
    public class Sound3DTrigger : BaseTriggerable
    {
        public AudioSource audioSource;

        public override void TriggeIt()
        {
            if (enable)
            {
                // Plays the source's own clip through the SoundManager; on disable, the source is
                // stopped directly.
                SoundManager.Instance.Play3DSound(audioSource.clip, audioSource);
            }
            else
            {
                audioSource.Stop();
            }
        }
    }

    [System.Serializable]
    public class Sound2DTrigger : BaseTriggerable
    {
        public AudioClip audioClip;

        public override void TriggeIt()
        {
            if (enable)
            {
                SoundManager.Instance.Play2DSound(audioClip);
            }
            else
            {
                // A disabled 2D sound entry has no stop action and only logs an error.
                Debug.LogError("An SoundManager Stop(AudioCLip) method must be created");
            }
        }
    }

    [System.Serializable]
    public class MethodTrigger : BaseTriggerable
    {
        public string methodName;
        public MonoBehaviour target;

        public override void TriggeIt()
        {
            if (enable)
            {
                // The method is resolved by name at runtime, so renaming it breaks this entry
                // without a compile error.
                target.Invoke(methodName, 0);
            }
            else
            {
                // A disabled method entry has no stop action and only logs.
                Debug.LogError("An SoundManager Stop(AudioCLip) method must be created");
            }
        }
    }

	public MonoBehaviourTrigger[] monobehaviours;
    public GameObjectTrigger[] objectsToActivate;
    public AnimationTrigger[] animationsToPlay;
    public ParticleTrigger[] particlesToEmit;
    public Sound3DTrigger[] sounds3DToPlay;
    public Sound2DTrigger[] sounds2DToPlay;
    public MethodTrigger[] methodsToCall;
    
    public string allowedTag;
    /// <summary>
    /// When true, triggered latches on the first qualifying enter and later enters do nothing.
    /// </summary>
    public bool once = true;

    private bool triggered = false;

	void OnTriggerEnter( Collider _collider )
	{
        // An empty allowedTag accepts every collider.
        if (string.IsNullOrEmpty(allowedTag) || _collider.gameObject.CompareTag(allowedTag))
        {
            if (!triggered)
            {
                if (once)
                {
                    // triggered is set before the coroutines start and nothing here clears it, so
                    // the delayed entries of the first firing still complete while later enters
                    // are ignored.
                    triggered = true;
                }

                foreach (BaseTriggerable behaviour in monobehaviours)
                {
                    StartCoroutine(TriggeIt(behaviour));
                }

                foreach (BaseTriggerable objectToActivate in objectsToActivate)
                {
                    StartCoroutine(TriggeIt(objectToActivate));
                }

                foreach (BaseTriggerable animationToPlay in animationsToPlay)
                {
                    StartCoroutine(TriggeIt(animationToPlay));
                }

                foreach (BaseTriggerable particleToPlay in particlesToEmit)
                {
                    StartCoroutine(TriggeIt(particleToPlay));
                }

                foreach (BaseTriggerable sound3dToPlay in sounds3DToPlay)
                {
                    StartCoroutine(TriggeIt(sound3dToPlay));
                }

                foreach (BaseTriggerable sound2dToPlay in sounds2DToPlay)
                {
                    StartCoroutine(TriggeIt(sound2dToPlay));
                }

                foreach (BaseTriggerable methodToCall in methodsToCall)
                {
                    StartCoroutine(TriggeIt(methodToCall));
                }
            }
        }
	}

    /// <summary>
    /// Entries wait independently, so they fire in order of delay, not array order; a method entry
    /// with delay 0.5 runs before an object entry with delay 1.
    /// </summary>
    private System.Collections.IEnumerator TriggeIt(BaseTriggerable _triggerable)
    {
        yield return new WaitForSeconds(_triggerable.GetDelay());

        _triggerable.TriggeIt();
    }
}

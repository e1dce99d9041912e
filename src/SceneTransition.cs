/*
 * Declares the contract for animated scene transitions: Enter and Exit run as coroutines and
 * report completion through callbacks.
 */
using UnityEngine;
using System.Collections;

public abstract class SceneTransition : MonoBehaviour {
	public delegate void TransitionEventHandler();

	public abstract IEnumerator Enter(TransitionEventHandler _enterFinishedCallback);
	public abstract IEnumerator Exit(TransitionEventHandler _exitFinishedCallback);
}

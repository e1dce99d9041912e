/*
 * Marks a poolable object: a copy is free while inactive, and poolSize and actionWhenEmpty
 * configure its pool when it is registered.
 */
using UnityEngine;

public class Poolable : MonoBehaviour {
    public enum ACTION_WHEN_EMPTY : int {
        RETURN_NULL = 0,
        RETURN_OLDEST = 1,
        CREATE_NEW = 2
    };
    public int poolSize;
    public ACTION_WHEN_EMPTY actionWhenEmpty = ACTION_WHEN_EMPTY.CREATE_NEW;
    /// Whether or not this element is available to be requested
    public virtual bool IsAvailable() {
		return !gameObject.activeSelf;
    }
}//end of class

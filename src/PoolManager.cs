/*
 * Keeps a set of ready-made inactive copies for each prefab and hands them out by activating them
 * instead of instantiating new ones. PoolManager maps each prefab reference to one Pool and
 * creates that pool on first request, using the size and empty-pool rule read from the prefab's
 * Poolable component. Pool keeps its copies in a linked list ordered by last request. GetElement
 * takes the first free copy, applies the configured rule when none is free, and then moves the
 * chosen copy to the end. Copies count as free while inactive, so users give one back by
 * deactivating it.
 */
using UnityEngine;
using System.Collections.Generic;

public class Pool : MonoBehaviour {
    /// <summary>
    /// The front holds the copy requested longest ago and the back the most recent one; every copy
    /// ever created stays in this list.
    /// </summary>
    private LinkedList<Poolable> pooledElements; // the list of spawned, inactive objects;
    private GameObject prefab; // the prefab of which a pool will be created 
    private Poolable.ACTION_WHEN_EMPTY actionWhenEmpty; // the action to do when the pool is empty 
    /// <summary>
    /// Type name passed to AddComponent for copies that lack a Poolable component: the prefab's
    /// Poolable subclass name, or "Poolable" when the prefab has none.
    /// </summary>
    public string poolableType; // The Class Type important to get the script initialize on the pool

    /// <summary>
    /// Must run before any other member, since it creates the list; it prefills _maxSize inactive
    /// copies, and none when the size is 0.
    /// </summary>
    public void Init(GameObject _prefab, int _maxSize, Poolable.ACTION_WHEN_EMPTY _actionWhenEmpty) {
        prefab = _prefab;
        actionWhenEmpty = _actionWhenEmpty; 
        poolableType = "Poolable";
        Poolable poolableComponent = _prefab.GetComponent<Poolable>();
        if (poolableComponent != null) {
            poolableType = poolableComponent.GetType().ToString();
        }
        pooledElements = new LinkedList<Poolable>();
        for (int i = 0; i < _maxSize; i++) {
            AddNewInstance();
        }
    }

    private Poolable AddNewInstance() {
        // Each copy starts at the origin, parented under the pool and inactive, so it counts as
        // available at once.
        GameObject instance = (GameObject)Instantiate(prefab, Vector3.zero, Quaternion.identity); // create a new instance of the GameObject prefab at the origin
        Poolable poolableElement = instance.GetComponent<Poolable>();                            // try to load a Poolable component
        if (poolableElement == null) {                                                         // if there is none
            poolableElement = instance.AddComponent(poolableType) as Poolable;                  // add the default Poolable component
        }
        pooledElements.AddLast(poolableElement);                                                // add the poolable component at the end of the linked list
        instance.transform.parent = transform;                                                 // make sure that all instances are seen as children of this pool
        instance.SetActive(false);                                                              // deactivate the instance as it is still empty
        // Names are zero-based by list position at creation: for a prefab named Coin, the third
        // copy is Coin2.
        instance.name = prefab.name + (pooledElements.Count - 1);                               // give the instance a more descriptive name ID
        return poolableElement;
    }

    public delegate void InitFunc(Poolable _element);
    /// <summary>
    /// Runs the callback once on every current copy, free or in use; copies added later by
    /// CREATE_NEW are not covered.
    /// </summary>
    public void Initialize(InitFunc _initMethod) {
        foreach (Poolable p in pooledElements)
        {
            _initMethod(p);
        }
    }

    /// <summary>
    /// The scan runs linearly from the front, so the copy returned is the free one that was
    /// requested longest ago.
    /// </summary>
    public Poolable GetElement() {
        
        Poolable poolableElement =null;
        foreach (Poolable p in pooledElements)
        {
            if (p.IsAvailable())
            {
                poolableElement = p;
                break;
            }
        }
        // still here. 
        // the pool doesnt have any available element
        // perform the default actionWhenEmpty
        if (poolableElement == null) {
            switch (actionWhenEmpty) {
                // This copy is normally still active and in use, so the caller takes it over from
                // its current user.
                case Poolable.ACTION_WHEN_EMPTY.RETURN_OLDEST:                                              // just get the first element again...
                    poolableElement = pooledElements.First.Value;                                                // the first element in the list is the one that has been in use the longest time, all the other have been activated afterwards.
                    break;                                                                              // ...and make sure to continue outside the switch statement
                case Poolable.ACTION_WHEN_EMPTY.CREATE_NEW:                                                 // create a new object
                    poolableElement = AddNewInstance();
                    break;
                // With RETURN_NULL the result stays null, so callers must check for it.
                case Poolable.ACTION_WHEN_EMPTY.RETURN_NULL:                                                // simply return null
                    break;
            }
        }
        // finaly, take the pooled element out of the queue and add it at the end, indication that it has recently be requested for use by the game
        if (poolableElement != null) {
            // Moving the chosen copy to the back keeps the request order: with copies A, B, C and
            // A chosen, the list becomes B, C, A.
            pooledElements.Remove(poolableElement);
            pooledElements.AddLast(poolableElement);                                                       //Discussion: for now, every object that has been taken out of the pool is added at the end of the linked list. there is no need for an additional active pooled element lists as with non poolables we can already check if an element is active or not
            // With the default IsAvailable, activation is what marks the copy as taken.
            poolableElement.gameObject.SetActive(true);                                                    // activate the returned instance
        }
        return poolableElement;                                                                            // return the unused element
    }

    /// <summary>
    /// Position and rotation are set after activation, so the copy's OnEnable still sees the old
    /// transform.
    /// </summary>
    public Poolable GetElement(Vector3 _position, Quaternion _rotation) {
        Poolable poolableElement = GetElement();                                                            // same as above version, just that after an element has been found, the element is spawned at the specified position 
        if (poolableElement != null) {
            poolableElement.transform.position = _position;
            poolableElement.transform.rotation = _rotation;
        }
        return poolableElement;
    }

	public Poolable GetElement(Vector3 _position) {
		Poolable poolableElement = GetElement();                                                            // same as above version, just that after an element has been found, the element is spawned at the specified position 
		if (poolableElement != null) {
			poolableElement.transform.position = _position;
		}
		return poolableElement;
	}

    /// <summary>
    /// Returns the live list rather than a copy, so changing it changes the pool.
    /// </summary>
    public LinkedList<Poolable> GetElements() {
        return pooledElements;
    }

}
//----------------------------------------------------------
// PoolManager, instantiates and maintains several object pools
//----------------------------------------------------------


///<summary>
///	PoolManager.	
///	It is wise to create pools before doing so instantiate while the game is running.
///	the pool manager handles new objects that want to be poolable, manages all the pools, 
///	allows objects to be retrieved from the pools.
///</summary>
public class PoolManager : MonoBehaviour {
    /// <summary>
    /// Created lazily by Instance and cleared in OnDestroy, so the first access after destruction
    /// builds a fresh manager with no pools.
    /// </summary>
    private static PoolManager instance;
    //The main dictionary containing all the pools
    private Dictionary<GameObject, Pool> pools = new Dictionary<GameObject, Pool>();
    //name = Pool <POOLED GameObject's name>
    void OnDestroy(){
        instance = null;
    }

    /// <summary>
    /// Registering the same prefab again returns the existing pool and ignores the prefab's current
    /// size settings. A prefab without Poolable gets an empty pool that grows on demand.
    /// </summary>
    public Pool Register(GameObject prefab) {
        if (prefab == null) {
            Debug.LogError("[ERROR] You can't pool a null prefab");
            return null;
        }
        if (!pools.ContainsKey(prefab)) {
            Poolable poolableComponent = prefab.GetComponent<Poolable>();
            // add a new pool in the hierarchy as child of this manager
            Pool poolPrefab = new GameObject("Pool " + prefab.name).AddComponent<Pool>();
            if (poolableComponent == null) {
                poolPrefab.Init(prefab, 0, Poolable.ACTION_WHEN_EMPTY.CREATE_NEW);
            }
            else {
                poolPrefab.Init(prefab, poolableComponent.poolSize, poolableComponent.actionWhenEmpty);
            }
            pools.Add(prefab, poolPrefab);
			poolPrefab.transform.parent = transform;
            return poolPrefab;
        }
	return pools[prefab];
    }

    ///<summary>
    ///	Overloaded GetPool Method. 
    ///</summary>
    // Default Version.
    public Pool GetPool(GameObject prefab) {
        return GetPool(prefab, true);
    }

    ///<summary>
    ///Get the pool in which the prefab is pooled.
    ///</summary>
    // Returns the pool of the prefab.
    public Pool GetPool(GameObject prefab, bool registerIfNotYetRegistered) {
        // Passing false makes this a pure lookup that returns null for an unregistered prefab.
        if (pools.ContainsKey(prefab)) {
            return pools[prefab];
        }
        else if (registerIfNotYetRegistered) {
            return Register(prefab);
        }
        return null;
    }

    ///<summary>
    ///Get a new object from the pool at the given position and rotation.
    ///</summary>
    ///<returns>
    ///The gameObject instance
    ///</returns>

    public static GameObject Get(GameObject _prefab, Vector3 _position, Quaternion _rotation) {
        // Registers the prefab on first use through GetPool's default. Returns null only when the
        // pool rule is RETURN_NULL and no copy is free.
        Poolable poolableObject = Instance.GetPool(_prefab).GetElement(_position, _rotation); // The way the game is designed, by the time devices request to spawn a pooled object, the device is sure that the pool is already registered
        return poolableObject ? poolableObject.gameObject : null;
    }

    public static T Get<T>(GameObject _prefab, Vector3 _position, Quaternion _rotation) where T : MonoBehaviour {
        Poolable poolableObject = Instance.GetPool(_prefab).GetElement(_position, _rotation);
        // The copy stays active even when it lacks T and null is returned.
        return poolableObject ? poolableObject.GetComponent<T>() : null;
    }

    ///<summary>
    ///	Instance. 
    ///	Singleton Stuff.
    ///</summary>
    public static PoolManager Instance {
        get {
            if(instance == null){
                instance = new GameObject("Pool Manager").AddComponent<PoolManager>();
            }
            return instance;
        }
    }
}//end of class

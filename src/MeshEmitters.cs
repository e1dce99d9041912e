/*
 * Spawns pooled copies of randomly chosen meshes at random intervals. Each copy is placed at a
 * random offset in this object's local frame, faces its forward direction and gets a random
 * lifetime passed to its AbstractMovement.
 */
using UnityEngine;

public class MeshEmitters : MonoBehaviour {

	// 1 - Setup
	public GameObject[] meshesToEmit;
	public MinMax frequency;
	public MinMax lifeTime;
	public Vector3 minRandomOffset;
	public Vector3 maxRandomOffset;

	float timeCounter = 0;
	Transform myTransform;

	void Awake(){
		myTransform = this.transform;

		// Register the pools
		foreach(GameObject mesh in meshesToEmit){
			// Each prefab is registered with the pool manager here, before Update asks for its
			// pool.
			PoolManager.Instance.Register(mesh);
		}
	}

	void OnEnable(){
		// Picks a fresh interval for the next spawn on each enable; timeCounter keeps its value.
		frequency.SetWithRandomValue();
	}

	void OnDisable(){
		
	}

	void Update(){

		if(timeCounter >= frequency.currentValue){
			frequency.SetWithRandomValue();
			timeCounter = 0;

			// Spawn an element
			GameObject actualMesh = meshesToEmit[Random.Range(0, meshesToEmit.Length)];

			// Offsets follow local axes: x along right, y along up and z along forward, each drawn
			// between the matching min and max components.
			Vector3 position = myTransform.position + myTransform.forward * Random.Range(minRandomOffset.z, maxRandomOffset.z) + 
				myTransform.up * Random.Range(minRandomOffset.y, maxRandomOffset.y) + myTransform.right * Random.Range(minRandomOffset.x, maxRandomOffset.x);

			GameObject instantiatedMesh = PoolManager.Instance.GetPool(actualMesh, false).GetElement(position,
				Quaternion.LookRotation(myTransform.forward)).gameObject;
			// The spawned object needs an AbstractMovement, whose LifeTime takes the value
			// returned by SetWithRandomValue.
			instantiatedMesh.GetComponent<AbstractMovement>().LifeTime = lifeTime.SetWithRandomValue();
		}

		timeCounter += Time.deltaTime;
	}
}

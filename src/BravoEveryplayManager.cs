/*
 * Keeps a static reference to the last awakened instance; when autoDisableEveryplayPerDevice is
 * set, Awake always turns enableEveryplay off.
 */
using UnityEngine;

public class BravoEveryplayManager : MonoBehaviour{
	public bool enableEveryplay = false;
	public bool autoDisableEveryplayPerDevice = true;

	static private BravoEveryplayManager instance;
	static public BravoEveryplayManager Instance
	{
		get{
			return instance;
		}
	}

	void Awake(){
		instance = this;

		if(autoDisableEveryplayPerDevice){
			CheckDevice();
		}
	}

	void CheckDevice(){
		enableEveryplay = false;
	}
}

/*
 * Draws one button; each click calls BravoShop.Instance.Open("TEST").
 */
using UnityEngine;

public class JalvazoTest : MonoBehaviour {

    void Start () {
	}

	void OnGUI() {
		if(GUILayout.Button("LAUNCH SHOP")){
            BravoShop.Instance.Open("TEST");
		}
	}

}

/*
 * Editor gizmo that draws this object's BoxCollider as a tinted box, switching to alpha 0.8 while
 * any collider is inside the trigger.
 */
using UnityEngine;
using System.Collections.Generic;

public class TriggerColor : MonoBehaviour {
	
	public Color triggerColor;
	private BoxCollider boxCollider;
	private Color currentColor;
	
	private List<Collider> insideTrigger = new List<Collider>();
	
	void OnDrawGizmos(){
		// Fetched on first draw, because gizmos are also drawn in the editor outside play mode.
		if(boxCollider == null){
			boxCollider = GetComponent<BoxCollider>();
		}
		
		currentColor = triggerColor;
		if(insideTrigger.Count > 0){
			currentColor = new Color(triggerColor.r, triggerColor.g, triggerColor.b, 0.8f);
		}
		
		Gizmos.color = currentColor;
		// The local-to-world matrix lets the collider's local center and size be drawn directly,
		// rotated and scaled with the object.
		Gizmos.matrix = transform.localToWorldMatrix;
		Gizmos.DrawCube(boxCollider.center, boxCollider.size);
	}
	
	void OnTriggerEnter(Collider _col){
		// Each enter adds one entry and each exit removes one, so the list empties once every
		// collider that entered has left.
		insideTrigger.Add(_col);
		
	}
	
	void OnTriggerExit(Collider _col){
		insideTrigger.Remove(_col);
	}
}

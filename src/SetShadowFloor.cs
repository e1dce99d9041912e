/*
 * Caches its transform and renderer at start, then deactivates its own game object, so the object
 * is hidden from its first frame on.
 */
using UnityEngine;

public class SetShadowFloor:MonoBehaviour
{
	
	public Matrix4x4 matrix;
	public Vector4 lightDirection;
	private Transform myTransform;
	private int frameCheck;
	private Renderer myRenderer;
	
	void Start(){
		myTransform = this.transform;						// Cache the transform
		myRenderer = this.renderer;							// Cache the renderer
		this.gameObject.SetActive(false);
	}

}

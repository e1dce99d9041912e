/*
 * Gives each renderer under objectsToClip a clipping copy of its material. The copy's _ClipRect
 * holds this object's x and y position together with clipWidth and clipHeight. UpdateClip collects
 * the distinct shared materials and renderer objects and builds one copy per distinct original. It
 * then swaps each renderer's shared material for that copy, so renderers that shared a material
 * still share one. OnDrawGizmos outlines the same rectangle.
 */
using UnityEngine;
using System.Collections.Generic;

public class CustomSoftClip : MonoBehaviour {
	
	private Vector4 softClipVector;
	public GameObject[] objectsToClip;
	private exSpriteBorder botf;
	
	public float clipWidth = 100.0f;
	public float clipHeight = 100.0f;
	
	private List<Material> materialList = new List<Material>();
	private List<GameObject> objectToChangeMaterial = new List<GameObject>();
	
	private Dictionary<Material, Material> dictionaryMaterial = new Dictionary<Material, Material>();
	
	void Start () {
		UpdateClip();
	}
	
	public void UpdateClip()
	{
		// Clearing resets the mapping. A second call starts from the clipping copies already
		// assigned and copies those again.
		materialList.Clear();
		objectToChangeMaterial.Clear();
		dictionaryMaterial.Clear();
		
		softClipVector = new Vector4(transform.position.x, transform.position.y, clipWidth, clipHeight);
		
		foreach(GameObject itemToClip in objectsToClip)
		{
			if(itemToClip == null)
				continue;
			
			// Passing true also returns inactive children and the root transform itself.
			Transform[] arrayTrans = itemToClip.GetComponentsInChildren<Transform>(true);
			foreach(Transform trans in arrayTrans)
			{
				Renderer rend = trans.renderer;
				if(rend != null)
				{
					if(!materialList.Contains(rend.sharedMaterial))
						materialList.Add(rend.sharedMaterial);
					
					if(!objectToChangeMaterial.Contains(trans.gameObject))
						objectToChangeMaterial.Add(trans.gameObject);
				}				
			}
		}
		
		for(int i = 0; i < materialList.Count; i++)
		{
			if(materialList[i] == null)
				continue;
			
			Material newMaterial = new Material(materialList[i]);
			
			// Text shaders map to the text clipping shader, including that shader set by an
			// earlier call. Any other shader becomes the ex2D clipping shader.
			if(newMaterial.shader == Shader.Find("GUI/Text Shader") || newMaterial.shader == Shader.Find("GUI/3D Text Shader")
				|| newMaterial.shader == Shader.Find("Bravo/Text Shader/Text Clipping"))
			{
				newMaterial.shader = Shader.Find("Bravo/Text Shader/Text Clipping");
			}
			else
				newMaterial.shader = Shader.Find("ex2D/Alpha Blended (Clipping)");
			
			newMaterial.SetVector("_ClipRect", softClipVector);
			
			dictionaryMaterial.Add(materialList[i], newMaterial);
		}
		
		foreach(GameObject obj in objectToChangeMaterial)
		{
			// Null materials got no copy, so they are skipped here to avoid looking up a missing
			// key.
			if(obj == null || obj.renderer.sharedMaterial == null)
				continue;
			
			obj.renderer.sharedMaterial = dictionaryMaterial[obj.renderer.sharedMaterial];
			
		}
	}
	
	private void OnDrawGizmos()
	{
		Gizmos.color = Color.red;
		Gizmos.DrawWireCube(transform.position, new Vector3(clipWidth, clipHeight, 0.0f));
	}
}

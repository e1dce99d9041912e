/*
 * Pulses a material's colour back and forth between its starting colour and targetColor, picking a
 * random speed between minPulseSpeed and maxPulseSpeed on every frame.
 */
using UnityEngine;

public class BlinkingMaterial : MonoBehaviour {
			
	public Color         	targetColor;
	public Material			targetMaterial 			= null;
	
	private Material		myMaterial 				= null;
	private Color           originalColor;
	private bool 			goUp;
	
	public float minPulseSpeed = 10f;
	public float maxPulseSpeed = 10f;
	
	void Awake()
	{	
		// Without targetMaterial it uses the renderer's own material instance; otherwise it builds
		// a copy of targetMaterial and gives it to a Projector if one is attached. OnDestroy
		// destroys whichever material was used.
		if(targetMaterial == null){
			myMaterial = renderer.material;
		}else{
			myMaterial = new Material(targetMaterial);
			Projector projector = GetComponent<Projector>();
			if(projector){
				projector.material = myMaterial;
			}
		}
		
		originalColor = myMaterial.color;
	}
	
	void OnDestroy()
	{
		if(myMaterial != null){
			Destroy(myMaterial);
		}
	}
	
	void Update () 
	{
		float targetPulseSpeed = Random.Range(minPulseSpeed, maxPulseSpeed);
		// MoveTowards lands exactly on its goal, so these checks flip direction: reaching
		// originalColor heads toward targetColor, and reaching targetColor heads back.
		if(myMaterial.color == originalColor) goUp = false;
		if(myMaterial.color == targetColor) goUp = true;
		if(goUp){
			myMaterial.color = Vector4.MoveTowards(myMaterial.color, originalColor, Time.deltaTime * targetPulseSpeed);
		}else{
			myMaterial.color = Vector4.MoveTowards(myMaterial.color, targetColor, Time.deltaTime * targetPulseSpeed);
		}
	}
}

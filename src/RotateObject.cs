/*
 * Lets the player spin a set of transforms about their own up axis by dragging the mouse
 * horizontally. A drag starts only when the click's ray hits the chosen layers. The rotations
 * taken in Awake let RotateObjectToOriginalPosition switch off manual control and ease every
 * object back each frame. Nothing in this class turns manual control back on.
 */
using UnityEngine;

public class RotateObject : MonoBehaviour 
{
	public float rotationSpeed = 1f;
	public Camera cameraViewer;
	public LayerMask checkRayCollisionAgainst;
	public Transform[] objectsToRotate;

	private bool enableDrag = false;
	private bool enableManualRotation = true;
	private Quaternion[] originalRotations;
	private Vector3 lastMousePosition;
	private bool rotateToOriginal = false;
	private float returnToOriginalRotationSpeed = 10f;

	private void Awake()
	{
		if(cameraViewer == null)
		{
			cameraViewer = Camera.main;
		}

		if(cameraViewer == null)
		{
			Debug.LogError("[ERROR] There is no camera to shoot rays from");
		}

		originalRotations = new Quaternion[objectsToRotate.Length];

		for(int i = 0; i < objectsToRotate.Length;i ++)
		{
			originalRotations[i] = objectsToRotate[i].transform.rotation;
		}
	}

	private void Update()
	{
		if(rotateToOriginal)
		{
			for(int i = 0; i < objectsToRotate.Length;i ++)
			{
				objectsToRotate[i].rotation = Quaternion.Lerp(objectsToRotate[i].rotation,originalRotations[i],Time.deltaTime * returnToOriginalRotationSpeed);
			}
		}

		if(!enableManualRotation)
			return;

		if(Input.GetMouseButtonDown(0))
		{
			Ray ray = cameraViewer.ScreenPointToRay(Input.mousePosition);
			RaycastHit hit;

			if(Physics.Raycast(ray, out hit,999999f, checkRayCollisionAgainst))
			{
				enableDrag = true;
				lastMousePosition = Input.mousePosition;
			}
		}

		if(Input.GetMouseButtonUp(0))
		{
			enableDrag = false;
		}

		if(enableDrag)
		{
			Vector3 delta = Input.mousePosition - lastMousePosition;

			foreach(Transform transform in objectsToRotate)
			{
				// The angle is speed times pixels moved times deltaTime, negated. A 20-pixel move
				// right at speed 1 over 0.02 s turns by -0.4 degrees.
				transform.Rotate(Vector3.up, Time.deltaTime * rotationSpeed* -delta.x) ;
			}

		}

		// This runs every frame, dragging or not, so the next delta covers only one frame of
		// movement.
		lastMousePosition = Input.mousePosition;
	}

	public void RotateObjectToOriginalPosition(float _speed)
	{
		rotateToOriginal = true;
		enableManualRotation = false;
		returnToOriginalRotationSpeed = _speed;
	}
}

/*
 * Keeps a set of HUD controls over a 3D target each frame by projecting the target through the
 * main camera and placing the result in the UI camera's world space. While the target is inside a
 * fixed central screen region the controls follow it exactly. Otherwise they are clamped inside
 * the edge limits. Nothing moves until ChangeEnabled(true) is called.
 */
using UnityEngine;

public class AimControlsHUD : MonoBehaviour {
	
	public Transform target;
	public Transform controls;
	public float bottomYLimit = 0.35f;
	public float topYLimit = 0.8f;
	public float leftXLimit = 0.2f;
	public float rightXLimit = 0.8f;

	private float modifiedBottomYLimit;

	private Camera gameCamera;
	private Transform gameCameraTransform;
	private Camera hudCamera;
	private Vector3 currentPosition;
	private bool isVisible;
	private Vector3 alwaysOnScreenPos;
	
	private bool isEnabled = false; // Only move controls if we have said a script that they're HUD
	
	// Use this for initialization
	void Start () {
		gameCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
		hudCamera = GameObject.Find("UICamera").GetComponent<Camera>();
		gameCameraTransform = gameCamera.transform;
		modifiedBottomYLimit = bottomYLimit;
	}
	
	void LateUpdate () {
		if (target == null || !isEnabled)
			return;
		
		// Viewport x and y run from 0 to 1 across the screen, and z is the depth in front of the
		// camera, so a z at or below 0 means the target is behind it.
		currentPosition = gameCamera.WorldToViewportPoint (target.position);
		
		bool newIsVisible =  currentPosition.z > 0 && currentPosition.x > 0.1f && currentPosition.x < 0.9f && currentPosition.y > 0.3f && currentPosition.y < 0.8f;
		if (isVisible != newIsVisible) {
			isVisible = newIsVisible;
		}
		
		if (isVisible) {
			currentPosition = hudCamera.ViewportToWorldPoint (currentPosition);
			// The UI camera's conversion keeps the game depth in z, so it is zeroed to put the
			// controls on the HUD plane.
			currentPosition.z = 0;
			controls.position = currentPosition;
		}
		else {
			Vector3 cameraLocalSpacePosition = gameCameraTransform.InverseTransformPoint(target.position);
			// A target behind the camera, for example at local z -5, is moved to z 1 so that it
			// projects on its own side instead of mirrored.
			cameraLocalSpacePosition.z = Mathf.Max(cameraLocalSpacePosition.z, 1);
			alwaysOnScreenPos = gameCamera.WorldToViewportPoint(gameCameraTransform.TransformPoint(cameraLocalSpacePosition));
			modifiedBottomYLimit = bottomYLimit;
			if (!HUDManager.Instance.objectOrderListMinimized) {
				// With the object order list expanded, a bottom limit of 0.35 becomes 0.45, which
				// keeps the controls above the list.
				modifiedBottomYLimit += 0.1f;
			}
			alwaysOnScreenPos = new Vector3(Mathf.Clamp(alwaysOnScreenPos.x, leftXLimit, rightXLimit), Mathf.Clamp(alwaysOnScreenPos.y, modifiedBottomYLimit, topYLimit), alwaysOnScreenPos.z);
			alwaysOnScreenPos = hudCamera.ViewportToWorldPoint(alwaysOnScreenPos);
			alwaysOnScreenPos.z = 0;
			controls.position = alwaysOnScreenPos;
		}
	}

	public void ChangeEnabled(bool enabled){
		isEnabled = enabled;
	}
}

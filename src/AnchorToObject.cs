/*
 * Anchors this object over a 3D target by projecting the target through the main camera and
 * placing the result in the UI camera's world space. The onscreen test uses the configurable
 * offscreen bounds, and the child widgets are switched on or off only when visibility changes.
 * When the target leaves those bounds, the object stays where it was unless keepOnScreen is set;
 * in that case it is clamped inside the edge limits. It starts enabled and finds its UI camera
 * from its own layer.
 */
using UnityEngine;

public class AnchorToObject : MonoBehaviour {
	
	public Transform target;
	public bool keepOnScreen;
	public float topOffscreen = 1;
	public float bottomOffscreen = 0;
	public float leftOffscreen = 0;
	public float rightOffscreen = 1;
	public float bottomYLimit = 0.35f;
	public float topYLimit = 0.8f;
	public float leftXLimit = 0.2f;
	public float rightXLimit = 0.8f;
	
	private Transform myTransform;
	private float modifiedBottomYLimit;
	
	private Camera gameCamera;
	private Transform gameCameraTransform;
	private Camera hudCamera;
	private Vector3 currentPosition;
	private bool isVisible = true; // as the widgets start, so an offscreen target disables them at once
	private Vector3 alwaysOnScreenPos;
	
	private UIWidget[] widgets;
	
	private bool isEnabled = true; // Only move controls if we have said a script that they're HUD 
	
	// Use this for initialization
	void Start () {
		myTransform = transform;
		gameCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
		// Uses whichever UI camera renders this object's layer.
		hudCamera = UICamera.FindCameraForLayer(gameObject.layer).camera;
		gameCameraTransform = gameCamera.transform;
		modifiedBottomYLimit = bottomYLimit;
		
		// The widgets are collected once, so widgets added as children later are not toggled.
		widgets = GetComponentsInChildren<UIWidget>();
	}
	
	void LateUpdate () {
		if (target == null || !isEnabled)
			return;
		
		currentPosition = gameCamera.WorldToViewportPoint (target.position);
		
		// The offscreen bounds decide when to hide the widgets, while the separate XLimit and
		// YLimit fields only bound the clamped position.
		bool newIsVisible =  currentPosition.z > 0 && currentPosition.x > leftOffscreen && currentPosition.x < rightOffscreen && currentPosition.y > bottomOffscreen && currentPosition.y < topOffscreen;
		if (isVisible != newIsVisible) {
			isVisible = newIsVisible;
			// This loop runs only when visibility changes, not every frame.
			foreach (UIWidget widget in widgets) {
				widget.enabled = isVisible;
			}
		}
		
		if (isVisible) {
			currentPosition = hudCamera.ViewportToWorldPoint (currentPosition);
			currentPosition.z = 0;
			myTransform.position = currentPosition;
		}
		else if (keepOnScreen) {
			Vector3 cameraLocalSpacePosition = gameCameraTransform.InverseTransformPoint(target.position);
			// Forcing the depth to at least 1 stops a target behind the camera from projecting
			// mirrored onto the opposite side of the screen.
			cameraLocalSpacePosition.z = Mathf.Max(cameraLocalSpacePosition.z, 1);
			alwaysOnScreenPos = gameCamera.WorldToViewportPoint(gameCameraTransform.TransformPoint(cameraLocalSpacePosition));
			modifiedBottomYLimit = bottomYLimit;
			if (!HUDManager.Instance.objectOrderListMinimized) {
				// With the list expanded, 0.35 becomes 0.45.
				modifiedBottomYLimit += 0.1f;
			}
			alwaysOnScreenPos = new Vector3(Mathf.Clamp(alwaysOnScreenPos.x, leftXLimit, rightXLimit), Mathf.Clamp(alwaysOnScreenPos.y, modifiedBottomYLimit, topYLimit), alwaysOnScreenPos.z);
			alwaysOnScreenPos = hudCamera.ViewportToWorldPoint(alwaysOnScreenPos);
			alwaysOnScreenPos.z = 0;
			myTransform.position = alwaysOnScreenPos;
		}
	}

	public void ChangeEnabled(bool enabled){
		isEnabled = enabled;
	}
}

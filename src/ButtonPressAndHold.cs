/*
 * Turns a press into messages to target: one call with false when the press starts, then calls
 * with true while the button stays held past holdThreshold.
 */
using UnityEngine;

public class ButtonPressAndHold : MonoBehaviour {

	public float holdThreshold = 0.5f; // Time in seconds
	public float sendFrequencyPerSecond = 24; // Times per second

	public GameObject target;
	public string functionName;

	private bool pressing = false;
	private float pressStartTime;
	private float lastSendTime;

	// Update is called once per frame
	void Update () {
		if (pressing) {
			// Real time keeps the repeat going even when Time.timeScale is 0.
			float pressTime = Time.realtimeSinceStartup - pressStartTime;
			// At 24 a second the gap is about 0.042 s, and at most one message is sent per frame.
			if (pressTime >= holdThreshold && Time.realtimeSinceStartup - lastSendTime >= (1 / sendFrequencyPerSecond)) {
				lastSendTime = Time.realtimeSinceStartup;
				target.SendMessage(functionName, true, SendMessageOptions.DontRequireReceiver);
			}	
		}
	}

	void OnPress(bool isPressed) {
		pressing = isPressed;
		if(isPressed) {
			pressStartTime = Time.realtimeSinceStartup;
			lastSendTime = Time.realtimeSinceStartup;
			target.SendMessage(functionName, false, SendMessageOptions.DontRequireReceiver);
		}
	}
}

/*
 * Keeps this object at its parent's x and z while easing its height toward the parent's at
 * lerpRate, plus oofset, which smooths the parent's vertical motion.
 */
using UnityEngine;

public class VerticalLerper : MonoBehaviour {

	Vector3 trackedRootPosition;
	float lerpedVerticalPosition;
	public float lerpRate = 3;
	public float oofset;
	

	// Use this for initialization
	void Start () {
		
	}

	void LateUpdate () {

		var prev = transform.localPosition;

		trackedRootPosition = transform.parent.position;
		lerpedVerticalPosition = Mathf.Lerp(lerpedVerticalPosition, trackedRootPosition.y, Time.deltaTime * lerpRate);
		transform.position = new Vector3(trackedRootPosition.x, lerpedVerticalPosition + oofset, trackedRootPosition.z);

		// Restores the earlier local x and z, so only the new height is kept.
		transform.localPosition = new Vector3(prev.x,transform.localPosition.y, prev.z);

	}
}

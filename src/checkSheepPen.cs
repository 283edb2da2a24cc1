/*
 * Each frame, counts the sheep whose renderer bounds overlap this collider and that are not being
 * carried. When every sheep in the array is counted, it stops checking, schedules its own removal,
 * and runs a camera sequence: the follow camera pans to the gate, the gate is hidden, and the
 * camera's old target and speed are restored.
 */
using UnityEngine;
using System.Collections;

public class checkSheepPen: MonoBehaviour {

	public sheepPickupMove[] sheep;

	public GameObject openGate;

	private int sheepInPen;

	void Update() {

		if (stopUpdate) {
			return;
		}

		sheepInPen = 0;

		for (int i = 0; i < sheep.Length; i++) {
			if(collider.bounds.Intersects(sheep[i].boundRend.renderer.bounds) && !sheep[i].isSheepAttached) {
				sheepInPen++;
			}
		}

		// With an empty sheep array, the count 0 matches at once.
		if (sheepInPen == sheep.Length) {
			allSheepInPen();
		}
	}

	private bool stopUpdate;

	private void allSheepInPen()
	{
		// Keeps the coroutine from being started again on later frames.
		stopUpdate = true;
		// The 4-second delay outlasts the coroutine's 3.9 seconds of waits, so the camera is
		// restored first.
		Destroy (gameObject, 4);

		StartCoroutine(doCamera(openGate));
	}

	IEnumerator doCamera(GameObject camTarget) {

		Transform prevTransform = CameraFollow.mainFollowCam.target;
		float oldFollowSpeed = CameraFollow.mainFollowCam.followSpeed;
		
		CameraFollow.mainFollowCam.followSpeed = 1;
		
		CameraFollow.mainFollowCam.target = camTarget.transform;
		
		yield return new WaitForSeconds (2.9f);
		openGate.SetActive (false);
		yield return new WaitForSeconds (1f);
		
		CameraFollow.mainFollowCam.followSpeed = oldFollowSpeed;
		CameraFollow.mainFollowCam.target = prevTransform;
	}
}

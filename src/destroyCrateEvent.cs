/*
 * When an object on triggerLayer enters this trigger, it is destroyed and a new pushCrateRespawn
 * is spawned at respawnPosition. The follow camera then shows the new crate for two seconds at
 * follow speed 1, and its previous target and speed are restored.
 */
using UnityEngine;
using System.Collections;

public class destroyCrateEvent: MonoBehaviour {
	public GameObject pushCrateRespawn;
	public Transform respawnPosition;
	public int triggerLayer = 11;

	void OnTriggerEnter(Collider collider) {
		if (collider.gameObject.layer == triggerLayer) {
			Destroy(collider.gameObject);
			GameObject newCrate = Instantiate(pushCrateRespawn, respawnPosition.position, Quaternion.identity) as GameObject;
			// Put on triggerLayer so the respawned crate sets off this trigger again.
			newCrate.layer = triggerLayer;

			StartCoroutine(doCamera(newCrate));
		}
	}
	
	IEnumerator doCamera(GameObject camTarget) {
		
		// Saved so they can be restored after the wait.
		Transform prevTransform = CameraFollow.mainFollowCam.target;
		float oldFollowSpeed = CameraFollow.mainFollowCam.followSpeed;
		
		CameraFollow.mainFollowCam.followSpeed = 1;
		
		CameraFollow.mainFollowCam.target = camTarget.transform;
		
		yield return new WaitForSeconds (2);
		
		CameraFollow.mainFollowCam.followSpeed = oldFollowSpeed;
		CameraFollow.mainFollowCam.target = prevTransform;
	}
}

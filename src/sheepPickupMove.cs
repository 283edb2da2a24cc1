/*
 * A sheep that the player picks up and drops with E. While the player stays in its trigger, pickup
 * is allowed; attaching parents the sheep to the player at zero local offset. Dropping unparents
 * it and casts a ray down up to 50 units to set it on the ground.
 */
using UnityEngine;

public class sheepPickupMove: MonoBehaviour {

	public bool isSheepAttached = false;

	public LayerMask maskLayer;

	private bool allowPickup;

	[HideInInspector]
	public Renderer boundRend;

	public Animator animate;
	
	/// <summary>
	/// Shared by every sheep, so only one can be carried at a time.
	/// </summary>
	public static bool hasSheepAttached = false;

	private Collider current;

	void Awake() {
		boundRend = GetComponentInChildren<Renderer> ();
	}

	/// <summary>
	/// A carried sheep that goes with its carrier or its level frees the shared flag.
	/// </summary>
	void OnDestroy() {
		if (isSheepAttached)
			hasSheepAttached = false;
	}

	void OnTriggerStay(Collider collider) {
		
		if(collider.name == "Player") {
			current = collider;
			allowPickup = true;
		}
	}

	void OnTriggerExit(Collider collider) {
		
		if( collider.name == "Player") {
			current = null;
			allowPickup = false;
		}
	}

	void attachSheep(GameObject player) {
		// While another sheep is carried, the pickup stops here and this sheep stays unattached.
		if (!hasSheepAttached) {
			hasSheepAttached = true;
		} else {
			return;
		}

		isSheepAttached = true;
		transform.parent = player.transform;
		transform.localPosition = Vector3.zero;
		transform.localRotation = Quaternion.identity;
		animate.SetBool ("sheepAttached", true);
	}

	void unattachSheep() {
		hasSheepAttached = false;
		isSheepAttached = false;
		animate.SetBool ("sheepAttached", false);
		transform.parent = null;
		
		RaycastHit rayHit;
		
		// The ray skips maskLayer's layers; with no hit, the sheep stays where it was released.
		if (Physics.Raycast (transform.position, -Vector3.up, out rayHit, 50, ~maskLayer)) {
			transform.position = rayHit.point;
		}
	}

	void Update() {
		if (allowPickup && !isSheepAttached) {
			if(Input.GetKeyDown(KeyCode.E))
			{
				attachSheep(current.gameObject);
				return;
			}
			
		} else if (isSheepAttached) {
			if(Input.GetKeyDown(KeyCode.E))
			{
				unattachSheep();
				return;
			}
			
		}
	}
}

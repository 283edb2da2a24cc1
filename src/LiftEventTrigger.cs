using UnityEngine;
using DorbeTix.Movement;

/// <summary>
/// Lift platform: while the player stands in it, the platform drops until a ray hits within 0.5
/// units; after the player leaves, it waits moveBackDelay and then rises back to topMover.
/// </summary>
public class LiftEventTrigger: MonoBehaviour {

	public Transform topMover;
	public Rigidbody rigidMover;

	bool wasInTrigger = false;
	bool isInTrigger = false;

	private characterMovement character = null;

	public LayerMask lMask;

	/// <summary>
	/// The drop velocity.
	/// </summary>
	public float dropVelocity = 4;

	/// <summary>
	/// The move back delay.
	/// </summary>
	public float moveBackDelay = 1.5f;
	
	private float moveBackTime = -1;

	void OnTriggerStay(Collider collider) {

		if(collider.name != "Player") {
			return;
		}

		if (!character) {
			character = collider.GetComponentInChildren<characterMovement>();
		}
		
		// OnTriggerStay clears wasInTrigger, and LateUpdate needs two frames in a row without a
		// stay to report that the player has left.
		wasInTrigger = false;
		isInTrigger = true;
		moveBackTime = -1;
	}

	/// <summary>
	/// Used to wait until the next loop before saying that the object is not in the trigger.
	/// </summary>
	void LateUpdate() {
		if(!wasInTrigger) {
			wasInTrigger = true;
			return;
		}
		isInTrigger = false;
	}

	void FixedUpdate() {
		if (isInTrigger) {
			// character is only set after the first stay, and isInTrigger is true only then, so it
			// is never null here. A player still rising from its jump is not grounded yet.
			if (!(character.jumping && character.rigidbody.velocity.y > 0))
				character.grounded = true;
			//Make sure that the platform doesn't exceed lower than the floor.
			RaycastHit rayHit;
			// The ray skips the layers in lMask, so the platform's own layers should be in that
			// mask.
			if (!Physics.Raycast (transform.position, Vector3.down, out rayHit, 0.5f, ~lMask)) {
				rigidMover.velocity = Vector3.down * dropVelocity;
			
			} else {
				rigidMover.velocity = Vector3.zero;
			}
		} else {

			// -1 means no return is pending; each stay resets it so the delay starts over.
			if (moveBackTime == -1)
			{
				moveBackTime = Time.timeSinceLevelLoad + moveBackDelay;
			}

			if (Time.timeSinceLevelLoad - moveBackTime < 0) {
				return;
			}

			//Move back to the starting position.
			if (rigidMover.transform.position.y < topMover.position.y) {
				rigidMover.velocity = Vector3.up * dropVelocity;
			} else {
				rigidMover.velocity = Vector3.zero;	
			}
		}
	}

}//End class

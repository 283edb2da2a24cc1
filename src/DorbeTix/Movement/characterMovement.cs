using UnityEngine;

namespace DorbeTix.Movement {
	/// <summary>
	/// Rigidbody-driven mover. Subclasses fill moveDirection, curAccel, curDecel, curSpeed and
	/// curRotateSpeed, and movementUpdate applies them each physics step.
	/// </summary>
	public class characterMovement : MonoBehaviour {
		/* Object References */
		public DorbeTix.Animate.characterAnimation       charAnimate;

		/* Movement Related Properties */
		[HideInInspector] public Vector3     currentSpeed;

		[HideInInspector] public float   DistanceToTarget;
		[HideInInspector] public float   distanceToFloor;
	
		[HideInInspector] public Vector3     direction;
		[HideInInspector] public Vector3     moveDirection;
		[HideInInspector] public Vector3     movingObjSpeed;

		[HideInInspector] public float   curAccel;
		[HideInInspector] public float   curDecel;

		[HideInInspector] public float   curRotateSpeed;

		[HideInInspector] public float   slope;
		[HideInInspector] public float   curSpeed;
		[HideInInspector] public float   curAcelSubstraction;

		public bool  grounded;
		public bool  running;
		public bool  jumping;
		public bool  falling;
		public bool  isDead;
		public bool  avoidFallDamage;

		public float accel = 70.0f;
		public float airAccel = 18.0f;
		public float decel = 7.6f;
		public float airDecel = 1.1f;
		public float rotateSpeed = 0.7f;
		public float airRotateSpeed = 0.4f;
		public float slopeLimit = 40.0f;
		public float slideAmount = 35.0f;
	
		public Vector3 walkJumpForce = new Vector3(0, 5.0f, 0);
		public Vector3 runJumpForce = new Vector3(0, 8.0f, 0);
	
		public float stopMoveDistance = 0.7f;
		public float walkSpeed = 3.0f;
		public float runSpeed = 5.0f;
		public float wadeSpeed = 2.0f;

		public LayerMask ignoreLayers;
		public Rigidbody movementRigidbody;

		// External movement scripts should use movementUpdate overload
		public virtual void overrideMovement () {}

		/// <summary>
		/// Acceleration is reduced by curAcelSubstraction before use. The max speed allowed to
		/// ManageSpeed is widened by the speed of any carried platform.
		/// </summary>
		public void movementUpdate () {
			// Move player in specified direction
			MoveTo(moveDirection, curAccel - curAcelSubstraction, stopMoveDistance, true);
		
			// If we enable to Rotation, do it!
			if (rotateSpeed != 0.0f && direction.magnitude != 0.0f)
				RotateToDirection(moveDirection, curRotateSpeed * 5.0f, true);
		
			// Manage the players speed
			ManageSpeed(curDecel, curSpeed + movingObjSpeed.magnitude, true);
		}

		public bool IsGrounded() {
			// Half the collider height. A floor hit more than 0.2 units beyond it counts as
			// airborne, e.g. extents.y 1.0 means a hit at 1.2 is still grounded.
			float yOffset = collider.bounds.extents.y;
			RaycastHit hit;
			if (Physics.Raycast(transform.position, Vector3.down, out hit,
				float.MaxValue, ~ignoreLayers)) {
			
				// distanceToFloor is cached so the air logic can decide when a drop counts as
				// falling.
				distanceToFloor = hit.distance;
				if (distanceToFloor > yOffset + 0.2f) {
					movingObjSpeed = Vector3.zero;
					return false;
				}
			
				// A trigger hit within range is not ground, so the method falls through to false.
				if (!hit.transform.collider.isTrigger) {
					slope = Vector3.Angle(hit.normal, Vector3.up);
	            	movingObjSpeed = Vector3.zero;
		        	return true;
		        }
			}
			return false;
		}
	
		/// <summary>
		/// With no input on a walkable slope, small residual velocity (under 2) is zeroed so the
		/// body does not creep downhill.
		/// </summary>
		void OnCollisionStay (Collision other) {
			if (direction.magnitude == 0.0f) {
				if (slope < slopeLimit) {
					if (rigidbody.velocity.magnitude < 2.0f)
						rigidbody.velocity = Vector3.zero;
				}
			}
		}
	
		/* 
		Moves in a direction with relation to it's speed and max speed
		Dependancies: none
		Version: 1 
		*/
		public bool MoveTo (Vector3 destination, float acceleration, float stopDistance, bool ignoreY) {
			// Force is applied toward the target point, and within stopDistance no force is added.
			// The return value reports arrival.
			Vector3 accelVel = destination - transform.position;
			if (ignoreY) accelVel.y = 0;
			DistanceToTarget = accelVel.magnitude;
		
			if (DistanceToTarget <= stopDistance)
				return true;
			
			// VelocityChange ignores mass, so acceleration is a per-second velocity change scaled
			// by the frame time.
			rigidbody.AddForce(accelVel.normalized * acceleration * Time.deltaTime, ForceMode.VelocityChange);
			return false;
		}
	
		/* 
		Moves forward application style, move direction is in world space.
		Dependancies: none
		Version: 1 
		*/
		public bool moveCharacter (Vector3 destination, float acceleration, float stopDistance) {
			Vector3 accelVel = destination - transform.position;
			// This is a squared distance, so stopDistance here is compared as a squared length
			// (0.7 means about 0.84 units).
			float sqrDistanceToTarget = accelVel.sqrMagnitude;
		
			if (sqrDistanceToTarget <= stopDistance)
				return true;
			
			transform.Translate(accelVel.normalized * acceleration * Time.deltaTime, Space.World);
			return false;
		}

		/* 
		Rotaes a transform to look in a given direction, with a specific turn speed
		Dependancies: none
		Version: 1 
		*/
		public void RotateToDirection (Vector3 lookDir, float turnSpeed, bool ignoreY) {
			// lookDir is treated as a world point, not a direction. Callers pass
			// transform.position plus an offset.
			Vector3 pos = transform.position;
		
			if (ignoreY) {
				pos.y = 0;
				lookDir.y = 0;
			}
		
			Vector3 target = lookDir - pos;
			// LookRotation of a zero vector gives identity. movementUpdate only calls this when
			// direction is non-zero.
			Quaternion wanted = Quaternion.LookRotation(target);
			Quaternion toRotate = Quaternion.Slerp(transform.rotation, wanted, turnSpeed * Time.deltaTime);
		
			rigidbody.MoveRotation(toRotate);
		}

		/* 
		Manages the acceleration and speed of the rigidbody
		Dependancies: none
		Version: 1 
		*/
		public void ManageSpeed (float deceleration, float maxSpeed, bool ignoreY) {
			// Only horizontal velocity is damped, so gravity and jumps are unaffected.
			currentSpeed = rigidbody.velocity;
			currentSpeed.y = 0;
		
			if (currentSpeed.magnitude > 0) {
				rigidbody.AddForce(currentSpeed * -1 * deceleration * Time.deltaTime, ForceMode.VelocityChange);
			
				// Above maxSpeed the same damping is applied a second time in that step, giving
				// double braking instead of a hard clamp.
				if (rigidbody.velocity.magnitude > maxSpeed)
					rigidbody.AddForce(currentSpeed * -1 * deceleration * Time.deltaTime, ForceMode.VelocityChange);
			}
		}
	
		/* 
		Makes the transform jump, depending if it's running or walking.
		Dependancies: none
		Version: 1 
		*/
		public void Jump () {
			Jump(running ? runJumpForce : walkJumpForce);
		}
	
		/* 
		Makes the transform jump, with a custom velocity
		Dependancies: none
		Version: 1 
		*/
		public void Jump (Vector3 vel) {
			// Vertical velocity is cleared first so the jump height does not depend on a prior
			// fall or rise.
			rigidbody.velocity = new Vector3(rigidbody.velocity.x, 0, rigidbody.velocity.z);
			rigidbody.AddRelativeForce(vel, ForceMode.Impulse);
		}
	}
}

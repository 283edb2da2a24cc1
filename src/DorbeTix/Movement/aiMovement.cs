using UnityEngine;
using DorbeTix.Trigger;

namespace DorbeTix.Movement {
	public class aiMovement: characterMovement {
		//The AI uses some of the same code as the character movement
		//But instead runs through AI commands

		//virtualJoystickAxis = a virtual float position to control the character.

		float jumpEndTime = 0;
		public bool aiDoJump = false;
		
		public float virtualJoystickAxis = 0;
		
		public override void overrideMovement() {

			//Check if AI object is grounded...
			if (grounded) {
				
				curAccel = (!running ? walkSpeed : runSpeed) * accel;
				curDecel = decel;
				curRotateSpeed = rotateSpeed;
				
				// jumping stays true until 0.5 seconds after the jump, even if the companion is
				// already grounded.
				if(jumping && jumpEndTime - Time.timeSinceLevelLoad < 0) {
					jumping = false;
				}
				
			} else {
				curAccel = (!running ? walkSpeed : runSpeed) * (airAccel);
				curDecel = airDecel;				
				curRotateSpeed = airRotateSpeed;
			}

			// Rebuilt from the axis every frame, and the companion turns toward it; with the axis at 0
			// it keeps the side setBrotherRotation turned it to.
			direction = Vector3.right * virtualJoystickAxis;

			moveDirection = transform.position + direction;

			//Jump...
			if (aiDoJump) {
				Jump();	
				jumping = true;
				// Example: a jump at 10 seconds leaves jumping set until 10.5 seconds.
				jumpEndTime = Time.timeSinceLevelLoad + .5f;
				aiDoJump = false;
			} 

			setAIAnimations ();

		}

		private void setAIAnimations() {
			//If AI's are flipped, remember to flip the controls in the animator for some moves.
			
			charAnimate.animate.SetBool ("isFalling", falling);
			charAnimate.animate.SetBool ("isJumping", jumping);
			
			// An axis of -1 or 1 gives a moveSpeed of 2, the same value for either direction.
			charAnimate.animate.SetFloat("moveSpeed", Mathf.Abs(virtualJoystickAxis) * 2);
		}
		
		void Update(){
			if (isDead) {
				return;
			}
			overrideMovement();
		}

		void FixedUpdate() {
			if (isDead) {
				return;
			}

			// Grounded is checked before movementUpdate so movement uses this step's contact
			// state.
			grounded = IsGrounded();

			movementUpdate ();
		}
	}

}//End class

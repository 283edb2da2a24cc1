using UnityEngine;

namespace DorbeTix.Movement {
	public class inputMovement : characterMovement {
		public inputOverride overrideControl;
		public float startAirJumpFlailTime = 1.0f;
		public float startAirFallFlailTime = 0.5f;

		public float fallDamagePerSecond = 15.0f;

		public float pushAwayWallForce = 2.0f;
		public float disableSlideDrag = 50.0f;

		// Privates
		float moveAxisHorizontal, jumpTime, animateMoveSpeed;
		float startAirTime, startFlailTime;
		bool overrideInputFrame;
	
		/* External movement scripts should use movementUpdate overload
		Dependancies: movementUpdate(), inputOverrider();
		Version: 1 */
		public override void overrideMovement () {
			if (overrideControl.overrideInput)
				return;

			// Pass contollers to sub modules
			if (!overrideControl.ziplineInput) {
				// A gives +1 and D gives -1, and both together cancel to 0.
				moveAxisHorizontal = (Input.GetKey(KeyCode.A) ? 1 : 0) - (Input.GetKey(KeyCode.D) ? 1 : 0);
				if (grounded) {
				
					if (!overrideControl.wadeInput) {
						// Shift held while moving makes running false, so running is the default
						// and Shift walks.
						running = !(Input.GetKey(KeyCode.LeftShift) && moveAxisHorizontal != 0);
						if (!running) 
							running = Input.GetKey(KeyCode.A) && Input.GetKey(KeyCode.D);
					}
					else running = false;
				
					if (!overrideControl.pushPullInput)
						curRotateSpeed = rotateSpeed;
					else curRotateSpeed = 0;
				
					// Grounded movement values
					curAccel = (running ? runSpeed : (overrideControl.wadeInput ? wadeSpeed : walkSpeed)) * accel;
					curDecel = decel;

					// Reset jump value
					if (jumping) {
						jumpTime = 0;
						jumping = false;
					}
					// Landing after a fall logs damage from air time unless avoidFallDamage was
					// set during the fall.
					if (falling && !avoidFallDamage)
						Debug.Log("Damage applied to character(" + gameObject.name + ") from Falling: " + calculateFallDamage());
					avoidFallDamage = falling = false;
				
					// Reset the air counter
					startAirTime = -1;
				}
				else {
				
					if (!overrideControl.pushPullInput)
						curRotateSpeed = rotateSpeed;
					else curRotateSpeed = 0;
				
					// Air control values
					curAccel = (running ? runSpeed : walkSpeed) * airAccel;
					curDecel = airDecel;

					// Only drops higher than 1.5 units count as falling. Shorter drops never cause
					// fall damage.
					if (distanceToFloor > 1.5f) falling = true;
				
					// Count the time in air
					if (startAirTime == -1) {
						avoidFallDamage = false;
					
						startFlailTime = startAirFallFlailTime;
						startAirTime = Time.timeSinceLevelLoad;
						jumpTime = 0;
						charAnimate.animate.SetFloat("jumpTime", jumpTime);
					}
				}
			
				if (charAnimate.isState("Land Tree") || charAnimate.isState("Fall Tree")) {
					moveAxisHorizontal *= 0.75f;
				}
			
				// Move in direction
				direction = Vector3.right * moveAxisHorizontal;
			
				// Fallback to avoid input while binded colliders
				if (overrideControl.wadeInput && jumping || overrideInputFrame) {
					overrideInputFrame = false;
					direction = Vector3.zero;
				}
			
				// Set move direction
				moveDirection = transform.position + direction;
			}
		
			if (overrideControl.pushPullInput)
				return;
		
			if (Input.GetKey(KeyCode.Space) && grounded) {
				Jump();
			
				jumping = true;
				jumpTime = 0;
			
				startAirTime = Time.timeSinceLevelLoad;
				startFlailTime = startAirJumpFlailTime;
				charAnimate.animate.SetFloat("jumpTime", 0.0f);
			}

			if (!overrideControl.ziplineInput) {
				animateMoveSpeed = Mathf.Abs(moveAxisHorizontal);
				// The animator value moveSpeed is 0 idle, 1 walking and 2 running, smoothed by 25%
				// per frame.
				if (running && animateMoveSpeed != 0.0f) animateMoveSpeed += 1;
			
				animateMoveSpeed = Mathf.Lerp(charAnimate.animate.GetFloat("moveSpeed"), animateMoveSpeed, 0.25f);
			
				// Once the air time passes the flail delay, jumpTime snaps to 2 and the animator
				// eases toward it.
				if (Time.timeSinceLevelLoad > startAirTime + startFlailTime)
				if (jumping || falling) jumpTime = 2.0f;
			
				float lerpedJumpTime = Mathf.Lerp(charAnimate.animate.GetFloat("jumpTime"), jumpTime, 0.15f);
			
				charAnimate.animate.SetBool("isFalling", falling);
				charAnimate.animate.SetBool("isJumping", jumping);
				charAnimate.animate.SetFloat("moveSpeed", animateMoveSpeed);
				charAnimate.animate.SetFloat("jumpTime", lerpedJumpTime);
			}
		}
	
		/* Calculates the fall damage from the time spent in air
		Dependancies: none
		Version: 1 */
		public float calculateFallDamage () {
			// Only time beyond the flail delay hurts. For example, 1.5 s in the air with a 0.5 s
			// delay at 15 per second gives 15.
			return Mathf.Clamp(Time.timeSinceLevelLoad - (startAirTime + startFlailTime), 0, float.MaxValue) * fallDamagePerSecond;
		}
	
		private void checkSlidingBehaviour () {
			// High drag when grounded and idle stops sliding. Drag is zero otherwise so movement
			// forces are not damped.
			if (grounded && moveAxisHorizontal == 0) rigidbody.drag = disableSlideDrag;
			else rigidbody.drag = 0;
		}

		void Update () {
			if (isDead)
				return;
		
			overrideMovement();
		}
	
		void FixedUpdate () {
			if (isDead)
				return;
		
			// Calc if player is grounded in fixed to avoid odd collisions. A body still rising from
			// its jump is not grounded yet, so holding Space does not fire the jump again.
			grounded = IsGrounded() && !(jumping && rigidbody.velocity.y > 0);
		
			// Skip control scripts if being overrided
			if (overrideControl.overrideInput || overrideControl.ziplineInput) {
				return;
			}
					
			// Movement update of player
			movementUpdate();
		
			// Enables sliding behaviour, eg: stopping when not moving
			checkSlidingBehaviour();
		}
	
		// Used to push the character away from walls while in the air.
		void OnCollisionStay (Collision collisionInfo) {
			// Push-off applies once per contact point, so several contacts give a stronger push.
			if (jumping || falling) {
				foreach (ContactPoint contact in collisionInfo.contacts) {
					if (!rigidbody.isKinematic) {
						overrideInputFrame = true;
						rigidbody.AddForce((contact.normal) * pushAwayWallForce * Time.deltaTime, ForceMode.VelocityChange);
						rigidbody.AddForce((Vector3.down) * (pushAwayWallForce * 2.0f) * Time.deltaTime, ForceMode.VelocityChange);
						Debug.DrawRay(contact.point, contact.normal, Color.red);
					}
				}
			}
		}
	}
}

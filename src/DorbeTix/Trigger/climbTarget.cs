/*
 * Handles a ledge grab for the player. A grab starts only when the player is jumping, is below the
 * trigger's origin and is inside its main collider, and optionally only when a linecast shows
 * nothing above the ledge. It then takes over input, makes the player's rigidbody kinematic and
 * its collider a trigger, and steps climbState. State 1 moves the player to upTarget, and the next
 * state starts the hang timer. When exitClimbTime passes, endClimbAnimationState hands physics and
 * input back.
 */
using UnityEngine;

namespace DorbeTix.Trigger
{
	public class climbTarget : playerTrigger 
	{
		private bool isClimbing;
		/// <summary>
		/// 1 while moving to the hang point; any other value means hanging or pulling up.
		/// </summary>
		private int climbState;
		public Transform upTarget, endTarget, LookAtTarget;
		public bool checkCollisionUp;
		
		public float checkUpDistance = 2;
		public float toHangSpeed = 5;
		public float toUpSpeedX = 2;
		public float toUpSpeedY = 3;
		public float delayClimbHangTime = 1f;
		/// <summary>
		/// -1 means the hang timer has not started; endClimbAnimationState sets it back to -1 for
		/// the next grab.
		/// </summary>
		private float startHangTime = -1f;
		public float exitClimbTime = 0.75f;

		public override void customTriggerColliderMethod()
		{
			if(!isClimbing)
			{
				//Smaller collider 
				if(character.charAnimate.animate.GetBool ("isJumping"))
				{
					// Only a collider reaching up from below the trigger's origin can grab.
					if(currentCollider.transform.position.y < transform.position.y)
					{
						//Make sure collider is nested in main
						if(!collider.bounds.Intersects(currentCollider.bounds))
						{
							// A player touching only the larger outer area does not grab; clearing
							// wasTriggered lets a later call test again.
							wasTriggered = false;
							return;
						}
						//Prevent Climb if there is object above this grab
						if(checkCollisionUp)
						{
							// Casts straight up checkUpDistance units, 2 by default; any hit
							// cancels this attempt, and the red or green line shows only in the
							// scene view.
							if(Physics.Linecast(transform.position, transform.position + new Vector3(0,checkUpDistance,0)))
							{
								Debug.DrawLine(transform.position, transform.position + new Vector3(0,checkUpDistance,0), Color.red);
								return;
							}
							Debug.DrawLine(transform.position, transform.position + new Vector3(0,checkUpDistance,0), Color.green);
						}

						startClimbAnimationState();
					}	
				}	
			}
			else
			{
				setAndDoClimbing();
			}
		}

		private void startClimbAnimationState()
		{
			// An override that is already set blocks the grab, so a player whose input is already
			// taken over cannot start climbing.
			if(input.overrideInput)
				return;

			input.overrideInput = true;
			isClimbing = true;
			climbState = 1;
			
			//turn off falling damage
			character.avoidFallDamage = true;
			
			character.charAnimate.animate.SetBool("isFalling", false);
			character.charAnimate.animate.SetBool("isJumping", false);

			// A kinematic body ignores gravity and forces, and a trigger collider gets no
			// collision response, so moveCharacter alone places the player.
			currentCollider.attachedRigidbody.isKinematic = true;
			currentCollider.isTrigger = true;
			
			character.charAnimate.animate.SetBool("isClimbing", true);
			character.charAnimate.animate.SetBool("endClimb", false);
		}

		private void pullClimbAnimationState()
		{
			//Turn off climbing
			character.charAnimate.animate.SetBool("isClimbing", false);
		}

		private void endClimbAnimationState()
		{
			// input and character are looked up again from the player's children if they are
			// missing when the climb ends.
			if(!input)
			{
				input = currentCollider.GetComponentInChildren<DorbeTix.Movement.inputOverride>();
			}
			
			input.overrideInput = false;
			wasTriggered = false;
			
			if(currentTrigger.Contains(this.gameObject))
				currentTrigger.Remove(this.gameObject);
			
			isClimbing = false;
			startHangTime = -1;
			

			currentCollider.attachedRigidbody.isKinematic = false;
			currentCollider.isTrigger = false;



			if(!character)
			{
				character = currentCollider.GetComponentInChildren<DorbeTix.Movement.characterMovement>();
			}
			
			character.charAnimate.animate.SetBool("endClimb", true);
		}

		private void updateRotation(Vector3 pos)
		{
			character.RotateToDirection(pos, character.rotateSpeed*4f, true);
		}

		private void setAndDoClimbing()
		{
			if(climbState == 1)
			{
				// Once moveCharacter reports the player at upTarget, the hang stage begins and
				// isClimbing goes false in the animator.
				if(character.moveCharacter(upTarget.position, toHangSpeed	, 0.05f))
				{
					climbState = 2;
					pullClimbAnimationState();
				}
			}
			else
			{
				if(startHangTime == -1f)
				{
					startHangTime = Time.timeSinceLevelLoad;
				}
				
				// Both timers count from startHangTime. With the defaults (0.75 and 1), the exit
				// fires first, so the pull-up below only runs when delayClimbHangTime is smaller,
				// and never in the call that ends the climb.
				if((Time.timeSinceLevelLoad - startHangTime) > exitClimbTime)
				{
					endClimbAnimationState();
				}
				else if((Time.timeSinceLevelLoad - startHangTime) > delayClimbHangTime)
				{
						RaycastHit hit;
						Vector3 forward = character.transform.TransformDirection(Vector3.forward);
						// Finds the ledge top by casting down from 1 unit up and half a unit ahead
						// along world x only; the z of forward is not used.
						Physics.Raycast(character.transform.position + new Vector3( (forward.x * 0.5f), 1, 0), Vector3.down, out hit);
					
						// Rises to 1.25 above the surface hit, then moves toward endTarget on x
						// alone.
						character.moveCharacter(new Vector3(character.transform.position.x, hit.point.y + 1.25f, character.transform.position.z), toUpSpeedY, 0.05f);						
						character.moveCharacter(new Vector3(endTarget.position.x, character.transform.position.y, character.transform.position.z), toUpSpeedX, 0.5f);
				}
			}
			
			// Runs in both stages, turning the player toward LookAtTarget at four times
			// rotateSpeed.
			updateRotation(LookAtTarget.position);
		}
	}	
}

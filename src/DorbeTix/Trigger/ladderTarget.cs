/*
 * Lets the player climb a ladder. Pressing E inside the main collider starts it: input is taken
 * over, the rigidbody made kinematic and further triggering blocked. Each later call moves the
 * player along the ladder with W and S, held at ladderOffset's x and z. It leaves at the bottom,
 * jumps off on Space, or above topDismount starts a dismount that lerps to endTarget and ends 1.25
 * s later. Mounting from above the top first forces a descent until the player is below
 * topDismount.
 */
using UnityEngine;

namespace DorbeTix.Trigger
{
	public class ladderTarget : playerTrigger 
	{
		
		private bool isUsingLadder;
		private bool isClimbingDismount;
		
		public bool dontUpdateInEditor;
		
		public Transform ladderLookat;
		public Transform ladderOffset;
		public Transform bottomDismount, topDismount;
		public Transform endTarget;
		
		public float ladderAscendSpeed = 5;
		public float ladderDescendSpeed = 3;
		public float toUpSpeedX = 2;
		public float toUpSpeedY = 3;
		
		public bool allowTopDismount = true;
		/// <summary>
		/// While set, the player is pushed down each call and the animator's ladderDirection stays
		/// at -2.
		/// </summary>
		private bool hasStartedAboveTop;

		
		public override void customTriggerColliderMethod()
		{
			if(!isUsingLadder)
			{
				if(Input.GetKey(KeyCode.E))
				{
					// Outside the main collider, the trigger resets and removes itself from
					// currentTrigger instead of mounting.
					if(!collider.bounds.Intersects(currentCollider.bounds))
					{
						wasTriggered = false;
						currentTrigger.Remove(this.gameObject);
						return;
					}
					setupLadder();
				}	
			}
			else
			{
				doLadder();
			}
		}
		
		private void setupLadder()
		{
			if(input.overrideInput)
				return;

			input.overrideInput = true;
			isUsingLadder = true;
			
			//turn off falling damage
			character.avoidFallDamage = true;
			
			//Check if above dismount
			if(currentCollider.transform.position.y > topDismount.position.y)
			{
				// -2 lies outside the -1 to 1 range that W and S produce.
				character.charAnimate.animate.SetFloat("ladderDirection", -2);
				hasStartedAboveTop = true;
			}
			
			// allowTrigger stays false while on the ladder; endLadder turns it back on.
			allowTrigger = false;
			isClimbingDismount = false;
			
			currentCollider.attachedRigidbody.isKinematic = true;
			
			
			
			character.charAnimate.animate.SetBool("endClimb", false);
			
			character.charAnimate.animate.SetBool("isLadder", true);
			
			character.charAnimate.animate.SetBool("isFalling", false);
			character.charAnimate.animate.SetBool("isJumping", false);


		}
		
		
		private void doLadder()
		{
			if(!isClimbingDismount)
			{
				// W gives 1, S gives -1, and both or neither give 0.
				float ladderDirection = ( (Input.GetKey(KeyCode.W)) ? 1 : 0) -  ( (Input.GetKey(KeyCode.S)) ? 1 : 0);
				
				if(allowTopDismount)
				{				
					if(currentCollider.transform.position.y > topDismount.position.y)
					{
						ladderDirection = 0;
					}
				}
			
				// Only descending uses ladderDescendSpeed; standing still uses the ascend speed.
				float ladderSpeed = (ladderDirection == -1) ? ladderDescendSpeed : ladderAscendSpeed;
			
				// The target is one unit above or below the current height; with direction 0 it
				// only snaps x and z to ladderOffset.
				character.moveCharacter(new Vector3(ladderOffset.position.x, currentCollider.transform.position.y + ladderDirection, ladderOffset.position.z), ladderSpeed, 0.05f);
				
				character.RotateToDirection(ladderLookat.position, character.rotateSpeed*4f, true);
	
				if(!hasStartedAboveTop)
				{
					// Moves the blend value 25% of the way each call, so from 0 toward 1 it goes
					// 0.25, 0.4375 and so on.
					float newLadderDirection = Mathf.Lerp(character.charAnimate.animate.GetFloat("ladderDirection"), ladderDirection, 0.25f);
					character.charAnimate.animate.SetFloat("ladderDirection", newLadderDirection);
				}
				
				//Exit
				
				if(currentCollider.transform.position.y < bottomDismount.position.y)
				{
					endLadder(false);
				}
				
				if(hasStartedAboveTop)
				{
					// An extra target one unit lower keeps the player descending from above the
					// top.
					character.moveCharacter(new Vector3(ladderOffset.position.x, currentCollider.transform.position.y - 1, ladderOffset.position.z), ladderSpeed, 0.05f);
					if(currentCollider.transform.position.y < topDismount.position.y)
					{
						hasStartedAboveTop = false;
					}
				}
				else
				{
					if(allowTopDismount)
					{				
						if(currentCollider.transform.position.y > topDismount.position.y)
						{
							endLadderClimb();
						}
					}
				}
				
				if(Input.GetKey(KeyCode.Space))
				{
					endLadder(true);
				}
			}
			else
			{
				// During the dismount the player moves up to endTarget's height and across to its
				// x and z until the Invoke in endLadderClimb ends the ladder.
				character.moveCharacter(new Vector3(character.transform.position.x, endTarget.position.y, character.transform.position.z), toUpSpeedY, 0.5f);
				character.moveCharacter(new Vector3(endTarget.position.x, character.transform.position.y, endTarget.position.z), toUpSpeedX, 0.5f);
				
				character.RotateToDirection(ladderLookat.position, character.rotateSpeed*4f, true);
			}
			
		}		
		
		private void endLadderClimb()
		{
			isClimbingDismount = true;
			character.charAnimate.animate.SetBool("isFalling", false);
			character.charAnimate.animate.SetBool("isJumping", false);
			character.charAnimate.animate.SetBool("isLadder", false);
			
			// Invoke calls a method by name with no arguments, so it reaches the parameterless
			// overload, which ends without a jump.
			Invoke("endLadder", 1.25f);
		}
		
		private void endLadder()
		{
			endLadder(false);
		}
		
		/// <summary>
		/// Gives back input, physics and triggering, then sets endClimb so the animator leaves the
		/// ladder.
		/// </summary>
		private void endLadder(bool doJump)
		{
			if(!input)
			{
				input = currentCollider.GetComponentInChildren<DorbeTix.Movement.inputOverride>();
			}
			
			input.overrideInput = false;
			wasTriggered = false;
			isUsingLadder = false;
			allowTrigger = true;
			
			currentCollider.attachedRigidbody.isKinematic = false;

			character.charAnimate.animate.SetBool("isLadder", false);
			character.charAnimate.animate.SetBool("endClimb", true);
			
			if(doJump)
			{
				// jumpTime is reset to 0 so the jump animation starts from its beginning.
				character.Jump();
				character.jumping = true;
				character.charAnimate.animate.SetFloat("jumpTime", 0f);
			}
		}
	}	
}

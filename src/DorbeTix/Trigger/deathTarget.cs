/*
 * Kills the player on contact. The first call takes over input, marks the character dead, clears
 * the follow camera's target and, when stopPhysics is set, makes the rigidbody kinematic. It also
 * clears the push, climb, fall and jump animator flags. Later calls sink the player at drownSpeed
 * while moveDown is set.
 */
using UnityEngine;

namespace DorbeTix.Trigger
{
	public class deathTarget : playerTrigger 
	{
		private bool hasDied;
		public bool stopPhysics = true, moveDown = true;
		public float drownSpeed = 1;
		public string animateDeathString = "isDrowning";
		
		public override void customTriggerColliderMethod()
		{
			if(!hasDied)
			{
				setDeath();
			}
			else
			{
				if(moveDown)
				{
					// The target is always one unit below the current position, so the player
					// keeps sinking with every call.
					character.moveCharacter(character.transform.position + Vector3.down, drownSpeed, 0);
				}
			}
		}
		
		private void setDeath()
		{
			if(input.overrideInput)
				return;

			input.overrideInput = true;
			
			character.falling = character.jumping = false;
			character.isDead = true;
			
			hasDied = true;
			
			CameraFollow.mainFollowCam.target = null;
			
			if(stopPhysics)
			{
				currentCollider.attachedRigidbody.isKinematic = true;
			}

			character.charAnimate.animate.SetBool("isPushing", false);
			character.charAnimate.animate.SetBool("isClimbing", false);
			
			character.charAnimate.animate.SetBool("isFalling", false);
			character.charAnimate.animate.SetBool("isJumping", false);			
			character.charAnimate.animate.SetBool(animateDeathString, true);
			
			// The death flag is on only 0.1 s, long enough for the animator to pick up the
			// transition, then resetDeath clears it.
			Invoke("resetDeath", 0.1f);
		}
		
		
		private void resetDeath()
		{
			character.charAnimate.animate.SetBool(animateDeathString, false);
		}
	}	
}

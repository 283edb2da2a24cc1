/*
 * Runs a lever that works once. Pressing E inside the main collider locks the player, plays the
 * lever's Animation and sets leverPull in the animator. Two timed Invokes follow. After
 * executeLeverTime, executeLeverAnimation enables or disables the linked objects and marks the
 * lever used. After exitLeverTime, endLeverAnimationState gives back input and physics. In
 * between, each call pulls the player to attachPoint, facing lookAtPoint.
 */
using UnityEngine;

namespace DorbeTix.Trigger
{
	public class leverTarget : playerTrigger 
	{

		private bool isPullingLever;
		
		public Transform attachPoint, lookAtPoint;
		public Animation leverAnimation;
		
		public float executeLeverTime = 1.25f, exitLeverTime = 2;
		
		public bool hasBeenTriggered;
		
		public GameObject enableObject, disableObject;
		
		public override void customTriggerColliderMethod()
		{
			// Once the lever has fired, every later call does nothing; since the flag is public,
			// it can also start out true.
			if(hasBeenTriggered)
				return;
			
			if(!isPullingLever)
			{
				if(Input.GetKey(KeyCode.E))
				{
					if(!collider.bounds.Intersects(currentCollider.bounds))
					{
						wasTriggered = false;
						return;
					}
					startLeverAnimationState();
				}	
			}
			else
			{
				doLeverAnimationUpdate();
			}
		}
		
		private void startLeverAnimationState()
		{
			if(input.overrideInput)
				return;

			input.overrideInput = true;
			isPullingLever = true;
			
			character.charAnimate.animate.SetBool("isFalling", false);
			character.charAnimate.animate.SetBool("isJumping", false);

			currentCollider.attachedRigidbody.isKinematic = true;
			currentCollider.isTrigger = true;
			
			character.charAnimate.animate.SetBool("leverPull", true);
			
			leverAnimation.Play();
			
			// With the defaults, 1.25 s and 2 s, the objects switch 0.75 s before the player
			// regains control.
			Invoke("executeLeverAnimation", executeLeverTime);
			Invoke("endLeverAnimationState", exitLeverTime);
		}
		
		private void endLeverAnimationState()
		{
			if(!input)
			{
				input = currentCollider.GetComponentInChildren<DorbeTix.Movement.inputOverride>();
			}

			input.overrideInput = false;
			wasTriggered = false;
			
			if(currentTrigger.Contains(this.gameObject))
				currentTrigger.Remove(this.gameObject);
			
			isPullingLever = false;
			
			currentCollider.attachedRigidbody.isKinematic = false;
			currentCollider.isTrigger = false;
			
			
			if(!character)
			{
				character = currentCollider.GetComponentInChildren<DorbeTix.Movement.characterMovement>();
			}
			
			character.charAnimate.animate.SetBool("leverPull", false);
		}
		
		private void executeLeverAnimation()
		{
			// Either object may be left empty; only the ones assigned are switched.
			hasBeenTriggered = true;
			
			if(enableObject)
			{
				enableObject.SetActive(true);	
			}
			
			if(disableObject)
			{
				disableObject.SetActive(false);
			}
		}
		
		private void doLeverAnimationUpdate()
		{
			// Fixed speed 8 with tolerance 0.01 holds the player on the attach point for the pull.
			character.moveCharacter(attachPoint.position, 8, 0.01f);
			character.RotateToDirection(lookAtPoint.position, character.rotateSpeed*4f, true);
		}
	}	
}

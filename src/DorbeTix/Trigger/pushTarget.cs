/*
 * Lets the player push and pull the parent rigidbody, the box. Pressing requiredUseKey while
 * grounded moves the player beside it, joins them with a FixedJoint and sets the box's mass and
 * drag to 5. A and D then drive the pushPullSpeed animation. customUpdate measures how far the
 * box's origin is above the ground. If it rises past the kick threshold, the player kicks off: the
 * joint is removed and a timed impulse pushes the box away. Releasing follows 0.5 s later, and
 * grabbing again is blocked for kickDismountTime. A coroutine restores mass and drag once the box
 * is back down.
 */
using UnityEngine;
using System.Collections;

namespace DorbeTix.Trigger
{
	public class pushTarget : playerTrigger 
	{
		private float sideSign;
		private float initialDrag;
		private float initialMass;
		/// <summary>
		/// Starting at -5 means the first grab after level load is never blocked.
		/// </summary>
		private float timerKickDismount = -5;
		public bool leftSideTrigger;
		public KeyCode requiredUseKey = KeyCode.LeftControl;
		public Rigidbody pushPullObject;
		private FixedJoint joint;
		private bool isPushing, isKicking;
		/// <summary>
		/// hitDist keeps its last value whenever the downward raycast hits nothing.
		/// </summary>
		private float hitDist, newKickForce;

		public float unattachedGravitySpeed = 2, startKickGroundDistance = 1;

		public float kickDismountForce = 250, kickDismountTime = 1.5f;

		private void Awake()
		{
			// -1 for a trigger on the left side of the box, 1 for the right.
			sideSign = (leftSideTrigger) ? -1 : 1;
			// Stored so checkForGroundResetMassDrag can restore them after the temporary values of
			// 5.
			initialMass = transform.parent.rigidbody.mass;
			initialDrag = transform.parent.rigidbody.drag;
		}

		public override void customTriggerColliderMethod()
		{
			// During a kick all input is ignored until endPushing runs from its Invoke.
			if(isKicking)
				return;

			if(!isPushing)
			{
				if(Input.GetKeyDown(requiredUseKey))
				{
					startPushing();
				}
			}
			
			if(!isPushing)
				return;
			
			if(isPushing)
			{
				if(Input.GetKey(requiredUseKey))
				{
					doPushing();
				}
				
				if(Input.GetKeyUp(requiredUseKey))
				{
					endPushing();
				}
			}

		}

		private void doPushing()
		{
			if(!isKicking)
			{
				// A gives 1 and D gives -1. Multiplied by sideSign, this becomes a direction
				// relative to the object.
				float pushMove = ( (Input.GetKey(KeyCode.A)) ? 1 : 0) -  ( (Input.GetKey(KeyCode.D)) ? 1 : 0);
			
				// -1 means stepping away from the box, or pulling. For a right-side trigger, D
				// gives -1 times 1.
				if(pushMove * sideSign == -1)
				{
					Vector3 forwardColl = (leftSideTrigger) ? Vector3.right*0.75f: Vector3.left*0.75f;

					Debug.DrawLine(character.transform.position, character.transform.position + forwardColl, Color.yellow);
					Debug.DrawLine(character.transform.position + forwardColl, character.transform.position + (forwardColl + new Vector3(0,-1.5f,0) ), Color.yellow);

					// Checks 1.5 down from a point 0.75 behind the player; with no ground there,
					// pulling stops and input is held until another direction is pressed.
					if(!Physics.Linecast(character.transform.position + forwardColl, character.transform.position + (forwardColl + new Vector3(0,-1.5f,0) ) ) )
					{
						pushMove = 0;
						input.overrideInput = true;
					}
				}
				else
				{
					input.overrideInput = false;
				}

				// Eases the animator value 25% toward -1, 0 or 1 each call.
				float newSpeed = Mathf.Lerp(character.charAnimate.animate.GetFloat("pushPullSpeed"), pushMove*sideSign, 0.25f);
			
				character.charAnimate.animate.SetFloat("pushPullSpeed", newSpeed);
			}

			character.RotateToDirection(transform.parent.position, character.rotateSpeed*4f, true);
		}	
		
		private void startPushing()
		{
			// Grabbing again is blocked until kickDismountTime has passed after a kick.
			if(Time.timeSinceLevelLoad < timerKickDismount)
				return;

			if(!character.grounded)
				return;

			isPushing = true;
			
			// Places the player 0.7 to the side of the trigger: left of it when sideSign is 1,
			// right of it when -1.
			character.transform.position = new Vector3(transform.position.x - (0.7f*sideSign), character.transform.position.y, character.transform.position.z);
			
			input.pushPullInput = true;
			
			transform.parent.rigidbody.mass = 5f;
			transform.parent.rigidbody.drag = 5f;
			
			makeJoint();
			
			character.charAnimate.animate.SetBool("isPushing", true);
		}
		
		private void makeJoint()
		{
			// The joint sits on the box and links it to the player's rigidbody; enableCollision
			// false stops the two from colliding with each other.
			joint = transform.parent.gameObject.AddComponent<FixedJoint>();
			joint.connectedBody = currentCollider.attachedRigidbody;
			joint.enableCollision = false;
		}
		
		private void endPushing()
		{
			isPushing = false;
			isKicking = false;
			
			input.pushPullInput = false;
			input.overrideInput = false;

			currentCollider.attachedRigidbody.isKinematic = false;
			
			// Mass and drag are restored only after the box is near the ground, so it can fall
			// with the values it had while attached.
			StartCoroutine(checkForGroundResetMassDrag());

			if(joint)
				Destroy(joint);
			
			character.charAnimate.animate.SetBool("doPushKick", false);
			character.charAnimate.animate.SetBool("isPushing", false);
		}
		
		private IEnumerator checkForGroundResetMassDrag()
		{
			// The ray starts at the box's origin, so resting on the ground gives about its half
			// height; with extents.y 0.5, the wait lasts while hitDist exceeds 0.75.
			while(hitDist > pushPullObject.renderer.bounds.extents.y + 0.25f)
			{
				yield return null;
			}
			
			transform.parent.rigidbody.mass = initialMass;
			transform.parent.rigidbody.drag = initialDrag;
		}
		
		private void endPushingKick()
		{
			isKicking = true;
			
			if(joint)
				Destroy(joint);
			
			input.overrideInput = true;
			pushPullObject.velocity = Vector3.zero;
			// The player stays kinematic during the kick; endPushing turns that off 0.5 s later.
			currentCollider.attachedRigidbody.isKinematic = true;
			
			character.charAnimate.animate.SetBool("doPushKick", true);
			
			timerKickDismount = Time.timeSinceLevelLoad + kickDismountTime;
			
			Invoke("doKickForce", 0.15f);
			Invoke("endPushing", 0.5f);
		}
		
		private void doKickForce()
		{
			// FixedUpdate applies this force once and then zeroes it.
			newKickForce = kickDismountForce;
		}

		private void FixedUpdate()
		{
			if(isKicking)
			{
				// The impulse is kickDismountForce times the fixed step; 250 times 0.02 gives 5,
				// away from the player's side.
				pushPullObject.AddForce( ((leftSideTrigger)? Vector3.left : Vector3.right) * newKickForce*Time.fixedDeltaTime, ForceMode.Impulse);
				newKickForce = 0;
			}
			
			if(hitDist > pushPullObject.renderer.bounds.extents.y + 0.25f)
			{
				// While the box is above ground, each physics step adds downward velocity of
				// unattachedGravitySpeed times the step, 2 times 0.02 giving 0.04.
				pushPullObject.AddForce(Vector3.down* unattachedGravitySpeed*Time.fixedDeltaTime, ForceMode.VelocityChange);
			}
		}

		public override void customUpdate()
		{
			RaycastHit hit;
			bool hasHitGround = Physics.Raycast(pushPullObject.position, Vector3.down, out hit);
			
			if(hasHitGround)
			{
				hitDist = hit.distance;
			}
			
			if(isPushing && !isKicking)
			{
				// With extents.y 0.5 and startKickGroundDistance 1, a kick starts once hitDist
				// exceeds 1.75.
				if(hitDist > startKickGroundDistance + (pushPullObject.renderer.bounds.extents.y + 0.25f) )
				{	
					endPushingKick();
					return;
				}
			}
			
		}
	}
}

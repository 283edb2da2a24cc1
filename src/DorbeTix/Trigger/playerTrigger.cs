using UnityEngine;
using DorbeTix.Movement;

namespace DorbeTix.Trigger
{
	/// <summary>
	/// Rope swing zone: while airborne inside it, holding E fixes the rope end to the player and a
	/// spring pulls the player toward hookPoint until Space is pressed.
	/// </summary>
	public class ropeTarget : playerTrigger
	{

		/// <summary>
		/// The hook point.
		/// </summary>
		public Transform hookPoint;
		/// <summary>
		/// The rope end.
		/// </summary>
		public Rigidbody ropeEnd;

		/// <summary>
		/// The is using rope.
		/// </summary>
		private bool isUsingRope = false;
		/// <summary>
		/// The hook distance.
		/// </summary>
		public float hookDistance = 5;
		/// <summary>
		/// The movement accel.
		/// </summary>
		public float movementAccel = 7;
		/// <summary>
		/// The joint.
		/// </summary>
		private FixedJoint joint = null;
		/// <summary>
		/// The stiffness.
		/// </summary>
		public float stiffness = 75;
		/// <summary>
		/// The damping.
		/// </summary>
		public float damping = .2f;
		/// <summary>
		/// The facing left.
		/// </summary>
		private bool facingLeft = true;
		private float lastSwingSide = 1;

		/// <summary>
		/// Customs the trigger collider method.
		/// </summary>
		public override void customTriggerColliderMethod ()
		{
			// Each call either tries to grab or drives the swing, never both in one call.
			if (!isUsingRope) {
				if (Input.GetKey (KeyCode.E)) {
					if (character.jumping || character.falling) {
						// Pressing E while touching only the trigger's outer region resets
						// wasTriggered instead of grabbing.
						if (!collider.bounds.Intersects (currentCollider.bounds)) {
							wasTriggered = false;
							return;
						}
						setupRope ();
					}
				}
			} else {
				doRope ();
			}
		}

		/// <summary>
		/// Setups the rope.
		/// </summary>
		private void setupRope ()
		{
			// Another mechanic already owns the input, so the rope is not set up.
			if (input.overrideInput) {
				return;
			}

			input.overrideInput = true;
			isUsingRope = true;
			character.avoidFallDamage = true;

			// allowTrigger stays false for the whole swing and is set back only in endRope.
			allowTrigger = false;
			character.charAnimate.animate.SetBool ("isFalling", false);
			character.charAnimate.animate.SetBool ("isJumping", false);
			character.charAnimate.animate.SetBool ("isSwinging", true);

			// Picks whichever of world left or right is closer to the character's forward
			// direction; doRope later turns the character toward the opposite side.
			if (Vector3.Angle (Vector3.left, character.transform.TransformDirection (Vector3.forward)) < Vector3.Angle (Vector3.right, character.transform.TransformDirection (Vector3.forward))) {
				facingLeft = false;
			} else {
				facingLeft = true;
			}

			if (ropeEnd) {
				// The rope end is made kinematic while it is moved onto the player and the joint
				// is attached, then handed back to physics.
				ropeEnd.isKinematic = true;
				ropeEnd.transform.position = character.transform.position;
				joint = ropeEnd.gameObject.AddComponent<FixedJoint> ();
				joint.connectedBody = currentCollider.attachedRigidbody;
				joint.enableCollision = false;
				ropeEnd.isKinematic = false;
			}
		}

		/// <summary>
		/// Does the rope.
		/// </summary>
		private void doRope ()
		{
			Vector3 posDif = (hookPoint.position - character.transform.position);
			float dist = posDif.magnitude;
			// dist is zero when the character is exactly at the hook point, which would make dir
			// NaN.
			Vector3 dir = posDif / dist;

			//now calculate the force that should be applied to the body
			float distExcess = dist - hookDistance;
			// Dividing by the fixed timestep and later multiplying by it again makes damping act
			// on velocity, not on force.
			float vel = Vector3.Dot (character.rigidbody.velocity, dir) / Time.fixedDeltaTime;
			// Spring term: with stiffness 75 and the player 1 unit beyond hookDistance, the pull
			// is 75 before damping; inside hookDistance the term turns negative and pushes
			// outward.
			float modForce = distExcess * stiffness - vel * damping;
		
			character.rigidbody.velocity += modForce * dir * Time.fixedDeltaTime;

			// A gives +1, D gives -1, and pressing both gives 0.
			float xMoveAccel = ((Input.GetKey (KeyCode.A) ? 1 : 0) - (Input.GetKey (KeyCode.D) ? 1 : 0));

			//this is where it becomes clear that my vector algebra is lackluster.
			Vector3 tangentForce = Vector3.Cross (dir, transform.forward);

			character.rigidbody.velocity += xMoveAccel * movementAccel * tangentForce * Time.fixedDeltaTime;

			//now rotate the character so that they're pointed in the correct direction
			Vector3 lookDirection;

			if (facingLeft) {
				lookDirection = new Vector3 (1, 0, 0);
			} else {
				lookDirection = new Vector3 (-1, 0, 0);
			}

			character.RotateToDirection (character.transform.position + lookDirection, character.rotateSpeed * 4, true);

			//the character will flip automatically, so we need to flip the swinging animation too
			//to match the direction that the character is rotated.
			Vector3 velocityDirection = character.rigidbody.velocity.normalized;
			// Rounding the x of the normalized velocity gives -1, 0 or 1, and multiplying by the
			// look direction makes the sign relative to facing.
			float swingSide = Mathf.Round (velocityDirection.x) * lookDirection.x;

			// Nearly vertical motion rounds to 0, so the previous side is kept.
			if (swingSide == 0) {
				swingSide = lastSwingSide;
			}
			lastSwingSide = swingSide;

			// Moving 5% of the way each call smooths the blend instead of snapping it.
			float animSwingSide = Mathf.Lerp (character.charAnimate.animate.GetFloat ("swingSide"), swingSide, .05f);

			character.charAnimate.animate.SetFloat ("swingSide", animSwingSide);

			if (Input.GetKey(KeyCode.Space)) {
				endRope ();
			}
		}

		/// <summary>
		/// Ends the rope.
		/// </summary>
		private void endRope ()
		{
			// input may not be set yet, so it is looked up on the player's children first.
			if (!input) {
				input = currentCollider.GetComponentInChildren<inputOverride> ();
			}
			input.overrideInput = false;
			wasTriggered = false;
			isUsingRope = false;
			character.charAnimate.animate.SetBool ("isSwinging", false);
			allowTrigger = true;

			if (joint) {
				Destroy (joint);
			}
			// Dismounting always jumps, and jumpTime is reset so the jump animation starts from
			// its beginning.
			character.Jump ();
			character.jumping = true;
			character.charAnimate.animate.SetFloat ("jumpTime", 0.0f);
		}
	}

	/// <summary>
	/// Slide zone: entering it locks player input and pushes the character along the trigger's
	/// local right axis until they leave or jump.
	/// </summary>
	public class slideTarget : playerTrigger
	{

		//Physics series... slide into an area and it starts a sliding state!
	
		/// <summary>
		/// The is sliding.
		/// </summary>
		private bool isSliding = false;
		/// <summary>
		/// The end lookat.
		/// </summary>
		public Transform endLookat;
		/// <summary>
		/// The last slide timer.
		/// </summary>
		private float lastSlideTimer = 0;
		/// <summary>
		/// The slide speed.
		/// </summary>
		public float slideSpeed = 5;
		/// <summary>
		/// The slide decel.
		/// </summary>
		public float slideDecel = 9;
		/// <summary>
		/// The slide accel.
		/// </summary>
		public float slideAccel = 3;
		/// <summary>
		/// The reset slide timer.
		/// </summary>
		public float resetSlideTimer = 0.5f;

		/// <summary>
		/// Customs the trigger collider method.
		/// </summary>
		public override void customTriggerColliderMethod ()
		{

			if (!isSliding) {
				// After a slide ends, a new one cannot start until resetSlideTimer seconds have
				// passed.
				if (Time.timeSinceLevelLoad < lastSlideTimer) {
					return;
				}

				if (isInTriggerAABB) {
					startSliding ();
				}
			} else {
				doSliding ();
				if (!isInTriggerAABB) {
					endSliding ();
				}
			}
		}

		/// <summary>
		/// Does the sliding.
		/// </summary>
		private void doSliding ()
		{
			//The slidin' target rotates toward a point...
			character.RotateToDirection (endLookat.position, character.rotateSpeed * 4, true);
			// The slide follows the trigger's local right axis, so rotating the trigger changes
			// the slide direction.
			Vector3 triggerRight = transform.TransformDirection (Vector3.right);

			//the character is sliding in this direction.
			character.rigidbody.velocity += slideSpeed * triggerRight * Time.fixedDeltaTime;

			//Slide the character at a constant speed until they reach the target.
			//Break out of slide if the player jumps.

			character.ManageSpeed (slideDecel, slideAccel, true);

			// Jumping is blocked for resetSlideTimer seconds after the slide starts.
			if (Time.timeSinceLevelLoad < lastSlideTimer) {
				return;
			}

			if (Input.GetKey (KeyCode.Space)) {
				doJump ();
			}
		}

		/// <summary>
		/// Dos the jump.
		/// </summary>
		private void doJump ()
		{
			// The slide ends before the jump so input is released and the sliding animation is
			// cleared first.
			endSliding ();
			character.Jump (transform.TransformDirection (Vector3.up + Vector3.forward) + character.walkJumpForce);
			character.jumping = true;
			character.charAnimate.animate.SetFloat ("jumpTime", 0.0f);
		}

		/// <summary>
		/// Starts the sliding.
		/// </summary>
		private void startSliding ()
		{
			if (input.overrideInput) {
				return;
			}
			input.overrideInput = true;
			character.avoidFallDamage = true;
			character.charAnimate.animate.SetBool ("isSliding", true);
			character.charAnimate.animate.SetBool ("isFalling", false);
			lastSlideTimer = Time.timeSinceLevelLoad + resetSlideTimer;
			isSliding = true;
		}

		/// <summary>
		/// Ends the sliding.
		/// </summary>
		private void endSliding ()
		{
			input.overrideInput = false;
			character.charAnimate.animate.SetBool ("isSliding", false);
			// The trigger is released only if the player has actually left its collider, so a jump
			// inside the zone keeps it tracked.
			if (!collider.bounds.Intersects (currentCollider.bounds)) {
				wasTriggered = false;
				currentTrigger.Remove(gameObject);
			}

			lastSlideTimer = Time.timeSinceLevelLoad + resetSlideTimer;
			isSliding = false;
		}

		/// <summary>
		/// Customs the update.
		/// </summary>
		public override void customUpdate ()
		{
			if (!currentTrigger.Contains (gameObject)) {
				return;
			}

			if (!currentCollider || !character) {
				return;
			}
		}
	}

	/// <summary>
	/// Water zone: while the player's collider overlaps it, wadeInput is set and the movementType
	/// animator blend moves toward 1.
	/// </summary>
	public class waterTarget : playerTrigger
	{

		/// <summary>
		/// The is wading.
		/// </summary>
		private bool isWading = false;
		private float wadeBlend = 0;

		/// <summary>
		/// Customs the trigger collider method.
		/// </summary>
		public override void customTriggerColliderMethod ()
		{

			if (!isWading) {

				if (collider.bounds.Intersects (currentCollider.bounds)) {
					startWading ();
				}
			} 
			// This is not an else, so wading that starts in this call is also driven in the same
			// call.
			if(isWading) {
				doWading ();
				if (!collider.bounds.Intersects (currentCollider.bounds)) {
					endWading ();
				}
			}
		}

		/// <summary>
		/// Does the wading.
		/// </summary>
		private void doWading ()
		{
			
		}

		/// <summary>
		/// Starts the wading.
		/// </summary>
		private void startWading ()
		{
			if (input.overrideInput) {
				return;
			}
			input.wadeInput = true;
			wadeBlend = 1;
			isWading = true;
		}

		/// <summary>
		/// Ends the wading.
		/// </summary>
		private void endWading ()
		{
			// Leaving the water in mid-jump does not end wading; it ends on a later call once the
			// jump is over.
			if (character.jumping) {
				return;
			}
			input.wadeInput = false;
			wadeBlend = 0;
			isWading = false;
		}

		/// <summary>
		/// Customs the update.
		/// </summary>
		public override void customUpdate ()
		{
			if (!currentTrigger.Contains (gameObject)) {
				return;
			}

			if (!currentCollider || !character) {
				return;
			}

			// Moves a quarter of the way toward the target each frame, easing between 0 for
			// walking and 1 for wading.
			float animMove = Mathf.Lerp(character.charAnimate.animate.GetFloat("movementType"), wadeBlend, 0.25f);
			character.charAnimate.animate.SetFloat("movementType", animMove);
		}
	}

	/// <summary>
	/// Zipline zone: holding E attaches the player to a point on the line between lineStart and
	/// lineEnd, moves that point toward lineEnd, and releases the player near lineEnd.
	/// </summary>
	public class ziplineTarget : playerTrigger
	{

		/// <summary>
		/// The is zip lining.
		/// </summary>
		private bool isZiplining = false;
		/// <summary>
		/// The size of the line.
		/// </summary>
		private float lineSize = 0.0f;
		/// <summary>
		/// The line start.
		/// </summary>
		public Transform lineStart;
		/// <summary>
		/// The line end.
		/// </summary>
		public Transform lineEnd;
		/// <summary>
		/// The zipline speed.
		/// </summary>
		public float ziplineSpeed = 5.0f;
		/// <summary>
		/// The last dismount time.
		/// </summary>
		private float lastDismountTime = 0.0f;
		/// <summary>
		/// The dismount time.
		/// </summary>
		public float dismountTime = 1.0f;
		/// <summary>
		/// The stop zipline distance.
		/// </summary>
		public float stopZiplineDistance = 0.1f;
		/// <summary>
		/// The dismount distance left.
		/// </summary>
		public float dismountDistanceLeft = 0.04f;
		/// <summary>
		/// The attach point.
		/// </summary>
		public Transform attachPoint;
		/// <summary>
		/// The rope piece.
		/// </summary>
		public GameObject ropePiece;
		/// <summary>
		/// The player velocity.
		/// </summary>
		private float playerVelocity = 0.0f;
		/// <summary>
		/// The stiffness.
		/// </summary>
		public float stiffness = 75;
		/// <summary>
		/// The damping.
		/// </summary>
		public float damping = .2f;
		/// <summary>
		/// The zip offset.
		/// </summary>
		public Vector3 zipOffset = new Vector3(0, -1, 0);

		/// <summary>
		/// Customs the trigger collider method.
		/// </summary>
		public override void customTriggerColliderMethod ()
		{
			// Blocks remounting for dismountTime seconds after any dismount.
			if (Time.timeSinceLevelLoad <= lastDismountTime + dismountTime) {
				return;
			}

			if (!isZiplining) {
				if (Input.GetKey (KeyCode.E)) {
					if (!isInTriggerAABB) {
						if(currentTrigger.Contains (gameObject)) {
							currentTrigger.Remove (gameObject);
						}
						wasTriggered = false;
						return;
					}

					setupZipline();
				}
			} 
			else {
				doZipline ();
			}
		}

		/// <summary>
		/// Setups the zipline.
		/// </summary>
		private void setupZipline()
		{
			if (input.overrideInput) {
				return;
			}
			input.ziplineInput = true;
			isZiplining = true;
			allowTrigger = false;
			// Half of the player's speed when grabbing the line is added to ziplineSpeed for the
			// whole ride.
			playerVelocity = currentCollider.rigidbody.velocity.magnitude / 2;
			character.avoidFallDamage = true;
			character.charAnimate.animate.SetBool("isZiplining", true);
			character.charAnimate.animate.SetBool("isFalling", false);
			character.charAnimate.animate.SetBool("isJumping", false);
			SetClosestMoveAttachPosition(Vector3.zero);
		}

		/// <summary>
		/// Zips the line.
		/// </summary>
		private void doZipline()
		{
			character.RotateToDirection(lineEnd.position, character.rotateSpeed * 4, true);
			
			if (Input.GetKey (KeyCode.Space)) {
				endZiplineJump ();
				return;
			}

			// Both distance thresholds are fractions of the line's length, lineSize.
			if (Mathf.Abs (Vector3.Distance (lineEnd.transform.position, attachPoint.transform.position)) > lineSize * dismountDistanceLeft) {
				// The attach point moves from lineStart toward lineEnd, using the frame time.
				attachPoint.transform.Translate ((lineEnd.position - lineStart.position).normalized * (playerVelocity + ziplineSpeed) * Time.deltaTime, Space.World);
			} else {
				if (Mathf.Abs (Vector3.Distance (lineEnd.transform.position, character.transform.position - zipOffset)) 
				    < lineSize * stopZiplineDistance) {
					endZipline ();
				}
			}
		}

		private void FixedUpdate () {
			if(!isZiplining) {
				return;
			}
			movePhysicsCharacter();
		}

		/// <summary>
		/// Unlike the rope spring, there is no rest length and the velocity is replaced, not added
		/// to, so the player is pulled onto the attach point.
		/// </summary>
		private void movePhysicsCharacter() {
			//The difference between this and the swinging jump code
			//is that the player will stick to the rope.

			Vector3 posDif = (attachPoint.position + zipOffset) - character.transform.position;
			float dist = posDif.magnitude;
			Vector3 dir = posDif / dist;
			
			float vel = Vector3.Dot(character.rigidbody.velocity, dir) / Time.fixedDeltaTime;
			float modForce = dist * stiffness - vel * damping;
			// With stiffness 75, a 0.1 gap and no velocity along dir, this gives a force of 7.5,
			// which the fixed timestep scales down to a small velocity.
			character.rigidbody.velocity = modForce * dir * Time.fixedDeltaTime;
		}

		/// <summary>
		/// Ends the zipline.
		/// </summary>
		private void endZipline()
		{
			if(!input) {
				input = currentCollider.GetComponentInChildren<inputOverride>();
			}
			input.ziplineInput = false;
			wasTriggered = false;

			if (currentTrigger.Contains (gameObject)) {
				currentTrigger.Remove (gameObject);
			}
			isZiplining = false;
			allowTrigger = true;
			lastDismountTime = Time.timeSinceLevelLoad;
			character.charAnimate.animate.SetBool ("isZiplining", false);
		}

		/// <summary>
		/// Ends the zipline jump.
		/// </summary>
		private void endZiplineJump()
		{
			endZipline ();
			character.Jump ();
			character.jumping = true;
			character.charAnimate.animate.SetFloat ("jumpTime", 0.0f);
		}

		/// <summary>
		/// Customs the update.
		/// </summary>
		public override void customUpdate ()
		{
			// While not riding, the attach point keeps following the player so it is already in
			// place when E is pressed.
			if (!isZiplining) {
				if (!currentCollider) {
					return;
				}

				SetClosestMoveAttachPosition (Vector3.zero);
			}

		}

		/// <summary>
		/// Sets the closest move attach position.
		/// </summary>
		/// <param name="offset">Offset.</param>
		private void SetClosestMoveAttachPosition(Vector3 offset)
		{
			//The attach position is where the player will grab the line.
			attachPoint.position = GetClosestPoint (lineStart.position, lineEnd.position, currentCollider.transform.position + offset);
			// Clamps the attach point to an end of the line.
			if (Vector3.Distance (transform.position, attachPoint.position) > lineSize / 2) {
				if (attachPoint.localPosition.x < 0) {
					attachPoint.localPosition = new Vector3 (-lineSize/2, 0, 0);
				} else {
					attachPoint.localPosition = new Vector3 (lineSize/2, 0, 0);
				}
			}
		}

		/// <summary>
		/// Gets the closest point.
		/// </summary>
		/// <returns>The closest point.</returns>
		/// <param name="A">Line start.</param>
		/// <param name="B">Line end.</param>
		/// <param name="P">P.</param>
		private Vector3 GetClosestPoint(Vector3 A, Vector3 B, Vector3 P)
		{
			Vector3 AP = P - A;
			Vector3 AB = B - A;

			// Only X and Y are used, so the projection ignores depth. If lineStart and lineEnd
			// share X and Y, this is 0 and the division below fails.
			float abSquared = AB.x * AB.x + AB.y * AB.y;

			float apAB = AP.x * AB.x + AP.y * AB.y;

			// The projection parameter is not clamped, so a point past either end projects beyond
			// the segment.
			float projection = apAB / abSquared;
			
			// Example: A at (0,0), B at (4,0) and P at (1,3) give projection 0.25 and the point (1,0).
			return A + AB * projection;
		}

		/// <summary>
		/// Awake this instance.
		/// </summary>
		void Awake() {
			lineSize = Vector3.Distance (lineStart.position, lineEnd.position);
			if (!ropePiece) {
				return;
			}
			// The rope mesh is aimed from lineStart to lineEnd, tipped 90 degrees so its Y axis
			// runs along the line, then stretched in Y to the line's length.
			ropePiece.transform.position = lineStart.position;
			ropePiece.transform.LookAt(lineEnd);
			ropePiece.transform.Rotate(new Vector3(90, 0, 0));
			
			ropePiece.transform.localScale = new Vector3 (1, lineSize, 1);
		}
	}
}

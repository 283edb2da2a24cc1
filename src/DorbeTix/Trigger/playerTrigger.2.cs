using UnityEngine;
using System.Collections.Generic;

namespace DorbeTix.Trigger {
	public class playerTrigger : MonoBehaviour {
		/// <summary>
		/// This is static and shared by every trigger. A GameObject is listed while the player is
		/// counted as inside it.
		/// </summary>
		public static bool allowTrigger = true;
		public static List<GameObject> currentTrigger = new List<GameObject>();

		// General variables
		public bool perFrameAABBcheck;
		public bool requiresPlayerInsideTrigger;
		public bool requiresPlayerInsideTriggerOnlyAtStart;
		[HideInInspector] public bool wasTriggered;
		[HideInInspector] public bool isInTriggerAABB, lastFrameTriggerAABB;
		[HideInInspector] public Collider currentCollider;

		[HideInInspector] public DorbeTix.Movement.inputOverride input;
		[HideInInspector] public DorbeTix.Movement.characterMovement character;

		public virtual void customUpdate () {}
		public virtual void customTriggerColliderMethod () {}

		void OnTriggerEnter (Collider collider) {
			if (!allowTrigger)
				return;

			// Entry is matched by the object name "Player", but Update later requires the tag
			// "Player". Both must hold.
			if (collider.name == "Player") {
				currentCollider = collider;
				if (!currentTrigger.Contains(this.gameObject))
					currentTrigger.Add(this.gameObject);
			}
		}

		void OnTriggerStay (Collider collider) {
			// OnTriggerStay sets the flag and LateUpdate clears it one frame later, so the flag
			// drops when Stay stops firing.
			if (perFrameAABBcheck) {
				lastFrameTriggerAABB = false;
				isInTriggerAABB = true;
			}
		}

		void LateUpdate () {
			if (perFrameAABBcheck) {
				if (!lastFrameTriggerAABB) {
					lastFrameTriggerAABB = true;
					return;
				}

				isInTriggerAABB = false;
			}
		}

		/// <summary>
		/// customUpdate runs every frame even when this trigger is inactive.
		/// </summary>
		void Update () {
			customUpdate();

			// Stop all events in case there is no current trigger.
			if (!currentTrigger.Contains(this.gameObject))
				return;

			// if we found an object before (from OnTriggerEnter), do things.
			if (!currentCollider) {
				return;
			}

			// Update in case we don't have a reference to it anymore (changed scenes, etc).
			if (!character) character = currentCollider.GetComponentInChildren<DorbeTix.Movement.characterMovement>();

			// Manage player input pausal, etc
			if (currentCollider.tag == "Player") {
				if (!input) input = currentCollider.GetComponentInChildren<DorbeTix.Movement.inputOverride>();

				// Only while the player is inside the trigger
				if (requiresPlayerInsideTrigger) {
					if (collider.bounds.Intersects(currentCollider.bounds))
						customTriggerColliderMethod();
				}

				// Only once, when the player is inside the trigger
				else if (requiresPlayerInsideTriggerOnlyAtStart && !wasTriggered) {
					if (collider.bounds.Intersects(currentCollider.bounds)) {
						wasTriggered = true;
						customTriggerColliderMethod();
					}
				}

				// Every frame while this is the current trigger
				else {
					customTriggerColliderMethod();

					// if we are in an Repeat-Once-Only state
					// and we were spammin' it, leave the collider (was in, now outside)
					if (!requiresPlayerInsideTriggerOnlyAtStart && wasTriggered) {
						if (!collider.bounds.Intersects(currentCollider.bounds)) {
							wasTriggered = false;
							if (currentTrigger.Contains(this.gameObject))
								currentTrigger.Remove(this.gameObject);
						}
					}
				}
			}
		}
	}
}

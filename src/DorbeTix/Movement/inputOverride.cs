/*
 * Stores mode flags for player input, and switches climbing on or off together with the animator's
 * "isClimbing" flag.
 */
using UnityEngine;

namespace DorbeTix.Movement {
	public class inputOverride : MonoBehaviour {
		public DorbeTix.Animate.characterAnimation           anim;
		public bool  overrideInput, wadeInput, pushPullInput, ziplineInput;

		public void SetOverrideClimbing (int state) {
			// Only a state of exactly 1 turns climbing on; any other integer turns it off.
			overrideInput = state == 1;
			anim.animate.SetBool("isClimbing", overrideInput);
		}
	}
}

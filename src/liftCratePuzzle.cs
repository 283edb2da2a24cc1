/*
 * Tracks whether an object on the lift layer and one on the crate layer are inside this trigger,
 * and activates enableZipline when both are.
 */
using UnityEngine;

public class liftCratePuzzle: MonoBehaviour {
	public bool liftInTrigger;
	public bool crateInTrigger;
	public int liftTriggerLayer = 11;
	public int crateTriggerLayer = 10;


	public GameObject enableZipline;

	void OnTriggerEnter(Collider collider) {

		if (collider.gameObject.layer == liftTriggerLayer) {
			liftInTrigger = true;
		}

		if (collider.gameObject.layer == crateTriggerLayer) {
			crateInTrigger = true;
		}

		// Runs only on entry, so an exit clears a flag but leaves enableZipline as it was.
		checkIfAllSet ();
	}

	void OnTriggerExit(Collider collider) {
		
		if (collider.gameObject.layer == liftTriggerLayer) {
			liftInTrigger = false;
		}
		
		if (collider.gameObject.layer == crateTriggerLayer) {
			crateInTrigger = false;
		}
	}

	void checkIfAllSet() {
		if (liftInTrigger && crateInTrigger) {
			enableZipline.SetActive (true);
		} else {
			enableZipline.SetActive (false);
		}
	}   
}

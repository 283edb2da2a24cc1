/*
 * When an object on layer hitLayers collides with this one, both are destroyed.
 */
using UnityEngine;

public class crateSmashEvent: MonoBehaviour {

	public int hitLayers = 10;

	void OnCollisionEnter(Collision collision ) {

		if (collision.gameObject.layer == hitLayers) {
			Destroy (gameObject);
			Destroy (collision.gameObject);
		}
	}
}

using UnityEngine;

/// <summary>
/// Set brother remove.
/// </summary>
/// <description>
/// Destroys the Brother
/// </description>
public class setBrotherRemove: brotherMoveTrigger {

	/// <summary>
	/// Executes the collider function.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public override void executeColliderFunction(Collider collider)
	{
		// Destroys the whole companion object; later triggers that reference it will fail.
		Destroy (brotherMovement.gameObject);
	}
}

using UnityEngine;

/// <summary>
/// Set brother teleport.
/// </summary>
/// <description>
/// Moves brother to an exact position.
/// </description>
public class setBrotherTeleport: brotherMoveTrigger {

	/// <summary>
	/// The teleport position.
	/// </summary>
	public Transform teleportPosition;

	/// <summary>
	/// Executes the collider function.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public override void executeColliderFunction(Collider collider)
	{
		// Only the transform moves, so the rigidbody's velocity is kept.
		brotherMovement.transform.position = teleportPosition.position;
	}
}

using UnityEngine;

/// <summary>
/// Set brother rotation.
/// </summary>
/// <description>
/// Set brother to face a certain direction
/// </description>
public class setBrotherRotation: brotherMoveTrigger {

	/// <summary>
	/// The rotate left.
	/// </summary>
	public bool rotateLeft = false;

	/// <summary>
	/// Executes the collider function.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public override void executeColliderFunction(Collider collider)
	{
		// aiMovement rebuilds direction from virtualJoystickAxis every frame and turns only toward
		// a non-zero axis, so the companion is turned to face that side here.
		brotherMovement.direction = rotateLeft ? Vector3.left : Vector3.right;
		brotherMovement.transform.rotation = Quaternion.LookRotation(brotherMovement.direction);
	}
}

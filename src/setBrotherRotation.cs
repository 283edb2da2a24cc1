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
		// aiMovement rebuilds direction from virtualJoystickAxis every frame, so this value is
		// overwritten straight away.
		brotherMovement.direction = rotateLeft ? Vector3.left : Vector3.right;
	}
}

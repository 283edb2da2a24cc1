using UnityEngine;

/// <summary>
/// Set brother jump.
/// </summary>
/// <description>
/// Set brother to jump
/// </description>
public class setBrotherJump: brotherMoveTrigger {

	/// <summary>
	/// Executes the collider function.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public override void executeColliderFunction(Collider collider)
	{
		// The flag is consumed and cleared by aiMovement on its next update.
		brotherMovement.aiDoJump = true;
	}
}

using UnityEngine;

/// <summary>
/// Set brother move axis.
/// </summary>
/// <description>
/// Moves virtual joystick axis, so the character's movements are fake but appear read through input.
/// </description>
public class setBrotherMoveAxis: brotherMoveTrigger {

	/// <summary>
	/// The joystick axis.
	/// </summary>
	public float joystickAxis = 0;

	/// <summary>
	/// Executes the collider function.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public override void executeColliderFunction(Collider collider)
	{
		// The axis is kept until another trigger changes it; -1 moves left and 1 moves right.
		brotherMovement.virtualJoystickAxis = joystickAxis;
	}
}

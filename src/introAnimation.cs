using UnityEngine;
using DorbeTix.Movement;

/// <summary>
/// Intro animation.
/// </summary>
/// <description>
/// Used to stop the player's movement at the beginning of the game.
/// It lets the AI control their movement for a segment of the beginning.
/// </description>
public class introAnimation: MonoBehaviour {

	/// <summary>
	/// The input.
	/// </summary>
	private inputMovement input;
	/// <summary>
	/// The brother movement.
	/// </summary>
	public aiMovement brotherMovement;

	/// <summary>
	/// Ons the trigger enter.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerEnter(Collider collider)
	{
		// Matches only an object named exactly "Player".
		if (collider.name == "Player") 
		{
			StopPlayerMovement(collider);	
		}
	}

	/// <summary>
	/// Stops the player movement.
	/// </summary>
	/// <param name="coll">Coll.</param>
	private void StopPlayerMovement(Collider coll)
	{
		// Stops the player at once and freezes control; after one second, control returns and the
		// companion starts walking left.
		input = coll.GetComponent<inputMovement> ();
		input.movementRigidbody.velocity = Vector3.zero;
		input.movementRigidbody.drag = input.disableSlideDrag;
		input.overrideControl.overrideInput = true;
		input.charAnimate.animate.SetFloat ("moveSpeed", 0f);

		// Invoke uses the method name as a string, so renaming StartBrotherMovement breaks this
		// call silently.
		Invoke ("StartBrotherMovement", 1);
	}

	/// <summary>
	/// Destroys the animation and starts the AI movement.
	/// </summary>
	private void StartBrotherMovement()
	{
		brotherMovement.virtualJoystickAxis = -1;
		input.overrideControl.overrideInput = false;
		Destroy (gameObject);
	}
}

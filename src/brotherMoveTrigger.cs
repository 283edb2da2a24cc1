using UnityEngine;
using DorbeTix.Movement;

/// <summary>
/// Brother move trigger.
/// </summary>
/// <description>
/// The brother move trigger class is used to overwrite a two way scroller to a side scroller. 
/// The aiMovement script and the inputMovement script are used in conjunction to control the AI.
/// This trigger is just one of a range of executional triggers that tell the AI exactly how it should act.
/// Includes teleport, jump, rotate, remove, disable, etc.
/// </description>
public class brotherMoveTrigger: MonoBehaviour {

	/// <summary>
	/// The brother movement.
	/// </summary>
	public aiMovement brotherMovement;
	/// <summary>
	/// The name of the collider.
	/// </summary>
	public string colliderName = "Brother";

	/// <summary>
	/// The auto destroy.
	/// </summary>
	public bool autoDestroy = true;

	/// <summary>
	/// Executes the collider function.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public virtual void executeColliderFunction(Collider collider)
	{

	}

	/// <summary>
	/// Calls the method above and destroys self.
	/// </summary>
	/// <param name="collider">Collider.</param>
	void OnTriggerEnter(Collider collider)
	{
		// Matches by object name only, so renaming the companion breaks every trigger of this
		// kind.
		if (collider.name == colliderName) {
			executeColliderFunction (collider);
			// With autoDestroy on, each trigger fires at most once.
			if(autoDestroy) {
				Destroy(gameObject);
			}
		}
	}
}

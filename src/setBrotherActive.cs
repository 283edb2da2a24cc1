using UnityEngine;

/// <summary>
/// Set brother active.
/// </summary>
/// <description>
/// Enable/disable GameObject with a counter to trigger it.
/// </description>
public class setBrotherActive: brotherMoveTrigger {

	/// <summary>
	/// The set object.
	/// </summary>
	public GameObject setObject;
	/// <summary>
	/// The has activated.
	/// </summary>
	private bool hasActivated = false;
	/// <summary>
	/// The set active.
	/// </summary>
	public bool setActive = true;
	/// <summary>
	/// The time to execute.
	/// </summary>
	public float timeToExecute = 1;

	/// <summary>
	/// Executes the collider function.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public override void executeColliderFunction(Collider collider)
	{
		// The guard stops a second entry from queueing another delayed call.
		if (hasActivated) {
			return;
		}
		// Set autoDestroy to false in the inspector: otherwise the base class destroys this object
		// at once and the delayed call never runs.
		hasActivated = true;

		Invoke ("doExecuteFunction", timeToExecute);
	}

	/// <summary>
	/// Dos the execute function.
	/// </summary>
	private void doExecuteFunction()
	{
		setObject.SetActive (setActive);
		Destroy (gameObject);
	}
}

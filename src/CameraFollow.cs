using UnityEngine;

/// <summary>
/// Follow camera: eases toward its target, keeping the offset it had to the target at Start. With no
/// target it stays where it is.
/// </summary>
public class CameraFollow: MonoBehaviour {

	/// <summary>
	/// The level's follow camera, for scripts that move its focus.
	/// </summary>
	public static CameraFollow mainFollowCam;

	public Transform target;

	public float followSpeed = 5;

	private Vector3 offset;

	void Awake() {
		mainFollowCam = this;
	}

	void Start() {
		if (target) {
			offset = transform.position - target.position;
		}
	}

	void LateUpdate() {
		if (!target) {
			return;
		}
		transform.position = Vector3.Lerp(transform.position, target.position + offset, followSpeed * Time.deltaTime);
	}
}

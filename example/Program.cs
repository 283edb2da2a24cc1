using System;
using System.Linq;
using UnityEngine;
using DorbeTix.Animate;
using DorbeTix.Movement;

/// <summary>
/// Makes a level in code as a scene would hold it, its fields wired as the inspector wires them.
/// </summary>
public static class Level {

	public static GameObject Box(string name, Vector3 position, Vector3 size, bool isTrigger = false) {
		var go = new GameObject(name);
		go.transform.position = position;
		var box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.isTrigger = isTrigger;
		return go;
	}

	/// <summary>A floor whose top is at y = 0.</summary>
	public static GameObject Floor() {
		return Box("Floor", new Vector3(0, -0.5f, 0), new Vector3(200, 1, 10));
	}

	/// <summary>A character: a body, a 1 x 2 x 1 box, an Animator and characterAnimation.</summary>
	public static GameObject Character(string name, Vector3 position) {
		GameObject go = Box(name, position, new Vector3(1, 2, 1));
		go.AddComponent<Rigidbody>();
		go.AddComponent<characterAnimation>().animate = go.AddComponent<Animator>();
		return go;
	}

	public static inputMovement Player(Vector3 position) {
		GameObject go = Character("Player", position);
		go.tag = "Player";
		var overrideControl = go.AddComponent<inputOverride>();
		overrideControl.anim = go.GetComponent<characterAnimation>();
		var movement = go.AddComponent<inputMovement>();
		movement.charAnimate = overrideControl.anim;
		movement.overrideControl = overrideControl;
		movement.movementRigidbody = go.GetComponent<Rigidbody>();
		return movement;
	}

	public static CameraFollow Camera(Transform target) {
		var camera = new GameObject("Main Camera").AddComponent<CameraFollow>();
		camera.transform.position = target.position + new Vector3(0, 2, -10);
		camera.target = target;
		return camera;
	}
}

/// <summary>
/// Runs the level with keys held: each argument KEYS:FRAMES holds KEYS (none, or KeyCode names joined
/// by +) for FRAMES frames, then prints the player's and the camera's state.
/// </summary>
static class Program {

	static int Main(string[] args) {
		var steps = args.Select(arg => arg.Split(':')).ToList();
		foreach (string[] step in steps) {
			if (step.Length != 2 || !int.TryParse(step[1], out int frames) || frames <= 0 ||
				step[0] != "none" && !step[0].Split('+').All(k => Enum.GetNames(typeof(KeyCode)).Contains(k))) {
				Console.WriteLine("usage: example KEYS:FRAMES... (KEYS: none, or KeyCode names joined by +, e.g. D:60 D+Space:5 none:50)");
				return 2;
			}
		}

		Level.Floor();
		inputMovement player = Level.Player(new Vector3(0, 1, 0));
		CameraFollow camera = Level.Camera(player.transform);

		foreach (string[] step in steps) {
			foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
				Input.SetKey(key, step[0].Split('+').Contains(key.ToString()));
			Host.Run(int.Parse(step[1]));
			string state = player.grounded ? "grounded" : player.jumping ? "jumping" : "falling";
			Console.WriteLine($"t={Time.timeSinceLevelLoad:F2} player={player.transform.position} {state} " +
				$"moveSpeed={player.charAnimate.animate.GetFloat("moveSpeed"):F2} camera={camera.transform.position}");
		}
		return 0;
	}
}

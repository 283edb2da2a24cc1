using System;
using System.IO;
using System.Linq;
using UnityEngine;
using DorbeTix.Movement;
using DorbeTix.Trigger;
using Xunit;

// The scripts keep static state (playerTrigger.currentTrigger, allowTrigger, ...): one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test starts from an empty level, time 0, no keys held, and the scripts' statics put back.</summary>
public abstract class LevelTest {
	protected readonly inputMovement player;

	protected LevelTest() {
		Host.Reset();
		playerTrigger.currentTrigger.Clear();
		playerTrigger.allowTrigger = true;
		sheepPickupMove.hasSheepAttached = false;
		CameraFollow.mainFollowCam = null;
		Level.Floor();
		player = Level.Player(new Vector3(0, 1, 0));
	}

	protected Animator Anim => player.charAnimate.animate;
	protected inputOverride Control => player.overrideControl;
	protected Vector3 Pos => player.transform.position;
	protected Rigidbody Body => player.movementRigidbody;

	/// <summary>Holds these keys, lets every other go, and runs that many seconds.</summary>
	protected static void Hold(float seconds, params KeyCode[] keys) {
		foreach (KeyCode key in Enum.GetValues(typeof(KeyCode)))
			Input.SetKey(key, keys.Contains(key));
		Host.Run((int)Math.Round(seconds / Time.fixedDeltaTime));
	}

	/// <summary>Runs frames, keys as they are, until done; fails after that many seconds.</summary>
	protected static void Until(Func<bool> done, float seconds = 5) {
		for (int frame = 0; !done(); frame++) {
			Assert.True(frame < seconds / Time.fixedDeltaTime, "timed out");
			Host.Step();
		}
	}

	/// <summary>What Debug.Log wrote while the action ran.</summary>
	protected static string Log(Action action) {
		TextWriter stdout = Console.Out;
		var log = new StringWriter();
		Console.SetOut(log);
		try { action(); } finally { Console.SetOut(stdout); }
		return log.ToString();
	}

	/// <summary>A trigger box holding script T, set up before it wakes as the inspector would.</summary>
	protected static T Trigger<T>(Vector3 position, Vector3 size, Action<T> setup = null) where T : MonoBehaviour, new() {
		GameObject go = Level.Box(typeof(T).Name, position, size, true);
		go.SetActive(false);
		T script = go.AddComponent<T>();
		setup?.Invoke(script);
		go.SetActive(true);
		return script;
	}

	protected static Transform Point(float x, float y, float z = 0) {
		var go = new GameObject("Point");
		go.transform.position = new Vector3(x, y, z);
		return go.transform;
	}
}

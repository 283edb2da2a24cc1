// Stand-in for the engine (not the engine itself): keys, time, log, animator parameters.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode { A, D, E, S, W, Space, LeftShift, LeftControl }

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();

		public static bool GetKey(KeyCode key) => held.Contains(key);
		/// <summary>Only in the frame in which the key went down.</summary>
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		/// <summary>Only in the frame in which the key went up.</summary>
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);

		/// <summary>The host holds a key down or lets it go, from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && held.Add(key))
				down.Add(key);
			if (!pressed && held.Remove(key))
				up.Add(key);
		}

		internal static void EndFrame()
		{
			down.Clear();
			up.Clear();
		}

		internal static void Reset()
		{
			held.Clear();
			EndFrame();
		}
	}

	/// <summary>A fixed step: one FixedUpdate and one Update a frame, 0.02 s each.</summary>
	public static class Time
	{
		internal static int frame;

		public static float fixedDeltaTime => 0.02f;
		public static float deltaTime => fixedDeltaTime;
		public static float timeSinceLevelLoad => frame * fixedDeltaTime;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void DrawLine(Vector3 start, Vector3 end, Color color) {}
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) {}
	}

	public struct AnimatorStateInfo
	{
		readonly string state;

		internal AnimatorStateInfo(string state) { this.state = state; }

		public bool IsName(string name) => name == state;
	}

	/// <summary>Named parameters (unset ones read false / 0) and a current state that the host sets.</summary>
	public sealed class Animator : Component
	{
		Dictionary<string, bool> bools = new Dictionary<string, bool>();
		Dictionary<string, float> floats = new Dictionary<string, float>();
		string state = "";

		public void SetBool(string name, bool value) => bools[name] = value;
		public bool GetBool(string name) => bools.TryGetValue(name, out bool value) && value;
		public void SetFloat(string name, float value) => floats[name] = value;
		public float GetFloat(string name) => floats.TryGetValue(name, out float value) ? value : 0;

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => new AnimatorStateInfo(state);
		public void Play(string stateName) => state = stateName;

		internal override Object Copy()
		{
			var copy = (Animator)base.Copy();
			copy.bools = new Dictionary<string, bool>(bools);
			copy.floats = new Dictionary<string, float>(floats);
			return copy;
		}
	}

	public sealed class Animation : Component
	{
		public bool isPlaying { get; private set; }

		public void Play() => isPlaying = true;
	}
}

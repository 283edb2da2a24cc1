// Stand-in for the engine (not the engine itself): the host's part. It holds the level's objects and
// runs frames: FixedUpdate, the physics step, Update, due Invokes and coroutines, LateUpdate, then
// removes what was destroyed. A level is made in code; Reset empties it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Host
	{
		sealed class Routine
		{
			public MonoBehaviour owner;
			public IEnumerator body;
			public float resumeAt;
			public int frame;
		}

		const float Epsilon = 1e-4f;

		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
		static readonly List<Routine> routines = new List<Routine>();
		static readonly List<(Object obj, float at)> destroys = new List<(Object, float)>();
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		static float Now => Time.timeSinceLevelLoad;

		/// <summary>Empties the level, sets the time to 0 and lets all keys go.</summary>
		public static void Reset()
		{
			foreach (GameObject go in objects)
				go.destroyed = true;
			objects.Clear();
			invokes.Clear();
			routines.Clear();
			destroys.Clear();
			Physics.Reset();
			Input.Reset();
			Time.frame = 0;
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
				Step();
		}

		/// <summary>One frame.</summary>
		public static void Step()
		{
			StartAll();
			SendAll("FixedUpdate");
			Physics.Simulate();
			StartAll();
			SendAll("Update");
			foreach (var call in invokes.Where(c => c.at <= Now + Epsilon).ToList())
			{
				invokes.Remove(call);
				if (call.owner)
					Call(call.owner, call.method);
			}
			foreach (Routine r in routines.Where(r => r.frame < Time.frame && r.resumeAt <= Now + Epsilon).ToList())
				Resume(r);
			SendAll("LateUpdate");
			foreach (var d in destroys.Where(d => d.at <= Now + Epsilon).ToList())
			{
				destroys.Remove(d);
				DestroyNow(d.obj);
			}
			Input.EndFrame();
			Time.frame++;
		}

		internal static void Register(GameObject go) => objects.Add(go);

		internal static IEnumerable<GameObject> ActiveObjects() => objects.Where(go => go.activeInHierarchy);

		static List<MonoBehaviour> Behaviours() =>
			ActiveObjects().SelectMany(go => go.components.OfType<MonoBehaviour>()).ToList();

		static void StartAll()
		{
			foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				Call(b, "Start");
			}
		}

		static void SendAll(string message)
		{
			foreach (MonoBehaviour b in Behaviours())
				if (b && b.gameObject.activeInHierarchy)
					Call(b, message);
		}

		/// <summary>Sends a message to every script of an active GameObject.</summary>
		internal static void Send(GameObject go, string message, object arg)
		{
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
				if (b && go.activeInHierarchy)
					Call(b, message, arg);
		}

		/// <summary>Awake for the scripts of an active GameObject and its children that have had none.</summary>
		internal static void AwakeAll(GameObject go)
		{
			if (!go.activeInHierarchy)
				return;
			foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
			{
				b.awoken = true;
				Call(b, "Awake");
			}
			foreach (Transform child in go.transform.children.ToList())
				AwakeAll(child.gameObject);
		}

		/// <summary>Calls the method of that name and arity, looked up from the most derived class down.</summary>
		static void Call(MonoBehaviour b, string name, params object[] args)
		{
			var key = (b.GetType(), name, args.Length);
			if (!methods.TryGetValue(key, out MethodInfo method))
			{
				for (Type t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
					method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
						.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
				methods[key] = method;
			}
			method?.Invoke(b, BindingFlags.DoNotWrapExceptions, null, args, null);
		}

		internal static void Invoke(MonoBehaviour owner, string method, float time) => invokes.Add((owner, method, Now + time));

		internal static void StartCoroutine(MonoBehaviour owner, IEnumerator body)
		{
			var r = new Routine { owner = owner, body = body };
			routines.Add(r);
			Resume(r);
		}

		static void Resume(Routine r)
		{
			if (!r.owner || !r.body.MoveNext())
			{
				routines.Remove(r);
				return;
			}
			r.frame = Time.frame;
			r.resumeAt = Now + (r.body.Current is WaitForSeconds wait ? wait.seconds : 0);
		}

		internal static void Destroy(Object obj, float time)
		{
			if (obj)
				destroys.Add((obj, Now + time));
		}

		/// <summary>A GameObject goes with its children, its scripts' Invokes and coroutines, and its scripts get OnDestroy; a component goes alone.</summary>
		static void DestroyNow(Object obj)
		{
			if (!obj)
				return;
			obj.destroyed = true;
			if (obj is Component c)
			{
				c.gameObject.components.Remove(c);
				return;
			}
			var go = (GameObject)obj;
			foreach (Transform child in go.transform.children.ToList())
				DestroyNow(child.gameObject);
			go.transform.parent = null;
			foreach (Component part in go.components)
			{
				part.destroyed = true;
				if (part is MonoBehaviour b && b.awoken)
					Call(b, "OnDestroy");
			}
			objects.Remove(go);
			invokes.RemoveAll(call => call.owner.gameObject == go);
			routines.RemoveAll(r => r.owner.gameObject == go);
		}

		/// <summary>Copies a GameObject with its children and components; references inside the copy point at the copy's own parts.</summary>
		internal static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			var map = new Dictionary<Object, Object>();
			GameObject root = Copy(original as GameObject ?? ((Component)(Object)original).gameObject, null, map);
			foreach (Component part in map.Values.OfType<Component>())
				for (Type t = part.GetType(); t != typeof(Object); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
						if (f.GetValue(part) is Object o && map.TryGetValue(o, out Object mapped))
							f.SetValue(part, mapped);
			root.transform.position = position;
			root.transform.rotation = rotation;
			AwakeAll(root);
			return (T)map[original];
		}

		static GameObject Copy(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name) { tag = source.tag, layer = source.layer, activeSelf = source.activeSelf };
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.parent = parent;
			copy.transform.localPosition = source.transform.localPosition;
			copy.transform.localRotation = source.transform.localRotation;
			copy.transform.localScale = source.transform.localScale;
			foreach (Component part in source.components.Where(p => !(p is Transform)))
			{
				var c = (Component)part.Copy();
				if (c is MonoBehaviour b)
					b.awoken = b.started = false;
				copy.components.Add(c);
				map[part] = c;
			}
			foreach (Transform child in source.transform.children)
				Copy(child.gameObject, copy.transform, map);
			return copy;
		}
	}
}

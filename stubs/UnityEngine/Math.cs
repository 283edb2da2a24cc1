// Stand-in for the engine (not the engine itself): the vector, rotation and bounds math that the
// scripts use. System.Numerics does the rotation arithmetic underneath.
using System;
using N = System.Numerics;

namespace UnityEngine
{
	public struct Vector3
	{
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 left => new Vector3(-1, 0, 0);
		public static Vector3 right => new Vector3(1, 0, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);

		public float this[int axis]
		{
			// Any axis other than 0 or 1 reads and writes z here; Unity throws for an index
			// outside 0 to 2.
			get => axis == 0 ? x : axis == 1 ? y : z;
			set { if (axis == 0) x = value; else if (axis == 1) y = value; else z = value; }
		}

		public float sqrMagnitude => x * x + y * y + z * z;
		public float magnitude => MathF.Sqrt(sqrMagnitude);
		public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);

		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) =>
			new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);

		/// <summary>The angle between two directions, in degrees.</summary>
		public static float Angle(Vector3 from, Vector3 to)
		{
			// A zero-length vector normalizes to zero here, so the dot product is 0 and the angle
			// comes out as 90 degrees, whereas Unity returns 0 when either vector is near zero
			// length.
			float d = Mathf.Clamp(Dot(from.normalized, to.normalized), -1, 1);
			return MathF.Acos(d) * 180f / MathF.PI;
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp(t, 0, 1);

		public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";

		internal N.Vector3 ToNumerics() => new N.Vector3(x, y, z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;

		Quaternion(N.Quaternion q) { x = q.X; y = q.Y; z = q.Z; w = q.W; }

		public static Quaternion identity => new Quaternion(N.Quaternion.Identity);

		N.Quaternion ToNumerics() => new N.Quaternion(x, y, z, w);

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.ToNumerics() * b.ToNumerics());

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			N.Vector3 r = N.Vector3.Transform(v.ToNumerics(), q.ToNumerics());
			return new Vector3(r.X, r.Y, r.Z);
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(N.Quaternion.Inverse(q.ToNumerics()));

		/// <summary>Rotates z degrees about Z, then x about X, then y about Y.</summary>
		public static Quaternion Euler(Vector3 euler)
		{
			const float rad = MathF.PI / 180f;
			N.Quaternion qx = N.Quaternion.CreateFromAxisAngle(N.Vector3.UnitX, euler.x * rad);
			N.Quaternion qy = N.Quaternion.CreateFromAxisAngle(N.Vector3.UnitY, euler.y * rad);
			N.Quaternion qz = N.Quaternion.CreateFromAxisAngle(N.Vector3.UnitZ, euler.z * rad);
			return new Quaternion(qy * qx * qz);
		}

		/// <summary>A rotation whose forward axis is the given direction, with up as near Y as it can be.</summary>
		public static Quaternion LookRotation(Vector3 forward)
		{
			Vector3 f = forward.normalized;
			Vector3 r = Vector3.Cross(Vector3.up, f);
			if (f.sqrMagnitude == 0)
				return identity;
			if (r.sqrMagnitude < 1e-10f)
				r = Vector3.right;
			r = r.normalized;
			Vector3 u = Vector3.Cross(f, r);
			var m = new N.Matrix4x4(r.x, r.y, r.z, 0, u.x, u.y, u.z, 0, f.x, f.y, f.z, 0, 0, 0, 0, 1);
			return new Quaternion(N.Quaternion.Normalize(N.Quaternion.CreateFromRotationMatrix(m)));
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) =>
			new Quaternion(N.Quaternion.Slerp(a.ToNumerics(), b.ToNumerics(), Mathf.Clamp(t, 0, 1)));
	}

	public static class Mathf
	{
		public static float Abs(float f) => MathF.Abs(f);
		public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp(t, 0, 1);
		public static float Round(float f) => MathF.Round(f);
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public static Color yellow => new Color(1, 0.92f, 0.016f);
	}

	/// <summary>An axis-aligned box.</summary>
	public struct Bounds
	{
		public Vector3 center, size;

		public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }

		public Vector3 extents => size / 2;
		public Vector3 min => center - extents;
		public Vector3 max => center + extents;

		public bool Intersects(Bounds other) =>
			min.x <= other.max.x && max.x >= other.min.x &&
			min.y <= other.max.y && max.y >= other.min.y &&
			min.z <= other.max.z && max.z >= other.min.z;

		public bool Contains(Vector3 p) =>
			p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z;
	}

	/// <summary>A mask of layers: layer n is in it when bit n is set.</summary>
	public struct LayerMask
	{
		public int value;

		public static implicit operator int(LayerMask mask) => mask.value;
		public static implicit operator LayerMask(int value) => new LayerMask { value = value };
	}

	public enum Space { World, Self }
}

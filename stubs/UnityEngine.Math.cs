// Stand-in for the game engine's (UnityEngine's) math types: vectors, quaternions, matrices,
// colours, rectangles, planes, rays and bounds, in the engine's left-handed conventions, with only
// the members that src/ and host/ call. Not the engine itself.
using System;

namespace UnityEngine {

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static Vector2 zero { get { return new Vector2(0, 0); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y); } }

		public static float Distance(Vector2 a, Vector2 b) {
			return (a - b).magnitude;
		}

		public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }
		public static Vector2 operator -(Vector2 a, Vector2 b) { return new Vector2(a.x - b.x, a.y - b.y); }
		public static Vector2 operator *(Vector2 a, float d) { return new Vector2(a.x * d, a.y * d); }
		public static Vector2 operator /(Vector2 a, float d) { return new Vector2(a.x / d, a.y / d); }

		public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0); }
		public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }

	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public Vector3(float x, float y) : this(x, y, 0) {
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }

		public float this[int i] {
			get { return i == 0 ? x : i == 1 ? y : i == 2 ? z : throw new IndexOutOfRangeException("Invalid Vector3 index!"); }
			set {
				if (i == 0) x = value;
				else if (i == 1) y = value;
				else if (i == 2) z = value;
				else throw new IndexOutOfRangeException("Invalid Vector3 index!");
			}
		}

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		/// <summary>A vector shorter than 1e-5 normalises to zero, as in the engine.</summary>
		public Vector3 normalized {
			get {
				float m = magnitude;
				return m > 1e-5f ? this / m : zero;
			}
		}

		public void Normalize() {
			this = normalized;
		}

		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) {
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return a * d; }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

	}

	public struct Quaternion {
		public float x, y, z, w;

		public Quaternion(float x, float y, float z, float w) {
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity { get { return new Quaternion(0, 0, 0, 1); } }

		public static Quaternion operator *(Quaternion a, Quaternion b) {
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
				a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion q, Vector3 v) {
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		public static Quaternion Inverse(Quaternion q) {
			float n = q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w;
			return new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n);
		}

		/// <summary>angle in degrees; a zero axis gives the identity.</summary>
		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			Vector3 n = axis.normalized;
			if (n.magnitude == 0)
				return identity;
			float h = angle * Mathf.Deg2Rad * 0.5f;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}

		/// <summary>Angles in radians: z first, then x, then y.</summary>
		public static Quaternion EulerRotation(float x, float y, float z) {
			return AngleAxis(y * Mathf.Rad2Deg, new Vector3(0, 1, 0)) * AngleAxis(x * Mathf.Rad2Deg, new Vector3(1, 0, 0)) * AngleAxis(z * Mathf.Rad2Deg, new Vector3(0, 0, 1));
		}

		public static Quaternion Euler(Vector3 degrees) {
			return EulerRotation(degrees.x * Mathf.Deg2Rad, degrees.y * Mathf.Deg2Rad, degrees.z * Mathf.Deg2Rad);
		}

		/// <summary>
		/// Rotation whose z axis is forward and whose y axis lies in the plane of forward and up;
		/// x = up × forward points right.
		/// </summary>
		public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) {
			Vector3 f = forward.normalized;
			if (f.magnitude == 0)
				return identity;
			Vector3 r = Vector3.Cross(upwards, f).normalized;
			if (r.magnitude == 0)
				r = Vector3.Cross(Math.Abs(f.y) < 0.9f ? new Vector3(0, 1, 0) : new Vector3(1, 0, 0), f).normalized;
			Vector3 u = Vector3.Cross(f, r);
			Matrix4x4 m = Matrix4x4.identity;
			for (int i = 0; i < 3; i++) {
				m[i, 0] = r[i];
				m[i, 1] = u[i];
				m[i, 2] = f[i];
			}
			return m.rotation;
		}
	}

	/// <summary>Column-vector convention: [row, column], translation in column 3.</summary>
	public struct Matrix4x4 {
		System.Numerics.Matrix4x4 m;

		public float this[int row, int column] {
			get { return m[row, column]; }
			set { m[row, column] = value; }
		}

		public static Matrix4x4 identity {
			get {
				Matrix4x4 r = new Matrix4x4();
				r.m = System.Numerics.Matrix4x4.Identity;
				return r;
			}
		}

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) {
			Matrix4x4 r = identity;
			Vector3[] axes = { q * new Vector3(1, 0, 0), q * new Vector3(0, 1, 0), q * new Vector3(0, 0, 1) };
			for (int c = 0; c < 3; c++)
				for (int row = 0; row < 3; row++)
					r[row, c] = axes[c][row] * s[c];
			for (int row = 0; row < 3; row++)
				r[row, 3] = pos[row];
			return r;
		}

		/// <summary>The rotation of the upper 3x3 block, which must be a pure rotation.</summary>
		internal Quaternion rotation {
			get {
				float t = this[0, 0] + this[1, 1] + this[2, 2];
				Quaternion q;
				if (t > 0) {
					float s = (float)Math.Sqrt(t + 1) * 2;
					q = new Quaternion((this[2, 1] - this[1, 2]) / s, (this[0, 2] - this[2, 0]) / s, (this[1, 0] - this[0, 1]) / s, s / 4);
				} else if (this[0, 0] > this[1, 1] && this[0, 0] > this[2, 2]) {
					float s = (float)Math.Sqrt(1 + this[0, 0] - this[1, 1] - this[2, 2]) * 2;
					q = new Quaternion(s / 4, (this[0, 1] + this[1, 0]) / s, (this[0, 2] + this[2, 0]) / s, (this[2, 1] - this[1, 2]) / s);
				} else if (this[1, 1] > this[2, 2]) {
					float s = (float)Math.Sqrt(1 + this[1, 1] - this[0, 0] - this[2, 2]) * 2;
					q = new Quaternion((this[0, 1] + this[1, 0]) / s, s / 4, (this[1, 2] + this[2, 1]) / s, (this[0, 2] - this[2, 0]) / s);
				} else {
					float s = (float)Math.Sqrt(1 + this[2, 2] - this[0, 0] - this[1, 1]) * 2;
					q = new Quaternion((this[0, 2] + this[2, 0]) / s, (this[1, 2] + this[2, 1]) / s, s / 4, (this[1, 0] - this[0, 1]) / s);
				}
				return q;
			}
		}
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public const float Deg2Rad = PI / 180f;
		public const float Rad2Deg = 180f / PI;

		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int i) { return Math.Abs(i); }
		public static float Min(float a, float b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		/// <summary>1 for zero or positive, -1 for negative.</summary>
		public static float Sign(float f) { return f >= 0 ? 1f : -1f; }
		/// <summary>Halves go to the even number.</summary>
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Clamp(float v, float min, float max) { return v < min ? min : v > max ? max : v; }
		public static float Clamp01(float v) { return Clamp(v, 0, 1); }
		/// <summary>
		/// Unity clamps this result to the range 0 to length; this stub returns t - Floor(t /
		/// length) × length without clamping, so float rounding can leave it slightly outside that
		/// range, and PingPong inherits that.
		/// </summary>
		public static float Repeat(float t, float length) { return t - (float)Math.Floor(t / length) * length; }
		public static float PingPong(float t, float length) {
			return length - Math.Abs(Repeat(t, length * 2) - length);
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public Color(float r, float g, float b) : this(r, g, b, 1) {
		}

		public static Color white { get { return new Color(1, 1, 1); } }

		/// <summary>Scales all four channels, alpha too.</summary>
		public static Color operator *(Color c, float d) { return new Color(c.r * d, c.g * d, c.b * d, c.a * d); }

	}

	public struct Rect {
		public float x, y, width, height;

		public Rect(float x, float y, float width, float height) {
			this.x = x;
			this.y = y;
			this.width = width;
			this.height = height;
		}
	}

	public struct Ray {
		Vector3 mOrigin;
		Vector3 mDirection;

		public Ray(Vector3 origin, Vector3 direction) {
			mOrigin = origin;
			mDirection = direction.normalized;
		}

		public Vector3 origin { get { return mOrigin; } set { mOrigin = value; } }
		public Vector3 direction { get { return mDirection; } set { mDirection = value.normalized; } }

		public Vector3 GetPoint(float distance) {
			return mOrigin + mDirection * distance;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public float distance;
	}

	/// <summary>Points p with Dot(normal, p) + distance = 0.</summary>
	public struct Plane {
		public Vector3 normal;
		public float distance;

		public Plane(Vector3 inNormal, float d) {
			normal = inNormal.normalized;
			distance = d;
		}

		/// <summary>
		/// False with enter 0 for a ray parallel to the plane; false with a negative enter for a
		/// plane behind the ray's origin.
		/// </summary>
		public bool Raycast(Ray ray, out float enter) {
			float vdot = Vector3.Dot(ray.direction, normal);
			float ndot = -Vector3.Dot(ray.origin, normal) - distance;
			if (Math.Abs(vdot) < 1e-6f) {
				enter = 0;
				return false;
			}
			enter = ndot / vdot;
			return enter > 0;
		}
	}

	public struct Bounds {
		public Vector3 center;
		public Vector3 extents;

		public Bounds(Vector3 center, Vector3 size) {
			this.center = center;
			extents = size * 0.5f;
		}
	}
}

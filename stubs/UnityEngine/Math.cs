// Stand-in of Unity's math types (Vector2, Vector3, Quaternion, Matrix4x4, Color, Rect, Ray, Mathf,
// Random): not Unity, a plain replacement with Unity's conventions (left-handed, Y up, Z forward,
// Euler applied Z, then X, then Y, angles in degrees).
using System;

namespace UnityEngine
{
	public struct Vector2
	{
		public float x, y;
		public Vector2(float x, float y) { this.x = x; this.y = y; }
		public static Vector2 zero => new Vector2(0, 0);
		public float magnitude => (float)Math.Sqrt(x * x + y * y);
		public void Set(float newX, float newY) { x = newX; y = newY; }
		public static Vector2 Scale(Vector2 a, Vector2 b) => new Vector2(a.x * b.x, a.y * b.y);
		public static Vector2 operator *(Vector2 a, float d) => new Vector2(a.x * d, a.y * d);
		public static Vector2 operator /(Vector2 a, float d) => new Vector2(a.x / d, a.y / d);
		/// <summary>
		/// Goes through the Vector3 operator, so two Vector2s count as equal when under 1E-04
		/// apart, ten times looser than Unity's 1E-05.
		/// </summary>
		public static bool operator ==(Vector2 a, Vector2 b) => (Vector3)a == (Vector3)b;
		public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public override bool Equals(object other) => other is Vector2 v && x == v.x && y == v.y;
		public override int GetHashCode() => HashCode.Combine(x, y);
	}

	public struct Vector3
	{
		public float x, y, z;
		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 zero => new Vector3(0, 0, 0);
		public static Vector3 one => new Vector3(1, 1, 1);
		public static Vector3 up => new Vector3(0, 1, 0);
		public static Vector3 down => new Vector3(0, -1, 0);
		public static Vector3 forward => new Vector3(0, 0, 1);
		public static Vector3 right => new Vector3(1, 0, 0);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);
		public Vector3 normalized { get { Vector3 v = this; v.Normalize(); return v; } }
		// A vector equal to zero (see ==) has no direction: it stays zero.
		public void Normalize() { this = this == zero ? zero : this / magnitude; }
		public void Scale(Vector3 s) { x *= s.x; y *= s.y; z *= s.z; }
		public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
		public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;
		// Degrees whose cosine is the dot product of the two directions; 0 when either is zero.
		public static float Angle(Vector3 from, Vector3 to) => from == zero || to == zero ? 0
			: (float)(Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1, 1)) * Mathf.Rad2Deg);
		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) { t = Mathf.Clamp01(t); return a + (b - a) * t; }
		public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
		{
			t = Mathf.Clamp01(t);
			Vector3 axis = Cross(a.normalized, b.normalized);
			float angle = Angle(a, b);
			float length = Mathf.Lerp(a.magnitude, b.magnitude, t);
			if (axis == zero && angle < 90)
				return Lerp(a, b, t).normalized * length;
			if (axis == zero)
			{
				// Opposite directions: turn about the up axis made perpendicular to a, else about right.
				axis = ProjectOnPlane(up, a);
				if (axis == zero)
					axis = right;
			}
			return Quaternion.AngleAxis(angle * t, axis) * a.normalized * length;
		}
		// v less its part along the normal; a zero normal leaves v as it is.
		public static Vector3 ProjectOnPlane(Vector3 v, Vector3 n) => v - n.normalized * Dot(v, n.normalized);
		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
		public static Vector3 operator *(float d, Vector3 a) => a * d;
		public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
		// Equal when less than a ten-thousandth of a unit apart.
		public static bool operator ==(Vector3 a, Vector3 b) => Distance(a, b) < 1E-04f;
		public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);
		public override bool Equals(object other) => other is Vector3 v && x == v.x && y == v.y && z == v.z;
		public override int GetHashCode() => HashCode.Combine(x, y, z);
		public override string ToString() => string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
	}

	public struct Quaternion
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
		public static Quaternion identity => new Quaternion(0, 0, 0, 1);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			axis.Normalize();
			double half = angle * Mathf.Deg2Rad * 0.5, s = Math.Sin(half);
			return new Quaternion((float)(axis.x * s), (float)(axis.y * s), (float)(axis.z * s), (float)Math.Cos(half));
		}

		public static Quaternion Euler(float x, float y, float z) => AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);
		public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

		public Vector3 eulerAngles
		{
			get
			{
				// Rotation matrix entries of Ry * Rx * Rz.
				float m12 = 2 * (y * z - w * x), m02 = 2 * (x * z + w * y), m22 = 1 - 2 * (x * x + y * y);
				float m10 = 2 * (x * y + w * z), m11 = 1 - 2 * (x * x + z * z);
				float m20 = 2 * (x * z - w * y), m00 = 1 - 2 * (y * y + z * z);
				float ex = (float)Math.Asin(Mathf.Clamp(-m12, -1, 1)), ey, ez;
				if (Math.Abs(m12) < 0.99999f)
				{
					ey = (float)Math.Atan2(m02, m22);
					ez = (float)Math.Atan2(m10, m11);
				}
				else
				{
					ey = (float)Math.Atan2(-m20, m00);
					ez = 0;
				}
				return new Vector3(Wrap360(ex * Mathf.Rad2Deg), Wrap360(ey * Mathf.Rad2Deg), Wrap360(ez * Mathf.Rad2Deg));
			}
		}

		static float Wrap360(float a) { a %= 360; if (a < 0) a += 360; return a >= 360 ? 0 : a; }

		public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);
		public static Quaternion LookRotation(Vector3 forward, Vector3 up)
		{
			Vector3 f = forward.normalized;
			// A zero forward returns identity silently here, whereas Unity also logs that the look
			// rotation viewing vector is zero.
			if (f == Vector3.zero)
				return identity;
			Vector3 r = Vector3.Cross(up, f).normalized;
			if (r == Vector3.zero)
				r = Vector3.Cross(Vector3.forward, f).normalized;
			Vector3 u = Vector3.Cross(f, r);
			// Quaternion from the matrix whose columns are r, u, f.
			float trace = r.x + u.y + f.z;
			Quaternion q;
			if (trace > 0)
			{
				float s = (float)Math.Sqrt(trace + 1) * 2;
				q = new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, 0.25f * s);
			}
			else if (r.x > u.y && r.x > f.z)
			{
				float s = (float)Math.Sqrt(1 + r.x - u.y - f.z) * 2;
				q = new Quaternion(0.25f * s, (u.x + r.y) / s, (f.x + r.z) / s, (u.z - f.y) / s);
			}
			else if (u.y > f.z)
			{
				float s = (float)Math.Sqrt(1 + u.y - r.x - f.z) * 2;
				q = new Quaternion((u.x + r.y) / s, 0.25f * s, (f.y + u.z) / s, (f.x - r.z) / s);
			}
			else
			{
				float s = (float)Math.Sqrt(1 + f.z - r.x - u.y) * 2;
				q = new Quaternion((f.x + r.z) / s, (f.y + u.z) / s, 0.25f * s, (r.y - u.x) / s);
			}
			return q;
		}

		public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

		public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
		{
			t = Mathf.Clamp01(t);
			float sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
			Quaternion q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t,
				a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
			float m = (float)Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
			return new Quaternion(q.x / m, q.y / m, q.z / m, q.w / m);
		}

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = 2 * Vector3.Cross(u, v);
			return v + q.w * t + Vector3.Cross(u, t);
		}

	}

	public struct Matrix4x4
	{
		// Kept in System.Numerics' row-vector form.
		System.Numerics.Matrix4x4 m_Matrix;

		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Matrix4x4 result;
			result.m_Matrix = System.Numerics.Matrix4x4.CreateScale(s.x, s.y, s.z)
				* System.Numerics.Matrix4x4.CreateFromQuaternion(new System.Numerics.Quaternion(q.x, q.y, q.z, q.w))
				* System.Numerics.Matrix4x4.CreateTranslation(pos.x, pos.y, pos.z);
			return result;
		}

		public Matrix4x4 inverse
		{
			get
			{
				Matrix4x4 result;
				System.Numerics.Matrix4x4.Invert(m_Matrix, out result.m_Matrix);
				return result;
			}
		}

		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			var v = System.Numerics.Vector3.Transform(new System.Numerics.Vector3(p.x, p.y, p.z), m_Matrix);
			return new Vector3(v.X, v.Y, v.Z);
		}
	}

	public struct Color
	{
		public float r, g, b, a;
		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color(1, 1, 1);
		public static Color black => new Color(0, 0, 0);
	}

	public struct Rect
	{
		public float x, y, width, height;
		public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
		public static Rect zero => new Rect(0, 0, 0, 0);
		public Vector2 size { get => new Vector2(width, height); set { width = value.x; height = value.y; } }
		public Vector2 center { get => new Vector2(x + width / 2, y + height / 2); set { x = value.x - width / 2; y = value.y - height / 2; } }
	}

	public struct Ray
	{
		public Vector3 origin { get; set; }
		/// <summary>
		/// Kept exactly as assigned, whereas Unity's Ray normalizes any direction it is given, so
		/// here a non-unit direction keeps its length.
		/// </summary>
		public Vector3 direction { get; set; }
	}

	public static class Mathf
	{
		public const float Deg2Rad = (float)(Math.PI / 180);
		public const float Rad2Deg = (float)(180 / Math.PI);
		public static float Abs(float f) => Math.Abs(f);
		public static float Sign(float f) => f >= 0 ? 1 : -1;
		public static float Min(float a, float b) => a < b ? a : b;
		public static int Min(int a, int b) => a < b ? a : b;
		public static float Max(float a, float b) => a > b ? a : b;
		public static int Max(int a, int b) => a > b ? a : b;
		public static float Clamp(float v, float min, float max) => v < min ? min : v > max ? max : v;
		public static float Clamp01(float v) => Clamp(v, 0, 1);
		public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
		// Lerp with t eased by the Hermite curve 3t² - 2t³, flat at both ends.
		public static float SmoothStep(float from, float to, float t) { t = Clamp01(t); return Lerp(from, to, t * t * (3 - 2 * t)); }
		// The shortest turn from current to target, in [-180, 180].
		public static float DeltaAngle(float current, float target) => (float)Math.IEEERemainder(target - current, 360);
		// Turns by at most maxDelta the shortest way; within reach it returns the target itself.
		public static float MoveTowardsAngle(float current, float target, float maxDelta)
		{
			float delta = DeltaAngle(current, target);
			return Abs(delta) <= maxDelta ? target : current + Sign(delta) * maxDelta;
		}
		public static int FloorToInt(float f) => (int)Math.Floor(f);
		public static float Sqrt(float f) => (float)Math.Sqrt(f);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Cos(float f) => (float)Math.Cos(f);
		public static float Tan(float f) => (float)Math.Tan(f);
		public static float Atan(float f) => (float)Math.Atan(f);
	}

	public static class Random
	{
		static readonly System.Random ms_Random = new System.Random();
		public static float Range(float minInclusive, float maxInclusive) =>
			minInclusive + ms_Random.Next(0x1000001) / (float)0x1000000 * (maxInclusive - minInclusive);
		public static int Range(int minInclusive, int maxExclusive) =>
			maxExclusive <= minInclusive ? minInclusive : ms_Random.Next(minInclusive, maxExclusive);
	}
}

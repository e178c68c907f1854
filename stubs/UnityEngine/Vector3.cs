// Stand-in for UnityEngine.Vector3: real maths, Unity's conventions.
namespace UnityEngine
{
	/// <summary>
	/// In this stub Vector3 has only the members below, while Unity's Vector3 has more, such as
	/// back, left, down and Distance.
	/// </summary>
	public struct Vector3
	{
		// Two vectors closer than 1e-5 count as equal, compared on the squared distance.
		private const float EQUAL_SQR_DISTANCE = 9.99999944E-11f;
		private const float NORMALIZE_MIN_LENGTH = 1E-05f;

		public float x;
		public float y;
		public float z;

		public Vector3(float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero
		{
			get { return new Vector3(0f, 0f, 0f); }
		}

		public static Vector3 one
		{
			get { return new Vector3(1f, 1f, 1f); }
		}

		public static Vector3 up
		{
			get { return new Vector3(0f, 1f, 0f); }
		}

		/// <summary>
		/// Internal in this stub, unlike Unity, where Vector3.forward is public.
		/// </summary>
		internal static Vector3 forward
		{
			get { return new Vector3(0f, 0f, 1f); }
		}

		public static Vector3 right
		{
			get { return new Vector3(1f, 0f, 0f); }
		}

		public float magnitude
		{
			get { return (float)System.Math.Sqrt((double)x * x + (double)y * y + (double)z * z); }
		}

		public float sqrMagnitude
		{
			get { return x * x + y * y + z * z; }
		}

		public Vector3 normalized
		{
			get { return Normalize(this); }
		}

		public void Normalize()
		{
			this = Normalize(this);
		}

		// Vectors shorter than 1e-5 normalize to zero.
		public static Vector3 Normalize(Vector3 value)
		{
			float length = value.magnitude;
			if (length > NORMALIZE_MIN_LENGTH)
				return new Vector3(value.x / length, value.y / length, value.z / length);
			return zero;
		}

		public static float Dot(Vector3 a, Vector3 b)
		{
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}

		public static Vector3 Cross(Vector3 a, Vector3 b)
		{
			return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
		}

		/// <summary>
		/// Internal in this stub, unlike Unity, where Vector3.Scale is public.
		/// </summary>
		internal static Vector3 Scale(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
		}

		// Mirrors inDirection on the plane whose normal is inNormal (expected to be unit length).
		public static Vector3 Reflect(Vector3 inDirection, Vector3 inNormal)
		{
			float twiceDot = 2f * Dot(inNormal, inDirection);
			return new Vector3(inDirection.x - twiceDot * inNormal.x, inDirection.y - twiceDot * inNormal.y, inDirection.z - twiceDot * inNormal.z);
		}

		public static Vector3 operator +(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator -(Vector3 a, Vector3 b)
		{
			return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		}

		public static Vector3 operator -(Vector3 a)
		{
			return new Vector3(-a.x, -a.y, -a.z);
		}

		public static Vector3 operator *(Vector3 a, float d)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator *(float d, Vector3 a)
		{
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator /(Vector3 a, float d)
		{
			return new Vector3(a.x / d, a.y / d, a.z / d);
		}

		public static bool operator ==(Vector3 a, Vector3 b)
		{
			return (a - b).sqrMagnitude < EQUAL_SQR_DISTANCE;
		}

		public static bool operator !=(Vector3 a, Vector3 b)
		{
			return !(a == b);
		}

		// Equals is exact, unlike ==.
		public override bool Equals(object other)
		{
			if (!(other is Vector3))
				return false;
			Vector3 v = (Vector3)other;
			return x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z);
		}

		public override int GetHashCode()
		{
			return System.HashCode.Combine(x, y, z);
		}

		public override string ToString()
		{
			return string.Format(System.Globalization.CultureInfo.InvariantCulture, "({0:F1}, {1:F1}, {2:F1})", x, y, z);
		}
	}
}

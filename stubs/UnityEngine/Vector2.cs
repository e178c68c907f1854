// Stand-in for UnityEngine.Vector2: real maths, Unity's conventions.
namespace UnityEngine
{
	public struct Vector2
	{
		public float x;
		public float y;

		public Vector2(float x, float y)
		{
			this.x = x;
			this.y = y;
		}

		public float magnitude
		{
			get { return (float)System.Math.Sqrt((double)x * x + (double)y * y); }
		}

		// Unsigned angle in degrees, 0..180; a zero vector gives 90.
		public static Vector2 zero
		{
			get { return new Vector2(0.0f, 0.0f); }
		}

		public static float Angle(Vector2 from, Vector2 to)
		{
			double lengths = System.Math.Sqrt(((double)from.x * from.x + (double)from.y * from.y) * ((double)to.x * to.x + (double)to.y * to.y));
			// A zero vector gives 90 here; Unity's Angle returns 0.
			double cos = 0.0;
			if (lengths > 1e-15)
				cos = ((double)from.x * to.x + (double)from.y * to.y) / lengths;
			if (cos > 1.0)
				cos = 1.0;
			else if (cos < -1.0)
				cos = -1.0;
			return (float)(System.Math.Acos(cos) * (180.0 / System.Math.PI));
		}

		public static Vector2 operator -(Vector2 a, Vector2 b)
		{
			return new Vector2(a.x - b.x, a.y - b.y);
		}

		public static implicit operator Vector2(Vector3 v)
		{
			return new Vector2(v.x, v.y);
		}

		public static implicit operator Vector3(Vector2 v)
		{
			return new Vector3(v.x, v.y, 0f);
		}
	}
}

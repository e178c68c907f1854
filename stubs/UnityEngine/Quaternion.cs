// Stand-in for UnityEngine.Quaternion: real maths, Unity's conventions (degrees, Euler order Z then X then Y).
namespace UnityEngine
{
	public struct Quaternion
	{
		private const double DEG_TO_RAD = System.Math.PI / 180.0;
		private const double RAD_TO_DEG = 180.0 / System.Math.PI;

		internal float x;
		internal float y;
		internal float z;
		internal float w;

		public Quaternion(float x, float y, float z, float w)
		{
			this.x = x;
			this.y = y;
			this.z = z;
			this.w = w;
		}

		public static Quaternion identity
		{
			get { return new Quaternion(0f, 0f, 0f, 1f); }
		}

		// Each angle in degrees, normalized to [0, 360).
		public Vector3 eulerAngles
		{
			get { return ToEuler(this); }
			set { this = Euler(value); }
		}

		// Rotates by z about the z axis, then by x about the x axis, then by y about the y axis.
		public static Quaternion Euler(float x, float y, float z)
		{
			double hx = x * DEG_TO_RAD * 0.5;
			double hy = y * DEG_TO_RAD * 0.5;
			double hz = z * DEG_TO_RAD * 0.5;
			double sx = System.Math.Sin(hx), cx = System.Math.Cos(hx);
			double sy = System.Math.Sin(hy), cy = System.Math.Cos(hy);
			double sz = System.Math.Sin(hz), cz = System.Math.Cos(hz);

			// qY * qX, then * qZ, written out.
			double yxX = cy * sx;
			double yxY = sy * cx;
			double yxZ = -sy * sx;
			double yxW = cy * cx;
			return new Quaternion(
				(float)(yxX * cz + yxY * sz),
				(float)(yxY * cz - yxX * sz),
				(float)(yxZ * cz + yxW * sz),
				(float)(yxW * cz - yxZ * sz));
		}

		public static Quaternion Euler(Vector3 euler)
		{
			return Euler(euler.x, euler.y, euler.z);
		}

		internal static Quaternion Inverse(Quaternion rotation)
		{
			double norm = (double)rotation.x * rotation.x + (double)rotation.y * rotation.y + (double)rotation.z * rotation.z + (double)rotation.w * rotation.w;
			if (norm < 1e-30)
				return rotation;
			return new Quaternion((float)(-rotation.x / norm), (float)(-rotation.y / norm), (float)(-rotation.z / norm), (float)(rotation.w / norm));
		}

		// a * b applies b first, then a.
		public static Quaternion operator *(Quaternion a, Quaternion b)
		{
			return new Quaternion(
				a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
				a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
				a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
				a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		}

		public static Vector3 operator *(Quaternion rotation, Vector3 point)
		{
			double qx = rotation.x, qy = rotation.y, qz = rotation.z, qw = rotation.w;
			double vx = point.x, vy = point.y, vz = point.z;

			// t = 2 (q.xyz x v); v' = v + w t + q.xyz x t
			double tx = 2.0 * (qy * vz - qz * vy);
			double ty = 2.0 * (qz * vx - qx * vz);
			double tz = 2.0 * (qx * vy - qy * vx);
			return new Vector3(
				(float)(vx + qw * tx + (qy * tz - qz * ty)),
				(float)(vy + qw * ty + (qz * tx - qx * tz)),
				(float)(vz + qw * tz + (qx * ty - qy * tx)));
		}

		private static Vector3 ToEuler(Quaternion q)
		{
			double norm = (double)q.x * q.x + (double)q.y * q.y + (double)q.z * q.z + (double)q.w * q.w;
			if (norm < 1e-30)
				return Vector3.zero;
			double s = 2.0 / norm;
			double xx = q.x * q.x * s, yy = q.y * q.y * s, zz = q.z * q.z * s;
			double xy = q.x * q.y * s, xz = q.x * q.z * s, yz = q.y * q.z * s;
			double wx = q.w * q.x * s, wy = q.w * q.y * s, wz = q.w * q.z * s;

			// Rotation matrix entries; for R = Ry * Rx * Rz, m12 = -sin(x).
			double m00 = 1.0 - (yy + zz);
			double m01 = xy - wz;
			double m10 = xy + wz;
			double m11 = 1.0 - (xx + zz);
			double m12 = yz - wx;
			double m20 = xz - wy;
			double m21 = yz + wx;

			// x from both its sine and cosine stays accurate near +-90, where asin would not.
			double cosX = System.Math.Sqrt(m10 * m10 + m11 * m11);
			double ex = System.Math.Atan2(-m12, cosX);

			// Row 1 holds z scaled by cos(x); at gimbal lock z is 0 and y takes the whole turn.
			double ez = 0.0;
			if (cosX > 1e-6)
				ez = System.Math.Atan2(m10, m11);

			// y from entries not scaled by cos(x), given z, so y and z always agree with each other.
			double sz = System.Math.Sin(ez);
			double cz = System.Math.Cos(ez);
			double ey = System.Math.Atan2(-(m20 * cz - m21 * sz), m00 * cz - m01 * sz);
			return new Vector3(To360(ex * RAD_TO_DEG), To360(ey * RAD_TO_DEG), To360(ez * RAD_TO_DEG));
		}

		private static float To360(double degrees)
		{
			double d = degrees % 360.0;
			if (d < 0.0)
				d += 360.0;
			else if (d == 0.0)
				d = 0.0;
			float f = (float)d;
			if (f >= 360f)
				f = 0f;
			return f;
		}
	}
}

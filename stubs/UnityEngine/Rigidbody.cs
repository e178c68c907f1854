// Stand-in for UnityEngine.Rigidbody: keeps velocity, mass and constraints; forces change velocity at once; the physics
// step (Physics) moves it.
namespace UnityEngine
{
	public class Rigidbody : Component
	{
		private Vector3 m_velocity = Vector3.zero;
		private RigidbodyConstraints m_constraints = RigidbodyConstraints.None;

		public float mass = 1f;
		public bool useGravity = true;
		public bool isKinematic = false;
		public CollisionDetectionMode collisionDetectionMode = CollisionDetectionMode.Discrete;

		// Frozen axes read back as zero.
		public Vector3 velocity
		{
			get { return m_velocity; }
			set { m_velocity = Freeze(value, RigidbodyConstraints.FreezePositionX, RigidbodyConstraints.FreezePositionY, RigidbodyConstraints.FreezePositionZ); }
		}

		public RigidbodyConstraints constraints
		{
			get { return m_constraints; }
			set
			{
				m_constraints = value;
				velocity = m_velocity;
			}
		}

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public void AddForce(Vector3 force)
		{
			AddForce(force, ForceMode.Force);
		}

		// Force: F/m over a fixed step; Impulse: F/m at once. A kinematic body is not moved by forces.
		public void AddForce(Vector3 force, ForceMode mode)
		{
			if (!isKinematic)
			{
				velocity = m_velocity + force / mass * (mode == ForceMode.Force ? Time.fixedDeltaTime : 1.0f);
			}
		}

		public void AddForce(float x, float y, float z)
		{
			AddForce(new Vector3(x, y, z), ForceMode.Force);
		}

		public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode)
		{
			AddForce(force, mode);
		}

		private Vector3 Freeze(Vector3 v, RigidbodyConstraints x, RigidbodyConstraints y, RigidbodyConstraints z)
		{
			if ((m_constraints & x) != 0)
			{
				v.x = 0f;
			}
			if ((m_constraints & y) != 0)
			{
				v.y = 0f;
			}
			if ((m_constraints & z) != 0)
			{
				v.z = 0f;
			}
			return v;
		}
	}
}

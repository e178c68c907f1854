// Stand-in for UnityEngine.Collision: what OnCollision* messages get; the host or a test builds it.
namespace UnityEngine
{
	public class Collision
	{
		private GameObject m_gameObject;
		private Rigidbody m_rigidbody;
		private bool m_rigidbodySet;

		public Collision()
		{
			contacts = new ContactPoint[0];
		}

		// The other collider, how fast the two meet, and the contact points.
		public Collision(Collider collider, Vector3 relativeVelocity, params ContactPoint[] contacts)
		{
			this.collider = collider;
			this.relativeVelocity = relativeVelocity;
			this.contacts = contacts ?? new ContactPoint[0];
		}

		public Collider collider { get; set; }
		public Vector3 relativeVelocity { get; set; }
		public ContactPoint[] contacts { get; set; }

		// Defaults to the collider's attached rigidbody.
		internal Rigidbody rigidbody
		{
			get { return m_rigidbodySet ? m_rigidbody : (collider == null ? null : collider.attachedRigidbody); }
			set
			{
				m_rigidbody = value;
				m_rigidbodySet = true;
			}
		}

		// As in Unity: the rigidbody's object if there is one, else the collider's; unless set.
		public GameObject gameObject
		{
			get
			{
				if (m_gameObject != null)
				{
					return m_gameObject;
				}
				Rigidbody body = rigidbody;
				if (body != null)
				{
					return body.gameObject;
				}
				return collider == null ? null : collider.gameObject;
			}
			set { m_gameObject = value; }
		}

		internal Transform transform
		{
			get
			{
				GameObject go = gameObject;
				return go == null ? null : go.transform;
			}
		}
	}
}

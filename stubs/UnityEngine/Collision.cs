// Stand-in for UnityEngine.Collision: what OnCollision* messages get; the host or a test builds it.
namespace UnityEngine
{
	public class Collision
	{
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

		// The collider's attached rigidbody.
		internal Rigidbody rigidbody
		{
			get { return collider == null ? null : collider.attachedRigidbody; }
		}

		// As in Unity: the rigidbody's object if there is one, else the collider's.
		public GameObject gameObject
		{
			get
			{
				Rigidbody body = rigidbody;
				if (body != null)
				{
					return body.gameObject;
				}
				return collider == null ? null : collider.gameObject;
			}
		}
	}
}

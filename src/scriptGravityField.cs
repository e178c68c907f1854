/*
 * Pulls non-kinematic rigidbodies toward this object's centre on trigger enter, trigger stay and
 * collision enter. The pull is strongest at the centre and falls linearly to zero at the sphere
 * collider's scaled radius.
 */
using UnityEngine;

public sealed class scriptGravityField : MonoBehaviour
{
	private void OnTriggerStay( Collider other )
	{
		CollidedWith( other.gameObject, other.gameObject.transform.position );
    }
	
	private void OnTriggerEnter( Collider other )
	{
		CollidedWith( other.gameObject, other.gameObject.transform.position );
    }
	
	private void OnCollisionEnter( Collision collision )
	{
		CollidedWith( collision.gameObject, collision.contacts[0].point );
    }

    [Obfuscar.Obfuscate]
	private void CollidedWith( GameObject gO, Vector3 collisionPos )
	{
        if (gO.rigidbody == null)
            return;

        if (gO.rigidbody.isKinematic)
			return;
			
		float acceleration = 40f;
		
		Rigidbody rb = gO.rigidbody;
		
		if( rb != null )
		{
			Vector3 forceDir = transform.position - gO.transform.position;
			SphereCollider sphere = GetComponent<SphereCollider>();
			// mul is the distance divided by the world radius (the x scale times the collider
			// radius), clamped to 0..1. At half the radius, the pull is 40 × 0.5 = 20 before time
			// scaling. The object needs a SphereCollider.
			float mul = forceDir.magnitude / transform.lossyScale.x / sphere.radius;
			
			if( mul > 1f )
				mul = 1f;
			else if( mul < 0f )
				mul = 0f;

		    // The velocity change uses the game controller's own delta time times 50, not Unity's
		    // frame time.
		    rb.velocity += forceDir.normalized * acceleration * (1.0f-mul) * scriptGameController.sm_deltaTime * 50f;
		}
			
	}
}

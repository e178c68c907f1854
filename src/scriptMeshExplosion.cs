/*
 * Grows its object by 5% each physics step and destroys it once m_deathTimer, reduced by the frame
 * delta, reaches zero.
 */
using UnityEngine;

public class scriptMeshExplosion : MonoBehaviour
{
    public float m_deathTimer = 0.3f;

    // Use this for initialization
    void Start()
    {

    }

    void FixedUpdate()
    {
        m_deathTimer -= Time.deltaTime;

        if (m_deathTimer <= 0)
        {
            Destroy(gameObject);
        }

        transform.localScale *= 1.05f;
    }
}

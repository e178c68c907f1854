using UnityEngine;

/// <summary>
/// Forwards trigger and collision events from a child collider to the physics object on its parent.
/// </summary>
public class scriptCollisionTransmitter : MonoBehaviour
{
    public scriptEditorPhysicsObject m_parent;
    public bool m_detachFromParent;

    // Use this for initialization
    void Start()
    {
        // The editor should NOT be created with Detach option on, 
        // since it sets the parent to null, 
        // which is also required for them to be set up as dynamic for the game physics engine

        bool isEditor = Application.loadedLevelName == "sceneEditor";
        if (transform.parent != null)
        {
            m_parent = transform.parent.GetComponent<scriptEditorPhysicsObject>();
        }

        // With the option on, the parent link is cut, but m_parent was already cached above so
        // forwarding still works.
        if (m_detachFromParent)
        {
            // Became static
            transform.parent = null;
        }
    }

    void OnTriggerStay(Collider other)
    {
        m_parent.OnTriggerStay(other);
    }

    void OnTriggerEnter(Collider other)
    {
        m_parent.OnTriggerEnter(other);
    }

    void OnCollisionEnter(Collision collision)
    {
        m_parent.OnCollisionEnter(collision);
    }
}

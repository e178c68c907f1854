/*
 * While Active, enabling this component disables every gathered collider and disabling it
 * re-enables them, except those listed in CollidersToSkip. The list is gathered in Awake, and
 * again on the next enable or disable after ReInitialize flags every instance, including inactive
 * ones found through Resources.FindObjectsOfTypeAll.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class scriptDisableColliders : MonoBehaviour
{
    public bool Active;
    public Collider[] CollidersToSkip;

    private List<Collider> m_colliders = new List<Collider>();
    private HashSet<Collider> m_notToOperate = new HashSet<Collider>();
    private bool m_reInitialize;

    /// <summary>
    /// Sets Active on the instances FindSceneObjectsOfType returns; an instance that is already
    /// enabled does not act until its next enable or disable.
    /// </summary>
    public static void ActivateColliderDisablers()
    {
        // Activate all objects using this, in the scene

        var disablers = (scriptDisableColliders[])FindSceneObjectsOfType(typeof(scriptDisableColliders));
        foreach (var disabler in disablers)
        {
            disabler.Active = true;
        }
    }

    public static void ReInitialize()
    {
        var disablers = (scriptDisableColliders[])Resources.FindObjectsOfTypeAll(typeof(scriptDisableColliders));
        foreach (var disabler in disablers)
        {
            disabler.m_reInitialize = true;
        }
    }

    private void Awake()
    {
        // Gather NO list
        foreach (var collider in CollidersToSkip)
        {
            m_notToOperate.Add(collider);
        }

        // Do initial search
        FindColliders();
    }

    private void OnEnable()
    {
        if (Active)
        {
            if (m_reInitialize)
            {
                FindColliders();
            }

            SetCollisionState(false);
        }
    }

    private void OnDisable()
    {
        if (Active)
        {
            if (m_reInitialize)
            {
                FindColliders();
            }

            SetCollisionState(true);
        }
    }

    /// <summary>
    /// Every collider returned for the scene, this object's own included, is gathered unless it is
    /// in the skip set; colliders created later are missed until ReInitialize.
    /// </summary>
    private void FindColliders()
    {
        m_colliders.Clear();

        var colliders = (Collider[])FindSceneObjectsOfType(typeof(Collider));
        foreach (var collider in colliders)
        {
            // Don't add Nos
            if (!m_notToOperate.Contains(collider))
            {
                m_colliders.Add(collider);
            }
        }

        m_reInitialize = false;
    }

    private void SetCollisionState(bool enable)
    {
        // Account for objects that are suddenly destroyed
        foreach (var collider in m_colliders)
        {
            if (collider != null)
            {
                collider.enabled = enable;
            }
        }
    }
}

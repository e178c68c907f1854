/*
 * Represents a landing pad that is either a base or a repair shop, chosen by m_type, and is listed
 * in a static list of transforms from Awake until OnDisable. Start fills m_health with the maximum
 * for its type and, outside the scene named "sceneEditor", removes the building's box collider.
 * While a body tagged "Player" touches it, OnCollisionStay marks the ship as touching a base,
 * slows it, and adds up landing time while it moves slowly; once the time reaches the ship's
 * limit, the ship records this base and its type. OnCollisionExit clears the touching flag.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class scriptBase : MonoBehaviour
{
    public const int TYPE_NONE = -1;
    public const int TYPE_BASE = 0;
    public const int TYPE_REPAIR_SHOP = 1;

    [NonSerialized]
    public int m_type;

    // fuel for base, health for repair shop
    [NonSerialized]
    public float m_health;

    [NonSerialized]
    public Transform m_building;

    [NonSerialized]
    private bool m_inEditor;

    [NonSerialized]
    public static List<Transform> sm_instances = new List<Transform>();

    /// <summary>
    /// Compared with the squared speed, so 10 means a speed below about 3.16.
    /// </summary>
    public float m_landingSpeedThreshold = 10;
    public float m_refuelHealthSpeed = 10;
    public float m_collisionSpeedDamageThreshold = 45f;
    public float m_healthMaxBase = 200;
    public float m_healthMaxRepairShop = 100;

    public float m_scale = 1f;

    /// <summary>
    /// Indexed by m_type, in TYPE_BASE, TYPE_REPAIR_SHOP order.
    /// </summary>
    public readonly string[] TYPE_STRINGS = new string[]
    {
        "Base",
        "Repair shop",
    };

    void Awake()
    {
        sm_instances.Add(transform);
    }

    [Obfuscar.Obfuscate]
    public string GetTypeString()
    {
        return TYPE_STRINGS[m_type];
    }

    void OnDisable()
    {
        sm_instances.Remove(transform);

        if (m_building != null)
        {
            Destroy(m_building.gameObject);
            m_building = null;
        }
    }

    [Obfuscar.Obfuscate]
    public void RemoveBuilding()
    {
        if (m_building == null)
        {
            return;
        }
        Destroy(m_building.gameObject);
        m_building = null;
    }

    [Obfuscar.Obfuscate]
    public void SetScale(float scale)
    {
        // Clamps to the range 30 to 500; for example 600 becomes 500, giving a localScale.x of
        // 2500.
        if (scale < 30f)
        {
            scale = 30f;
        }
        else if (scale > 500)
        {
            scale = 500f;
        }

        transform.localScale = new Vector3(scale * 5, transform.localScale.y, transform.localScale.z);

        // Stores the clamped value, so Scale always multiplies a value that is already inside the
        // range.
        m_scale = scale;
    }

    [Obfuscar.Obfuscate]
    public void Scale(float scale)
    {
        // Relative form: with m_scale 100, a factor of 1.1 gives 110 and a localScale.x of 550.
        SetScale(m_scale * scale);
    }

    void Start()
    {
        // The building's collider is kept only in the editor scene.
        m_inEditor = Application.loadedLevelName == "sceneEditor";

        if (!m_inEditor && m_building != null)
        {
            BoxCollider collider = m_building.GetComponent<BoxCollider>();
            Destroy(collider);
        }

        if (m_type == TYPE_BASE)
        {
            m_health = m_healthMaxBase;
        }
        else
        {
            m_health = m_healthMaxRepairShop;
        }
    }

    void Update()
    {

    }

    [Obfuscar.Obfuscate]
    public int ChangeType(int direction)
    {
        // Wraps between the two types: base minus 1 becomes repair shop, and repair shop plus 1
        // becomes base.
        m_type += direction;
        if (m_type < 0)
        {
            m_type = TYPE_REPAIR_SHOP;
        }
        if (m_type > TYPE_REPAIR_SHOP)
        {
            m_type = TYPE_BASE;
        }

        return m_type;
    }

    void OnCollisionEnter(Collision collision)
    {
    }

    void OnCollisionExit(Collision collision)
    {
        GameObject go = collision.gameObject;
        if (go.tag == "Player")
        {
            scriptRocketShip rocketShip = go.GetComponent<scriptRocketShip>();
            // Cleared only when contact ends; OnCollisionStay sets it again on each contact frame.
            rocketShip.m_collidingWithABase = false;
        }
    }

    void OnCollisionStay(Collision collision)
    {
        GameObject go = collision.gameObject;
        if (go.tag == "Player")
        {
            scriptRocketShip rocketShip = go.GetComponent<scriptRocketShip>();
            rocketShip.m_collidingWithABase = true;

            // landing check
            {
                // Squared speed avoids a square root; the threshold is squared to match.
                float rocketShipSpeedSqr = go.rigidbody.velocity.sqrMagnitude;
                if (rocketShipSpeedSqr < m_landingSpeedThreshold)
                {
                    // The timer builds up only while the ship stays slow; any faster contact frame
                    // resets it to zero.
                    rocketShip.m_landingTimer += Time.deltaTime;
                    if (rocketShip.m_landingTimer >= rocketShip.m_landingTimeLimit)
                    {
                        // YES LANDED!
                        rocketShip.m_landedBase = transform;
                        rocketShip.m_landedBaseType = m_type;
                    }
                }
                else
                {
                    rocketShip.m_landingTimer = 0f;
                }
            }

            // Velocity is cut by 20% on each OnCollisionStay call, which helps a touching ship
            // settle.
            rocketShip.rigidbody.velocity *= 0.8f;
        }
    }

}

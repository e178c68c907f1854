/*
 * Drives one networked projectile through its life: Start randomizes a few stats, FixedUpdate
 * advances timers, animates scale and spin per type, steers seeker missiles and caps speed, and
 * the contact callbacks decide through HandleCollision whether the projectile dies, bounces or
 * slows in water. Only the peer whose networkView is mine detects hits, steers and calls
 * Network.Destroy; other peers animate and clamp speed, and once life runs out they linger a
 * second before removing their copy. Death effects go through the private Destroy(), which m_dead
 * limits to one run.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public sealed class scriptBullet : MonoBehaviour
{
    // Static data
    public static readonly bool[] GENERATE_IMPULSE = { false, true, false, false, true, true, true, true, false, true, false, true, false, false, true, true, true, true, true, true, true, true };
    /// <summary>
    /// Indexed by the TYPE_ constants below, so this table and its two neighbours each hold 22
    /// entries in constant order, from TYPE_MACHINE_GUN at 0 to TYPE_TURRET_ROCKET at 21. A new
    /// type needs an entry in all three, and TYPE_NONE is not a valid index.
    /// </summary>
    public static readonly float[] BULLET_DAMAGE_MULTIPLIER = { 0.3f, 0.5f, 0.0f, 0.3f, 0.4f, 0.5f, 0.3f, 0.5f, 0.5f, 0f, 0f, 1f, 0f, 0f, 0.5f, 1.0f, 2f, 0.5f, 0.5f, 0f, 0.3f, 0.3f };
    public static readonly bool[] AUDIBLE_EXPLOSION = { true, true, false, false, true, true, true, true, true, true, false, true, false, false, true, true, true, true, true, true, true, true };
    /// <summary>
    /// Target search radius; UpdateSeekerMissile squares it before passing it to IsInVisionRange.
    /// </summary>
    private static readonly float SEEKER_MISSILE_VISION = 2500f;
    public static readonly float ELECTRIFIER_RANGE = 500f;
    public const int TYPE_NONE = -1;
    public const int TYPE_MACHINE_GUN = 0;
    public const int TYPE_BIG_ROCKET = 1;
    public const int TYPE_RUBBER_BALL = 2;
    public const int TYPE_FLAMER = 3;
    public const int TYPE_MINI_ROCKETS = 4;
    public const int TYPE_CLUSTER_BOMB = 5;
    public const int TYPE_SEEKER_MISSILE = 6;
    public const int TYPE_MINE = 7;
    public const int TYPE_ELECTRIFIER = 8;
    public const int TYPE_IMPULSE = 9;
    public const int TYPE_WARP = 10;
    public const int TYPE_MEGATHRUST = 11;
    public const int TYPE_CAMOUFLAGE = 12;
    public const int TYPE_HEAL = 13;
    public const int TYPE_CLUSTER_BOMB_FRAGMENT = 14;
    public const int TYPE_ROCKETSHIP_DEATH = 15;
    public const int TYPE_ROCKETSHIP_SUICIDE = 16;
    public const int TYPE_FIREBALL = 17;
    public const int TYPE_EXPLODING_BARREL = 18;
    public const int TYPE_GAS_TANK = 19;
    public const int TYPE_TURRET_GUN = 20;
    public const int TYPE_TURRET_ROCKET = 21;

    // Private fields
    private bool m_die;
    /// <summary>
    /// Set once by Destroy(), so the explosion and the network messages run at most once even
    /// though both the death path and OnDisable call it.
    /// </summary>
    public bool m_dead;
    /// <summary>
    /// Remote copies set this instead of destroying at once; FixedUpdate then counts m_deathClock
    /// up and removes the object after one second.
    /// </summary>
    private bool m_dying;
    private float m_deathClock;

    // Public fields
    public int m_type = TYPE_NONE;
    public float m_timerS;
    public float m_lifeTimeS = 5f;
    /// <summary>
    /// While positive, HandleCollision ignores hits on the local player and on locally owned
    /// objects with this object's tag, so a fresh shot does not explode on its shooter.
    /// </summary>
    public float m_skipCollisionsTimeS = 0.05f;
    public Transform m_explosionPrefab = null;
    public float m_explosionRadius = 30.0f;
    public bool m_destroyLand = false;
    public float m_maxSpeed = 400.0f;
    /// <summary>
    /// Speed cap actually applied; UpdateMovement moves it toward m_maxSpeed, or toward the
    /// water-reduced cap, through scriptRocketShip.DampenValue each step.
    /// </summary>
    private float m_runningMaxSpeed = 400.0f;
    public bool m_explodesOnCollision = true;
    public bool m_ignoreCollisionWithMyOwnBullets = true;
    public bool m_makeOtherBulletsExplode = true;

    // For clusterbomb only
    private Vector3 m_collisionNormal = new Vector3(0, 1, 0);

    /// <summary>
    /// Velocity and position saved at the end of the previous movement step; they feed the cluster
    /// bomb split, the raycast hit normal and reflector bounces.
    /// </summary>
    private Vector3 m_oldVelocity = Vector3.zero;
    private Vector3 m_oldPosition = Vector3.zero;
    /// <summary>
    /// Random value from 0 to 1023 fixed at Start; its lowest bit picks the spin direction of
    /// flamers and mines.
    /// </summary>
    private int m_staticRandom;
    /// <summary>
    /// Ship that fired this; a seeker missile ignores it as a target during its first second.
    /// </summary>
    public Transform m_owner = null;
    /// <summary>
    /// When set, Destroy() stops after the mine map update, skipping the explosion effect and every
    /// network message; set on application quit and when a flamer or fireball dies in water.
    /// </summary>
    private bool m_quit;

    private Transform m_transform;

    /// <summary>
    /// Unity calls OnDisable also when the object is destroyed, so Network.Destroy and scene
    /// teardown both reach Destroy(); m_dead stops a second run.
    /// </summary>
    private void OnDisable()
    {
        Destroy();
    }

    private void OnApplicationQuit()
    {
        m_quit = true;
    }

    /// <summary>
    /// Death effects in order: mark the navigation map for mines, then, unless quitting, spawn the
    /// explosion effect, and on the owning peer broadcast the explosion and split a cluster bomb.
    /// scriptGameController.sm_disabled stops it right after m_dead is set.
    /// </summary>
    [Obfuscar.Obfuscate]
    private void Destroy()
    {
        if (m_dead)
        {
            return;
        }

        m_dead = true;

        // Special case for disabled
        if (scriptGameController.sm_disabled)
        {
            return;
        }

        // Kick off the nav engine
        if (m_type == TYPE_MINE)
        {
            // Mines pass their x, y and scale before the quit check, so this runs even on
            // shutdown.
            scriptNavigationEngine.markMap(m_transform.position.x, m_transform.position.y, m_transform.localScale.x);
        }

        if (m_quit)
        {
            return;
        }

        // Explosion
        if (m_explosionPrefab != null)
        {
            Transform explosion = (Transform)Instantiate(m_explosionPrefab, rigidbody.position, Quaternion.identity);
            // The effect object removes itself after 5 seconds.
            Destroy(explosion.gameObject, 5.0f);
        }

        // Networking
        if (networkView.isMine)
        {
            // Get info
            string owner; int localID;
            // Owner and local ID identify this projectile on the network and are passed on with
            // each fragment.
            scriptNetworkID.GetNetworkID(m_transform, out owner, out localID);
            var position = m_transform.position;

            scriptGameController.SendExplosion(localID, position.x, position.y, m_explosionRadius, m_destroyLand, m_type);

            // Special cluster bomb handling
            if (m_type == TYPE_CLUSTER_BOMB)
            {
                // Zeroing z keeps the reflection in the 2D play plane.
                m_collisionNormal.z = 0.0f;
                // After a hit (m_die set) the fragments bounce off the surface: old velocity
                // (0,-100) against normal (0,1) reflects to (0,100), scaled to (0,30). On timeout
                // they keep going at 0.3 of the old velocity.
                Vector3 velocity = Vector3.Reflect(m_oldVelocity, m_collisionNormal) * 0.3f;
                if (!m_die)
                {
                    velocity = m_oldVelocity * 0.3f;
                }

                // Integer Random.Range excludes its maximum, so this yields 4 or 5 fragments.
                int fragmentCount = Random.Range(4, 6);
                for (int i = 0; i < fragmentCount; ++i)
                {
                    // Each fragment starts within 10 units of the blast, its heading turned up to
                    // 15 degrees either way and its speed scaled by 0.7 to 1.3.
                    Vector3 pos = new Vector3(position.x + Random.Range(-10.0f, 10.0f), position.y + Random.Range(-10.0f, 10.0f), position.z);
                    float rot = Random.Range(-1.0f, 1.0f) * 15.0f;
                    Vector3 vel = Quaternion.Euler(0.0f, 0.0f, rot) * velocity * Random.Range(0.7f, 1.3f);
                    scriptGameController.SendCreateObject(scriptNetworkID.TYPE_BULLET, 91, pos, 1f, Quaternion.identity, vel, 0, true, owner, localID);
                }
            }
        }
    }

    [Obfuscar.Obfuscate]
    public void DoImpulseDamageInRadius(string senderID, int senderLocalID, float pX, float pY, float radius, float impulseMultiplier)
    {
        if (!networkView.isMine)
        {
            return;
        }

        float mass = 1.0f;
        if (rigidbody != null)
        {
            mass = rigidbody.mass;
        }

        // Strength is radius times multiplier times mass, with mass 1 when there is no rigidbody:
        // radius 30, multiplier 2 and mass 0.5 give 30.
        scriptMisc.ApplyExplosionImpulse(m_transform, radius * impulseMultiplier * mass, new Vector3(pX, pY, 0f), radius);
    }

    void Awake()
    {
        // Start and every update read this cached transform.
        m_transform = transform;
    }

    void Start()
    {
        // Captured before any animation rewrites localScale; the scale animations multiply by it,
        // so a prefab at scale 2 animates between 0.02 and 2.
        m_startScaleZ = m_transform.localScale.z;
        m_staticRandom = Random.Range(0, 1024);
        // Per-instance variation: turn speed within 5 percent, and seeker top speed up to 10
        // percent higher.
        m_turnSpeed *= Random.Range(0.95f, 1.05f);

        // Just randomize some seeker missile stats
        if (m_type == TYPE_SEEKER_MISSILE)
        {
            m_maxSpeed *= Random.Range(1.0f, 1.1f);
        }

        // The running cap starts from this instance's own top speed.
        m_runningMaxSpeed = m_maxSpeed;

        if (networkView.isMine)
        {
            // Continuous collision detection only where hits are evaluated, on the owning peer.
            rigidbody.collisionDetectionMode = CollisionDetectionMode.Continuous;
        }

        // Zero-delta calls set the initial scale and clamp any spawn velocity; passing false skips
        // the raycast.
        UpdateAnimationAndLife(0.0f);
        UpdateMovement(0.0f, false);
    }

    void FixedUpdate()
    {
        // Time
        float deltaTime = Time.deltaTime;

        // Remote copies that reached end of life stop updating and are removed locally after one
        // more second.
        if (m_dying)
        {
            m_deathClock += deltaTime;
            if (m_deathClock > 1.0f)
            {
                Destroy(gameObject);
            }

            return;
        }

        // Timers advance first so the scale animation and the lifetime check see this step's
        // values.
        m_timerS += deltaTime;
        m_lifeTimeS -= deltaTime;
        m_skipCollisionsTimeS -= deltaTime;

        UpdateAnimationAndLife(deltaTime);

        // Steering runs before the movement update, so the speed clamp also limits the seeker's
        // added thrust.
        if (networkView.isMine)
        {
            // For seeker missile
            if (m_type == TYPE_SEEKER_MISSILE)
            {
                UpdateSeekerMissile(deltaTime);
            }

            UpdateMovement(deltaTime, true);
        }
        else
        {
            UpdateMovement(deltaTime, false);
        }
    }

    [Obfuscar.Obfuscate]
    private void UpdateAnimationAndLife(float deltaTime)
    {
        // Flamer gets a scale
        if (m_type == TYPE_FLAMER)
        {
            float scale = 1.0f;
            if (m_timerS < 0.5f)
            {
                // Flamer grows from half to full size over its first 0.5 s (timer 0.25 gives 0.75)
                // and shrinks over its last 0.4 s (lifetime 0.2 gives 0.5), never below 0.01.
                scale = m_timerS * 2.0f;
                scale = 0.5f + (scale * 0.5f);
            }
            else
            {
                if (m_lifeTimeS < 0.4f)
                {
                    scale = m_lifeTimeS * 2.5f;
                    if (scale < 0.01f)
                    {
                        scale = 0.01f;
                    }
                }
            }

            // Depends on original scale
            scale *= m_startScaleZ;

            m_transform.localScale = new Vector3(scale, scale, scale);

            float addRot = deltaTime * 200.0f;
            // Spin direction is fixed per instance by the parity of m_staticRandom, at 200 degrees
            // per second for flamers.
            if ((m_staticRandom & 1) == 0)
            {
                m_transform.Rotate(0.0f, 0.0f, addRot);
            }
            else
            {
                m_transform.Rotate(0.0f, 0.0f, -addRot);
            }
        }
        else if (m_type == TYPE_MINE)
        {
            float scale = 1.0f;
            if (m_timerS < 0.25f)
            {
                // Mine grows from 0.01 to full size over its first 0.25 s (timer 0.1 gives 0.4)
                // and spins at 100 degrees per second.
                scale = m_timerS * 4.0f;
                if (scale < 0.01f)
                {
                    scale = 0.01f;
                }
            }

            // Depends on original scale
            scale *= m_startScaleZ;

            m_transform.localScale = new Vector3(scale, scale, scale);

            float addRot = deltaTime * 100.0f;
            if ((m_staticRandom & 1) == 0)
            {
                m_transform.Rotate(0.0f, 0.0f, addRot);
            }
            else
            {
                m_transform.Rotate(0.0f, 0.0f, -addRot);
            }
        }
        else if (m_type == TYPE_RUBBER_BALL)
        {
            float scale = 1.0f;
            // Rubber ball keeps full size and shrinks only in its last 0.4 s, as the flamer does.
            if (m_lifeTimeS < 0.4f)
            {
                scale = m_lifeTimeS * 2.5f;
                if (scale < 0.01f)
                {
                    scale = 0.01f;
                }
            }

            // Depends on original scale
            scale *= m_startScaleZ;

            m_transform.localScale = new Vector3(scale, scale, scale);
        }
        else if (m_type == TYPE_FIREBALL)
        {
            float scale = 1.0f;
            // Fireball grows like the mine but does not spin.
            if (m_timerS < 0.25f)
            {
                scale = m_timerS * 4.0f;
                if (scale < 0.01f)
                {
                    scale = 0.01f;
                }
            }

            // Depends on original scale
            scale *= m_startScaleZ;
            m_transform.localScale = new Vector3(scale, scale, scale);
        }

        // The owner removes the networked object and runs the death effects; other peers only
        // start the one-second linger.
        if (m_die || m_lifeTimeS <= 0.0f)
        {
            if (networkView.isMine)
            {
                Network.Destroy(gameObject);
                Destroy();
            }
            else
            {
                m_dying = true;
            }
        }
    }
    private float m_startScaleZ = 1.0f;

    [Obfuscar.Obfuscate]
    private void UpdateMovement(float deltaTime, bool isMine)
    {
        float maxSpeed = m_maxSpeed;
        // Water slows down
        if (m_insideLand == scriptLand.TYPE_WATER)
        {
            // The water cap uses the ship's water multiplier; m_insideLand is refreshed by each
            // raycast on the owning peer.
            maxSpeed *= scriptRocketShip.SPEED_IN_WATER_MULTIPLIER;
        }
        m_runningMaxSpeed = scriptRocketShip.DampenValue(m_runningMaxSpeed, maxSpeed, deltaTime);


        // The clamp keeps direction: velocity (300,400) has length 500, above a cap of 400, and
        // becomes (240,320). Kinematic bodies are left alone.
        if ((rigidbody.velocity.sqrMagnitude > m_runningMaxSpeed * m_runningMaxSpeed) && !rigidbody.isKinematic)
        {
            Vector3 normalized = rigidbody.velocity.normalized;
            rigidbody.velocity = normalized * m_runningMaxSpeed;
        }

        // Remote copies only clamp; hit detection, reflection and death belong to the peer whose
        // networkView is mine.
        if (!isMine)
        {
            return;
        }

        // A ray from z -100 to z 100 through the projectile's x,y returns everything overlapping
        // its 2D position.
        Vector3 rayEnd = rigidbody.position;
        rayEnd.z = 100.0f;
        Vector3 rayStart = rigidbody.position;
        rayStart.z = -100.0f;
        Vector3 direction = rayEnd - rayStart;

        // Reset each step, so leaving water restores the normal cap.
        m_insideLand = scriptLand.TYPE_NONE;

        // Check against all Land types
        RaycastHit[] hits = Physics.RaycastAll(rayStart, direction.normalized, direction.magnitude);
        foreach (RaycastHit hit in hits)
        {
            GameObject go = hit.transform.gameObject;

            // Skip ourselves
            if (go == gameObject)
            {
                continue;
            }

            if (go.tag == "Land")
            {
                scriptLand land = go.GetComponent<scriptLand>();
                // Water
                if (land.m_type == scriptLand.TYPE_WATER)
                {
                    m_insideLand = scriptLand.TYPE_WATER;

                    // Destroy certain bullet types if in water
                    if (m_type == TYPE_FIREBALL || m_type == TYPE_FLAMER)
                    {
                        // Flamers and fireballs die in water without an explosion, because m_quit
                        // makes Destroy() skip the effect and the messages.
                        m_die = true;
                        m_quit = true;
                    }

                    // Always continue
                    continue;
                }
            }

            // Any other hit, land or not, is treated as head-on, with the normal opposite the last
            // velocity, and only the first such hit is handled.
            m_collisionNormal = -m_oldVelocity.normalized;
            HandleCollision(go);
            break;
        }

        // Reflect
        if (m_reflect)
        {
            m_reflect = false;

            // A bounce moves the projectile back to its last position and reverses its velocity,
            // turned randomly by up to 45 degrees. The 0.1 s cooldown restarts even when the
            // bounce is skipped, so steady contact with a reflector bounces only once.
            if (m_skipReflectTimer <= 0.0f)
            {
                scriptSFXManager.PlayRicochet(m_transform.position, 1f, 1f);

                rigidbody.position = m_oldPosition;
                float randomRot = 45.0f * Random.Range(-1.0f, 1.0f);
                rigidbody.velocity = Quaternion.Euler(0.0f, 0.0f, randomRot) * -m_oldVelocity;
            }

            m_skipReflectTimer = 0.1f;
        }

        m_skipReflectTimer -= deltaTime;

        // Stored after any bounce, so the next step starts from the corrected state.
        m_oldVelocity = rigidbody.velocity;
        m_oldPosition = rigidbody.position;
        // Dies in the same step the hit was found instead of waiting for the next lifetime check;
        // m_dead keeps this from repeating.
        if (m_die && !m_dead)
        {
            Network.Destroy(gameObject);
            Destroy();
        }
    }

    [Obfuscar.Obfuscate]
    private void UpdateSeekerMissile(float deltaTime)
    {
        // Turn to closest target
        float zrot = m_transform.rotation.eulerAngles.z / 180.0f * Mathf.PI;
        // Forward is local +Y rotated by the z angle: 0 degrees gives (0,1), 90 gives (-1,0).
        Vector3 forward = new Vector3(-Mathf.Sin(zrot), Mathf.Cos(zrot), 0.0f);

        // Find closest enemy
        Vector2 forward2d = new Vector2(forward.x, forward.y);
        Transform closest = null;
        // Starting at 999 lets the first candidate in range win; later ones replace it only with a
        // smaller angle.
        float minAngle = 999.0f;
        bool clockWise = true;
        Vector3 ourPos = m_transform.position;
        List<Transform> list = scriptRocketShip.sm_instances;
        foreach (Transform enemy in list)
        {
            // Skip owner
            if (m_timerS < 1.0f && m_owner == enemy)
            {
                continue;
            }

            Vector3 direction;
            // Takes the squared range and returns the direction to the ship.
            if (!scriptMisc.IsInVisionRange(m_transform, enemy.transform, scriptBullet.SEEKER_MISSILE_VISION * scriptBullet.SEEKER_MISSILE_VISION, out direction))
            {
                continue;
            }

            scriptRocketShip rocketShip = enemy.GetComponent<scriptRocketShip>();

            // No seeker missiles against warp
            if (rocketShip.GetSpecialWeaponSlot(scriptBullet.TYPE_WARP) >= 0)
            {
                continue;
            }

            Vector2 direction2d = new Vector2(direction.x, direction.y);
            float angle = scriptMisc.GetShortestAngle(forward2d, direction2d);
            if (angle < minAngle)
            {
                closest = enemy;
                minAngle = angle;

                // Plus turn right, Minus turn left
                if (Vector3.Cross(forward, direction).z < 0)
                {
                    // A negative z cross product puts the target on the right, and a clockwise
                    // turn is a negative z rotation.
                    clockWise = true;
                }
                else
                {
                    clockWise = false;
                }
            }
        }

        // Thrust is added along the pre-turn heading even with no target: 40 times 50 is 2000
        // units per second squared, later capped by UpdateMovement.
        if (closest != null)
        {
            // Fly towards that position
            float rot = deltaTime * m_turnSpeed;
            // Turns at m_turnSpeed degrees per second; with 250 and a 0.02 s step that is 5
            // degrees toward the chosen target.
            if (clockWise)
            {
                m_transform.Rotate(0.0f, 0.0f, -rot);
            }
            else
            {
                m_transform.Rotate(0.0f, 0.0f, rot);
            }
        }

        // Add velocity in the direction we're looking
        rigidbody.velocity += forward * 40.0f * deltaTime * 50.0f;
    }
    /// <summary>
    /// Degrees per second, varied by up to 5 percent in Start.
    /// </summary>
    private float m_turnSpeed = 250.0f;
    /// <summary>
    /// Cooldown between reflector bounces, restarted at 0.1 s on every reflector contact.
    /// </summary>
    private float m_skipReflectTimer;
    /// <summary>
    /// Set by HandleCollision on a reflector and consumed by the next UpdateMovement on the owning
    /// peer.
    /// </summary>
    private bool m_reflect;

    /// <summary>
    /// Triggers and collisions all go to HandleCollision; only collisions update the normal used by
    /// the cluster bomb split.
    /// </summary>
    private void OnTriggerStay(Collider other)
    {
        HandleCollision(other.gameObject);
    }

    private void OnTriggerEnter(Collider other)
    {
        HandleCollision(other.gameObject);
    }

    /// <summary>
    /// Either TYPE_WATER or TYPE_NONE for this step, set by the raycast and by water contacts.
    /// </summary>
    private int m_insideLand = scriptLand.TYPE_NONE;

    void OnCollisionStay(Collision collision)
    {
        m_collisionNormal = scriptMisc.GetCollisionNormal(collision);
        HandleCollision(collision.collider.gameObject);
    }

    void OnCollisionEnter(Collision collision)
    {
        m_collisionNormal = scriptMisc.GetCollisionNormal(collision);
        HandleCollision(collision.collider.gameObject);
    }

    /// <summary>
    /// Decides whether a contact kills the projectile: ignored contacts return early, and otherwise
    /// it only sets m_die, leaving the actual destroy to the movement or lifetime step.
    /// </summary>
    [Obfuscar.Obfuscate]
    private void HandleCollision(GameObject collider)
    {
        // Don't destroy twice
        if (m_die)
        {
            return;
        }

        // Only do destroys locally
        if (!networkView.isMine)
        {
            return;
        }

        // Check options
        if (!m_explodesOnCollision)
        {
            return;
        }

        GameObject go = collider.gameObject;
        string tag = go.tag;

        if (m_skipCollisionsTimeS > 0.0f)
        {
            if (tag == "Player" && go.networkView != null && go.networkView.isMine)
            {
                return;
            }
            else if (tag == gameObject.tag && go.networkView != null && go.networkView.isMine)
            {
                return;
            }
        }

        if (tag == "Bullet")
        {
            scriptBullet bullet = go.GetComponent<scriptBullet>();
            int type = bullet.m_type;

            // Special skip cases
            bool skip = false;
            // Another bullet can opt out of setting off explosions. Own bullets are skipped unless
            // the match lets them collide or this is a fireball, and this bullet does not ignore
            // them.
            if (!bullet.m_makeOtherBulletsExplode)
            {
                skip = true;
            }

            bool isMyOwn = scriptMisc.IsSameNetworkObject(transform, go.transform);

            // Some bullet types explode on own bullets, some others don't
            if (isMyOwn)
            {
                if (!scriptMatchData.sm_ownBulletsCollideWithEachOthers && m_type != TYPE_FIREBALL)
                {
                    skip = true;
                }

                if (m_ignoreCollisionWithMyOwnBullets)
                {
                    skip = true;
                }
            }

            // Special impulse bullet rule
            if (m_type == scriptBullet.TYPE_IMPULSE)
            {
                // Impulse overrides all of the above: it reacts to any other player's bullet and
                // to own bullets of other types, but never to another own impulse bullet.
                if (!isMyOwn)
                {
                    skip = false;
                }
                else if (type != scriptBullet.TYPE_IMPULSE)
                {
                    skip = false;
                }
                else
                {
                    skip = true;
                }
            }

            if (skip)
            {
                return;
            }
        }
        else if (tag == "Heal")
        {
            // Heal pickups and gravity fields never stop a projectile.
            return;
        }
        else if (tag == "PhysicsObject")
        {
            scriptEditorPhysicsObject physObject = go.GetComponent<scriptEditorPhysicsObject>();
            if (physObject.m_type == scriptEditorPhysicsObject.TYPE_GRAVITY_FIELD)
            {
                return;
            }
        }
        else if (tag == "Land")
        {
            scriptLand land = go.GetComponent<scriptLand>();
            // Water
            if (land.m_type == scriptLand.TYPE_WATER)
            {
                // Water only slows and reflectors only request a bounce; every other contact
                // reaching the end sets m_die.
                m_insideLand = scriptLand.TYPE_WATER;
                return;
            }
            // Bounce
            else if (land.m_type == scriptLand.TYPE_REFLECTOR)
            {
                m_reflect = true;
                return;
            }
        }

        m_die = true;
    }

    /// <summary>
    /// Runs wwwWaitr and finishes when it does.
    /// </summary>
    IEnumerator wwwn(string s)
    {
        yield return StartCoroutine(wwwWaitr(s));
    }

    /// <summary>
    /// Waits one frame, then parses the text before the first '-' as an integer into the static cd;
    /// int.Parse throws on a non-numeric block, which ends the coroutine with cd unchanged.
    /// </summary>
    [Obfuscar.Obfuscate]
    IEnumerator wwwWaitr(string s)
    {
        yield return 0;
        string[] blocks = s.Split('-');
        cd = int.Parse(blocks[0]);
    }
    public static int cd = 0;
}

/*
 * A destructible piece of terrain, held as a Clipper integer polygon together with a mesh whose 2D
 * bounds are cached for overlap tests. IsExplosionOverlapping only records a pending explosion in
 * local coordinates. The next Update subtracts a scaled explosion shape from the polygon and has
 * the polygon manager rebuild this object from the first resulting piece and create new land
 * objects for the rest. It then destroys pieces below the area limit and spawns rubble. Per-type
 * tables indexed by m_type set explosion reach, collision damage and texture scale.
 */
using UnityEngine;
using System.Collections.Generic;
using ClipperLib;
using System;

public sealed class scriptLand : MonoBehaviour
{
    private const double AUTO_KILL_AREA_LIMIT = 1000.0; // Minimum "m2" for polygons, otherwise the polygon is destroyed.

    /// <summary>
    /// Each table has one entry per type, from TYPE_GRASS (0) to TYPE_BACKGROUND_MASK (10), so
    /// m_type must stay in that range when indexing.
    /// </summary>
    public static readonly float[] COLLISION_SPEED_DAMAGE_THRESHOLD = { 200f, 200f, 200f, 200f, 200f, 200f, 999f, 999f, 200f,   0f, 999f };
    public static readonly float[] EXPLOSION_RADIUS_MULTIPLIERS     = { 1.00f, 0.5f, 0.0f, 0.85f, 0.5f, 0.0f, 0.0f, 0.0f, 1.0f, 0.0f, 0.0f };
    public static readonly float[] COLLISION_DAMAGE_MULTIPLIERS     = { 0.50f, 1.0f, 1.0f, 0.65f, 1.0f, 1.0f, 0.0f, 0.0f, 0.0f, 100f, 0.0f };
    public static readonly bool[] COLLISION_DAMAGE_ALWAYS           = { false, false, false, false, false, false, false, false, false, true, false };
    public static readonly float[] TEXTURE_MAP_UV_SCALE             = { 0.002f, 0.001f, 0.001f, 0.0015f, 0.003f, 0.001f, 0.001f, 0.001f, 0.001f, 0.001f, 0.001f };

    /// <summary>
    /// Each land adds itself in Awake and removes itself in OnDisable.
    /// </summary>
    public static List<Transform> sm_instances = new List<Transform>();

    private Transform m_polygonManager = null;

    /// <summary>
    /// Update reads only the first path here, for area and rubble.
    /// </summary>
    public List<List<IntPoint>> m_polygons = new List<List<IntPoint>>(1);

    public const int TYPE_NONE = -1;
    public const int TYPE_GRASS = 0;
    public const int TYPE_STONE = 1;
    public const int TYPE_BORDER_STONE = 2;
    public const int TYPE_SAND = 3;
    public const int TYPE_METAL = 4;
    public const int TYPE_REFLECTOR = 5;
    public const int TYPE_WATER = 6;
    public const int TYPE_RUBBER = 7;
    public const int TYPE_COTTON = 8;
    public const int TYPE_LAVA = 9;
    public const int TYPE_BACKGROUND_MASK = 10;

    public int m_type = TYPE_BORDER_STONE;

    /// <summary>
    /// Local-space mesh bounds set by RecalculateAABB. The overlap test subtracts the object's
    /// position before comparing against them.
    /// </summary>
    public Rect m_aabb = new Rect(0f, 0f, 0f, 0f);

    public float m_depth = 5f;

    void Start()
    {
        // The scene must contain an object named "Polygon Manager" with a scriptPolygonManager
        // before an explosion is handled.
        m_polygonManager = GameObject.Find("Polygon Manager").transform;
    }

    void Awake()
    {
        sm_instances.Add(transform);
    }

    void OnDisable()
    {
        sm_instances.Remove(transform);
    }

    [Obfuscar.Obfuscate]
    public void RecalculateAABB()
    {
        m_aabb = calculateAABB(gameObject);
    }

    [Obfuscar.Obfuscate]
    public static Rect calculateAABB(GameObject gO)
    {
        MeshFilter mF = gO.GetComponent<MeshFilter>();

        return calculateAABB(mF.mesh.vertices);
    }

    [Obfuscar.Obfuscate]
    private static Rect calculateAABB(Vector3[] vertices)
    {
        // Null or empty vertex arrays give a zero-sized rectangle at the origin.
        if (vertices == null || vertices.Length <= 0)
            return new Rect(0f, 0f, 0f, 0f);

        Vector3 v = vertices[0];
        // Seeding with the first vertex makes the box start with zero size at that point, so the
        // loop only grows it.
        Rect aabb = new Rect(v.x, v.y, 0f, 0f);
        aabb.xMin = v.x;
        aabb.xMax = v.x;
        aabb.yMin = v.y;
        aabb.yMax = v.y;

        int cnt = vertices.Length;
        for (int i = 0; i < cnt; i++)
        {
            v = vertices[i];

            if (aabb.xMin > v.x)
                aabb.xMin = v.x;
            if (aabb.xMax < v.x)
                aabb.xMax = v.x;
            if (aabb.yMin > v.y)
                aabb.yMin = v.y;
            if (aabb.yMax < v.y)
                aabb.yMax = v.y;
        }

        return aabb;
    }

    [Obfuscar.Obfuscate]
    public static List<List<IntPoint>> offsetPolygon(List<List<IntPoint>> vertices, Vector2 offset, float multiplier)
    {
        // Only the first input path is used. Each point is scaled about the origin, then moved and
        // truncated to Int64, so (1000, 0) with multiplier 0.05 and offset (10, 20) becomes (60,
        // 20).
        List<IntPoint> vertexPath = vertices[0];

        List<List<IntPoint>> polygons = new List<List<IntPoint>>(1);

        polygons.Add(new List<IntPoint>(vertexPath.Count));

        List<IntPoint> polygonPath = polygons[0];

        for (int i = 0; i < vertexPath.Count; i++)
        {
            polygonPath.Add
            (
                new IntPoint
                (
                    (Int64)(vertexPath[i].X * multiplier + offset.x),
                    (Int64)(vertexPath[i].Y * multiplier + offset.y)
                )
            );
        }

        return polygons;
    }

    [Obfuscar.Obfuscate]
    public void UpdateDepth()
    {
        // With m_depth 5 the base is 500. Most types then get 600 and water gets 4000, while the
        // background mask gets 1 + 5 = 6. The queue is written only when it differs.
        int depth = (int)(m_depth * 100f);

        if (m_type == TYPE_WATER)
            depth += 3500;
        else if (m_type == TYPE_BACKGROUND_MASK)
            depth = 1 + (int)m_depth;
        else
            depth += 100;

        if (renderer.material.renderQueue != depth)
            renderer.material.renderQueue = depth;
    }

    void Update()
    {
        UpdateDepth();

        if (m_explosion)
        {
            m_explosion = false;

            // The stored explosion shape is scaled by radius / 1000, so a radius of 1000 keeps it
            // at its stored size.
            List<List<IntPoint>> blowUpPolygon = offsetPolygon
            (
                scriptExplosionPolygon.sm_explosionPolygons,
                m_explosionPosition,
                m_explosionRadius / 1000f
            );

            List<ExPolygon> results = new List<ExPolygon>();

            Clipper clipper = new Clipper();

            clipper.AddPolygons(m_polygons, PolyType.ptSubject);
            clipper.AddPolygons(blowUpPolygon, PolyType.ptClip);

            // The difference is the land minus the blast, and it may split into several outer
            // pieces.
            clipper.Execute(ClipType.ctDifference, results);

            float rubbleMultiplier = scriptSaveGameManager.GetAddRubbleMultiplier();

            // When nothing is left, the whole first path's area becomes rubble and this object is
            // destroyed.
            if (results.Count <= 0)
            {
                AddRubble(rubbleMultiplier, (Vector3)m_explosionPosition + transform.position, CalculateAABBCenter(m_aabb) + transform.position, Clipper.Area(m_polygons[0]));

                Destroy(gameObject);
            }
            else
            {
                scriptPolygonManager polygonManager = m_polygonManager.GetComponent<scriptPolygonManager>();

                List<List<IntPoint>> newPolygons = new List<List<IntPoint>>(1);

                // newPolygons wraps the first path taken before any rebuild, for the rubble
                // intersection after the loop.
                newPolygons.Add(m_polygons[0]);

                for (int i = 0; i < results.Count; i++)
                {
                    List<IntPoint> polygon = results[i].outer;

                    // Pieces with the other winding are reversed, so every piece is built with the
                    // same orientation.
                    if (!Clipper.Orientation(polygon))
                    {
                        scriptMisc.DebugLog("scriptLand::Update() - POLYGON REVERSED!", true);

                        Clipper.ReversePolygon(polygon);
                    }

                    Transform t = gameObject.transform;

                    // The first piece reuses this object; each further piece becomes a new land at
                    // the same position and inherits this depth.
                    if (i == 0)
                    {
                        polygonManager.RebuildLand(gameObject, polygon, m_type);

                        UpdateDepth();
                    }
                    else
                    {
                        t = polygonManager.NewLand(polygon, transform.position, m_type);

                        scriptLand polygonScript = t.GetComponent<scriptLand>();

                        polygonScript.m_depth = m_depth;

                        polygonScript.UpdateDepth();
                    }

                    double area = Clipper.Area(polygon);

                    // A piece under 1000 area units is destroyed right after it is built, and that
                    // includes this object when the first piece is small.
                    if (area < AUTO_KILL_AREA_LIMIT)
                    {
                        scriptMisc.DebugLog("scriptLand::Update() - POLYGON AUTO-KILLED - AREA " + area + " TOO SMALL (< " + AUTO_KILL_AREA_LIMIT + ")!", true);
                            
                        Destroy(t.gameObject);
                    }
                }

                if (rubbleMultiplier > 0f)
                {
                    clipper = new Clipper();
                    
                    clipper.AddPolygons(newPolygons, PolyType.ptSubject);
                    clipper.AddPolygons(blowUpPolygon, PolyType.ptClip);

                    // The intersection is the blasted-out part, and only its first piece is used.
                    // That piece is built as a temporary land only to get its bounds for the
                    // rubble centre, then destroyed.
                    clipper.Execute(ClipType.ctIntersection, results);

                    if (results.Count > 0)
                    {
                        Transform newChunk = polygonManager.NewLand(results[0].outer, transform.position, m_type);
                        scriptLand chunkLand = newChunk.GetComponent<scriptLand>();

                        AddRubble(rubbleMultiplier, (Vector3)m_explosionPosition + transform.position, CalculateAABBCenter(chunkLand.m_aabb) + newChunk.position, Clipper.Area(results[0].outer));

                        Destroy(newChunk.gameObject);
                    }
                }
            }
        }
    }

    [Obfuscar.Obfuscate]
    public Vector3 CalculateAABBCenter(Rect aabb)
    {
        float pX = (aabb.xMin + aabb.xMax) * 0.5f;
        float pY = (aabb.yMin + aabb.yMax) * 0.5f;

        return new Vector3(pX, pY, 0f);
    }

    [Obfuscar.Obfuscate]
    public void AddRubble(float rubbleMultiplier, Vector3 explosionPos, Vector3 pieceCenter, double area)
    {
        // One rubble piece is made per 2000 area units after the multiplier: area 10000 with
        // multiplier 1 gives 5 pieces, and anything under 2000 gives none.
        int rubbleCount = (int)((area * rubbleMultiplier) / 2000.0);

        for (int i = 0; i < rubbleCount; i++)
        {
            // Pieces are scattered up to 20 units around the centre on each axis and share this
            // land's material.
            Vector3 rubblePos = pieceCenter + new Vector3(UnityEngine.Random.Range(-20f, 20f), UnityEngine.Random.Range(-20f, 20f), 0f);

            Transform rubble = (Transform)Instantiate(m_prefabRubble, rubblePos, Quaternion.identity);

            rubble.renderer.material = renderer.material;

            // Each piece moves at speed 20 from its position toward the explosion position, turned
            // by up to 10 degrees either way.
            Vector3 rubbleForce = explosionPos - rubblePos;
            rubbleForce.Normalize();
            rubbleForce *= 20f;

            float angle = UnityEngine.Random.Range(-1f, 1f) * 10f;

            rubbleForce = Quaternion.Euler(0f, 0f, angle) * rubbleForce;

            rubble.rigidbody.velocity = rubbleForce;
        }
    }

    private bool m_explosion = false;
    private float m_explosionRadius;
    private Vector2 m_explosionPosition;
    public Transform m_prefabRubble;

    [Obfuscar.Obfuscate]
    public bool IsExplosionOverlapping(float pX, float pY, float radius)
    {
        // The type multiplier scales the radius, so border stone, reflector, water, rubber, lava
        // and background mask, all with 0, never register an explosion.
        radius *= EXPLOSION_RADIUS_MULTIPLIERS[m_type];

        if (radius <= 0.01f)
            return false;

        pX -= transform.position.x;
        pY -= transform.position.y;

        Rect pAABB = m_aabb;

        // The test is against the bounds grown by the radius, so with bounds x 0..100 and radius
        // 20, an explosion at x = -15 counts. Several hits before the next Update keep only the
        // last one.
        if
        (
            pX >= pAABB.xMin - radius && pX <= pAABB.xMax + radius &&
            pY >= pAABB.yMin - radius && pY <= pAABB.yMax + radius)
        {
            m_explosion = true;
            m_explosionPosition = new Vector2(pX, pY);
            m_explosionRadius = radius;

            return true;
        }

        return false;
    }
}

/*
 * Builds and scrolls a space backdrop for one camera: a 7×7 grid of textured plates spaced 2000
 * units apart and a field of randomly placed stars, all parented to the camera. Start builds both
 * sets unless m_iD is at or past the local player count, in which case the instance stays inert.
 * Each Update measures how far the camera moved since the previous frame, pulls plates and stars
 * back by that amount so they hold their world place, and wraps any that leave their bounds to the
 * opposite side. When GetMaterialID no longer matches the ID last applied, plates and stars are
 * rebuilt. Started non-inert instances are kept in a static list so RepositionAll and
 * RecreateStars reach each of them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public sealed class scriptBackgroundManager : MonoBehaviour
{
    public const float BACKGROUND_CAMERA_SPEED = 0.3f;

    /// <summary>
    /// Inspector value for the base star count; Start copies it into m_starsCountInit and then
    /// overwrites it with the scaled count that the star loops actually use.
    /// </summary>
    public int m_starsCount = 300;
    /// <summary>
    /// Star depth range ahead of the camera; RepositionStars maps a random value dL so dL = 1 lands
    /// at the near edge with the brightest colour.
    /// </summary>
    public float m_starsMinZ = 10f;
    public float m_starsMaxZ = 400f;
    public float m_starsColorMin = .5f;
    public float m_starsColorMax = 1f;
    public Transform m_camera;
    public Transform m_prefabPlate;
    public Transform m_prefabStarMenu;
    public Transform m_prefabStar1;
    public Transform m_prefabStar2;
    public Transform m_prefabStar3;
    public Transform m_prefabStar4;
    public Material m_materialMenu;
    public Material m_material1;
    public Material m_material2;
    public Material m_material3;
    public Material m_material4;

    [NonSerialized]
    public static bool sm_backgroundStars = true;
    [NonSerialized]
    public static List<scriptBackgroundManager> sm_instances = new List<scriptBackgroundManager>();
    [NonSerialized]
    private bool m_dying;
    /// <summary>
    /// Unscaled count kept so RecreateStars(true) can apply a changed multiplier to the original
    /// value.
    /// </summary>
    private int m_starsCountInit = 0;
    [NonSerialized]
    private float m_margin = 200;
    private List<Transform> m_plates = new List<Transform>();
    private List<Transform> m_stars = new List<Transform>();
    [NonSerialized]
    public bool m_forceMenuBackground;
    [NonSerialized]
    public int m_iD;
    [NonSerialized]
    public bool m_zombie;
    [NonSerialized]
    public bool m_reposition;
    [NonSerialized]
    public bool m_disableStars;
    [NonSerialized]
    public Vector3 m_cameraOldPosition = new Vector3(0, 0, 0);
    [NonSerialized]
    public int m_materialID = -1;
    [NonSerialized]
    private int m_starMoveTestSkipper = 0;

    void OnDisable()
    {
        // A zombie was never added to sm_instances, so there is nothing to remove.
        if (m_zombie)
        {
            return;
        }

        m_dying = true;

        sm_instances.Remove(this);
    }

    IEnumerator Start()
    {
        yield return StartCoroutine(coroutineStart1());
    }

    [Obfuscar.Obfuscate]
    IEnumerator coroutineStart1()
    {   
        // Inert case: no plates or stars are created, and the instance never joins sm_instances.
        if (m_iD >= scriptPlayTypeSelectionManager.sm_localPlayerCount)
        {
            m_starsCount = 0;
            m_starsCountInit = 0;
            m_zombie = true;
        }
        else
        {
            m_starsCountInit = m_starsCount;
            m_starsCount = CalculateStarsCount(m_starsCountInit);
            // The background is built first because RepositionBackground stores
            // m_cameraOldPosition, so the Update pass below sees no camera movement.
            RecreateBackground();
            RecreateStars(false);
            Update();

            // Added only after plates and stars exist, so the static helpers never reach an
            // instance with empty lists.
            sm_instances.Add(this);
        }
        yield return 0;
    }

    [Obfuscar.Obfuscate]
    public static void RepositionAll()
    {
        foreach (scriptBackgroundManager back in sm_instances)
        {
            back.RepositionBackground();
            back.RepositionStars();
        }
    }

    [Obfuscar.Obfuscate]
    public static void RecreateStars()
    {
        foreach (scriptBackgroundManager back in sm_instances)
        {
            // Passing true recomputes the count from m_starsCountInit, so a changed multiplier or
            // star toggle takes effect.
            back.RecreateStars(true);
        }
    }

    [Obfuscar.Obfuscate]
    private int CalculateStarsCount(int max)
    {
        // The cast truncates; for example 300 × 0.5 gives 150, and 300 × 0.333 gives 99.
        int starsCountMain = (int)(max * scriptSaveGameManager.GetStarsMultiplier());
        if (m_disableStars || (!sm_backgroundStars))
        {
            starsCountMain = 0;
        }
        return starsCountMain;
    }

    [Obfuscar.Obfuscate]
    private void RecreateBackground()
    {
        // destroy old
        for (int i = 0; i < m_plates.Count; i++)
        {
            Transform plate = m_plates[i];
            Destroy(plate.gameObject);
        }
        m_plates.Clear();

        // create new
        for (int i = 0; i < 7 * 7; i++)
        {
            // Exactly 49 plates are made because RepositionBackground and Update walk the same 7×7
            // grid and index m_plates by pI; each plate takes this object's tag and layer.
            Transform instance = (Transform) Instantiate(m_prefabPlate, Vector3.zero, Quaternion.Euler(270f, 0f, 0f));
            m_plates.Add(instance);
            instance.gameObject.tag = gameObject.tag;
            instance.gameObject.layer = gameObject.layer;
            instance.parent = m_camera;
        }

        // update based on current material
        SetMaterial(GetMaterialID());

        // update
        RepositionBackground();
    }

    [Obfuscar.Obfuscate]
    private void RepositionBackground()
    {

        Vector3 camPos = m_camera.position;
        m_cameraOldPosition = camPos;

        // Integer division truncates toward zero; camera x 4500 gives pX 2, so the columns sit at
        // x = -2000 through 10000 and the grid is placed 2000 units ahead of the camera.
        int pX = (int)(camPos.x / 2000);
        int pY = (int)(camPos.y / 2000);

        int pI = 0;
        for (int y = -3; y < 4; y++)
        {
            for (int x = -3; x < 4; x++)
            {
                // Same y-then-x order as the scroll loop in Update, so plate pI keeps the same
                // grid cell.
                Transform plate = m_plates[pI++];
                plate.position = new Vector3((pX + x) * 2000, (pY + y) * 2000, camPos.z + 2000);
            }
        }
    }

    [Obfuscar.Obfuscate]
    private void RepositionStars()
    {
        Vector3 camPos = m_camera.position;

        float width = 0;
        float height = 0;
        GetStarRectangle(out width, out height);
        // The star field is the visible rectangle at the far clip plane, extended by m_margin
        // (200) on every side so stars wrap out of sight.
        width = width * 0.5f + m_margin;
        height = height * 0.5f + m_margin;

        for (int i = 0; i < m_stars.Count; i++)
        {
            Transform star = m_stars[i];
            // Example: dL 0.25 gives z = 10 + 0.75 × 390 = 302.5 and brightness 0.5 + 0.25 × 0.5 =
            // 0.625.
            float dL = UnityEngine.Random.Range(0f, 1f);
            float x = UnityEngine.Random.Range(-width, width);
            float y = UnityEngine.Random.Range(-height, height);
            float z = m_starsMinZ + (1 - dL) * (m_starsMaxZ - m_starsMinZ);

            star.position = new Vector3(camPos.x + x, camPos.y + y, camPos.z + z);
            float color = m_starsColorMin + dL * (m_starsColorMax - m_starsColorMin);

            Color useColor = new Color(color, color, color, 1f);
            // Brightness is written into all three colour channels, producing a grey.
            scriptMisc.ModulateGameObjectColor(star.gameObject, useColor);
        }
        
    }

    [Obfuscar.Obfuscate]
    private void DestroyStars()
    {
        for (int i = 0; i < m_stars.Count; i++)
        {
            Transform star = m_stars[i];
            Destroy(star.gameObject);
        }
        m_stars.Clear();
    }

    [Obfuscar.Obfuscate]
    private void RecreateStars(bool initCount)
    {
        DestroyStars();

        float width = 0;
        float height = 0;
        GetStarRectangle(out width, out height);
        width = width * 0.5f + m_margin;
        height = height * 0.5f + m_margin;

        // The prefab is chosen before counting, so a material change also swaps the star model.
        Transform prefab = GetStarPrefab();

        if (initCount)
        {
            // With false the current m_starsCount is reused; Start has already scaled it.
            m_starsCount = CalculateStarsCount(m_starsCountInit);
        }

        for (int i = 0; i < m_starsCount; i++)
        {
            Transform instance = (Transform) Instantiate(prefab, Vector3.zero, Quaternion.Euler(270f, 0f, 0f));
            m_stars.Add(instance);
            instance.gameObject.tag = gameObject.tag;
            instance.gameObject.layer = gameObject.layer;
            // Stars are camera children, like the plates, which is why Update must pull them back
            // by the camera's movement.
            instance.parent = m_camera;
        }

        RepositionStars();
    }

    [Obfuscar.Obfuscate]
    private void GetStarRectangle(out float width, out float height)
    {
        // Corner points at the far clip plane give the world-space size of the view at the
        // camera's farthest depth.
        Camera camera = m_camera.camera;
        Vector3 bottomLeft = camera.ScreenToWorldPoint(new Vector3(0, 0, camera.farClipPlane));
        Vector3 topRight = camera.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, camera.farClipPlane));
        width = topRight.x - bottomLeft.x;
        height = topRight.y - bottomLeft.y;
    }
    	
	void Update()
    {
        if (m_zombie)
        {
            return;
        }

        if (m_dying)
        {
            return;
        }

        if (m_reposition)
        {
            m_reposition = false;

            RepositionBackground();
            RepositionStars();
        }

        // menu background - fly forward automatically
        if (m_forceMenuBackground)
        {
            Vector3 camPos = m_camera.position;
            // Moves the camera 100 units per second along x; the scroll below then treats this
            // like any other camera movement.
            m_camera.position = new Vector3(camPos.x + Time.deltaTime * 100, camPos.y, camPos.z);
        }

        // camera moving
        Vector3 change = m_camera.position - m_cameraOldPosition;
        // Stored before any rebuild below, so a rebuild frame does not apply a second offset.
        m_cameraOldPosition = m_camera.position;

        // recreate appearance based on setting changes
        {
            int id = GetMaterialID();
            // Rebuilding calls SetMaterial, which stores the new ID, so this runs once per change.
            if (id != m_materialID)
            {
                RecreateBackground();
                RecreateStars(false);
            }
        }

        // background scroll
        {
            int pI = 0;
            for (int y = -3; y < 4; y++)
            {
                for (int x = -3; x < 4; x++)
                {
                    Transform plate = m_plates[pI++];
                    // The camera's move has already carried this child plate; subtracting change
                    // puts it back at its world spot.
                    plate.position -= change;

                    Vector3 p = plate.localPosition;

                    // Plates are children of the camera, so localPosition is the offset from it; a
                    // plate past 7000 units jumps 14000 (seven plate widths) to the other side,
                    // keeping the grid wrapped around the view.
                    if (p.x < -7000)
                    {
                        // Example: local x -7100 becomes 6900.
                        p.x += 14000;
                    }
                    if (p.y < -7000)
                    {
                        p.y += 14000;
                    }
                    if (p.x > 7000)
                    {
                        p.x -= 14000;
                    }
                    if (p.y > 7000)
                    {
                        p.y -= 14000;
                    }
                    plate.localPosition = p;
                }
            }
        }

        // stars moving
        {
            float width = 0;
            float height = 0;
            GetStarRectangle(out width, out height);
            width *= 0.5f;
            height *= 0.5f;

            // Bounds match the rectangle RepositionStars fills, so a freshly placed star is never
            // wrapped at once.
            float minX = -width - m_margin;
            float maxX = width + m_margin;
            float minY = -height - m_margin;
            float maxY = height + m_margin;

            // A star past one edge jumps by the full rectangle width; with a half width of 500 the
            // bounds are ±700, and a star at -710 moves to 690.
            Vector3 deltaX = new Vector3(width * 2 + m_margin * 2, 0, 0);
            Vector3 deltaY = new Vector3(0, height * 2 + m_margin * 2, 0);

            Vector3 cameraPosition = m_camera.position;

            m_starMoveTestSkipper--;
            // The counter goes 2, 1, 0, then -1, when the test runs and resets it, so wrapping is
            // checked every third frame while movement is applied every frame.
            if (m_starMoveTestSkipper < 0)
            {
                m_starMoveTestSkipper = 2;
                // Iterates m_starsCount, so it must equal m_stars.Count; RecreateStars keeps them
                // the same.
                for (int i = 0; i < m_starsCount; i++)
                {

                    Transform star = m_stars[i];
                    star.position -= change;

                    // out of the rectangle?
                    Vector3 b = star.position - cameraPosition;
                    // Offset is measured from the camera's current position, after this frame's
                    // movement.
                    float dX = b.x;
                    if (dX < minX)
                    {
                        star.position += deltaX;
                    }
                    else if (dX > maxX)
                    {
                        star.position -= deltaX;
                    }
                    float dY = b.y;
                    if (dY < minY)
                    {
                        star.position += deltaY;
                    }
                    else if (dY > maxY)
                    {
                        star.position -= deltaY;
                    }
                }
            }
            else
            {
                for (int i = 0; i < m_starsCount; i++)
                {

                    Transform star = m_stars[i];
                    star.position -= change;
                }
            }
        }
	}

    [Obfuscar.Obfuscate]
    private Transform GetStarPrefab()
    {
        // IDs 0 to 3 pick a matching prefab; any other ID, including the menu value 1000, uses the
        // menu prefab.
        int id = GetMaterialID();

        if (id == 0)
        {
            return m_prefabStar1;
        }
        else if (id == 1)
        {
            return m_prefabStar2;
        }
        else if (id == 2)
        {
            return m_prefabStar3;
        }
        else if (id == 3)
        {
            return m_prefabStar4;
        }

        return m_prefabStarMenu;
    }

    [Obfuscar.Obfuscate]
    private int GetMaterialID()
    {
        int id = 1000; // for menu
        if (!m_forceMenuBackground)
        {
            // Outside the menu, the background follows the ID held by scriptEditorController.
            id = scriptEditorController.sm_backgroundID;
        }
        return id;
    }

    [Obfuscar.Obfuscate]
    public void SetMaterial(int materialID)
    {
        // IDs other than 0 to 3 fall back to the menu material.
        Material material = m_materialMenu;
        if (materialID == 0)
        {
            material = m_material1;
        }
        else if (materialID == 1)
        {
            material = m_material2;
        }
        else if (materialID == 2)
        {
            material = m_material3;
        }
        else if (materialID == 3)
        {
            material = m_material4;
        }
        // The ID is stored even when no material matched it, so Update does not rebuild again for
        // the same ID.
        m_materialID = materialID;

        // cloud parents
        for (int i = 0; i < m_plates.Count; i++)
        {
            Transform plate = m_plates[i];
            plate.renderer.material = material;
        }

    }
}

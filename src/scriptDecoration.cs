/*
 * Holds a decoration's type, scale, depth and flip, and applies them to its transform, material
 * and mesh. Each instance is listed in sm_instances from Start until disabled, and it drops its
 * collider outside the editor scene. It reapplies its stored flips to the mesh UVs at Start and
 * keeps its z and render queue in step with m_depth every frame.
 */
using System.Collections.Generic;
using UnityEngine;

public sealed class scriptDecoration : MonoBehaviour
{
    // Static data
    public static List<Transform> sm_instances = new List<Transform>();

    // Public fields
    public int m_type;
    public float m_scale = 1.0f;
    public float m_depth;
    public float m_flipX = 1;
    public float m_flipY = 1;

    private bool m_quit;

    [Obfuscar.Obfuscate]
    public string GetTypeString()
    {
        string ret = "Decoration";

        // Names are 1-based and zero-padded: type 0 gives "Decoration 01", type 11 gives
        // "Decoration 12".
        int adjusted = m_type + 1;
        if (adjusted < 10)
        {
            ret += " 0" + adjusted;
        }
        else
        {
            ret += " " + adjusted;
        }

        return ret;
    }

    void Start()
    {
        bool isEditor = Application.loadedLevelName == "sceneEditor";
        if (!isEditor)
        {
            // Remove collider
            Destroy(transform.GetComponent<Collider>());
        }

        sm_instances.Add(transform);

        FlipUVs(m_flipX, m_flipY);
        UpdateDepth();
    }

    [Obfuscar.Obfuscate]
    public static int ValidateType(int type)
    {
        // Clamps into 0..11, whereas ChangeType wraps.
        if (type < 0)
        {
            return 0;
        }
        else if (type > 11)
        {
            return 11;
        }
        else
        {
            return type;
        }
    }

    [Obfuscar.Obfuscate]
    public int ChangeType(int direction)
    {
        // Wraps instead of clamping: 11 plus 1 gives 0 and 0 minus 1 gives 11; a step of 3 from 10
        // also lands on 0.
        m_type += direction;

        if (m_type < 0)
        {
            m_type = 11;
        }

        if (m_type > 11)
        {
            m_type = 0;
        }

        return m_type;
    }

    private void OnApplicationQuit()
    {
        m_quit = true;
    }

    private void OnDisable()
    {
        sm_instances.Remove(transform);
    }

    [Obfuscar.Obfuscate]
    public void Rotate(float rotation)
    {
        transform.Rotate(0.0f, 0.0f, rotation);
    }

    [Obfuscar.Obfuscate]
    public void SetRotation(float rotation)
    {
        transform.rotation = Quaternion.Euler(0.0f, 0.0f, rotation);
    }

    [Obfuscar.Obfuscate]
    public void SetRotation(Quaternion rotation)
    {
        transform.rotation = rotation;
    }

    [Obfuscar.Obfuscate]
    public void SetScale(float scale)
    {
        // The stored scale is clamped to 30..120 and drawn at five times that: 50 gives 250, and
        // 150 is clamped to 120, giving 600.
        if (scale < 30.0f)
        {
            scale = 30.0f;
        }
        else if (scale > 120.0f)
        {
            scale = 120.0f;
        }

        m_scale = scale;
        scale *= 5.0f;
        transform.localScale = new Vector3(scale, scale, scale);
    }

    [Obfuscar.Obfuscate]
    public void Scale(float scale)
    {
        // Relative scaling also passes through the clamp: m_scale 100 times 1.5 becomes 120.
        SetScale(m_scale * scale);
    }

    [Obfuscar.Obfuscate]
    public void UpdateDepth()
    {
        float z = 50;
        int queue = 50;
        // Depth above 5 puts the decoration in front at z -50 with render queue 4000; anything
        // else sits behind at z 50 with queue 50. Values are written only when they differ.
        if (m_depth > 5)
        {
            z = -50;
            queue = 4000;
        }

        if (transform.position.z != z)
        {
            transform.position = new Vector3(transform.position.x, transform.position.y, z);
        }

        if (renderer.material.renderQueue != queue) 
        {
            renderer.material.renderQueue = queue;
        }
    }

    // Update is called once per frame
    void Update()
    {
        UpdateDepth();
    }

    [Obfuscar.Obfuscate]
    public void Flip(float xMul, float yMul)
    {
        // The stored flips accumulate sign, so flipping x twice restores both m_flipX and the UVs;
        // Start replays them on the mesh.
        m_flipX *= xMul;
        m_flipY *= yMul;

        FlipUVs(xMul, yMul);
    }

    [Obfuscar.Obfuscate]
    private void FlipUVs(float xMul, float yMul)
    {
        // Flip the UVs
        MeshFilter filter = gameObject.GetComponent<MeshFilter>();
        Mesh mesh = filter.mesh;
        Vector2[] uvs = mesh.uv;

        // Rewrite the UVs
        for (int i = 0; i < uvs.Length; ++i)
        {
            float x = uvs[i].x;
            // Each coordinate maps 0 to 1 and any other value to 0, so only UVs lying at 0 or 1
            // are mirrored exactly.
            if (xMul < 0.0f)
            {
                if (x == 0.0f)
                {
                    x = 1.0f;
                }
                else
                {
                    x = 0.0f;
                }
            }

            float y = uvs[i].y;
            if (yMul < 0.0f)
            {
                if (y == 0.0f)
                {
                    y = 1.0f;
                }
                else
                {
                    y = 0.0f;
                }
            }

            uvs[i] = new Vector2(x, y);
        }

        mesh.uv = uvs;
    }
}

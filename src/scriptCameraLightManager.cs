/*
 * Hides chosen objects and lights from this camera only: before culling it hides every transform
 * in m_hiddenTransforms, before rendering it switches off the lights in m_ignoreLights, and after
 * rendering it restores both, so other cameras still see them. The local rocket ship is forced
 * visible throughout.
 */
using UnityEngine;
using System.Collections.Generic;

[RequireComponent(typeof(Camera))]
public class scriptCameraLightManager : MonoBehaviour
{
    public Transform[] m_ignoreLights;
    public List<Transform> m_hiddenTransforms = new List<Transform>();
    public Transform m_myRocketShip;

    void OnPreRender()
    {
        if (m_ignoreLights == null)
        {
            return;
        }

        foreach (Transform t in m_ignoreLights)
        {
            var light = t.GetComponent<Light>();
            light.enabled = false;
        }
    }

    void OnPostRender()
    {
        if (m_ignoreLights != null)
        {
            foreach (Transform t in m_ignoreLights)
            {
                var light = t.GetComponent<Light>();
                light.enabled = true;
            }
        }

        foreach (Transform t in m_hiddenTransforms)
        {
            scriptMisc.SetVisibilityRecursive(t, true);
        }

        if (m_myRocketShip != null)
        {
            scriptMisc.SetVisibilityRecursive(m_myRocketShip, true);
        }
    }

    void OnPreCull()
    {
        foreach (Transform t in m_hiddenTransforms)
        {
            
            if (t != null)
            {
                scriptMisc.SetVisibilityRecursive(t, false);
            }
        }

        // Drops destroyed entries; after each removal i is set to -1, so the scan restarts at
        // index 0, and removing index 2 of 5 rescans from the start.
        for (int i = 0; i < m_hiddenTransforms.Count; ++i)
        {
            var t = m_hiddenTransforms[i];
            if (t == null || t.gameObject == null)
            {
                m_hiddenTransforms.RemoveAt(i);
                i = -1;
            }
        }

        if (m_myRocketShip != null)
        {
            scriptMisc.SetVisibilityRecursive(m_myRocketShip, true);
        }
    }

    [Obfuscar.Obfuscate]
    public void AddToHiddenList(Transform t)
    {
        // Duplicates are ignored, so one RemoveFromHiddenList call unhides a transform.
        if (!m_hiddenTransforms.Contains(t))
        {
            m_hiddenTransforms.Add(t);
        }
    }

    [Obfuscar.Obfuscate]
    public void RemoveFromHiddenList(Transform t)
    {
        m_hiddenTransforms.Remove(t);
    }
}

/*
 * Static helpers shared across the game: hiding objects by moving them far away, toggling NGUI
 * widgets and reading or writing their labels, checkboxes and sprite alpha, packing colours into
 * 24-bit integers, range mapping and number formatting, material tinting, and distance and angle
 * tests on the XY plane. The explosion test yields a hit flag and a damage value that runs from
 * the full radius at the centre down to zero at the edge of reach. The force overload reads the
 * offset vector that the damage overload stores in a shared static field, so the two must run back
 * to back. Line of sight is checked with sphere casts sampled along the segment between two
 * transforms.
 */
using UnityEngine;
using System;
using System.Globalization;
using Obfuscar;

public sealed class scriptMisc : MonoBehaviour
{
    static int sm_debugLogID = 0;

    // F2S_TABLE[4] = "0.####"
    static string[] F2S_TABLE = new string[] { "0.#", "0.#", "0.##", "0.###", "0.####", "0.#####" };
    /// <summary>
    /// Offset from the blast to the target on the XY plane, written by the damage overload of
    /// IsHitByExplosion and read right after by the force overload.
    /// </summary>
    static Vector3 sm_explosionVector = Vector3.zero;

    // SetVisibility():
    [Obfuscate]
    public static void SetVisibility(Transform t)
    {
        // Inactive objects are pushed 10000 up in local y and active ones are brought back down.
        // The 1000 threshold stops a repeated call from shifting twice: y 5 becomes 10005 and then
        // stays there.
        if (!t.gameObject.active)
        {
            if (t.localPosition.y < 1000)
                t.localPosition += new Vector3(0, 10000, 0);
        }
        else
        {
            if (t.localPosition.y > 1000)
                t.localPosition -= new Vector3(0, 10000, 0);
        }
    }

    // SetEnabled():
    [Obfuscate]
    public static void SetEnabled(string name, bool flag)
    {
        // GameObject.Find only returns active objects, so enabling an object that is inactive by
        // name finds nothing and does nothing.
        GameObject obj = GameObject.Find(name);

        if (obj != null)
        {
            // Children are switched before the object itself.
            NGUITools.SetActiveChildren(obj, flag);
            NGUITools.SetActive(obj, flag);
        }
    }

    // SetEnabled():
    [Obfuscate]
    public static void SetEnabled(GameObject obj, bool flag)
    {
        if (obj != null)
        {
            NGUITools.SetActiveChildren(obj, flag);
            NGUITools.SetActive(obj, flag);
        }
    }

    // DebugLog():
    [Obfuscate]
    public static void DebugLog(string data, bool addTimeStamp = true)
    {
    }

    // SetLabelText():
    [Obfuscate]
    public static void SetLabelText(Transform labelT, string text)
    {
        // Only a null transform is tolerated; the UILabel component is assumed to be present.
        if (labelT == null)
            return;

        UILabel label = labelT.GetComponent<UILabel>();
        label.text = text;
    }

    // ReadCheckBox():
    [Obfuscate]
    public static bool ReadCheckBox(Transform checkBoxT)
    {
        if (checkBoxT == null)
            return false;

        // A null transform reads as unchecked.
        UICheckbox checkBox = checkBoxT.GetComponent<UICheckbox>();
        return checkBox.isChecked;
    }

    // WriteCheckBox():
    [Obfuscate]
    public static void WriteCheckBox(Transform checkBoxT, bool state)
    {
        if (checkBoxT == null)
            return;

        UICheckbox checkBox = checkBoxT.GetComponent<UICheckbox>();
        // Assigns only when the state differs, so an unchanged checkbox is left alone.
        if (checkBox.isChecked != state)
            checkBox.isChecked = state;
    }

    // SetUISpriteAlpha():
    [Obfuscate]
    public static float SetUISpriteAlpha(Transform spriteT, float min, float max, float v)
    {
        UISprite sprite = spriteT.GetComponent<UISprite>();

        // With min 2, max 10 and v 6 the alpha is 0.5.
        v = (v - min) / (max - min);

        // A ratio at or below about zero hides the sprite instead of drawing it at zero alpha;
        // above that, alpha is capped at 1 and the sprite is shown.
        if (v < 1e-05f)
        {
            if (sprite.gameObject.active)
                sprite.gameObject.active = false;
        }
        else
        {
            if (v > 1)
                v = 1;
            sprite.alpha = v;

            if (!sprite.gameObject.active)
                sprite.gameObject.active = true;
        }

        // The returned ratio is clamped to 0..1 even when the sprite was hidden: min 2, max 10 and
        // v 1 give -0.125, hide the sprite and return 0.
        if (v < 0)
            v = 0;
        if (v > 1)
            v = 1;

        return v;
    }

    // BoolToInt():
    [Obfuscate]
    public static int BoolToInt(bool b)
    {
        return b ? 1 : 0;
    }

    // IntToBool():
    [Obfuscate]
    public static bool IntToBool(int i)
    {
        return i != 0;
    }

    // ColorToInt():
    [Obfuscate]
    public static int ColorToInt(Color c)
    {
        // Channels are truncated to 0..255 and alpha is dropped: Color(1, 0.5, 0) becomes r 255, g
        // 127, b 0, packed as 0xFF7F00.
        int r = (int)(c.r * 255);
        int g = (int)(c.g * 255);
        int b = (int)(c.b * 255);

        return (r << 16) | (g << 8) | (b);
    }

    // IntToColor():
    [Obfuscate]
    public static Color IntToColor(int c)
    {
        // Unpacks the 0xRRGGBB layout of ColorToInt with alpha fixed at 1. A round trip is not
        // exact: 0.5 comes back as 127/255, about 0.498.
        int r = (c >> 16) & 0xFF;
        int g = (c >> 8) & 0xFF;
        int b = (c) & 0xFF;

        return new Color((float)r / 255, (float)g / 255, (float)b / 255, 1);
    }

    // ClampMul():
    [Obfuscate]
    public static float ClampMul(float v, float min, float max, float minM, float maxM, bool inv = false)
    {
        // Clamps v to min..max, maps it to 0..1, optionally flips it, then scales to minM..maxM.
        // With v 12, min 10, max 20, minM 0 and maxM 100 the ratio is 0.2, giving 20, or 80 with
        // inv set.
        if (v < min)
            v = min;
        else if (v > max)
            v = max;

        v -= min;
        v /= (max - min);

        if (inv)
            v = 1.0f - v;

        v *= (maxM - minM);
        v += minM;

        return v;
    }

    // ColorCodeString():
    [Obfuscate]
    public static string ColorCodeString(string text, int c)
    {
        // Wraps text in NGUI colour markup with six uppercase hex digits: 0xFF7F00 gives
        // "[FF7F00]text[-]".
        string result = "[" + c.ToString("X6") + "]";        
        result += text;
        result += "[-]";

        return result;
    }

    // FloatToString():
    [Obfuscate]
    public static string FloatToString(float val, int decimals = 3)
    {
        // Invariant culture always uses a dot as the separator, and the optional digits drop
        // trailing zeros: 2.50 with 3 decimals gives "2.5", and 1.23456 gives "1.235". Decimals
        // outside 0..5 throw IndexOutOfRangeException.
        string strVal = val.ToString(F2S_TABLE[decimals], CultureInfo.InvariantCulture);
        return strVal;
    }

    // SetGameObjectColor():
    [Obfuscate]
    public static void SetGameObjectColor(GameObject gO, Color color)
    {
        // Every material on the renderer gets the same colour, including its alpha.
        Material[] materials = gO.renderer.materials;
        for (int i = 0, imax = materials.Length; i < imax; i++)
        {
            Material theMaterial = materials[i];
            theMaterial.color = color;
        }
    }

    // SetGameObjectColorIgnoreAlpha():
    [Obfuscate]
    public static void SetGameObjectColorIgnoreAlpha(GameObject gO, Color color)
    {
        // Keeps the alpha of the first material only and applies it to all materials.
        color.a = gO.renderer.material.color.a;
        SetGameObjectColor(gO, color);
    }

    // ModulateGameObjectColor():
    [Obfuscate]
    public static void ModulateGameObjectColor(GameObject gO, Color color)
    {
        // Multiplies component-wise, alpha included, by the first material's colour and writes the
        // product to every material.
        color *= gO.renderer.material.color;
        SetGameObjectColor(gO, color);
    }

    // IsInRadius(), pX and pY are the explosion's X and Y coordinates:
    [Obfuscate]
    public static bool IsInRadius(float pX, float pY, float radius, Vector3 pos)
    {
        // Compares squared distances to avoid a square root; z is ignored and a point exactly on
        // the edge counts as inside. For pos (3, 4) with the blast at the origin and radius 5, 25
        // <= 25 gives true.
        float aX = pos.x - pX;
        float aY = pos.y - pY;        
        float aSQR = (aX * aX) + (aY * aY);

        // Collision detected:
        if (aSQR <= (radius * radius))
            return true;

        // No collision detected:
        return false;
    }

    // IsLineOfSightClear():
	[Obfuscate]
    public static bool IsLineOfSightClear(Transform tA, Transform tB)
    {       
        // Sphere radius used for each sample cast.
        float bulletSize = 80;

        // Direction
        Vector3 direction = new Vector3(0, 0, 1);

        Vector3 distance = tB.position - tA.position;
        // Samples stop one sphere radius short of B and start 100 units from A. For a distance of
        // 450 the limit is 370, so casts run at 100, 200 and 300; for distances up to 180 no cast
        // runs and the result is true.
        float distanceLength = distance.magnitude - bulletSize;
        distance.Normalize();
        for (float diff = 100; diff < distanceLength; diff += 100)
        {
            // Each sample starts 500 units back in z and sweeps 1000 forward, so it crosses the XY
            // plane whatever depth the obstacles sit at.
            Vector3 point = tA.position + new Vector3(0, 0, -500) + (distance * diff);

            RaycastHit[] data = Physics.SphereCastAll(point, bulletSize, direction, 1000);

            foreach (RaycastHit d in data)
            {
                var hitObj = d.transform.gameObject;

                if (hitObj == tA.gameObject || hitObj == tB.gameObject)
                    continue;
                                
                // Objects tagged "Land" are assumed to carry scriptLand; water lets the line
                // through.
                if (hitObj.tag == "Land")
                {
                    scriptLand land = hitObj.GetComponent<scriptLand>();
                    if(land.m_type == scriptLand.TYPE_WATER)
                        continue;
                }
                
                // The first hit that is not an endpoint and not water blocks the line.
                return false;
            }
        }

        return true;        
    }

    // IsInVisionRange():
	[Obfuscate]
    public static bool IsInVisionRange(Transform tA, Transform tB, float visionSqr, out Vector3 distance3D)
    {
        // The z offset is cleared, so only XY distance counts even in the returned vector.
        // visionSqr is a squared range: a range of 10 is passed as 100.
        distance3D = tB.position - tA.position;
        distance3D.z = 0;
        
        // No collision detected:
        if (distance3D.sqrMagnitude > visionSqr)
            return false;

        // Collision detected:
        return true;
    }

    // IsSameNetworkObject():
	[Obfuscate]
    public static bool IsSameNetworkObject(Transform t1, Transform t2)
    {
        // A null transform never counts as the same object.
        if (t1 == null || t2 == null)
            return false;

        scriptNetworkID nId1 = t1.GetComponent<scriptNetworkID>();
        scriptNetworkID nId2 = t2.GetComponent<scriptNetworkID>();

        // If both null:
        if (nId1 == null && nId2 == null) return true;

        // If the first or the second is null, but not both, it's a different game object:
        if (nId1 == null) return false;
        if (nId2 == null) return false;

        // If any of these is different, the game object is not the same:
        if (nId1.m_localIndex != nId2.m_localIndex || nId1.m_networkPlayerToString != nId2.m_networkPlayerToString)
            return false;

        // The game object is the same:
        return true;
    }    

	// FindChildRecursive():
	[Obfuscate]
	public static GameObject FindChildRecursive (GameObject root, string name, bool includeInactive = true)
	{
		// The result includes root itself, so root is returned when its own name matches;
		// otherwise the first match in traversal order wins.
		Transform[] children = root.GetComponentsInChildren<Transform>(includeInactive);

		foreach (Transform child in children)
		{
			if (child.gameObject.name == name)
			{
				return child.gameObject;
			}
		}
		
		return null;
	}

    // SetVisibilityRecursive():
	[Obfuscate]
    public static void SetVisibilityRecursive(Transform t, bool visible)
    {
        // Includes inactive children. Each renderer's local z is overwritten with 0 or -1000000,
        // so any earlier local z is lost when shown again.
        MeshRenderer[] mrs = t.GetComponentsInChildren<MeshRenderer>(true);
        foreach (MeshRenderer mr in mrs)
        {
            Vector3 newPos = mr.transform.localPosition;

            if (visible)
                newPos.z = 0;
            else
                newPos.z = -1000000;

            mr.transform.localPosition = newPos;
        }
    }

    // GetCollisionNormal():
	[Obfuscate]
    public static Vector3 GetCollisionNormal(Collision collision)
    {
        // With no contacts the zero vector is returned; otherwise only the first contact's normal
        // is used.
        if (collision == null || collision.contacts == null || collision.contacts.Length < 1)
            return new Vector3(0, 0, 0);

        return collision.contacts[0].normal;
    }

    // ApplyExplosionImpulse():
	[Obfuscate]
    public static void ApplyExplosionImpulse(Transform objT, float impulseMultiplier, Vector3 explosionPos, float radius)
    {
        // Objects without a rigidbody or with a kinematic one get no push.
        if (objT.rigidbody == null || objT.rigidbody.isKinematic)
            return;

        Vector3 fVector;
        // The impulse is the normalised offset times damage times impulseMultiplier times 0.002,
        // applied at the blast point so an off-centre push can also spin the body. Radius 100 and
        // a collider-less target 40 away give damage 60; with multiplier 1 the impulse is 0.12.
        if (scriptMisc.IsHitByExplosion(explosionPos.x, explosionPos.y, radius, objT.gameObject, out fVector))
            objT.rigidbody.AddForceAtPosition(fVector * impulseMultiplier * 0.002f, explosionPos, ForceMode.Impulse);
    }

    // GetShortestAngle():
	[Obfuscate]
    public static float GetShortestAngle(Vector2 vec1, Vector2 vec2)
    {
        // Vector2.Angle is unsigned in 0..180, and the second step folds the reflected value back,
        // so the result equals that unsigned angle. For (1, 0) and (0, 1): 90, then 270 because
        // the cross z is 1, then 90.
        float angle = Vector2.Angle(vec1, vec2);
        if (Vector3.Cross(vec1, vec2).z > 0)
            angle = 360 - angle;

        if (angle > 180)
            angle = 360 - angle;

        return angle;
    }

    // GetAngle():
	[Obfuscate]
    public static float GetAngle(Vector2 vec1, Vector2 vec2)
    {
        // Measures clockwise from vec1 to vec2 in 0..360: (1, 0) to (0, 1) gives 270, and (1, 0)
        // to (0, -1) gives 90.
        float angle = Vector2.Angle(vec1, vec2);
        if (Vector3.Cross(vec1, vec2).z > 0)
            angle = 360 - angle;

        return angle;
    }    

    // Get angle between to points:
    // CalculateAngleOnXY():
	[Obfuscate]
    public static float CalculateAngleOnXY(Vector3 source, Vector3 target)
    {
        // Degrees in -180..180, with 0 along +x; a target straight above the source gives 90.
        float xDiff = target.x - source.x;
        float yDiff = target.y - source.y;
        return Mathf.Atan2(yDiff, xDiff) * 180 / Mathf.PI;
    }

    // IsHitByExplosion(), sphere collision:
    // Return true if collides.
    // Damage is from 0 (touch) to full center (input radius):
	[Obfuscate]
    public static bool IsHitByExplosion(float pX, float pY, float radius, GameObject target, out float damage)
    {
        // Get explosion position: pX, pY
        // Get target position:
        Vector3 tp = target.transform.position;

        // Works in XY only; the offset is stored for the force overload before any branch, so it
        // is set on both hit and miss.
        float ax = tp.x - pX;
        float ay = tp.y - pY;
        Vector3 ad = new Vector3(ax, ay, 0);

        // Export data:
        sm_explosionVector = ad;

        // Normalize:
        Vector3 n = ad.normalized;
        float distance = ad.magnitude;

        bool didIntersect = false;
        float hitDistance = 0;

        // If the projectile is right on the center, it will crash, so do a simple distance check:
        if (distance < 0.0001f)
        {
            // A target at the blast centre takes full damage, equal to radius.
            hitDistance = 0;
            didIntersect = true;
        }
        else
        {
            // Create a ray and shoot':
            Ray ray = new Ray(new Vector3(pX, pY, 0), n);
            RaycastHit raycastData;

            // Extract the sphere collider:
            SphereCollider sphereCollider = target.GetComponent<SphereCollider>();
            float offsetRadius = 0;

            if (sphereCollider != null)
            {
                // The collider radius is scaled by the x lossy scale only, so a non-uniform scale
                // is approximated by x.
                offsetRadius = sphereCollider.radius * target.transform.lossyScale.x;

                // Blast centre inside the target's sphere counts as a direct hit.
                if (distance < offsetRadius)
                {
                    hitDistance = 0;
                    didIntersect = true;
                }
                else if (sphereCollider != null && distance < (radius + offsetRadius))
                {
                    // Distance to the sphere's surface: radius 100, collider reach 20 and distance
                    // 70 give a hitDistance of 50.
                    hitDistance = distance - offsetRadius;
                    didIntersect = true;
                }
                else if (sphereCollider != null && sphereCollider.Raycast(ray, out raycastData, radius))
                {
                    // Reached only when the target's centre is farther than radius plus its
                    // collider reach.
                    hitDistance = raycastData.distance;
                    didIntersect = true;
                }
            }

            // Targets without a SphereCollider, or ones missed above, fall back to a plain centre
            // distance within radius.
            if (!didIntersect && distance <= radius)
            {
                hitDistance = distance;
                didIntersect = true;
            }
        }

        if (didIntersect)
        {
            // Damage falls linearly from radius at the centre to 0 at the edge of reach; in the
            // example above it is 100 minus 50, or 50.
            damage = radius - hitDistance;
            return true;
        }

        damage = 0;
        return false;
    }

    // IsHitByExplosion(), explosion force:
    // The vector points from the blast to the target in XY, as long as the damage the hit does.
	[Obfuscate]
    public static bool IsHitByExplosion(float pX, float pY, float radius, GameObject target, out Vector3 fVector)
    {
        float damage;
        bool hit = IsHitByExplosion(pX, pY, radius, target, out damage);
        // A target exactly at the blast centre has a zero offset, so the force is zero even though
        // the damage is full.
        fVector = sm_explosionVector.normalized * damage;
        return hit;
    }

    // ScaleParticleSystem():
    [Obfuscate]
    public static void ScaleParticleSystem(GameObject gO, float scale)
    {
        // Scales every particle system found under gO, then every light's range and local offset
        // by the same factor.
        ParticleSystem[] ps = gO.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particleSystem in ps)
        {
            ScaleParticleSystemValues(particleSystem, gO, scale);
        }

        Light[] lights = gO.GetComponentsInChildren<Light>();
        foreach (Light light in lights)
        {
            light.range *= scale;
            light.transform.localPosition *= scale;
        }
    }

    // ScaleParticleSystemValues():
    [Obfuscate]
    private static void ScaleParticleSystemValues(ParticleSystem ps, GameObject parent, float scale)
    {
        ps.startSize *= scale;
        ps.gravityModifier *= scale;
        // Start speeds at or below 0.01 are left unscaled, so still emitters stay still.
        if (ps.startSpeed > 0.01f) ps.startSpeed *= scale;        

        // The root keeps its position; only child offsets are scaled, which keeps the effect
        // centred on gO.
        if (ps.gameObject != parent)
        {
            ps.transform.localPosition *= scale;
        } 
    }
}

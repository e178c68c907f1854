/*
 * Links UIButtonKeys controls for directional navigation by their positions. AssignButtons gathers
 * the scene's UIButtonKeys once, or again when forced. For each usable key, it asks GetClosest for
 * the nearest usable key below, above, right and left. It first searches keys whose collider spans
 * overlap on the cross axis, per DoOverlap, and unless m_requireOverlap is set, falls back to any
 * key on that side. It can also force a starting selection when NGUI has no valid one.
 */
using UnityEngine;
using System.Collections.Generic;

public class scriptAssignGamepadButtons : MonoBehaviour {
    protected enum Direction {
        Left,
        Right,
        Down,
        Up
    }

    List<UIButtonKeys> m_skip = new List<UIButtonKeys>();
    List<UIButtonKeys> m_allKeys = new List<UIButtonKeys>();

    public bool m_requireOverlap = false;
    public bool m_forceSelectFirst = false;
    public bool m_assignEmpty = true;
    public bool m_useBoundingBoxAsStart = true;
    public bool m_useDistanceLimit = true;
    /// <summary>
    /// Compared with squared distances: the default 2000 squared is 4,000,000, so keys 2000 units
    /// or more apart are never linked.
    /// </summary>
    public float m_distanceLimitSquared = (2000.0f * 2000.0f);
    public bool m_assignSliderHorizontal = true;
    public bool m_assignSliderVertical = true;

    public UIButtonKeys[] m_skipThese;

    static scriptAssignGamepadButtons sm_instance = null;
    public static scriptAssignGamepadButtons Instance { get { return sm_instance; } }

    void Awake() {
        GameObject.DestroyObject( gameObject );
    }

    void Start()
    {
        AssignButtons();
    }

    void FindButtons() {
        m_allKeys.Clear();
        m_skip.Clear();
        m_skip.AddRange( m_skipThese );
        UIButtonKeys[] keys = GameObject.FindSceneObjectsOfType( typeof(UIButtonKeys) ) as UIButtonKeys[];
        m_allKeys.AddRange( keys );
    }

    /// <summary>
    /// The found keys are cached; forceReInit rescans the scene, e.g. after controls are created or
    /// removed.
    /// </summary>
    public void AssignButtons(bool forceReInit=false) {        
        // The safe zone is applied before any key position is read.
        SafeZoneManagerScript.ApplySafeZone(1.0f);
        if ( m_allKeys.Count == 0 || forceReInit ) {
            FindButtons();
        }

        if ( m_allKeys.Count == 0 ) return;

        UIButtonKeys firstKey = null;
        UIButtonKeys firstSelectKey = null;
        foreach ( UIButtonKeys key in m_allKeys ) {
            if ( m_skip.Contains( key ) ) continue;

            // Inactive keys and keys whose collider is disabled get no links, and GetClosest never
            // picks them as targets either.
            if ( key.gameObject.active == false || ( key.gameObject.collider != null && key.gameObject.collider.enabled == false ) ) continue;
            
            if ( firstKey == null ) {
                firstKey = key;
            }
            if ( firstSelectKey == null && key.startsSelected ) {
                firstSelectKey = key;
            }

            UIButtonKeys closest = null;
            // On a slider, up/down or left/right links are set only when m_assignSliderVertical or
            // m_assignSliderHorizontal allows it.
            bool isNotSlider = ( key.GetComponent<UISlider>() == null );
            if ( isNotSlider || m_assignSliderVertical ) {
                closest = GetClosest( key, m_allKeys, Direction.Down, true );
                if ( closest == null && !m_requireOverlap ) {
                    closest = GetClosest( key, m_allKeys, Direction.Down, false );
                }
                // With m_assignEmpty, a direction with no neighbour is set to null, clearing an
                // earlier link; otherwise the existing link stays.
                if ( closest != null || m_assignEmpty ) {
                    key.selectOnDown = closest;
                }

                closest = GetClosest( key, m_allKeys, Direction.Up, true );
                if ( closest == null && !m_requireOverlap ) {
                    closest = GetClosest( key, m_allKeys, Direction.Up, false );
                }
                if ( closest != null || m_assignEmpty ) {
                    key.selectOnUp = closest;
                }
            }

            if ( isNotSlider || m_assignSliderHorizontal ) {
                closest = GetClosest( key, m_allKeys, Direction.Right, true );
                if ( closest == null && !m_requireOverlap ) {
                    closest = GetClosest( key, m_allKeys, Direction.Right, false );
                }
                if ( closest != null || m_assignEmpty ) {
                    key.selectOnRight = closest;
                }

                closest = GetClosest( key, m_allKeys, Direction.Left, true );
                if ( closest == null && !m_requireOverlap ) {
                    closest = GetClosest( key, m_allKeys, Direction.Left, false );
                }
                if ( closest != null || m_assignEmpty ) {
                    key.selectOnLeft = closest;
                }
            }
        }

        // A start is forced only if neither the current nor the previous selection is a usable
        // key; a key with startsSelected wins over the first usable key in list order.
        if ( m_forceSelectFirst && IsValidSelection( UICamera.selectedObject ) == false && IsValidSelection( UICamera.previousNonNullSelection ) == false ) {
            if ( firstSelectKey != null ) {
                UICamera.selectedObject = firstSelectKey.gameObject;
            }
            else if ( firstKey != null ) {
                UICamera.selectedObject = firstKey.gameObject;
            }
        }
    }

    bool IsValidSelection( GameObject obj ) {
        if ( obj == null ) return false;

        UIButtonKeys key = obj.GetComponent<UIButtonKeys>();
        if ( key == null ) return false;

        if ( key.gameObject.active == false ) return false;
        if ( key.gameObject.collider == null || key.gameObject.collider.enabled == false ) return false;

        return true;
    }

    UIButtonKeys GetClosest( UIButtonKeys key, List<UIButtonKeys> keys, Direction dir, bool requireOverlap ) {
        Vector3 keypos = key.transform.position;

        //add up bounding box
        Bounds mybounds = key.collider.bounds;
        // With m_useBoundingBoxAsStart, the search starts at the collider's edge: a key at y=100
        // with extents.y 20 gives bottomy 80, so for Down a key at y=90 is rejected and one at
        // y=60 is kept.
        float leftx = keypos.x;
        float rightx = keypos.x;
        float topy = keypos.y;
        float bottomy = keypos.y;
        if ( m_useBoundingBoxAsStart ) {
            leftx -= mybounds.extents.x;
            rightx += mybounds.extents.x;
            topy += mybounds.extents.y;
            bottomy -= mybounds.extents.y;
        }
        
        UIButtonKeys retkey = null;
        float retdistsq = float.MaxValue;
        foreach ( UIButtonKeys checkkey in keys ) {
            if ( checkkey == key ) continue;

            if ( checkkey.gameObject.active == false || ( checkkey.gameObject.collider != null && checkkey.gameObject.collider.enabled == false ) ) continue;

            Vector3 checkpos = checkkey.transform.position;

            //eliminate
            if ( dir == Direction.Down && checkpos.y > bottomy ) {
                continue;
            }
            if ( dir == Direction.Up && checkpos.y < topy ) {
                continue;
            }
            if ( dir == Direction.Left && checkpos.x > leftx ) {
                continue;
            }
            if ( dir == Direction.Right && checkpos.x < rightx ) {
                continue;
            }

            // Distance is measured between transform positions, not edges, and the limit is
            // checked only for a candidate that is closer than the best so far.
            if ( requireOverlap == false || DoOverlap( mybounds, checkkey.collider.bounds, dir ) ) {
                float sqrdist = ( keypos - checkpos ).sqrMagnitude;
                if ( sqrdist < retdistsq ) {
                    if ( m_useDistanceLimit == false || sqrdist < m_distanceLimitSquared ) {
                        retdistsq = sqrdist;
                        retkey = checkkey;
                    }
                }
            }
        }

        return retkey;
    }

    bool DoOverlap( Bounds myBounds, Bounds hisBounds, Direction dir ) {
        bool retoverlap = false;        
        Bounds mybounds = new Bounds( myBounds.center, myBounds.size );
        Bounds hisbounds = new Bounds( hisBounds.center, hisBounds.size );
        if ( dir == Direction.Down || dir == Direction.Up ) {
            // For Up and Down, both boxes are moved onto the x axis with their sizes kept, so
            // Intersects compares only horizontal spans: a box centred at x=0 of width 100 meets
            // one at x=60 of width 40, but not one at x=80.
            mybounds.center = new Vector3( mybounds.center.x, 0, 0 );
            hisbounds.center = new Vector3( hisbounds.center.x, 0, 0 );
            retoverlap = mybounds.Intersects( hisbounds );
        }
        else {
            // For Left and Right, only the vertical spans are compared in the same way.
            mybounds.center = new Vector3( 0, mybounds.center.y, 0 );
            hisbounds.center = new Vector3( 0, hisbounds.center.y, 0 );
            retoverlap = mybounds.Intersects( hisbounds );
        }

        return retoverlap;
    }
}

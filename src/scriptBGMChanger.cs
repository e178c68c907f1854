/*
 * Requests its configured track from scriptBGMManager once, when it starts.
 */
using UnityEngine;

public sealed class scriptBGMChanger : MonoBehaviour {

    public int m_bgm;

    void Start() {
        scriptBGMManager.Play( m_bgm );
    }
}

/*
 * Silences and pauses all audio on start, then quits once m_waitTimeS seconds of frame time have
 * elapsed.
 */
using UnityEngine;

public class scriptApplicationEndManager : MonoBehaviour {

    public float m_waitTimeS = 0.5f;

    void Start () {
        scriptBGMManager.PauseMusic();
        AudioListener.volume = 0;
        AudioListener.pause = true;
    }
    
    void Update () {
        m_waitTimeS -= Time.deltaTime;
        if ( m_waitTimeS <= 0 ) {
            Application.Quit();
        }
    }
}

/*
 * Turns background running on only if a specific named object exists. Once the network manager
 * reports its request, it shows the error label for a Chinese locale or version code, or else
 * loads the splash screen after a few frames.
 */
using UnityEngine;
using System.Globalization;

public sealed class scriptApplicationStartManager : MonoBehaviour
{
    public Transform m_labelError;
    public int m_framesUntilNextScreen = 3;

    void Start()
    {
        GameObject ouyaGameObject = GameObject.Find( "OuyaGameObject" );
        if ( ouyaGameObject != null ) {
            Application.runInBackground = true;
        }
        else {
            Application.runInBackground = false;
        }
    }
    
    void Update () {
        if ( scriptNetworkManager.sm_mmRequestGot == false ) return;

        if ( CultureInfo.CurrentCulture.ThreeLetterISOLanguageName == "zho" || CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "zh" || Application.systemLanguage == SystemLanguage.Chinese || scriptNetworkManager.sm_versionCC == "CN" ) {            
            NGUITools.SetActive( m_labelError.gameObject, true );
            return;
        }

        // With the default 3 the counter reads 2, 1, 0, then -1, so the level loads on the fourth
        // Update after the request.
        m_framesUntilNextScreen--;
        if ( m_framesUntilNextScreen >= 0 ) return;

        Application.LoadLevel( "sceneSplashScreen" );
    }
}

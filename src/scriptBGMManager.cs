using UnityEngine;
using System.Collections;

/// <summary>
/// One instance lives across scene loads. Music ids below 0 mean none. sm_play is the requested
/// track and sm_playing is the one the AudioSource runs.
/// </summary>
public sealed class scriptBGMManager : MonoBehaviour {

    static public int sm_play = -1;
    static public int sm_playing = -1;
    static public int sm_override = -1;
    static public int sm_backup = -1;

    static public float sm_bgmVolume = 0.5f;

    public AudioClip m_bgmMenu;

    public AudioClip m_bgmInGame1;
    public AudioClip m_bgmInGame2;
    public AudioClip m_bgmInGame3;
    public AudioClip m_bgmInGame4;

    public AudioClip m_jingleMatchStart;
    public AudioClip m_jingleMatchEnd;

    static public int sm_resumeBackupCounter = 0;

    static public bool sm_paused = false;

    public float m_jingleSilenceMatchStartS = 0.5f;
    public float m_jingleSilenceMatchEndS = 0.5f;

    static public scriptBGMManager sm_this = null;

    void Awake() {
        if ( sm_this != null ) {
            // A later copy from a reloaded scene removes itself, so only the first manager plays.
            DestroyImmediate(gameObject);
        }
        else {
            DontDestroyOnLoad( gameObject );
            sm_this = this;
        }
    }

    void OnLevelWasLoaded()
    {
    }

    static public void Play( int iD ) {
        sm_play = iD;
        // A direct Play cancels any queued override and any resume after a jingle.
        sm_backup = -1;
        sm_override = -1;
    }

    static public void Override( int iD ) {
        sm_override = iD;
    }

    static public int cc;
    IEnumerator RunParseCounter( string s ) {
        yield return StartCoroutine( ParseCounter(s) );
    }

    IEnumerator ParseCounter( string s ) {
        yield return 0;

        string[] blocks = s.Split(new char[]{'-'});
        cc = int.Parse( blocks[ 0 ] );
    }

    void Update () {

        // While paused nothing restarts. Regaining focus clears the flag, and because sm_playing
        // is then -1, the saved track starts again.
        if (sm_paused) {
            return;
        }

        bool oneshot = false;

        //prioritize override over play
        if ( sm_override >= 0 ) {
            // An override plays once, without looping. The requested track, or else the current
            // one, is kept to resume afterwards; while a one-shot plays, the track kept before it stays.
            if ( audio.loop || sm_play != sm_playing ) {
                sm_backup = sm_playing;
                if ( sm_play >= 0 ) {
                    sm_backup = sm_play;
                }
            }
            sm_play = sm_override;
            sm_override = -1;
            oneshot = true;
        }

        // At zero volume the track is stopped but remembered in sm_play, so raising the volume
        // starts it again; an override is dropped and the track it would interrupt stays requested.
        if ( sm_bgmVolume <= 0 ) {
            if ( oneshot ) {
                sm_play = sm_backup;
            }
            if ( sm_playing >= 0 ) { //save BGM to resume on unmute
                sm_play = sm_playing;
                sm_playing = -1;
                audio.Stop();
            }
            return;
        }

        //else check if switch is needed

        if ( sm_play == sm_playing ) {
            //set volume
            if ( audio.volume != sm_bgmVolume ) {
                audio.volume = sm_bgmVolume;
            }
            return;
        }

        audio.Stop();

        // An id that matches none of these keeps the previous clip and restarts it.
        int bgmi = sm_play;
        float plussleeptime = 0;
        if ( bgmi == (int)BGM.InGame1 ) {
            audio.clip = m_bgmInGame1;
        }
        else if ( bgmi == (int)BGM.InGame2 ) {
            audio.clip = m_bgmInGame2;
        }
        else if ( bgmi == (int)BGM.InGame3 ) {
            audio.clip = m_bgmInGame3;
        }
        else if ( bgmi == (int)BGM.InGame4 ) {
            audio.clip = m_bgmInGame4;
        }
        else if ( bgmi == (int)BGM.None ) {
            audio.clip = null;
        }
        else if ( bgmi == (int)BGM.Menu ) {
            audio.clip = m_bgmMenu;
        }
        else if ( bgmi == (int)BGM.JingleMatchStart ) {
            audio.clip = m_jingleMatchStart;
            plussleeptime = m_jingleSilenceMatchStartS;
        }
        else if ( bgmi == (int)BGM.JingleMatchEnd ) {
            audio.clip = m_jingleMatchEnd;
            plussleeptime = m_jingleSilenceMatchEndS;
        }

        audio.loop = !oneshot;
        audio.volume = sm_bgmVolume;
        audio.Play();

        //if it starts oneshot
        if ( oneshot ) {
            //set counter up so that when resumebackup is called, it waits for all of these calls
            sm_resumeBackupCounter++;
            Invoke( "ResumeBackup", audio.clip.length + plussleeptime );
        }

        sm_playing = sm_play;
	}

    void OnApplicationPause(bool pause) {
        OnApplicationFocus( !pause );
    }

    void OnApplicationFocus(bool focus) {

        if (focus) {
            sm_paused = false;
            AudioListener.volume = 1;
        } else {
            PauseMusic();
        }
    }

    void OnApplicationQuit() {

        PauseMusic();
    }

    static public void PauseMusic() {

        // sm_this may still be null, because this is static and can run before any manager exists.
        if ( sm_playing >= 0 ) { //save BGM to resume on unmute
            sm_play = sm_playing;
            sm_playing = -1;
        }
        sm_paused = true;

        if (sm_this != null) {
            sm_this.audio.Stop();
        }

        AudioListener.volume = 0;
    }

    void ResumeBackup() {
        sm_resumeBackupCounter--;
        if ( sm_resumeBackupCounter > 0 ) return;

        if ( sm_backup < 0 ) return;
        Play( sm_backup );
    }
}

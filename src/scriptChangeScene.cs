/*
 * Loads the named scene once the delay has passed since Start; with a delay of 2, the first Update
 * after Start time plus 2 calls LoadLevel.
 */
using UnityEngine;

public sealed class scriptChangeScene : MonoBehaviour
{
    public float DelayToSwitchSceneSeconds;
    public string SceneNameToSwitch;

    private float m_timeToSwitchScene;

    private void Start()
    {
        m_timeToSwitchScene = Time.time + DelayToSwitchSceneSeconds;
    }

    private void Update()
    {
        if (Time.time > m_timeToSwitchScene)
        {
            Application.LoadLevel(SceneNameToSwitch);
        }
    }
}

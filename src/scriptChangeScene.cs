using UnityEngine;

public sealed class scriptChangeScene : MonoBehaviour
{
    public float DelayToSwitchSceneSeconds;
    public string SceneNameToSwitch;

    private float m_timeToSwithScene;

    private void Start()
    {
        m_timeToSwithScene = Time.time + DelayToSwitchSceneSeconds;
    }

    private void Update()
    {
        // Keeps loading every frame once the delay has passed, until the scene change takes
        // effect.
        if (Time.time > m_timeToSwithScene)
        {
            Application.LoadLevel(SceneNameToSwitch);
        }
    }
}

/*
 * Scrolls the credits list upward at m_speedMultiplier units per second and wraps it back to its
 * starting height once it passes m_endY; the button handlers open fixed web pages.
 */
using UnityEngine;

public sealed class scriptCreditsManager : MonoBehaviour
{
    public Transform m_creditsList;
    public float m_endY;
    public float m_speedMultiplier = 1.0f;

    private float m_startY;

    // Use this for initialization
    void Start()
    {
        m_startY = m_creditsList.localPosition.y;
    }

    // Update is called once per frame
    void Update()
    {
        m_creditsList.localPosition += new Vector3(0.0f, Time.deltaTime * m_speedMultiplier, 0.0f);

        // Reset location
        if (m_creditsList.localPosition.y > m_endY)
        {
            // Only y is reset; the overshoot past m_endY is dropped, so each loop starts exactly
            // at the original height.
            m_creditsList.localPosition = new Vector3(m_creditsList.localPosition.x, m_startY, m_creditsList.localPosition.z);
        }
    }

    void OnButtonForum()
    {
        Application.OpenURL("http://forums.toucharcade.com/showthread.php?p=2774908");
    }

    void OnButtonHomepage()
    {
        Application.OpenURL("http://www.studio.example");
    }

    void OnButtonFacebook()
    {
        Application.OpenURL("https://www.facebook.com/pages/example-studio");
    }

    void OnButtonTwitter()
    {
        Application.OpenURL("https://twitter.com/examplestudio");
    }
}

/*
 * A rubble piece that destroys itself when its lifetime runs out. Start varies that lifetime by up
 * to 10 percent either way, so 10 s becomes 9 to 11 s.
 */
using UnityEngine;

public sealed class scriptLandRubble : MonoBehaviour
{
    public float m_lifeTimeS = 10f;

    void Start()
    {
        m_lifeTimeS += UnityEngine.Random.Range(-0.1f, 0.1f) * m_lifeTimeS;
    }
    
    void Update()
    {
        m_lifeTimeS -= Time.deltaTime;

        if (m_lifeTimeS <= 0.0f)
        {
            Destroy(gameObject);
        }
    }
}

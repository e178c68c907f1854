using UnityEngine;

/// <summary>
/// A small box showing a title and a message; it hides itself once its time has run out, or stays
/// when the time is negative.
/// </summary>
public sealed class scriptQuickResultBox : MonoBehaviour
{
	public UILabel m_labelTitle;
	public UILabel m_labelMessage;

	private float m_timeLeftS = -1.0f;

	public void Show(string title, string message, float seconds)
	{
		m_labelTitle.text = title;
		m_labelMessage.text = message;
		Show(seconds);
	}

	public void Show(float seconds)
	{
		m_timeLeftS = seconds;
		scriptMisc.SetEnabled(gameObject, true);
	}

	public bool IsShowing()
	{
		return NGUITools.GetActive(gameObject);
	}

	void Update()
	{
		if (m_timeLeftS < 0.0f)
			return;

		m_timeLeftS -= Time.deltaTime;
		if (m_timeLeftS <= 0.0f)
		{
			m_timeLeftS = -1.0f;
			scriptMisc.SetEnabled(gameObject, false);
		}
	}
}

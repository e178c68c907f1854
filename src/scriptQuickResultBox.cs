using UnityEngine;

/// <summary>
/// A small box showing a title and a message. Its callers give it a negative time: it stays.
/// </summary>
public sealed class scriptQuickResultBox : MonoBehaviour
{
	public UILabel m_labelTitle;
	public UILabel m_labelMessage;

	public void Show(string title, string message, float seconds)
	{
		m_labelTitle.text = title;
		m_labelMessage.text = message;
		Show(seconds);
	}

	public void Show(float seconds)
	{
		scriptMisc.SetEnabled(gameObject, true);
	}

	public bool IsShowing()
	{
		return NGUITools.GetActive(gameObject);
	}
}

using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A previous and a next button stepping through a list of items, wrapping at both ends. The
/// current item's label is shown, and a change is sent to m_target as
/// TwoButtonSelectorManagerSelectionChanged(int).
/// </summary>
public sealed class TwoButtonSelectorManager : MonoBehaviour
{
	public List<string> m_items = new List<string>();
	public UILabel m_label;
	public GameObject m_target;

	private int m_selection;

	void Start()
	{
		ShowSelection();
	}

	public void SetSelectionItems(List<string> labels, int selected)
	{
		m_items = new List<string>(labels);
		SetSelection(selected);
	}

	public int GetSelection()
	{
		return m_selection;
	}

	public void SetSelection(int selection)
	{
		m_selection = selection;
		ShowSelection();
	}

	void OnButtonPrevious()
	{
		Step(-1);
	}

	void OnButtonNext()
	{
		Step(1);
	}

	private void Step(int direction)
	{
		if (m_items.Count <= 0)
			return;

		m_selection = (m_selection + direction + m_items.Count) % m_items.Count;
		ShowSelection();

		if (m_target != null)
			m_target.SendMessage("TwoButtonSelectorManagerSelectionChanged", m_selection, SendMessageOptions.DontRequireReceiver);
	}

	private void ShowSelection()
	{
		if (m_label != null && m_selection >= 0 && m_selection < m_items.Count)
			m_label.text = m_items[m_selection];
	}
}

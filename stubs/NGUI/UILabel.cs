// Stand-in for NGUI's UILabel: a widget that keeps its text; setting null leaves the text unchanged, as NGUI does.
using UnityEngine;

public class UILabel : UIWidget
{
	private string m_text = "";

	public string text
	{
		get { return m_text; }
		set
		{
			if (value != null)
			{
				m_text = value;
			}
		}
	}
}

// Stand-in for NGUI's UIInput: a text field whose text is shown by its label; Submit() does what Enter does.
using UnityEngine;

public class UIInput : MonoBehaviour
{
	public UILabel label;

	private string m_text;

	// Until set, the text is what the label shows, as NGUI reads it when the input starts.
	public string text
	{
		get
		{
			if (m_text == null)
			{
				UILabel shown = FindLabel();
				return shown != null ? shown.text : "";
			}
			return m_text;
		}
		set
		{
			m_text = value ?? "";
			UILabel shown = FindLabel();
			if (shown != null)
			{
				shown.text = m_text;
			}
		}
	}

	// Whether the input has the focus, i.e. is UICamera.selectedObject.
	public bool selected
	{
		get { return UICamera.selectedObject == gameObject; }
		set
		{
			if (value && UICamera.selectedObject != gameObject)
			{
				UICamera.selectedObject = gameObject;
			}
			else if (!value && UICamera.selectedObject == gameObject)
			{
				UICamera.selectedObject = null;
			}
		}
	}

	private void Awake()
	{
		FindLabel();
	}

	// What NGUI does when Enter is typed: sends OnSubmit with the text, then drops the focus. Ignored once when
	// UICamera.skipFirstSubmitOnSelected is set for this input.
	public bool Submit()
	{
		if (UICamera.ConsumeSkip(gameObject))
		{
			return false;
		}
		SendMessage("OnSubmit", text, SendMessageOptions.DontRequireReceiver);
		selected = false;
		return true;
	}

	private UILabel FindLabel()
	{
		if (label == null)
		{
			label = GetComponentInChildren<UILabel>();
		}
		return label;
	}
}

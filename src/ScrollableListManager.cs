/*
 * Shows one category of a list's items in an NGUI grid and wires keyboard or controller navigation
 * between the items and the surrounding buttons. Initialize stores the list data, fills the
 * optional two-button category selector and calls SetListItems. SetListItems swaps the grid's
 * children for the chosen category's item transforms and links their UIButtonKeys up and down.
 * While the manager is enabled, buttons under m_enableDisableButtons lose their colliders and
 * focus moves to the first list item; disabling restores both. Item presses are recorded and
 * forwarded to m_target by SendMessage.
 */
using UnityEngine;
using System.Collections.Generic;

public sealed class ScrollableListManager : MonoBehaviour
{
	[HideInInspector]
	public ScrollableListItem m_scrollableListItemPressed;

	public Transform m_twoButtonSelector;
	public scriptAddSelectionColorToButtons m_selectionColors;
	public UIButtonKeys m_prevButtonKeys;
	public UIButtonKeys m_nextButtonKeys;
	public UIButtonKeys m_checkboxButtonKeys;
	public Transform m_grid;
	public Transform m_target;
	public Transform m_enableDisableButtons;
	[HideInInspector]
	public UIButtonKeys m_firstItemKeys;
	[HideInInspector]
	public UIButtonKeys m_lastItemKeys;

	[HideInInspector]
	public ScrollableListData m_scrollableListData;

	/// <summary>
	/// Object that SetButtonStatus selects when the manager is enabled. SetListItems sets it to the
	/// first item's UIButtonKeys object, or leaves it null.
	/// </summary>
	private GameObject m_toBeFocused = null;
	/// <summary>
	/// Selection saved when focus moves into the list, and restored when the manager is disabled.
	/// </summary>
	private GameObject m_previousFocus = null;

	void OnEnable()
	{
		SetButtonStatus(m_enableDisableButtons, false);
	}

	void OnDisable()
	{
		SetButtonStatus(m_enableDisableButtons, true);
	}

	public void Clear()
	{
		List<GameObject> gameObjectList = new List<GameObject>();

		// Children are copied to a list first because unparenting inside an index loop would shift
		// later children down and skip some.
		for (int i = 0; i < m_grid.GetChildCount(); i++)
			gameObjectList.Add(m_grid.GetChild(i).gameObject);

		for (int i = 0; i < gameObjectList.Count; i++)
		{
			GameObject gameObject = gameObjectList[i];
			gameObject.transform.parent = null;
			Object.Destroy(gameObject);
		}

		m_grid.DetachChildren();
		m_scrollableListData = null;
		m_scrollableListItemPressed = null;
	}

	private void SetButtonStatus(Transform target, bool status)
	{
		if (target == null)
			return;

		// Focus moves only if there is an object to select; with status true and nothing saved,
		// the selection is left as it is.
		if (status && m_previousFocus != null)
		{
			UICamera.selectedObject = m_previousFocus;
		}
		else if (!status && m_toBeFocused != null)
		{
			m_previousFocus = UICamera.selectedObject;
			UICamera.selectedObject = m_toBeFocused;
		}

		// Passing true includes inactive children, so hidden buttons are switched too.
		UIButton[] uiButtons = target.GetComponentsInChildren<UIButton>(true);
		foreach (UIButton uiButton in uiButtons)
			uiButton.collider.enabled = status;
	}

	public void ListItemPressed(ScrollableListItem scrollableListItem)
	{
		scriptMisc.DebugLog("ListManager::ListItemPressed(): iD = " + scrollableListItem.m_iD, true);
		m_scrollableListItemPressed = scrollableListItem;

		if (m_target != null)
			m_target.SendMessage("ScrollableListManagerListItemPressed", scrollableListItem, SendMessageOptions.DontRequireReceiver);
	}

	public void Initialize(ScrollableListData listData, int category)
	{
		if (m_twoButtonSelector != null)
		{
			TwoButtonSelectorManager twoButtonSelectorManager = m_twoButtonSelector.GetComponent<TwoButtonSelectorManager>();
			twoButtonSelectorManager.SetSelectionItems(listData.m_categoryLabels, category);
		}

		// The selector gets its labels before the grid is cleared; listData must be non-null,
		// since its labels and categories are read.
		Clear();
		m_scrollableListData = listData;

		SetListItems(category);
	}

	public void SetListItems(int category)
	{
		// Clear out pointers to focus buttons.
		m_toBeFocused = null;

		// First move them to a temp workspace and visually disable them.
		List<GameObject> gameObjectList = new List<GameObject>();

		for (int i = 0; i < m_grid.GetChildCount(); i++)
			gameObjectList.Add(m_grid.GetChild(i).gameObject);

		// Old children are only deactivated and unparented, not destroyed, so the item transforms
		// held in the list data can be shown again when their category is chosen later.
		for (int i = 0; i < gameObjectList.Count; i++)
		{
			GameObject gameObject = gameObjectList[i];
			NGUITools.SetActive(gameObject, false);
			gameObject.transform.parent = null;
		}

		UIButtonKeys firstItemKeys = null;
		UIButtonKeys lastItemKeys = null;

		// Now move the ones we want from the list data into the grid.
		List<object> currentCategory = m_scrollableListData.m_categories[category];
		for (int i = 0; i < currentCategory.Count; i++)
		{
			Transform child = (Transform)currentCategory[i];
			ScrollableListItem scrollableListItem = child.GetComponent<ScrollableListItem>();

			UIButtonKeys currentKeys = child.GetComponent<UIButtonKeys>();

			if (currentKeys != null)
			{
				if (i == 0)
					firstItemKeys = currentKeys;
				else
				{
					// An item without UIButtonKeys sets lastItemKeys to null, so the next item
					// gets no upward link and the chain breaks at that point.
					if (lastItemKeys != null)
					{
						lastItemKeys.selectOnDown = currentKeys;
						currentKeys.selectOnUp = lastItemKeys;
					}
				}
			}
			lastItemKeys = currentKeys;

			// Zero-padded names keep alphabetical order equal to list order; for example, item 7
			// becomes "00007" and sorts before "00012".
			child.name = string.Format("{0:00000}", i); 
			scrollableListItem.m_scrollableListManager = transform;
			child.parent = m_grid;
			NGUITools.SetActive(child.gameObject, true);
		}

		if (m_twoButtonSelector != null)
		{
			UIButtonKeys[] twoButtonSelectorKeys = m_twoButtonSelector.GetComponentsInChildren<UIButtonKeys>();
			foreach(UIButtonKeys uIButtonKeys in twoButtonSelectorKeys)
				uIButtonKeys.selectOnDown = firstItemKeys;

			if (twoButtonSelectorKeys.Length > 0 && firstItemKeys != null)
				firstItemKeys.selectOnUp = twoButtonSelectorKeys[0];
		}

		// This runs after the selector wiring, so when both exist the first item's up link ends up
		// pointing to the previous button.
		if (m_prevButtonKeys != null && firstItemKeys != null)
		{
			m_prevButtonKeys.selectOnDown = firstItemKeys;
			firstItemKeys.selectOnUp = m_prevButtonKeys;
		}

		// This is set even when firstItemKeys is null, which clears any earlier down link.
		if (m_nextButtonKeys != null)
			m_nextButtonKeys.selectOnDown = firstItemKeys;

		if (m_checkboxButtonKeys != null && lastItemKeys != null)
		{
			m_checkboxButtonKeys.selectOnUp = lastItemKeys;
			lastItemKeys.selectOnDown = m_checkboxButtonKeys;
		}

		if (firstItemKeys != null)
			m_toBeFocused = firstItemKeys.gameObject;

		m_firstItemKeys = firstItemKeys;
		m_lastItemKeys = lastItemKeys;

		// Now dress it up.
		if (currentCategory.Count > 0)
		{
			UIGrid uiGrid = m_grid.GetComponent<UIGrid>();
			uiGrid.Reposition();

			for (int i = 0; i < currentCategory.Count; i++)
			{
				Transform child = (Transform)currentCategory[i];
				// Flattens z to 0 after Reposition has placed the items.
				child.localPosition = new Vector3(child.localPosition.x, child.localPosition.y, 0);
			}

			for (int i = 0; i < currentCategory.Count; i++)
			{
				Transform child = (Transform)currentCategory[i];
				// Items follow the manager's own active state, so a list filled while the manager
				// is inactive stays hidden.
				NGUITools.SetActive(child.gameObject, gameObject.active);
			}

			if (m_selectionColors != null)
				m_selectionColors.AddColorsToButtons();
		}
	}

	public void ScrollTo(string name)
	{
		if (m_grid == null || m_grid.gameObject == null)
			return;
		UIDraggablePanel uiDraggablePanel = NGUITools.FindInParents<UIDraggablePanel>(m_grid.gameObject);
		if (uiDraggablePanel == null)
			return;

		int i = 0;
		for (; i < m_grid.GetChildCount(); i++)
		{
			GameObject go = m_grid.GetChild(i).gameObject;

			ScrollableListItem scrollableListItem = go.GetComponent<ScrollableListItem>();
			// The match is on the object's name, which SetListItems set to the zero-padded index.
			// With five children and a match at index 2, max is 4 and the relative position is
			// 0.5; a single child gives max 1 and position 0.
			if (scrollableListItem.name == name)
				break;
		}
		int max = Mathf.Max(m_grid.GetChildCount() - 1, 1);
		float relativePos = i / (float)max;

		uiDraggablePanel.relativePositionOnReset = new Vector2(0, relativePos);
		uiDraggablePanel.ResetPosition();
	}

	public void TwoButtonSelectorManagerSelectionChanged(int newCategory)
	{
		// The argument is not used; the category comes from the selector's current selection.
		TwoButtonSelectorManager twoButtonSelectorManager = m_twoButtonSelector.GetComponent<TwoButtonSelectorManager>();
		SetListItems(twoButtonSelectorManager.GetSelection());
	}
}

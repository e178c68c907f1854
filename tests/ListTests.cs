/*
 * Checks that a scrollable list shows one category at a time and forwards presses. After
 * Initialize, the grid holds the first category's items, renamed by index and linked for keyboard
 * navigation, and the selector shows that category's label. ScrollTo sets the panel's reset
 * position, a click on an item reaches the target, and a "next" message from the selector swaps in
 * the second category and deactivates the first category's items.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ListTests : GameTest
{
	/// <summary>
	/// Each item carries a collider and UIButtonKeys, because the list links the items'
	/// selectOnDown navigation and clicks reach them as OnClick messages.
	/// </summary>
	private static Transform Item(int iD)
	{
		GameObject item = new GameObject("item" + iD);
		item.AddComponent<BoxCollider>();
		item.AddComponent<UIButtonKeys>();
		item.AddComponent<ScrollableListItem>().m_iD = iD;
		return item.transform;
	}

	[Fact]
	public void ListShowsACategoryAtATimeAndPassesOnThePressedItem()
	{
		ScrollableListManager list = null;
		Receiver target = null;
		UIDraggablePanel panel = null;
		EngineHost.BuildScene(() =>
		{
			target = Make<Receiver>("levelWindow");
			panel = Make<UIDraggablePanel>("panel");
			list = Make<ScrollableListManager>("list");
			list.m_grid = Make<UIGrid>("grid", panel.transform).transform;
			list.m_target = target.transform;
			TwoButtonSelectorManager selector = Make<TwoButtonSelectorManager>("categories", list.transform);
			// The selector sends its button messages to the list, which is how OnButtonNext
			// switches the category.
			selector.m_target = list.gameObject;
			selector.m_label = SceneBuilder.Label("label", selector.transform);
			SceneBuilder.Child("previous", selector.transform).AddComponent<UIButtonKeys>();
			list.m_twoButtonSelector = selector.transform;
		});
		ScrollableListData data = new ScrollableListData();
		data.m_categoryLabels = new List<string> { "BUILT-IN", "BONUS" };
		data.m_categories.Add(new List<object> { Item(1), Item(2), Item(3), Item(4), Item(5) });
		data.m_categories.Add(new List<object> { Item(100) });
		list.Initialize(data, 0);

		Transform[] shown = Enumerable.Range(0, list.m_grid.childCount).Select(list.m_grid.GetChild).ToArray();
		// Items are renamed to their five-digit zero-padded position in the grid.
		Assert.Equal(new[] { "00000", "00001", "00002", "00003", "00004" }, shown.Select(t => t.name));
		Assert.Equal(new[] { 1, 2, 3, 4, 5 }, shown.Select(t => t.GetComponent<ScrollableListItem>().m_iD));
		Assert.Equal(shown[1].GetComponent<UIButtonKeys>(), shown[0].GetComponent<UIButtonKeys>().selectOnDown);
		Assert.Equal("BUILT-IN", list.m_twoButtonSelector.GetComponentInChildren<UILabel>().text);

		list.ScrollTo("00002");
		// "00002" is index 2 of 5 items, and 2 / (5 − 1) = 0.5 gives the vertical reset position.
		Assert.Equal(new Vector2(0, 0.5f), panel.relativePositionOnReset);

		shown[3].SendMessage("OnClick");
		// The receiver records what the list passes on: the pressed item itself, with id 4.
		Assert.Equal(4, ((ScrollableListItem)target.m_received.Single()).m_iD);

		list.m_twoButtonSelector.SendMessage("OnButtonNext");
		Assert.Equal(1, list.m_grid.childCount);
		Assert.Equal(100, list.m_grid.GetChild(0).GetComponent<ScrollableListItem>().m_iD);
		Assert.Equal("BONUS", list.m_twoButtonSelector.GetComponentInChildren<UILabel>().text);
		// The first category's items stay in memory but are deactivated.
		Assert.False(shown[0].gameObject.activeInHierarchy);
	}
}

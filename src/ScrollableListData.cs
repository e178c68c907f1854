using System.Collections.Generic;

/// <summary>
/// The items of a ScrollableListManager by category, each a list of item Transforms, and the
/// categories' labels.
/// </summary>
public sealed class ScrollableListData
{
	public List<List<object>> m_categories = new List<List<object>>();
	public List<string> m_categoryLabels = new List<string>();
}

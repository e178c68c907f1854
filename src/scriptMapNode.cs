using UnityEngine;

/// <summary>
/// Path-finding node with cost g and score f, linked in open and closed lists by m_next.
/// </summary>
public class scriptMapNode {
	public scriptMapNode m_next = null;
	public scriptMapNode m_cameFrom = null;
	
	public float m_g;
	public float m_f;
	
	public bool m_inClosed = false;	// in "closed" list
	public bool m_inOpen = false;	// in "open" list
	
	public int m_x = 0; // position
	public int m_y = 0; // position
}

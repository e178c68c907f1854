/*
 * Each frame moves this object to the average X and Y of its non-null, active masters, on each
 * axis only if enabled, and sets Z to m_z; with no such masters it stays where it is.
 */
using UnityEngine;

public sealed class scriptXYFollower : MonoBehaviour {
	public Transform[] m_masters;
	public float m_z = 0;
	public bool m_followX = true;
	public bool m_followY = true;

	void Update () {
		float sumX = 0;
		float sumY = 0;
		int count = 0;
		for (int i=0; i<m_masters.Length; i++) {
			Transform master = m_masters[i];
			if(master == null) continue;
			if(!master.gameObject.active) continue;
			Vector3 pos = master.position;
			sumX += pos.x;
			sumY += pos.y;
			count++;
		}
		if (count > 0) {
			Vector3 old = transform.position;
			transform.position = new Vector3(m_followX ? sumX / count : old.x, m_followY ? sumY / count : old.y, m_z);
		}
	}
}

using UnityEngine;

public sealed class scriptXYFollower : MonoBehaviour {
	public Transform[] m_masters;
	public float m_z = 0;
	public bool m_followX = true;
	public bool m_followY = true;

	void Update () {
		float xT = 0;
		float yT = 0;
		int numT = 0;
		for (int i=0; i<m_masters.Length; i++) {
			Transform master = m_masters[i];
			if(master == null) continue;
			if(!master.gameObject.active) continue;
			Vector3 pos = master.position;
			xT += pos.x;
			yT += pos.y;
			numT++;
		}
		if (numT > 0) {
			Vector3 old = transform.position;
			transform.position = new Vector3(m_followX ? xT / numT : old.x, m_followY ? yT / numT : old.y, m_z);
		}
	}
}

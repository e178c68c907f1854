/*
 * Keeps a vertex's position as an offset from the polygon transform it belongs to, and converts
 * between offset and world position in both directions. SetPolygon and RecalculateOffset derive
 * the offset from current positions and can flag the owning polygon through VertexChanged.
 * UpdateChanges and Scale go the other way, placing the vertex at polygon position plus offset.
 * CreateVertexBetween spawns a midpoint vertex attached to the same polygon.
 */
using UnityEngine;

public sealed class scriptEditorPolygonVertex : MonoBehaviour {

	public Transform m_polygon = null;
	public Vector3 m_offset = new Vector3 ( 0.0f, 0.0f, 0.0f );

	// ----------------------------------------------------------------
	public void SetPolygon( Transform t, bool refreshPolygon = true ) {
		m_polygon = t;
		RecalculateOffset( refreshPolygon );
	} // SetPolygon()

	// ----------------------------------------------------------------
	public void RecalculateOffset( bool refreshPolygon = true ) {

		Vector3 oPos = transform.position;
		// m_polygon must already be set through SetPolygon, because it is used here without a null
		// check.
		Vector3 pPos = m_polygon.position;

		m_offset = oPos - pPos;

		// Passing false skips flagging the polygon, as CreateVertexBetween does, since its caller
		// rebuilds the mesh itself.
		if ( refreshPolygon ) {
			scriptEditorPolygon polygon = m_polygon.GetComponent<scriptEditorPolygon>();
			polygon.VertexChanged( transform );
		}

	} // RecalculateOffset()

	// ----------------------------------------------------------------
	public void UpdateChanges() {
		transform.position = m_polygon.position + m_offset;
	} // UpdateChanges()

	// ---------------------------------------------
	public void Scale( float scale ) {
		
		// Scales about the polygon pivot, e.g. offset (2,1,0) with scale 1.5 becomes (3,1.5,0),
		// then moves the vertex there.
		m_offset *= scale;
		UpdateChanges();
		
	} // Scale()

	// ---------------------------------------------------------------- Create a new vertex in the middle of me and v2
	public Transform CreateVertexBetween( Transform v2, Transform prefabsT ) {

		scriptLevelItemPrefabs prefabs = prefabsT.GetComponent<scriptLevelItemPrefabs>();
		Vector3 middle = ( transform.position + v2.position ) * 0.5f;

		Transform newVertexT = (Transform) Instantiate( prefabs.m_polygonVertexPrefab, middle, Quaternion.identity );
		scriptEditorPolygonVertex newVertex = newVertexT.GetComponent<scriptEditorPolygonVertex>();
		// The new vertex is not added to the polygon's vertex list here; the caller must insert
		// it.
		newVertex.SetPolygon( m_polygon, false );

		return newVertexT;

	} // CreateVertexBetween()
	
} // scriptEditorPolygonVertex

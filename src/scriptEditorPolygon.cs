using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Editor-side polygon built from vertex transforms; it owns the generated land object and rebuilds
/// it whenever a vertex reports a change.
/// </summary>
public sealed class scriptEditorPolygon : MonoBehaviour {

	public Transform m_land = null;
	private Transform m_polygonManager = null;

	public List<Transform> m_vertices = new List<Transform>();
	public float m_depth = 5.0f;
	/// <summary>
	/// Index into TYPE_STRINGS, kept in 0..10 by ChangeType.
	/// </summary>
	public int m_type = scriptLand.TYPE_BORDER_STONE;

	public static readonly string [] TYPE_STRINGS = new string[] {
		"Grass" ,
		"Stone" ,
		"Border stone" ,
		"Sand" ,
		"Metal" ,
		"Reflector" ,
		"Water" ,
		"Rubber" ,
		"Moon stone" ,
		"Lava" ,
		"Background mask"
	}; // TYPE_STRINGS

	// ----------------------------------------------------------------
	public string GetTypeString() {
		// No range check here, so m_type must stay within TYPE_STRINGS; a value set from outside
		// 0..10 throws.
		return TYPE_STRINGS[ m_type ];
	} // GetTypeString()

	// ----------------------------------------------------------------
	public void VertexChanged( Transform vertexT ) {
		// Only flags the change; the rebuild happens once in the next Update, so many vertex moves
		// in one frame cost one rebuild.
		m_changed = true;
	} // VertexChanged()

	// ----------------------------------------------------------------
	public void ChangeType( int direction ) {

		// Wraps around at both ends, e.g. 0 with direction -1 becomes 10 and 10 with +1 becomes 0;
		// a step larger than one still lands only on 0 or 10.
		m_type += direction;

		if ( m_type < 0 ) {
			m_type = scriptLand.TYPE_BACKGROUND_MASK;
		}
		if ( m_type > scriptLand.TYPE_BACKGROUND_MASK ) {
			m_type = 0;
		}
		
		RecreateMesh();
		
	} // ChangeType()

	private bool m_changed = false;

	// ----------------------------------------------------------------
	void Start() {
		// Throws if no object named "Polygon Manager" is in the scene.
		m_polygonManager = GameObject.Find( "Polygon Manager" ).transform;
	} // Start()

	// ----------------------------------------------------------------
	public void Update () {

		if ( m_changed ) {
			RecreateMesh();
			// Cleared after the rebuild; RecreateMesh calls RepositionPivot, which sets the flag
			// again through the vertices, so a rebuild also follows in the next frame.
			m_changed = false;
		}

		// We always want to move the land with the polygon
		if ( m_land != null ) {
			m_land.position = transform.position;
		}

		// Did the depth change
		UpdateLandDepth( m_land );

	} // Update()

	// ---------------------------------------------------------------- Get an array of 2d coordinates for the vertexes
	public Vector2 [] GetVertice2Ds() {

		// Returns null rather than an empty array, so callers must check for null.
		if ( m_vertices == null ) {
			return null;
		}

		if ( m_vertices.Count <= 0 ) {
			return null;
		}
		
		int count = m_vertices.Count;

		Vector2 [] arr = new Vector2[count];
		for ( int i=0; i<count; i++ ) {
			Transform vertexT = m_vertices[i];
			scriptEditorPolygonVertex vertex = vertexT.GetComponent<scriptEditorPolygonVertex>();
			// Uses the stored offsets relative to the pivot, not world positions, so the result
			// moves with the polygon.
			Vector3 offset = vertex.m_offset;
			arr[ i ] = new Vector2( offset.x, offset.y );
		}

		return arr;

	} // GetVertice2Ds()

	// ----------------------------------------------------------------
	public void Reset() {
		// The vertex list itself is not cleared, so it still holds the destroyed transforms
		// afterwards.
		foreach ( Transform vertexT in m_vertices ) {
			Destroy ( vertexT.gameObject );
		}

		if ( m_land != null ) {
			Destroy ( m_land.gameObject );
			m_land = null;
		}

	} // Reset()

	// ---------------------------------------------------------------- Put our parent transform to the middle of it's children
	public void RepositionPivot() {

		// Moving the pivot to the average of the vertices and then recomputing offsets keeps each
		// vertex's world position unchanged, e.g. vertices at (0,0) and (4,2) give pivot (2,1) and
		// offsets (-2,-1) and (2,1).
		int count = m_vertices.Count;

		// Get middle point of vertices
		Vector3 middle = new Vector3 ( 0.0f, 0.0f, 0.0f );
		for ( int i=0; i<count; i++ ) {
			Transform vertexT = m_vertices[i];
			middle += vertexT.position;
		}

		if ( count > 0 ) {

			middle /= count;
			transform.position = middle;

			// Change offsets
			for ( int i=0; i<count; i++ ) {

				Transform vertexT = m_vertices[i];
				scriptEditorPolygonVertex vertex = vertexT.GetComponent<scriptEditorPolygonVertex>();

				// Update offsets
				vertex.RecalculateOffset( true );

			} // for all

		} // count > 0

	} // RepositionPivot()

	// ---------------------------------------------------------------- 
	public void AddVertex( Transform t, bool show ) {

		m_vertices.Add( t );

		// Automatically set offsets from the my position and the polygons position
		scriptEditorPolygonVertex vertex = t.GetComponent<scriptEditorPolygonVertex>();
		vertex.SetPolygon( transform, true );

		// Update visibility
		if ( t.renderer != null ) {
			t.renderer.enabled = show;
		}

		// Reposition my own parent transform origin to my childrens middle point
		RepositionPivot();

	} // AddVertex()

	// ---------------------------------------------------------------- if we remove a vertex, modify the middle point of my own transform parent
	public void RemoveVertex( Transform t ) {

		// A transform not in the list is ignored by Remove, but the pivot is still recomputed.
		m_vertices.Remove( t );

		// Reposition my own parent transform origin to my childrens middle point
		RepositionPivot();

	} // RemoveVertex()

	// ---------------------------------------------------------------- figure out which side should be cut and create that new vertice in the middle
	public void CreateNewVertex( Transform v1, Transform v2, Transform prefabsT ) {

		int index1 = m_vertices.IndexOf( v1 );
		int index2 = m_vertices.IndexOf( v2 );

		// Order by list index, so the pair may be given either way round.
		if ( index2 < index1 ) { // make sure left <right
			int tmp = index1;
			index1 = index2;
			index2 = tmp;
		}

		// Check where to insert? If the vertice is the last object in the list, it has to be inserted inbetween first and last ...
		bool adjacent = false;
		int index = index1;
		// Neighbours in the list: the new vertex goes after index1.
		if ( index1 == index2 - 1 ) {
			adjacent = true;
		}
		// First and last are neighbours on the closed outline, so the new vertex is appended after
		// the last one; e.g. with 5 vertices, indices 0 and 4 give index 4.
		if ( index1 == 0 && index2 == m_vertices.Count - 1 ) {
			adjacent = true;
			index = m_vertices.Count - 1;
		}

		// Vertices that are not adjacent, or not in the list (IndexOf gives -1), create nothing.
		if ( adjacent ) {

			scriptEditorPolygonVertex v = v1.GetComponent<scriptEditorPolygonVertex>();
			Transform newVertexT = v.CreateVertexBetween( v2, prefabsT );

			// create new list
			List<Transform> newVertices = new List<Transform>();
			for( int i=0, ii=m_vertices.Count; i<ii; i++ ) {
				newVertices.Add( m_vertices[i] );
				if ( i == index ) {
					newVertices.Add( newVertexT );
				}
			}

			m_vertices = newVertices;

			// Use this to make sure that new added vertices exist in the creation
			RecreateMesh();

		} // adjacent

	} // CreateNewVertex()

	// ---------------------------------------------------------------- 
	public void SetVerticesVisibility( bool show ) {
		if ( m_vertices == null ) {
			return;
		}
		for ( int i=0; i<m_vertices.Count; i++ ) {
			Transform vertexT = m_vertices[i];
			if ( vertexT.renderer != null ) {
				vertexT.renderer.enabled = show;
			}
		}
	} // SetVerticesVisibility()

	// ---------------------------------------------- The best method to do "automatically" would be to recreate the polygon whenever an vertice changes ...
	public void RecreateMesh() {

		// Destroy old myself
		if ( m_land != null ) {
			Destroy( m_land.gameObject );
			m_land = null;
		}

		if ( m_vertices == null ) {
			return;
		}

		// At least three vertices are needed for an area; with fewer the old land is still
		// destroyed and none is made.
		if ( m_vertices.Count <= 2 ) {
			return;
		}

		if ( m_polygonManager == null ) {
			m_polygonManager = GameObject.Find( "Polygon Manager" ).transform;
		}
		scriptPolygonManager polygonManager = m_polygonManager.GetComponent<scriptPolygonManager>();

		// Instantiate new mesh on top of me
		m_land = polygonManager.CreateLand( transform );

		// Snap pivot to middle
		RepositionPivot();

		// Did the depth change
		UpdateLandDepth( m_land );

	} // RecreateMesh()

	// ----------------------------------------------------------------
	public void UpdateLandDepth( Transform landT ) {

		if ( landT == null ) {
			return;
		}

		scriptLand land = landT.GetComponent<scriptLand>();
		// The depth is pushed to the land every frame from Update, so editing m_depth takes effect
		// without a rebuild.
		land.m_depth = m_depth;
		land.UpdateDepth();

	} // UpdateLandDepth()

	// ----------------------------------------------------------------
	public void CopyPropertiesToLand( Transform landT ) {
		UpdateLandDepth(landT);
	} // CopyPropertiesToLand()

	// ----------------------------------------------------------------
	public void UpdateChanges() {
		foreach ( Transform vertexT in m_vertices ) {
			scriptEditorPolygonVertex vertex = vertexT.GetComponent<scriptEditorPolygonVertex>();
			vertex.UpdateChanges();
		}
		RepositionPivot();
	} // UpdateChanges()

	// ----------------------------------------------------------------
	public void Scale( float scale ) {
		foreach ( Transform vertexT in m_vertices ) {
			scriptEditorPolygonVertex vertex = vertexT.GetComponent<scriptEditorPolygonVertex>();
			vertex.Scale( scale );
		}
		RecreateMesh();
	} // Scale()

	// ----------------------------------------------------------------
	public void Rotate( float rotation ) {
		
		int count = m_vertices.Count;
		for ( int i=0; i<count; i++ ) {
			
			Transform vertexT = m_vertices[i];
			scriptEditorPolygonVertex vertex = vertexT.GetComponent<scriptEditorPolygonVertex>();
			
			// Rotation is in degrees about the pivot, since the offsets are relative to this
			// transform.
			vertex.m_offset = Quaternion.Euler( 0.0f, 0.0f, rotation ) * vertex.m_offset;
			vertex.transform.position = transform.position + vertex.m_offset;

		} // for all
		
		RecreateMesh();
		
	} // Rotate()
	
	// ----------------------------------------------------------------
	public void Flip( float xMul, float yMul ) {

		int count = m_vertices.Count;
		for ( int i=0; i<count; i++ ) {
			
			Transform vertexT = m_vertices[i];
			scriptEditorPolygonVertex vertex = vertexT.GetComponent<scriptEditorPolygonVertex>();
			
			// Passing -1 mirrors across that axis through the pivot; 1 leaves it unchanged.
			vertex.m_offset.x *= xMul;
			vertex.m_offset.y *= yMul;
			vertex.transform.position = transform.position + vertex.m_offset;

		} // for all
		
		RecreateMesh();
		
	} // Flip()
	

	
} // scriptEditorPolygon

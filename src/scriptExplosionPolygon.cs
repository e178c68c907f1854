/*
 * Builds a 16-point circle of radius 1000 around the origin once, in the static constructor. It
 * stores the circle as Clipper integer polygons in a static list, which other code can read
 * without an instance.
 */
using UnityEngine;
using System.Collections.Generic;
using ClipperLib;

// Static polygon that is used to destroy land
public sealed class scriptExplosionPolygon : MonoBehaviour {

	public static List< List< IntPoint > > sm_explosionPolygons;
	public  static int sm_explosionCircleVerticeCount;

	// ----------------------------------------------------------------
	static scriptExplosionPolygon() {
		
		sm_explosionPolygons = new List<List<IntPoint>>( 1 );

		sm_explosionCircleVerticeCount = 16; // For less ugly networking
		int count = sm_explosionCircleVerticeCount;

		float stepRad = ( Mathf.PI * 2.0f ) / count;
		float angleRad = 0.0f;

		Vector2 [] circleVertices = new Vector2[count];
		for ( int i=0; i<count; i++ ) {
			
			// Sin for x and Cos for y start the circle at (0,1000) and step clockwise, 22.5
			// degrees per point.
			float x = Mathf.Sin( angleRad ) * 1000.0f;
			float y = Mathf.Cos( angleRad ) * 1000.0f;

			circleVertices[ i ] = new Vector2( x, y );

			angleRad += stepRad;
		}

		sm_explosionPolygons = scriptPolygonManager.ConvertToClipperPolygons( circleVertices, new Vector2( 0.0f, 0.0f ) );

	} // Explosion circle constructor

} // scriptExplosionPolygon

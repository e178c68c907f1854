/*
 * Checks that an editor outline becomes a land object with a mesh, a collider, bounds and a
 * material, and that explosions cut land, spawn rubble, split it or remove small pieces. It also
 * checks that immune land and the lowest graphics quality change the cut, and that the explosion
 * impulse pushes nearby bodies. Every land comes from BuildLand, which builds the scene and steps
 * once so the land exists. The constructor clears the static land registry and resets graphics
 * quality, so one test's lands and settings never reach another.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class LandTests : GameTest
{
	/// <summary>
	/// A 2000 by 400 rectangle centred on the origin: area 2000 × 400 = 800000, bounds Rect(-1000,
	/// -200, 2000, 400).
	/// </summary>
	private static readonly Vector2[] STRIP = { new Vector2(-1000, -200), new Vector2(1000, -200), new Vector2(1000, 200), new Vector2(-1000, 200) };

	private static scriptLand[] Lands()
	{
		// Entries that compare equal to null are skipped, so destroyed lands drop out of the
		// count.
		return scriptLand.sm_instances.Where(t => t != null).Select(t => t.GetComponent<scriptLand>()).ToArray();
	}

	private static double Area(scriptLand land)
	{
		// Reads only the first polygon, as a signed Clipper area, so a counter-clockwise outline
		// gives a positive value.
		return ClipperLib.Clipper.Area(land.m_polygons[0]);
	}

	private static scriptLand BuildLand(int type, Vector3 offset, params Vector2[] points)
	{
		scriptEditorPolygon polygon = null;
		EngineHost.BuildScene(() =>
		{
			SceneBuilder.PolygonManager();
			// Points are shifted by the offset here, yet the first test expects local polygon
			// coordinates and a transform placed at the offset.
			polygon = SceneBuilder.EditorPolygon(type, points.Select(p => (Vector2)((Vector3)p + offset)).ToArray());
		});
		// The step is needed because the land only exists, and m_land is only set, after the
		// polygon manager has run.
		Step();
		return polygon.m_land.GetComponent<scriptLand>();
	}

	public LandTests()
	{
		scriptLand.sm_instances.Clear();
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_NORMAL);
	}

	[Fact]
	public void PolygonManagerBuildsTheEditorsLandFromItsOutline()
	{
		scriptLand land = BuildLand(scriptLand.TYPE_GRASS, new Vector3(300, 100, 0), STRIP);
		Assert.Equal("Land", land.tag);
		Assert.Equal(new Vector3(300, 100, 0), land.transform.position);
		Assert.True(ClipperLib.Clipper.Orientation(land.m_polygons[0]));
		// 2000 × 400 = 800000, so the outline is kept unchanged.
		Assert.Equal(800000.0, Area(land));
		Assert.Equal(new Rect(-1000, -200, 2000, 400), land.m_aabb);
		Mesh mesh = land.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(4, mesh.vertices.Length);
		// Four corners and six indices make the two triangles of the rectangle.
		Assert.Equal(6, mesh.triangles.Length);
		Assert.Equal(-1000 * scriptLand.TEXTURE_MAP_UV_SCALE[0], mesh.uv.Min(uv => uv.x), 4);
		Assert.StartsWith("Land0", land.renderer.sharedMaterial.name);
		Assert.Equal(mesh.vertices, land.GetComponent<MeshCollider>().sharedMesh.vertices);
	}

	[Fact]
	public void BlastOnTheEdgeCutsTheLandAndThrowsRubbleTowardIt()
	{
		Vector3 offset = new Vector3(5000, 0, 0);
		// This rectangle is 2000 by 1000 (area 2000000), shifted 5000 along x, so its top edge is
		// at local y 500 and the blast sits on that edge.
		scriptLand land = BuildLand(scriptLand.TYPE_GRASS, offset, new Vector2(-1000, -500), new Vector2(1000, -500), new Vector2(1000, 500), new Vector2(-1000, 500));
		Vector3 blast = offset + new Vector3(0, 500, 0);
		// Four hundred above the edge with radius 300 leaves a 100 gap, so nothing overlaps.
		Assert.False(land.IsExplosionOverlapping(blast.x, blast.y + 400, 300));
		Assert.True(land.IsExplosionOverlapping(blast.x, blast.y, 300));
		Step();

		// The centre lies on the edge, so only half of the scaled explosion shape can remove land.
		double halfCircle = System.Math.Abs(ClipperLib.Clipper.Area(scriptLand.offsetPolygon(scriptExplosionPolygon.sm_explosionPolygons, Vector2.zero, 0.3f)[0])) / 2;
		Assert.Single(Lands());
		// Allows ±500 of error between the polygon cut and the half-shape estimate.
		Assert.InRange(Area(land), 2000000.0 - halfCircle - 500, 2000000.0 - halfCircle + 500);
		scriptLandRubble[] rubble = Object.FindObjectsOfType<scriptLandRubble>();
		// One rubble piece per 2000 units of removed area, truncated: for example, 141000 removed
		// gives 70 pieces.
		Assert.Equal((int)((2000000.0 - Area(land)) / 2000), rubble.Length);
		foreach (scriptLandRubble piece in rubble)
		{
			Vector3 toBlast = (blast - piece.transform.position).normalized;
			// A dot product above 0.98 keeps each velocity within about 11 degrees of the
			// direction to the blast.
			Assert.True(Vector3.Dot(piece.rigidbody.velocity.normalized, toBlast) > 0.98f);
		}
	}

	[Fact]
	public void BlastThroughTheMiddleLeavesTwoLandsAndSmallPiecesGo()
	{
		scriptLand land = BuildLand(scriptLand.TYPE_SAND, Vector3.zero, STRIP);
		// Radius 400 at the centre of a strip 400 tall cuts right through it, leaving two lands.
		land.IsExplosionOverlapping(0, 0, 400);
		Step();
		Assert.Equal(2, Lands().Length);

		// The blast leaves the land and two corner pieces under the auto-kill area, besides the chunk made for rubble.
		scriptLand.sm_instances.Clear();
		land = BuildLand(scriptLand.TYPE_GRASS, Vector3.zero, STRIP);
		// Pieces appear and are removed within the step, so the counter keeps the peak instead of
		// the final count.
		LandCounter counter = Make<LandCounter>("counter");
		land.IsExplosionOverlapping(810, 0, 250);
		Step();
		Assert.Equal(4, counter.m_most);
		// Once the small pieces go, only the main land is left.
		Assert.Single(Lands());
	}

	private sealed class LandCounter : MonoBehaviour
	{
		public int m_most;

		/// <summary>
		/// Runs after each frame's Update calls and keeps the maximum seen, so short-lived lands
		/// still count.
		/// </summary>
		private void LateUpdate()
		{
			m_most = Mathf.Max(m_most, scriptLand.sm_instances.Count);
		}
	}

	[Fact]
	public void ImmuneLandAndLowQualityChangeTheCut()
	{
		scriptLand stone = BuildLand(scriptLand.TYPE_BORDER_STONE, Vector3.zero, STRIP);
		// Border stone rejects the blast: the call returns false and the area stays at 800000.
		Assert.False(stone.IsExplosionOverlapping(0, 200, 300));
		Step();
		Assert.Equal(800000.0, Area(stone));

		// At the lowest quality the land is still cut, but no rubble is spawned.
		scriptSaveGameManager.SetGFXQuality(scriptSaveGameManager.GFX_QUALITY_LOWEST);
		scriptLand grass = BuildLand(scriptLand.TYPE_GRASS, new Vector3(0, 3000, 0), STRIP);
		grass.IsExplosionOverlapping(0, 3200, 300);
		Step();
		Assert.True(Area(grass) < 800000.0);
		Assert.Empty(Object.FindObjectsOfType<scriptLandRubble>());
	}

	[Fact]
	public void BlastImpulsePushesBodiesInsideItsRadiusAway()
	{
		Rigidbody near = Make<Rigidbody>("near");
		Rigidbody far = Make<Rigidbody>("far");
		Rigidbody outside = Make<Rigidbody>("outside");
		Rigidbody kinematic = Make<Rigidbody>("kinematic");
		near.transform.position = new Vector3(20, 0, 0);
		far.transform.position = new Vector3(0, -80, 0);
		outside.transform.position = new Vector3(150, 0, 0);
		kinematic.transform.position = new Vector3(10, 0, 0);
		kinematic.isKinematic = true;
		foreach (Rigidbody body in new[] { near, far, outside, kinematic })
		{
			// Force 1000 from the origin with radius 100: "outside" at 150 is out of range, and
			// the kinematic body is expected to stay still.
			scriptMisc.ApplyExplosionImpulse(body.transform, 1000.0f, Vector3.zero, 100.0f);
		}
		Assert.True(near.velocity.x > 0 && near.velocity.y == 0);
		Assert.True(far.velocity.y < 0 && far.velocity.x == 0);
		// Nearer bodies get a stronger push: 20 units away against 80.
		Assert.True(near.velocity.magnitude > far.velocity.magnitude);
		Assert.Equal(Vector3.zero, outside.velocity);
		Assert.Equal(Vector3.zero, kinematic.velocity);
	}
}

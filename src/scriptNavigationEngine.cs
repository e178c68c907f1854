/*
 * Builds a coarse grid over the level that AI bots can use to steer, made of a blocked flag per
 * cell (m_map) and a cost per cell (m_expense). Both arrays are row-major, with cell (cX, cY) at
 * index cY*m_mapNX + cX. Each cell is a 160-unit square. FixedUpdate runs one step of a state
 * machine per physics tick, and only while AI bots exist: it sizes the grid from object and land
 * bounds, then marks cells 64 per tick, then stamps gravity-field discs, then stays ready. The
 * static markMap methods let other code re-evaluate the cells under a region at runtime through
 * the instance stored in Awake.
 */
using UnityEngine;
using System.Collections.Generic;

///////////////////////////////////////////////////////////////////////////////

public class scriptNavigationEngine : MonoBehaviour
{
	/// <summary>
	/// Each init step advances with m_state++, so these values must stay consecutive and in run
	/// order.
	/// </summary>
	public const int STATE_INIT_0 = 0;
	public const int STATE_INIT_1 = 1;
	public const int STATE_INIT_2 = 2;
	public const int STATE_READY = 3;

	/// <summary>
	/// Half the width of a cell. markCell also uses it as the radius of its sphere sweep.
	/// </summary>
	public const float CELL_RADIUS = 80.0f;

	///////////////////////////////////////////////////////////////////////////


	private const int CELLS_PER_ITERATION = 64;


	/////////////////////////////////////////////////////////////////


	public int								m_state = STATE_INIT_0;
	/// <summary>
	/// Cursor for the next cell that doInitializeCostGridStep marks. It carries over between ticks
	/// and is reset to 0 once the last cell is done.
	/// </summary>
	private int								m_cellY = 0;
	private int								m_cellX = 0;

	public scriptGameController m_gameController = null;
	/// <summary>
	/// True where a cell is blocked. It is null until doInitializeMap finds at least one Land
	/// object.
	/// </summary>
	public bool[]							m_map = null;
	public int							m_mapNX = 0;
	public int							m_mapNY = 0;

	/// <summary>
	/// The min values are the world position of cell (0,0)'s corner. After init, max = min + N*160,
	/// so the bounds cover whole cells only.
	/// </summary>
	public float							m_mapMinX = 0.0f;
	public float							m_mapMinY = 0.0f;
	public float							m_mapMaxX = 0.0f;
	public float							m_mapMaxY = 0.0f;
	public float							m_mapDX = 0.0f;
	public float							m_mapDY = 0.0f;

	/// <summary>
	/// Cost per cell: 0 when free, 15 when a gravity field touched the cell's sweep, and 100 inside
	/// a stamped gravity-field disc.
	/// </summary>
	public float[]							m_expense = null;

	/// <summary>
	/// Set in Awake and cleared in OnDisable. The static markMap reads it, so calls with bots
	/// present need an enabled instance.
	/// </summary>
	private static scriptNavigationEngine	sm_this = null;

	///////////////////////////////////////////////////////////////////////////

	static private readonly byte[] EXPENSE_MASK =
	{
		2, 2, 2, 2, 2, 
		2, 7, 7, 7, 2, 
		2, 7, 0, 7, 2, 
		2, 7, 7, 7, 2, 
		2, 2, 2, 2, 2,
	};

	///////////////////////////////////////////////////////////////////////////

	private void Awake()
	{
		sm_this = this;
	}

	///////////////////////////////////////////////////////////////////////////

	private void OnDisable()
	{
		sm_this = null;
	}

	///////////////////////////////////////////////////////////////////////////

	private void FixedUpdate()
	{
		// With no AI bots, no step runs and the state stays where it is.
		if(scriptGameController.sm_aiBotsN <= 0)
		{
			return;
		}

		{
			switch(m_state)
			{
				case STATE_INIT_0: doInitializeMap(); break;
				case STATE_INIT_1: doInitializeCostGridStep(); break;
				case STATE_INIT_2: doInitializeParseObstacles(); break;

				case STATE_READY: break;

				default: break;
			}
		}
	}
	///////////////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	private void doInitializeParseObstacles()
	{
		List<Transform> instances = scriptEditorPhysicsObject.sm_instances;

		if((instances == null) || (instances.Count <= 0))
		{
			// With no physics objects, there is nothing to stamp and the state moves straight to
			// ready.
			m_state++;
			return;
		}

		foreach(Transform t in instances)
		{
			scriptEditorPhysicsObject physicsObject = t.GetComponent<scriptEditorPhysicsObject>();

			if(physicsObject.m_type != scriptEditorPhysicsObject.TYPE_GRAVITY_FIELD)
			{
				continue;
			}

			Vector3 pos = t.position;
			// The disc radius in world units is 13 times the object's scale.
			float radius = physicsObject.m_scale*13.0f;
			float x = pos.x;
			float y = pos.y;
			float minX = x - radius;
			float maxX = x + radius;
			float minY = y - radius;
			float maxY = y + radius;

			x -= m_mapMinX;
			y -= m_mapMinY;
			minX -= m_mapMinX;
			minY -= m_mapMinY;
			maxX -= m_mapMinX;
			maxY -= m_mapMinY;

			float ir2 = 1.0f / (CELL_RADIUS*2.0f);

			radius *= ir2;

			// The (int) cast truncates toward zero, so offsets just below the origin (e.g. -50/160
			// = -0.31) land in cell 0.
			int iCX = (int)(x*ir2);
			int iCY = (int)(y*ir2);
			int iMinX = (int)(minX*ir2);
			int iMinY = (int)(minY*ir2);
			int iMaxX = (int)(maxX*ir2);
			int iMaxY = (int)(maxY*ir2);

			// Example: a scale of 20 gives 260 units, which is 1.625 cells, so radius² is about
			// 2.64. Offsets (±1,±1) give 2 and pass, while (2,0) gives 4 and fails, so a 3x3 block
			// is marked.
			for(int i = iMinY; i <= iMaxY; i++)
			{
				for(int j = iMinX; j <= iMaxX; j++)
				{
					if((j < 0) || (i < 0) || (j >= m_mapNX) || (i >= m_mapNY))
					{
						continue;		// Out of bounds
					}

					int dx = j - iCX;
					int dy = i - iCY;

					// The distance is measured between cell indices, in cell units, not between
					// exact centres.
					if(dx*dx + dy*dy > radius*radius)
					{
						continue;
					}

					int xIndex = i*m_mapNX + j;
					// This overwrites the 0 or 15 written in the cost pass, so this pass has to
					// run after it.
					m_expense[xIndex] = 100.0f;
				}
			}
		}

		m_state++;
	}

	///////////////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void markMap(float pX, float pY, float radius)
	{
		if(scriptGameController.sm_aiBotsN <= 0)
		{
			return;
		}

		float minX = pX - radius;
		float maxX = pX + radius;
		float minY = pY - radius;
		float maxY = pY + radius;

		markMap(minX, minY, maxX, maxY);
	}

	///////////////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public static void markMap(float minX, float minY, float maxX, float maxY)
	{
		if(scriptGameController.sm_aiBotsN <= 0)
		{
			return;
		}

		// Before the grid exists, m_mapNX and m_mapNY are 0, so markCell rejects every cell.
		minX = minX - sm_this.m_mapMinX;
		minY = minY - sm_this.m_mapMinY;
		maxX = maxX - sm_this.m_mapMinX;
		maxY = maxY - sm_this.m_mapMinY;

		float ir2 = 1.0f / (CELL_RADIUS*2.0f);

		// Example: a region spanning 0..320 relative to the origin covers cells 0 to 2 inclusive,
		// because 320/160 = 2.
		int iMinX = (int)(minX*ir2);
		int iMinY = (int)(minY*ir2);
		int iMaxX = (int)(maxX*ir2);
		int iMaxY = (int)(maxY*ir2);

		for(int i = iMinY; i <= iMaxY; i++)
		{
			for(int j = iMinX; j <= iMaxX; j++)
			{
				// markCell rewrites the cost to 0 or 15, which removes any 100 stamped by
				// doInitializeParseObstacles.
				sm_this.markCell(j, i);
			}
		}
	}

	///////////////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	public void markCell(int cX, int cY)
	{
		if((cX < 0) || (cY < 0) || (cX >= m_mapNX) || (cY >= m_mapNY))
		{
			return;		// Out of bounds
		}

		float radius = CELL_RADIUS;
		float diameter = radius*2.0f;
		// Centre of the cell. For example, cX = 2 gives min + 320 + 80 = min + 400.
		float px = m_mapMinX + cX*diameter + radius;
		float py = m_mapMinY + cY*diameter + radius;

		bool block = false;
		bool nearPhysObj = false;

		// Sweeps a radius-80 sphere from z = -1000 along +z, so it hits anything in the cell's
		// column in front of that start point.
		RaycastHit[] rcHit = Physics.SphereCastAll(
			new Vector3(px, py, -1000.0f), 
			radius, 
			new Vector3(0.0f, 0.0f, 1.0f));

		int i;
		int rcHitN = rcHit.Length;

		for(i = 0; i < rcHitN; i++)
		{
			GameObject go = rcHit[i].transform.gameObject;
			string goTag = go.tag;

			if(goTag == "Land")
			{
				scriptLand land = go.GetComponent<scriptLand>();

				// Only land that is not water blocks a cell.
				if(land.m_type != scriptLand.TYPE_WATER)
				{
					block = true;
				}
			}
			else if(goTag == "PhysicsObject")
			{
				scriptEditorPhysicsObject physicsObject = go.GetComponent<scriptEditorPhysicsObject>();
				int type = physicsObject.m_type;

				// Dead physics objects and dead bullets are skipped, so their cells can clear on
				// re-marking.
				if(physicsObject.m_dead)
				{
					continue;
				}

				// Stars and mines block a cell, while gravity fields only raise its cost.
				if(	(type == scriptEditorPhysicsObject.TYPE_STAR)
					||
					(type == scriptEditorPhysicsObject.TYPE_MINE))
				{
					block = true;
				}
				else if(type == scriptEditorPhysicsObject.TYPE_GRAVITY_FIELD)
				{
					nearPhysObj = true;
				}
			}
			else if(goTag == "Bullet")
			{
				scriptBullet bullet = go.GetComponent<scriptBullet>();
				if(bullet.m_dead)
				{
					continue;
				}

				if(bullet.m_type == scriptBullet.TYPE_MINE)
				{
					block = true;
				}
			}
		}

		int xIndex = cY*m_mapNX + cX;

		// The block flag is recomputed from the hits alone, so a cell becomes free again once its
		// obstacle is gone.
		m_map[xIndex] = block;

		if(nearPhysObj)
		{
			m_expense[xIndex] = 15.0f;
		}
		else
		{
			m_expense[xIndex] = 0.0f;
		}
	}

	///////////////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	private void doInitializeCostGridStep()
	{
		// Caps the work at 64 cells per tick. A 20x15 grid of 300 cells finishes on the fifth
		// call.
		int stepLimit = CELLS_PER_ITERATION;
		int steps = 0;

		while(m_cellY < m_mapNY)
		{
			while(m_cellX < m_mapNX)
			{
				markCell(m_cellX, m_cellY);

				m_cellX++;
				steps++;

				// Returns mid-row with the cursor already pointing at the next cell to mark.
				if(steps >= stepLimit)
				{
					return;
				}
			}

			m_cellY++;
			m_cellX = 0;
		}

		m_cellY = 0;
		m_cellX = 0;
		m_state++;
	}

	///////////////////////////////////////////////////////////////////////////

	[Obfuscar.Obfuscate]
	private void doInitializeMap()
	{
		// Until the game is on, the state stays at STATE_INIT_0 and the step is retried each tick.
		if(!m_gameController.m_gameIsOn)
		{
			return;
		}

		// Initialize map area
		GameObject[] goA = GameObject.FindObjectsOfType(typeof(GameObject)) 
			as GameObject[];

		int goAN = goA.Length;
		int landsN = 0;
		// The bounds start at ±1e9, so the first sampled object replaces them.
		float minX = 1.0e9f;
		float minY = 1.0e9f;
		float maxX = -minX;
		float maxY = -minY;

		for(int i=0; i < goAN; i++)
		{
			GameObject go = goA[i];

			Vector3 p = go.transform.position;
			float px = p.x;
			float py = p.y;

			string tag = go.tag;
			float r;

			// Bases, spawn points and physics objects add only their position to the bounds.
			if((tag == "Base") || (tag == "SpawnPoint") || (tag == "PhysicsObject"))
			{
				if(minX > px)	minX = px;
				if(minY > py)	minY = py;
				if(maxX < px)	maxX = px;
				if(maxY < py)	maxY = py;
			}
			else if(tag == "Land")
			{
				scriptLand sL = go.GetComponent<scriptLand>();

				// The AABB is added to the object's position, so it is treated as relative to it.
				Rect aabb = sL.m_aabb;
				r = aabb.xMin + px;

				if(minX > r)	minX = r;

				r = aabb.yMin + py;

				if(minY > r)	minY = r;

				r = aabb.xMax + px;

				if(maxX < r)	maxX = r;

				r = aabb.yMax + py;

				if(maxY < r)	maxY = r;

				landsN++;
			}
		}

		// With no Land objects, the state jumps to ready and no grid is built.
		if(landsN <= 0)
		{
			m_state = STATE_READY;
			return;
		}

		float cellSize = CELL_RADIUS * 2.0f;
		// Adds two cells of padding on every side.
		float margin = cellSize * 2.0f;

		minX -= margin;
		minY -= margin;

		maxX += margin;
		maxY += margin;

		m_mapMinX = minX;
		m_mapMinY = minY;
		m_mapMaxX = maxX;
		m_mapMaxY = maxY;
		m_mapDX = maxX - minX;
		m_mapDY = maxY - minY;

		// Truncation drops any partial cell, and the extents are then shrunk to match. Example: DX
		// = 1000 gives NX = 6, DX = 960 and max = min + 960.
		m_mapNX = (int)(m_mapDX/cellSize);
		m_mapNY = (int)(m_mapDY/cellSize);

		m_mapDX = m_mapNX * cellSize;
		m_mapDY = m_mapNY * cellSize;

		m_mapMaxX = m_mapMinX + m_mapDX;
		m_mapMaxY = m_mapMinY + m_mapDY;

		int capacity = m_mapNY * m_mapNX;

		m_map = new bool[capacity];
		m_expense = new float[capacity];

		if((m_map == null) || (m_expense == null))
		{
			m_state = STATE_READY;
			return;
		}

		m_state++;
	}
}

/*
 * Plans a route across a grid of map cells from scriptNavigationEngine using A* on a background
 * thread. FindPath maps world coordinates to cell indexes and starts the search. It fills a
 * one-point path straight to the end instead when the engine is not ready, has no map, or either
 * point lies outside the map bounds. The worker resets reused node objects, then expands the
 * cheapest open node through its eight neighbours, skipping blocked cells and adding each cell's
 * expense. On success CopyPath writes world-space points into m_pathX and m_pathY; callers poll
 * m_state for STATE_DONE and read m_pathLength points.
 */
using UnityEngine;
using System.Threading;

public class scriptAStar : MonoBehaviour
{
	public const int STATE_IDLE = 0;
	public const int STATE_SEARCHING = 1;
	public const int STATE_DONE = 2;
	public const int STATE_NO_ROUTE = 3;

	public const int MAX_PATH_LENGTH = 2048;
	/// <summary>
	/// Indexed by dX*dX+dY*dY of a step: 1 for a straight move and 2 for a diagonal, giving step
	/// costs of 1 and the square root of 2.
	/// </summary>
	public static readonly float[] SQRT_TABLE = new float[] { 0.0f, 1.0f, 1.4142135f };

	/// <summary>
	/// Volatile because the worker thread writes it while other threads poll it.
	/// </summary>
	public volatile int m_state = STATE_IDLE;
	public float[] m_pathX = new float[MAX_PATH_LENGTH];
	public float[] m_pathY = new float[MAX_PATH_LENGTH];
	public scriptNavigationEngine m_sNE = null;

	private scriptMapNode[] m_mapNodes = null;
	private scriptMinHeap m_openSet = null;
	private Thread m_searchThread;

	private int m_sX;
	private int m_sY;
	private int m_eX;
	private int m_eY;
	private float m_endX;
	private float m_endY;
	private float m_startTime;
	public int m_pathLength;

	/// <summary>
	/// Returns true only when the one-point result is already in place; false means a search is
	/// already running or one has just been started.
	/// </summary>
	public bool FindPath(float sX, float sY, float eX, float eY)
	{
		if (m_state == STATE_SEARCHING)
			return false;
		m_state = STATE_SEARCHING;

		if (m_sNE.m_state != scriptNavigationEngine.STATE_READY || m_sNE.m_map == null)
		{
			// No path needed.
			m_pathX[0] = eX;
			m_pathY[0] = eY;
			m_pathLength = 1;
			m_state = STATE_DONE;
			return true;
		}

		float minMapX = m_sNE.m_mapMinX;
		float maxMapX = m_sNE.m_mapMaxX;
		float minMapY = m_sNE.m_mapMinY;
		float maxMapY = m_sNE.m_mapMaxY;

		if (sX < minMapX || sX > maxMapX || sY < minMapY || sY > maxMapY ||
			eX < minMapX || eX > maxMapX || eY < minMapY || eY > maxMapY)
		{
			// Outside of map--no valid path possible.
			m_pathX[0] = eX;
			m_pathY[0] = eY;
			m_pathLength = 1;
			m_state = STATE_DONE;
			return true;
		}

		m_endX = eX;
		m_endY = eY;

		// Shrink to map index.
		float inverseNodeSize = 0.00625f;

		// For example, a start 400 units past the map minimum gives 400 * 0.00625 = 2.5, which
		// truncates to cell 2.
		m_sX = (int)((sX - m_sNE.m_mapMinX) * inverseNodeSize);
		m_sY = (int)((sY - m_sNE.m_mapMinY) * inverseNodeSize);

		m_eX = (int)((eX - m_sNE.m_mapMinX) * inverseNodeSize);
		m_eY = (int)((eY - m_sNE.m_mapMinY) * inverseNodeSize);

		m_searchThread = new Thread(FindPathAStar);
		m_searchThread.Start();

		return false;
	}

	private void FindPathAStar()
	{
		m_startTime = scriptGameController.sm_timeSinceLevelLoad;

		int sX = m_sX;
		int sY = m_sY;
		int eX = m_eX;
		int eY = m_eY;

		int mNX = m_sNE.m_mapNX;
		int mNY = m_sNE.m_mapNY;

		// Initialize open set to empty and closed set to empty.
		scriptMapNode[] mapNodes = m_mapNodes;

		int mapNT = mNX * mNY;

		// Node objects are allocated on the first search and reused, so each search only resets
		// their fields below.
		if (mapNodes == null)
		{
			mapNodes = new scriptMapNode[mapNT];
			m_mapNodes = mapNodes;
			for (int i = 0; i < mapNT; i++)
				mapNodes[i] = new scriptMapNode();
		}

		if (m_openSet == null)
			m_openSet = new scriptMinHeap();
		scriptMinHeap openSet = m_openSet;

		int i0 = 0;
		for (int iY = 0; iY < mNY; iY++)
		{
			for (int iX = 0; iX < mNX; iX++)
			{
				scriptMapNode node = mapNodes[i0++];
				node.m_x = iX;
				node.m_y = iY;
				node.m_inClosed = false;
				node.m_inOpen = false;
				node.m_next = null;
				node.m_cameFrom = null;
			}
		}
		openSet.Reset();

		// Set start node into open set.

		int eXsX = eX - sX;
		int eYsY = eY - sY;

		scriptMapNode current = mapNodes[sY * mNX + sX];

		current.m_g = 0;
		current.m_f = current.m_g + (eXsX * eXsX + eYsY * eYsY);

		current.m_inOpen = true;
		openSet.Add(current);

		int coarseCounter = 0;

		// While the open set is not empty...
		while (!openSet.IsEmpty())
		{
			coarseCounter++;
			// Elapsed time is checked once every 101 expansions; after more than 2 seconds the
			// search gives up with a one-point path to the end.
			if (coarseCounter > 100)
			{
				if (scriptGameController.sm_timeSinceLevelLoad - m_startTime > 2f)
				{
					m_pathX[0] = m_endX;
					m_pathY[0] = m_endY;
					m_pathLength = 1;
					m_state = STATE_DONE;
					return;
				}
				coarseCounter = 0;
			}

			scriptMapNode best = openSet.ExtractFirst();
			best.m_inOpen = false;

			// If done...
			eXsX = eX - best.m_x;
			eYsY = eY - best.m_y;

			// A squared distance of at most 2 accepts the goal cell and any of its eight
			// neighbours; offsets (1,1), for example, give 2.
			if (eXsX * eXsX + eYsY * eYsY <= 2)
			{
				CopyPath(best);
				return;
			}

			best.m_inClosed = true;

			for (int dY = -1; dY < 2; dY++)
			{
				for (int dX = -1; dX < 2; dX++)
				{
					if (dX == 0 && dY == 0)
						continue;

					// If neighbor is reachable...
					int neighborY = best.m_y + dY;
					int neighborX = best.m_x + dX;
					if (neighborX < 0 || neighborX >= mNX || neighborY < 0 || neighborY >= mNY)
						continue;

					int neighbor = neighborY * mNX + neighborX;
					if (m_sNE.m_map[neighbor])
						continue;

					scriptMapNode neighborNode = mapNodes[neighbor];
					float g = best.m_g + SQRT_TABLE[dX * dX + dY * dY] + m_sNE.m_expense[neighbor];

					// A closed node reached more cheaply falls through to the next check and is
					// put back in the open set.
					if (neighborNode.m_inClosed && (g >= neighborNode.m_g))
						continue;

					if (!neighborNode.m_inOpen || (g < neighborNode.m_g))
					{
						neighborNode.m_cameFrom = best;
						neighborNode.m_g = g;
						eXsX = eX - neighborNode.m_x;
						eYsY = eY - neighborNode.m_y;
						neighborNode.m_f = g + Mathf.Sqrt(eXsX * eXsX + eYsY * eYsY);

						if (!neighborNode.m_inOpen)
						{
							neighborNode.m_inOpen = true;
							openSet.Add(neighborNode);
						}
					}

				} // for (dX)
			} // for (dY)

		} // while (!openSet.IsEmpty ())

		// No route found.

		m_pathX[0] = m_endX;
		m_pathY[0] = m_endY;
		m_pathLength = 1;
		m_state = STATE_DONE;
	}

	private void CopyPath(scriptMapNode current)
	{
		float mapMinX = m_sNE.m_mapMinX;
		float mapMinY = m_sNE.m_mapMinY;

		float halfNodeSizeSpacing = scriptNavigationEngine.CELL_RADIUS;
		float nodeSizeSpacing = halfNodeSizeSpacing * 2.0f;

		// The path is stored goal first: entry 0 is the exact end point, followed by cell centres
		// walking back through m_cameFrom toward the start.
		int i = 0;
		m_pathX[i] = m_endX;
		m_pathY[i] = m_endY;
		i++;

		while (current != null && i < MAX_PATH_LENGTH)
		{
			m_pathX[i] = mapMinX + (current.m_x * nodeSizeSpacing) + halfNodeSizeSpacing;
			m_pathY[i] = mapMinY + (current.m_y * nodeSizeSpacing) + halfNodeSizeSpacing;
			current = current.m_cameFrom;
			i++;
		}
		// Drops the last entry written, normally the start cell. A search ending at the start cell
		// writes the end point and the start cell, and the length drops to 1.
		if (i >= 2)
			i--;

		// The length is written before the volatile state, so a reader that sees STATE_DONE also
		// sees the finished path.
		m_pathLength = i;
		m_state = STATE_DONE;
	}
}

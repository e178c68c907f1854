using UnityEngine;

/// <summary>
/// Builds a cave level on a dX by dY grid, row-major (index = y * dX + x), then serialises it.
/// Generate must run before GetLevelAsString.
/// </summary>
public class scriptLevelGenerator {

	public static bool sm_running = false;
	
	private const int FORM_BLOCK = 0;
	private const int FORM_TL = 1;
	private const int FORM_TR = 2;
	private const int FORM_BL = 3;
	private const int FORM_BR = 4;

	private int m_dX;
	private int m_dY;

	private int[] m_levelData;
	private int[] m_levelDataType;
	private int[] m_levelDataForm;
	private int[] m_levelMask;

	public System.Random m_random;
	
	public int m_newMinerChance;
	
	public int m_mined; //how many places have been mined-out
	
	public int m_playersN;
	public int m_theme;
	public int m_gunTurrets, m_rocketTurrets, m_ufos;
	
	public float m_caveSizePct;
	
	public bool m_bad = false; // level couldn't be generated properly
	
	/// <summary>
	/// A random-walk digger. Each Mine call tries up to 16 random steps and digs the first
	/// still-solid cell it reaches.
	/// </summary>
	private struct Miner {
		public int m_pX;
		public int m_pY;
		
		public int m_dX;
		public int m_dY;
		
		public bool m_active;
		
		[Obfuscar.Obfuscate]
		public void SetMiner(int pX, int pY, bool active, int dX, int dY) {
			m_pX = pX;
			m_pY = pY;
			m_dX = dX;
			m_dY = dY;
			m_active = active;
		}
		
		[Obfuscar.Obfuscate]
		public bool Mine(int[] levelData, scriptLevelGenerator levelGenerator) {
			
			// r is always 0..3, so the else branch that retries the step never runs.
			for (int i = 0; i < 16; i++) {
				
				int r = levelGenerator.m_random.Next(0, 4);
				
				int cx = m_pX;
				int cy = m_pY;
				
				if (r == 0) {
					cy -= 1;
				} else 
				if (r == 1) {
					cy += 1;
				} else
				if (r == 2) {
					cx -= 1;
				} else
				if (r == 3) {
					cx += 1;
				} else {
					i--;
					continue;
				}
				
				// Clamping keeps miners two cells from every edge, so the 8-neighbour smoothing
				// below never reads outside the arrays.
				cx = Mathf.Clamp(cx, 2, m_dX - 3);
				cy = Mathf.Clamp(cy, 2, m_dY - 3);
				
				int ci = cy * m_dX + cx;
				
				if (levelData[ci] != 0) {
					// not mined yet
					
					m_pX = cx;
					m_pY = cy;
					
					levelData[ci] = 0; // mine
					levelGenerator.m_mined += 1;
					
					
					int r2 = levelGenerator.m_random.Next(0, 101);
					if (r2 < levelGenerator.m_newMinerChance) {
						return true; // success, we mined, and a new miner should be created
					} else {
						return false; // success, we mined but new miner should not be created
					}
					
				} else {
					// On the last failed attempt the miner still moves, so a reactivated miner
					// starts from a different cell.
					if (i == 15) {
						// last attempt
						m_pX = cx;
						m_pY = cy;
					}
				}
				
			}
			
			
			// A miner that found only dug cells in 16 tries goes idle until Generate reactivates
			// it.
			m_active = false;
			
			return false; // couldn't mine
		}
		
		[Obfuscar.Obfuscate]
		public void Reactivate() {
			m_active = true;
		}
		
	}
	
	private Miner[] m_miners;
	private int m_minersN;
	
	
	private float m_dXY = 0;
	private float m_mXY = 0;
	
	[Obfuscar.Obfuscate]
	public void Generate(int dX, int dY, int playersN, int newMinerChance, float caveSizePct, int theme, int gunTurrets, int rocketTurrets, int ufos) {
		scriptLevelGenerator.sm_running = true;
		
		m_dX = dX;
		m_dY = dY;
		m_theme = theme;
		
		m_playersN = playersN;
		
		m_newMinerChance = newMinerChance;
		
		
		m_gunTurrets = gunTurrets;
		m_rocketTurrets = rocketTurrets;
		m_ufos = ufos;
		m_caveSizePct = caveSizePct;
		
		// Target number of dug cells, e.g. 64 x 48 with caveSizePct 0.4 gives 1228.
		int minedEnough = (int)((float)dX * dY * caveSizePct);
		
		m_random = new System.Random();
		m_levelData = new int[dX * dY];
		m_levelDataType = new int[dX * dY];
		m_levelDataForm = new int[dX * dY];
		m_levelMask = new int[dX * dY];
		
		int levelDefaultBlockType = scriptLand.TYPE_BORDER_STONE;
		
		
		for (int i = 0; i < dX * dY; i++) {
			m_levelData[i] = 1;
			
			m_levelDataType[i] = levelDefaultBlockType;
			m_levelDataForm[i] = FORM_BLOCK;
			m_levelMask[i] = 0;
		}
		
		// One miner per 16 cells, e.g. 64 x 48 allows 192 miners.
		int minersMax = (int)(((float)dX * dY) / 16);
		m_miners = new Miner[minersMax];
		
		m_minersN = 1;
		
		
		// Counts the centre cell dug just below.
		m_mined = 1;
		
		
		// start from middle
		m_levelData[(dY >> 1) * dX + (dX >> 1)] = 0; // mark as mined
		
		// SetMiner takes dX and dY as the step direction, but Mine reads them as grid width and
		// height for clamping.
		m_miners[0].SetMiner(dX >> 1, dY >> 1, true, m_dX, m_dY);
		
		int reactivateCounter = 0;
		
		bool mining = true;
		while (mining) {
			
			
			int activeCount = 0;
			
			// mine with active miners
			for (int i = 0; i < m_minersN; i++) {
				
				if (m_miners[i].m_active) {
					
					bool newMiner = m_miners[i].Mine(m_levelData, this);
					
					if (newMiner) {
						// Spawning stops at minersMax; the loop below then ends generation even if
						// minedEnough was not reached.
						if (m_minersN < minersMax) {
							m_miners[m_minersN++].SetMiner(m_miners[i].m_pX, m_miners[i].m_pY, true, m_dX, m_dY);
						}
					}
					
				}
				
				if (m_miners[i].m_active) {
					activeCount++;
				}
				
				if (m_mined > minedEnough) {
					mining = false;
					break;
				}
				
			}
			
			if (m_minersN >= minersMax) {
				// we have used so many miners that there's not going to be enough place for next miner to be created
				break;
			}
			
			// When every miner is stuck, one random miner is revived so digging continues instead
			// of stopping early.
			if (activeCount <= 0) {
				
				// all miners are inactive, reactivate
				int i = m_random.Next(0, m_minersN);
				m_miners[i].Reactivate();
				
				reactivateCounter++;
				
			}
			
			
			
		}
		
		// Same array as m_levelData, not a copy, so every pass below edits the level in place.
		int[] newArray = m_levelData;
		
		float[] interpolatedData = new float[dX * dY];
		
		for (int i = 0; i < dX * dY; i++) {
			interpolatedData[i] = 1.0f;
		}
		
		// Each smoothed value is the fraction of solid cells among the 8 neighbours, e.g. 3 solid
		// gives 0.375. Outer two rows and columns stay at 1.
		for (int y = 2; y < (dY - 2); y++) {
			float interpolationMultiplier = 1.0f/8.0f;
			
			for (int x = 2; x < (dX - 2); x++) {
				int i = y * m_dX + x;
				
				int a = newArray[i-1] + newArray[i+1] + 	newArray[i-dX] + newArray[i+dX] + 	newArray[i-1-dX] + newArray[i-1+dX] + 	newArray[i+1-dX] + newArray[i+1+dX];
				
				interpolatedData[i] = a * interpolationMultiplier;
			}
		}
	
		// test if we should remove artifacts
		int solidCount = 0;
		// A solid cell with 40% or fewer solid neighbours (3 of 8 or fewer) is dug out.
		for (int i = 0; i < dX * dY; i++) {
			if (newArray[i] == 1 && interpolatedData[i] > 0.4f) { // more than 40% of blocks around it are solid
				newArray[i] = 1; // place block
			} else {
			if (newArray[i] == 1) {
					solidCount++;
				}
				newArray[i] = 0; // no block
			}
		}
		
		// Runs in scan order, so a removal can change checks on later cells in the same pass.
		for (int y = 2; y < (dY - 2); y++) {
			for (int x = 2; x < (dX - 2); x++) {
				int i = y * m_dX + x;
				
				if (newArray[i] == 1) {
					
					if ((newArray[i-1] == 0 && newArray[i+1] == 0) ||
					    (newArray[i-m_dX] == 0 && newArray[i+m_dX] == 0)
					    ) {
						
						// remove also because tunnel has to be at least 2 blocks wide
						
						newArray[i] = 0; // remove
					}
					
				}
				
			}
		}
		
		for (int y = 2; y < (dY - 2); y++) {
			for (int x = 2; x < (dX - 2); x++) {
				int i = y * m_dX + x;
				
				if (newArray[i] == 1) {
					
					if (
					    newArray[i-1] == 0 &&
					    newArray[i+1] == 0 &&
					    newArray[i-m_dX] == 0 &&
					    newArray[i+m_dX] == 0
					    ) {
						newArray[i] = 0; // remove
					}
					
				}
				
			}
		}
		
		
		// 1 when a row has no dug cell at all.
		int[] hasBlocksY = new int[dY];
		for (int y = 0; y < dY; y++) {
			hasBlocksY[y] = 1; // default is true
			
			int index = y * m_dX;
			for (int x = 0; x < dX; x++) {
				if (newArray[index++] == 0) {
					hasBlocksY[y] = 0;
					break;
				}
			}
		}
		
		// check horizontal borders
		for (int y = 0; y < (dY >> 1); y++) {
			if (
				hasBlocksY[y] == 1 &&
				hasBlocksY[y + 1] == 1 &&
				hasBlocksY[y + 2] == 1
				)
			{
				
				// remove all blocks from this line
				int index = y * dX;
				for (int x = 0; x < dX; x++) {
					newArray[index++] = -1;
				}
				
			} else {
				break;
			}
		}
		
		// check horizontal borders
		for (int y = dY - 1; y > (dY >> 1); y--) {
			if (
				hasBlocksY[y] == 1 &&
				hasBlocksY[y - 1] == 1 &&
				hasBlocksY[y - 2] == 1
				)
			{
				
				// remove all blocks from this line
				int index = y * dX;
				for (int x = 0; x < dX; x++) {
					newArray[index++] = -1;
				}
				
			} else {
				break;
			}
		}
		
		
		
		int[] hasBlocksX = new int[dX];
		for (int x = 0; x < dX; x++) {
			hasBlocksX[x] = 1; // default is true
			
			int index = x;
			for (int y = 0; y < dY; y++) {
				if (newArray[index] == 0) {
					hasBlocksX[x] = 0;
					break;
				}
				index += dX;
			}
		}
		
		// check vertical borders
		for (int x = 0; x < (dX >> 1); x++) {
			if (
				hasBlocksX[x] == 1 &&
				hasBlocksX[x + 1] == 1 &&
				hasBlocksX[x + 2] == 1
				)
			{
				
				// remove all blocks from this line
				int index = x;
				for (int y = 0; y < dY; y++) {
					newArray[index] = -1;
					index += dX;
				}
				
			} else {
				break;
			}
		}
		
		// check vertical borders
		for (int x = dX - 1; x > (dX >> 1); x--) {
			if (
				hasBlocksX[x] == 1 &&
				hasBlocksX[x - 1] == 1 &&
				hasBlocksX[x - 2] == 1
				)
			{
				
				// remove all blocks from this line
				int index = x;
				for (int y = 0; y < dY; y++) {
					newArray[index] = -1;
					index += dX;
				}
				
			} else {
				break;
			}
		}
		
		
		
		int[] levelMask = m_levelMask;
		
		// generate level mask data
		// this is used to hang the terrain.
		// if terrain is straight-up it will be 0, else 1. So we look for continuous regions of 1, and hang them
		
		for (int y = 2; y < (dY - 2); y++) {
			
			// For each row, dug cells between the first and last non-empty cell are marked in the
			// mask; these are the enclosed air cells used for flying enemies.
			int x = 0;
			for ( ; x < dX; x++) {
				
				int e = y * m_dX + x;
				
				if (newArray[e] != 0) {
					break;
				}
				
			}
			
			int i = dX - 1;
			for ( ; i >= 0; i--) {
				
				int e = y * m_dX + i;
				
				if (newArray[e] != 0) {
					break;
				}
				
			}
			
			for ( ; x < i; x++) {
				
				int e = y * m_dX + x;
				
				if (newArray[e] == 0) {
					levelMask[e] = 1;
				}
				
			}
			
		}
		
		
		
		
		// Recounts only cells equal to 0; cells set to -1 by border trimming are not counted.
		m_mined = GetMinedCount();
		
		
		
		int[] newDataType = m_levelDataType;
		int[] newDataForm = m_levelDataForm;
		
		int levelDefaultForm = 2;
		
		// generate data types and forms
		for (int y = 2; y < (dY - 2); y++) {
			for (int x = 2; x < (dX - 2); x++) {
				int i = y * m_dX + x;
				
				if (newArray[i] == 1) {
					
					int c1 = newArray[i + 1];
					int c2 = newArray[i - 1];
					
					// A solid cell gets a sloped form when empty on one side and on the diagonal
					// and vertical next to it, and solid on the opposite side. The first match
					// wins.
					if (c2 <= 0 && newArray[i - 1 - dX] <= 0 && newArray[i - dX] <= 0 && c1 > 0) {
						newDataForm[i] = FORM_TL;
					} else 
					if (c1 <= 0 && newArray[i + 1 - dX] <= 0 && newArray[i - dX] <= 0 && c2 > 0) {
						newDataForm[i] = FORM_TR;
					} else
					if (c1 <= 0 && newArray[i + 1 + dX] <= 0 && newArray[i + dX] <= 0 && c2 > 0) {
						newDataForm[i] = FORM_BR;
					} else 
					if (c2 <= 0 && newArray[i - 1 + dX] <= 0 && newArray[i + dX] <= 0 && c1 > 0) {
						newDataForm[i] = FORM_BL;
					}
					
				}
				
			}
		}
		
		
		
		// Dark cave theme fills the bottom four rows with lava blocks and resets their form and mask.
		if (theme == scriptGeneratorSettings.THEME_DARK_CAVE) {
			// dark cave theme - add lava
			int newDataType2 = scriptLand.TYPE_LAVA;
			for (int y = dY - 1; y > dY - 5; y--) {
				int i = y * dX;
				
				for (int x = 0; x < dX; x++) {
					
					if (newArray[i] == 0) {
						newArray[i] = 1;
						newDataType[i] = newDataType2;
						
						levelMask[i] = 0;

					}
					
					newDataForm[i] = FORM_BLOCK;
					
					i++;
				}
			}
		}
		



	}
	[Obfuscar.Obfuscate]
	public float GetMinedPercentage() {
		float minedCount = GetMinedCount();
		float c = minedCount / (m_dX * m_dY);
		
		return c;
	}
	[Obfuscar.Obfuscate]
	public int GetMinedCount() {
		int minedCount = 0;
		
		for (int i = 0; i < (m_dX * m_dY); i++) {
			if (m_levelData[i] == 0) {
				minedCount++;
			}
		}
		
		return minedCount;
	}
	
	// return level in a string format
	[Obfuscar.Obfuscate]
	public string GetLevelAsString() {
		
		int bgmID = 0;
		int gravity = 0;
		
		int backgroundID = 0;
		
		// Each theme sets the background, gravity and music written to the header.
		if (m_theme == scriptGeneratorSettings.THEME_ALIEN_WORLD) {
			backgroundID = 0;
			gravity = 40;
			bgmID = 3;
		}
		
		if (m_theme == scriptGeneratorSettings.THEME_DARK_CAVE) {
			backgroundID = 1;
			gravity = 60;
			bgmID = 2;
		}
		
		if (m_theme == scriptGeneratorSettings.THEME_DEEP_SPACE) {
			backgroundID = 2;
			gravity = 15;
			bgmID = 0;
		}
		
		if (m_theme == scriptGeneratorSettings.THEME_TOY_LAND) {
			backgroundID = 3;
			gravity = 40;
			bgmID = 1;
		}
		
		
		string d = "cam;0.000;0.000;1600.000;scr;1;1;gra;" + gravity + ";bim;" + backgroundID + ";bgm; " + bgmID + ";";
		

		// Each cell is 350 units wide; the half-size plus one overlaps neighbouring blocks by one
		// unit on each side.
		float size = 350;
		float size2 = size * 0.5f + 1;
		
		m_dXY = size;
		m_mXY = size2;

		string f2SMXY = f2S(-size2, 1);
		string F2SXY = f2S(size2, 1);
		
		int[] levelData = m_levelData;
		int[] levelDataType = m_levelDataType;
		int[] levelDataForm = m_levelDataForm;
		int[] levelMask = m_levelMask;
		
		int dX = m_dX;
		int dY = m_dY;
		
		int dX2 = dX >> 1;
		int dY2 = dY >> 1;
		
		
		// Theme 3 swaps the default stone type for 7, so spawn detection below uses the swapped
		// type.
		int defaultLevelDataType = scriptLand.TYPE_BORDER_STONE;
		if (m_theme == scriptGeneratorSettings.THEME_TOY_LAND) {
			int c2 = dX * dY;
			int v = scriptLand.TYPE_RUBBER;
			for (int n = 0; n < c2; n++) {
				if (levelDataType[n] == defaultLevelDataType) {
					levelDataType[n] = v;
				}
			}
			defaultLevelDataType = v;
		}
		
		int i = 0;
		float processedBlocks = 0;
		for (int y = 0; y < dY; y++) {
			
			for (int x = 0; x < dX; x++) {
				
				
				int blockType = levelData[i];
				
				if (blockType == 1) {
					// there's a block
					
					
					int blockSubType = levelDataType[i];
					
					// Grid position becomes world position centred on the middle cell, with y
					// flipped so rows grow downward.
					float x1 = (x - dX2) * size;
					float y1 = -(y - dY2) * size;
					
					d += "aA;" + f2S(x1, 1) + ";" + f2S(y1, 1) + ";" + blockSubType + ";" + scriptMisc.FloatToString(processedBlocks, 3) + ";";
					
					int bForm = levelDataForm[i];
					
					// Plain blocks are merged with up to 5 more matching cells to the right into
					// one polygon, e.g. 3 matches give 4 + 2*2 = 8 vertices.
					if (bForm == FORM_BLOCK) {
						
						// find out how many neighbours to the right are same
						
						int cx = x; // current x
						int mc = i; // current index in arrays
						
						int fdx = 0; // matching neighbours
						while (cx < dX && fdx < 6) {
							
							if (levelData[mc] == 1 && levelDataType[mc] == blockSubType && levelDataForm[mc] == bForm) {
								mc ++;
								cx ++;
								fdx ++;
							} else {
								break;
							}
							
						}
						cx--;
						
						int xLength = cx - x;
						
						d += "" + (4 + xLength * 2) + ";";
						d += f2SMXY + ";" + f2SMXY + ";";
						
						xLength++;
						
						float px = size2;
						
						for (int n = 0; n < xLength; n++) {
							d += "" + f2S(px, 1) + ";" + f2SMXY + ";";
							px += size;
						}
						
						for (int n = 0; n < xLength; n++) {
							px -= size;
							d += "" + f2S(px, 1) + ";" + F2SXY + ";";
						}
						
						d += "" + f2SMXY + ";" + F2SXY + ";";
						
						// Moves i and x past the merged cells; the loop's own increments step past
						// the last one.
						xLength-=1;
						
						i += xLength;
						x += xLength;
						
					} else
					
					if (bForm == FORM_TL) {
						d += "3;";
						d += f2SMXY + ";" + f2SMXY + ";";
						d += F2SXY + ";" + f2SMXY + ";";
						d += F2SXY + ";" + F2SXY + ";";
					} else
					if (bForm == FORM_TR) {
						d += "3;";
						d += F2SXY + ";" + f2SMXY + ";";
						d += f2SMXY + ";" + f2SMXY + ";";
						d += f2SMXY + ";" + F2SXY + ";";
					} else
					if (bForm == FORM_BL) {
						d += "3;";
						d += f2SMXY + ";" + F2SXY + ";";
						d += F2SXY + ";" + F2SXY + ";";
						d += F2SXY + ";" + f2SMXY + ";";
					} else
					if (bForm == FORM_BR) {
						d += "3;";
						d += F2SXY + ";" + F2SXY + ";";
						d += f2SMXY + ";" + F2SXY + ";";
						d += f2SMXY + ";" + f2SMXY + ";";
					}
					
					// Per-block value written to each block record, reset to 0 after a row once it
					// exceeds 10.
					processedBlocks += 0.011f;
				}
				
				i ++;
			}
			
			
			if (processedBlocks > 10) {
				 processedBlocks = 0;
			}
		}
		
		// find places for spawn points and air units
		
		int sp = 0;
		int[] sx = new int[dX * dY];
		int[] sy = new int[dX * dY];
		
		int an = 0;
		int[] ax = new int[dX * dY];
		int[] ay = new int[dX * dY];
		
		for (int j = 2; j < (dY - 2); j++) {
			for (int e = 2; e < (dX - 2); e++) {
				int idx = j * dX + e;
				int k = idx + dX;
				
				// A spawn place is a dug cell resting on a plain default-type block. It is set to
				// -1 so a cell is used only once.
				if (levelData[idx] == 0 && levelData[k] == 1 && levelDataType[k] == defaultLevelDataType && levelDataForm[k] == FORM_BLOCK) {
					
					levelData[idx] = -1; // mark as spawn point already
					sx[sp] = e;
					sy[sp] = j;
					sp++;
					
				} else 
					
				if (levelMask[idx] == 1 && levelDataForm[k] == FORM_BLOCK) {
					ax[an] = e;
					ay[an] = j;
					an++;
				}
				
			}
		}
		
		
		// create regular player spawns
		for (int p = 0; p < m_playersN; p++) {
			
			
			int r = -1;
			int attempts = 0;
			while (true) {
				
				// Random picks that hit a used place retry; after 64 misses the level is flagged
				// bad. With no spawn place at all, every pick misses.
				r = m_random.Next(0, sp);
				
				if (sp > 0 && sx[r] >= 0) {
					// yes, this is a good place
					
					float px = (sx[r] - dX2) * size;
					float py = -(sy[r] - dY2) * size - size2;
					
					sx[r] = -1; // mark as not so good place so that goods wont be generated here later
					
					// Writes a player spawn and two related items offset from the floor point.
					d += "a2;" + f2S(px, 1) + ";" + f2S(py + 8, 1) + ";0;50;";
					d += "b;" + f2S(px + 145.0f, 1) + ";" + (f2S(py + 33.0f + 5.0f, 1)) + ";";
					d += "a1;" + f2S(px, 1) + ";" + (f2S(py + 30.0f + 5.0f, 1)) + ";";
					
					break;
				} else {
					attempts++;
					if (attempts > 64) {
						
						m_bad = true;
						
						// could not place item!
						break;
					}
				}
			}
		}
		
		
		
		if (m_gunTurrets > 0) {
			d += AddPhysicsObjects(m_gunTurrets, scriptEditorPhysicsObject.TYPE_TURRET_GUN, sx, sy, sp);
		}
		if (m_rocketTurrets > 0) {
			d += AddPhysicsObjects(m_rocketTurrets, scriptEditorPhysicsObject.TYPE_TURRET_ROCKET, sx, sy, sp);
		}
		if (m_ufos > 0) {
			d += AddPhysicsObjects(m_ufos, scriptEditorPhysicsObject.TYPE_UFO, ax, ay, an, 2);
		}
		
		
		return d;
	}
	
	[Obfuscar.Obfuscate]
	private string AddPhysicsObjects(int amount, int type, int[] placesX, int[] placesY, int placesN, int amountMultiplier = 1) {
		
		// Count comes from the settings tables indexed by amount, so amount must be a valid index
		// into both.
		int n = m_random.Next(
			scriptGeneratorSettings.AMOUNTS_MIN[amount] * amountMultiplier,
			scriptGeneratorSettings.AMOUNTS_MAX[amount] * amountMultiplier + 1);
		
		string newData = string.Empty;
		
		
		int mid2 = m_dX >> 1;
		int mid2y = m_dY >> 1;
		
		float dXY = m_dXY;
		float mXY = m_mXY;
		
		if (n > placesN) {
			// not enough spaces to place all spawnpoints
			m_bad = true;
			return newData;
		}
		
		for (int i = 0; i < n; i++) {
			
			int r = -1;
			int attempts = 0;
			while (true) {
				
				r = m_random.Next(0, placesN);
				
				if (placesX[r] >= 0) {
					// yes, this is a good place
					
					float px = (placesX[r] - mid2) * dXY;
					float py = -(placesY[r] - mid2y) * dXY;
					
					// Turrets sit on the floor cell below, so they are shifted down by half a
					// block.
					if (type == scriptEditorPhysicsObject.TYPE_TURRET_GUN || type == scriptEditorPhysicsObject.TYPE_TURRET_ROCKET) {
						// mg turrets and rocket turrets are inverted
						py = py - mXY;
					}
					
					placesX[r] = -1; // mark as not so good place so that goods wont be generated here later
					
					newData += "a3+;" + f2S(px, 1) + ";" + f2S(py + 80, 1) + ";" + type + ";30;0;1;";
					
					break;
				} else {
					attempts++;
					if (attempts > 64) {
						
						m_bad = true;
						
						// could not place item!
						return newData;
					}
				}
			}
		}
		
		return newData;
	}
	
	[Obfuscar.Obfuscate]
	private static string f2S(float val, int decimals = 1) {
		
		return string.Empty + (int)val;
	} 
	
}

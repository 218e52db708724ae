/*
 * Loads 2D points from a text resource into a PointGrid and hands out groups of nearby points.
 * Start builds the grid over a unit box centered at the origin, so only points with x and y
 * between -0.5 and 0.5 are kept, then reads the file. GetPoints walks fixed cell offsets around a
 * random start cell and returns each point relative to the first one found.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class StaticPointSource : MonoBehaviour
{
	[SerializeField]
	private string		m_pointFilePath	= null;

	private PointGrid	m_grid	= null;

	[SerializeField]
	private int	m_gridX	= 50;
	[SerializeField]
	private int	m_gridY	= 50;

	public int GridX
	{
		get { return m_gridX; }
	}

	public int GridY
	{
		get { return m_gridY; }
	}

	public PointGrid  Gird
	{
		get { return m_grid; }
	}

	private void Start()
	{
		m_grid	= new PointGrid(new Bounds(Vector3.zero, Vector3.one), m_gridX, m_gridY);

		LoadPoints(m_pointFilePath);
	}

	/// <summary>
	/// Lines starting with '#' are skipped. Other lines need at least two single-space-separated
	/// invariant-culture numbers, and extra entries are ignored. A malformed number makes
	/// Single.Parse throw.
	/// </summary>
	private void LoadPoints(string	path)
	{
		int	count	= 0;

		TextAsset		asset	= UnityEngine.Resources.Load(path) as TextAsset;
		if (asset != null)
		{
			MemoryStream	stream	= new MemoryStream(asset.bytes);
			StreamReader	reader	= new StreamReader(stream);
		
			while (!reader.EndOfStream)
			{
				string	line	= reader.ReadLine();
				if (line.Length > 0 && line[0] == '#')
				{
					// # denotes comment
					continue;
				}

				string[]	entries	= line.Split(' ');

				if (entries.Length >= 2)
				{
					Vector2	pos	= new Vector2();

					pos.x	= Single.Parse(entries[0], System.Globalization.CultureInfo.InvariantCulture);
					pos.y	= Single.Parse(entries[1], System.Globalization.CultureInfo.InvariantCulture);

					m_grid.AddPoint(pos);

					count++;
				}
			}

			reader.Close();
			stream.Close();
			
		}
		else
		{
			Debug.LogError("unable to load static point list");
		}

		// The asset is unloaded once read; the points live on in the grid.
		Resources.UnloadAsset(asset);
	}

	public Vector2[] GetPoints(int targetCount)
	{
		Vector2[]	points	= new Vector2[targetCount];

		// Offsets reach 4 cells, so with the default 50-cell grid, start cells 10 to 39 keep every
		// visited cell inside.
		int	border			= 10;
		int	startCellX		= UnityEngine.Random.Range(border, m_gridX - border);
		int	startCellY		= UnityEngine.Random.Range(border, m_gridY - border);
		bool	firstPoint		= true;
		Vector2	root			= Vector2.zero;

		int	i	= 0;
		int	j	= 0;
		while (i < targetCount && j < m_preCalcX.Length)
		{
			// Visits one cell per step until targetCount points are found or the offset tables
			// end; then only the points found are returned.
			LinearGenPoints(j, ref i, ref points, ref root, startCellX, startCellY, ref firstPoint, targetCount);
			j++;
		}

		Array.Resize(ref points, i);
		return points;
	}

	private void LinearGenPoints(int j, ref int i, ref Vector2[] points, ref Vector2 root, int startCellX, int startCellY, ref bool firstPoint, int targetCount)
	{
		int		x	= 0;
		int		y	= 0;

		GetPreCalcPoint(j, out x, out y);
		j++;

		int	gcX	= startCellX + x;
		int	gcY	= startCellY + y;

		List<Vector2>	cell	= m_grid.GetCell(gcX, gcY);

		// Visit points from grid cell in linear sequence
		foreach (Vector2 p in cell)
		{
			// The root is set before the count check, so the first returned point is always (0,0).
			if (firstPoint)
			{
				root		= p;
				firstPoint	= false;
			}

			if (i >= targetCount)
			{
				break;
			}

			points[i]	= p - root;
			i++;
		}
	}

	#region Pre-Cal

	// The pattern of cells from which to select points from.
	// Iterate through the cells in clock-like order
	private	int[]	m_preCalcX	=
	{
		0,
		0,
		1,
		1,	1,
		0,	-1,	-1,	-1,
		-1,	0,	1,	2,	2,	2,	2,	2,
		1,	0,	-1,	-2,	-2,	-2,	-2,	-2,	-2,	-1,
		0,	1,	2,	3,	3,	3,	3,	3,	3,	3,	2,	1,	0,	-1,	-2,	-3,	-3,	-3,	-3,	-3,	-3,	-3,	-3,	-2,	-1,
		0,	1,	2,	3,	4,	4,	4,	4,	4,
	};

	/// <summary>
	/// Read in pairs with m_preCalcX by the same index; GetPoints bounds its loop by m_preCalcX
	/// alone, so both tables must keep the same length.
	/// </summary>
	private	int[]	m_preCalcY	=
	{
		0,
		1,
		1,	0,	-1,	-1,	-1,
		0,
		1,	2,	2,	2,	2,	1,	0,	-1,	-2,	-2,	-2,	-2,	-2,	-1,
		0,	1,	2,	3,	3,	3,	3,	3,	2,	1,	0,	-1,	-2,	-3,	-3,	-3,	-3,	-3,	-3,	-3,	-3,	-2,	-1,
		0,	1,	2,	3,	4,	4,	4,	4,	4,	4,	4,	4,	3,	2,	1,	0,
	};

	private void GetPreCalcPoint(int i, out int x, out int y)
	{
		x	= m_preCalcX[i];
		y	= m_preCalcY[i];
	}
#endregion
}

/*
 * Produces sets of 2D points from a StaticPointSource grid. It takes them ring by ring from cell
 * offsets around a random start cell, and gives every point relative to the first point taken (the
 * root). The rings come from m_preCalcBulk, which is either the built-in table or one read in
 * Start from a tab-separated text resource; that load also resets m_border. GetPoints fills a
 * fixed-size array through BulkGenPoints, sharing the counter, root and first-point flag by ref,
 * while GetPointEnumerator yields a similar sequence lazily. Within a ring, points are either
 * shuffled or ordered by distance from the root.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class PatterPointGenerator : MonoBehaviour
{
	[SerializeField]
	private StaticPointSource m_source	= null;

	[SerializeField]
	private string m_spawnPatternFile	= null;

	[SerializeField]
	private bool m_globalPattern	= false;

	[SerializeField]
	private bool m_sortPointsRandom	= false;

	/// <summary>
	/// Cells kept clear of the grid edge when the start cell is picked. With 10 and a 50-cell grid,
	/// Random.Range's exclusive upper end gives start cells 10 to 39, so the built-in rings, which
	/// reach at most 7 cells out, stay inside the grid.
	/// </summary>
	private int m_border	= 10;
	
	/// <summary>
	/// Registering in Awake makes the generator visible before other components' Start, but
	/// m_source and the pattern file are only set up in Start.
	/// </summary>
	private void Awake()
	{
		if (m_globalPattern)
		{
			Services.PointGenerator	= this;
		}
	}

	private void Start()
	{
		if (m_source == null)
		{
			m_source	= GetComponent<StaticPointSource>();
		}

		// A null result from a failed load keeps the built-in rings.
		if (!String.IsNullOrEmpty(m_spawnPatternFile))
		{
			int[][,]	pattern	= LoadPatternFile(m_spawnPatternFile);
			if (pattern != null)
			{
				m_preCalcBulk	= pattern;
			}
		}
	}

	/// <summary>
	/// Keeps pulling rings until targetCount points are filled or the rings run out; then only the
	/// points found are returned.
	/// </summary>
	public Vector2[] GetPoints(int targetCount)
	{
		Vector2[]	points	= new Vector2[targetCount];

		int	border			= m_border;
		// The start cell is drawn anew on each call; m_source's grid is built in its own Start and
		// must exist before this runs.
		int	startCellX		= UnityEngine.Random.Range(border, m_source.GridX - border);
		int	startCellY		= UnityEngine.Random.Range(border, m_source.GridY - border);
		bool	firstPoint	= true;
		Vector2	root		= Vector2.zero;

		int	i	= 0;
		int	j	= 0;
		// Unlike the enumerator, this loop does not stop at an empty ring; an empty ring just adds
		// nothing.
		while (i < targetCount && j < m_preCalcBulk.Length)
		{
			BulkGenPoints(j, ref i, ref points, ref root, startCellX, startCellY, ref firstPoint, targetCount);
			j++;
		}

		Array.Resize(ref points, i);
		return points;
	}

	/// <summary>
	/// Adds the points of ring j to points from index i on; cells outside the grid add nothing
	/// because GetCell returns an empty list for them. In distance mode root is still Vector2.zero
	/// on the first ring with points, so that ring is sorted by distance from the origin and its
	/// nearest point becomes the root.
	/// </summary>
	private void BulkGenPoints(int j, ref int i, ref Vector2[] points, ref Vector2 root, int startCellX, int startCellY, ref bool firstPoint, int targetCount)
	{
		int[,]	cellBulk		= GetPreCalcBulk(j);
		List<Vector2>	tempPoints	= new List<Vector2>();

		// Collect points
		for (int index = 0; index < cellBulk.GetLength(0); ++index)
		{
			int	gcX	= startCellX + cellBulk[index, 0];
			int	gcY	= startCellY + cellBulk[index, 1];

			tempPoints.AddRange(m_source.Gird.GetCell(gcX, gcY));
		}

		if (m_sortPointsRandom)
		{
			ScramblePoints(tempPoints);
		}
		else
		{
			tempPoints.Sort(new SortByDist(root));
		}

		for (int index = 0; index < tempPoints.Count; ++index)
		{
			Vector2	p	= tempPoints[index];

			// The root is set before the count check, so the first point kept is always stored as
			// (0,0); e.g. root (0.2,0.1) and a later point (0.25,0.1) give (0.05,0).
			if (firstPoint)
			{
				root		= p;
				firstPoint	= false;
			}

			// Stops mid-ring once the array is full; the caller's loop then ends because i has
			// reached targetCount.
			if (i >= targetCount)
			{
				break;
			}

			points[i]	= p - root;
			i++;
		}

		j++;
	}

	// Enumerator version
	public IEnumerator<Vector2> GetPointEnumerator()
	{
		// There is no target count: the caller stops taking points, or the sequence ends after the
		// last ring or at the first ring with no points.
		int border			= m_border;
		int startCellX		= UnityEngine.Random.Range(border, m_source.GridX - border);
		int startCellY		= UnityEngine.Random.Range(border, m_source.GridY - border);
		bool firstPoint		= true;
		Vector2 root		= Vector2.zero;

		int bulkLayer		= 0;
		while (bulkLayer < m_preCalcBulk.Length)
		{
			int[,] cellBulk				= GetPreCalcBulk(bulkLayer);
			List<Vector2> tempPoints	= new List<Vector2>();

			// Collect points
			for (int index = 0; index < cellBulk.GetLength(0); ++index)
			{
				int gcX	= startCellX + cellBulk[index, 0];
				int gcY	= startCellY + cellBulk[index, 1];

				tempPoints.AddRange(m_source.Gird.GetCell(gcX, gcY));
			}

			if (tempPoints.Count <= 0)
			{
				// Reached edge of world
				break;
			}

			// Sort points (nearest first)
			if (m_sortPointsRandom)
			{
				ScramblePoints(tempPoints);
			}
			else
			{
				// In distance mode the root is a random point of the first ring, not the one
				// nearest the origin. It is removed from the list so it is not yielded twice, and
				// its own offset (0,0) is yielded first.
				if (firstPoint)
				{
					int	idx	= UnityEngine.Random.Range(0, tempPoints.Count);
					root	= tempPoints[idx];
					tempPoints.RemoveAt(idx);
					firstPoint	= false;
					yield return Vector2.zero;
				}
				tempPoints.Sort(new SortByDist(root));
			}

			for (int index = 0; index < tempPoints.Count; ++index)
			{
				Vector2 p = tempPoints[index];

				// Reached with firstPoint still set only in shuffle mode, where the first shuffled
				// point becomes the root.
				if (firstPoint)
				{
					root = p;
					firstPoint	= false;
				}

				yield return p - root;
			}

			bulkLayer++;
		}
	}

	/// <summary>
	/// Shuffles the points into a random order.
	/// </summary>
	private void ScramblePoints(List<Vector2> points)
	{
		PuzzleGenerator.ScramblePieces(points);
	}

	/// <summary>
	/// Compares squared distances, which order points the same way as true distances without a
	/// square root.
	/// </summary>
	private class SortByDist : IComparer<Vector2>
	{
		private Vector2	m_center;

		public SortByDist(Vector2 center)
		{
			m_center	= center;
		}

		public int Compare(Vector2 p1, Vector2 p2)
		{
			float	mag1	= (m_center - p1).sqrMagnitude;
			float	mag2	= (m_center - p2).sqrMagnitude;

			// Squared distances scaled by 1e7 to whole numbers, held in longs so that none overflows.
			long	intMag1	= (long)Mathf.Ceil(mag1 * 10000000.0f);
			long	intMag2	= (long)Mathf.Ceil(mag2 * 10000000.0f);

			// Squared distances that differ by less than about 1e-7 can round to the same whole
			// number and compare equal.
			return intMag1.CompareTo(intMag2);
		}
	}

	// Pre-calculated point offsets for different bulk stages
	private int[][,] m_preCalcBulk	=
	{
		new int[,]
		{
			{0, 0},
		},
		new int[,]
		{
			{0, 1}, {1, 0}, {0, -1}, {-1, 0},
		},
		new int[,]
		{
			{0, 2}, {1, 1}, {2, 0}, {1, -1}, {0, -2}, {-1, -1}, {-2, 0}, {-1, 1},
		},
		new int[,]
		{
			{1, 2}, {2, 1}, {2, -1}, {1, -2}, {-1, -2}, {-2, -1}, {-2, 1}, {-1, 2},
		},
		new int[,]
		{
			{0, 3}, {1, 3}, {2, 2}, {3, 1}, {3, 0}, {3, -1}, {2, -2}, {1, -3}, {0, -3}, {-1, -3}, {-2, -2}, {-3, -1}, {-3, 0}, {-3, 1}, {-2, 2}, {-1, 3},
		},
		new int[,]
		{
			{0, 4}, {1, 4}, {2, 3}, {3, 3}, {3, 2}, {4, 1}, {4, 0}, {4, -1}, {3, -2}, {3, -3}, {2, -3}, {1, -4}, {0, -4},
			{-1, -4}, {-2, -3}, {-3, -3}, {-3, -2}, {-4, -1}, {-4, 0}, {-4, 1}, {-3, 2}, {-3, 3}, {-2, 3}, {-1, 4},
		},
		new int[,]
		{
			{0, 5}, {1, 5}, {2, 4}, {3, 4}, {4, 3}, {4, 2}, {5, 1}, {5, 0}, {5, -1}, {4, -2}, {4, -3}, {3, -4}, {2, -4},
			{1, -5}, {0, -5}, {-1, -5}, {-2, -4}, {-3, -4}, {-4, -3}, {-4, -2}, {-5, -1}, {-5, 0}, {-5, 1}, {-4, 2},
			{-4, 3}, {-3, 4}, {-2, 4}, {-1, 5},
		},
		new int[,]
		{
			{0, 6}, {2, 5}, {3, 5}, {4, 4}, {5, 3}, {5, 2}, {6, 0}, {5, -2}, {5, -3}, {4, -4}, {3, -5}, {2, -5}, {0, -6},
			{-2, -5}, {-3, -5}, {-4, -4}, {-5, -3}, {-5, -2}, {-6, 0}, {-5, 2}, {-5, 3}, {-4, 4}, {-3, 5}, {-2, 5},
		},
		new int[,]
		{
			{1, 6}, {2, 6}, {4, 5}, {5, 4}, {6, 2}, {6, 1}, {6, -1}, {6, -2}, {5, -4}, {4, -5}, {2, -6}, {1, -6}, {-1, -6},
			{-2, -6}, {-4, -5}, {-5, -4}, {-6, -2}, {-6, -1}, {-6, 1}, {-6, 2}, {-5, 4}, {-4, 5}, {-2, 6}, {-1, 6},
		},
		new int[,]
		{
			{0, 7}, {1, 7}, {3, 6}, {5, 5}, {6, 3}, {7, 1}, {7, 0}, {7, -1}, {6, -3}, {5, -5}, {3, -6}, {1, -7}, {0, -7},
			{-1, -7}, {-3, -6}, {-5, -5}, {-6, -3}, {-7, -1}, {-7, 0}, {-7, 1}, {-6, 3}, {-5, 5}, {-3, 6}, {-1, 7},
		},
	};

	/// <summary>
	/// No bounds check: callers stop at the last ring.
	/// </summary>
	private int[,] GetPreCalcBulk(int j)
	{
			return m_preCalcBulk[j];
	}

	/// <summary>
	/// Reads a tab-separated grid where each line is a row y and each column an x; a cell holding
	/// an integer puts that position into the ring with that number, and empty or non-numeric cells
	/// are ignored. Ring numbers must run from 0 upward without gaps, since rings are read back by
	/// index and a missing number throws KeyNotFoundException.
	/// </summary>
	private int[][,] LoadPatternFile(string path)
	{
		TextAsset		asset	= UnityEngine.Resources.Load(path) as TextAsset;
		if (asset != null)
		{
			MemoryStream	stream	= new MemoryStream(asset.bytes);
			StreamReader	reader	= new StreamReader(stream);

			// Visit each point in the pattern and group the points
			// by the layer number written in their cell
			int		pointY		= 0;
			int		maxPointX	= 0;
			int		maxPointY	= 0;

			int		minPointX	= Int32.MaxValue;
			int		minPointY	= Int32.MaxValue;

			int		lessMinPointX	= 0;
			int		lessMinPointY	= 0;

			Dictionary<int, List<Point>>	ptsPerLayer	= new Dictionary<int, List<Point>>();
			while (!reader.EndOfStream)
			{
				string	line	= reader.ReadLine();
				string[]	entries	= line.Split('\t');

				for (int pointX = 0; pointX < entries.Length; ++pointX)
				{
					string	entry	= entries[pointX];

					int		layerValue	= 0;

					if (!String.IsNullOrEmpty(entry))
					{
						if (Int32.TryParse(entry, out layerValue))
						{
							maxPointX	= Mathf.Max(maxPointX, pointX);
							maxPointY	= Mathf.Max(maxPointY, pointY);

							List<Point>	layer;
							if (!ptsPerLayer.TryGetValue(layerValue, out layer))
							{
								layer				= new List<Point>();
								ptsPerLayer[layerValue]	= layer;
							}

							// Layer 0 marks a root point
							if (layerValue == 0)
							{
								minPointX	= Mathf.Min(minPointX, pointX);
								minPointY	= Mathf.Min(minPointY, pointY);

								lessMinPointX	= Mathf.Max(lessMinPointX, pointX);
								lessMinPointY	= Mathf.Max(lessMinPointY, pointY);
							}

							Point	pt	= new Point();
							pt.x	= pointX;
							pt.y	= pointY;

							layer.Add(pt);
						}
					}
				}

				pointY++;
			}

			reader.Close();
			stream.Close();

			// Form bulks
			int[][,] layers	= new int[ptsPerLayer.Count][,];
			// Offsets are measured from the pattern's middle: midX from the largest used column,
			// midY from the row count. E.g. five rows with columns up to 4 give (2,2), so column
			// 3, row 1 becomes offset (1,-1).
			int midX	= maxPointX / 2;
			int midY	= pointY / 2;

			for (int layerIndex = 0; layerIndex < ptsPerLayer.Count; ++layerIndex)
			{
				List<Point>	layer	= ptsPerLayer[layerIndex];
				int[,]		pts		= new int[layer.Count, 2];

				for (int index = 0; index < layer.Count; ++index)
				{
					Point	p	= layer[index];

					pts[index, 0]	= p.x - midX;
					pts[index, 1]	= p.y - midY;
				}

				layers[layerIndex] = pts;
			}

			int	borderX	= (maxPointX - lessMinPointX);
			int	borderY	= (maxPointY - lessMinPointY);

			// The largest of the first root column and row and the gaps from the last root column
			// and row to the largest used column and row.
			m_border	= Mathf.Max(minPointX, minPointY, borderX, borderY);

			return layers;
		}

		Debug.LogError("unable to load pattern file");
		Destroy(asset);
		return null;
	}

	private class Point
	{
		public int	x;
		public int	y;
	}
}

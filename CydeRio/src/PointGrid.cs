/*
 * Buckets 2D points into a fixed x-by-y array of lists spread evenly over a Bounds, creating a
 * cell's list on first use and dropping points outside the bounds.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PointGrid
{
	private Bounds	m_bounds;

	private List<Vector2>[,]	m_grid;

	public PointGrid(Bounds bounds, int x, int y)
	{
		m_bounds	= bounds;

		m_grid	= new List<Vector2>[x, y];
	}

	public void AddPoint(Vector2 point)
	{
		int	x	= 0;
		int	y	= 0;

		if (TryGetGridCell(point, out x, out y))
		{
			if (m_grid[x, y] == null)
			{
				m_grid[x, y]	= new List<Vector2>();
			}
			
			m_grid[x,y].Add(point);
		}
	}

	public bool TryGetGridCell(Vector2 pos, out int x, out int y)
	{
		if (m_bounds.Contains(pos))
		{
			// InverseLerp gives 0..1 across the bounds, which is scaled to 0..n-1 and rounded by
			// Convert.ToInt32 with halves to even; with 50 cells a midway point gives 24.5, so
			// cell 24.
			x	= Convert.ToInt32((m_grid.GetLength(0) - 1) * Mathf.InverseLerp(m_bounds.min.x, m_bounds.max.x, pos.x));
			y	= Convert.ToInt32((m_grid.GetLength(1) - 1) * Mathf.InverseLerp(m_bounds.min.y, m_bounds.max.y, pos.y));
			return true;
		}

		x	= 0;
		y	= 0;
		return false;
	}

	public int GetCellCount(int dimension)
	{
		return m_grid.GetLength(dimension);
	}

	public List<Vector2> GetCell(int x, int y)
	{
		List<Vector2>	cell	= null;

		if (m_grid != null && x >= 0 && y >= 0 && x < m_grid.GetLength(0) && y < m_grid.GetLength(1))
		{
			cell	= m_grid[x, y];
		}

		// Out-of-range or never-filled cells give a fresh empty list, so callers can AddRange
		// without a null check.
		return cell ?? new List<Vector2>();
	}
}

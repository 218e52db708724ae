/*
 * Stores 2D points in a region quadtree and yields, lists or counts the points inside an
 * axis-aligned query box. The root stays null until Clear, so Clear must run before the first
 * AddPoint. Clear builds an empty leaf over the current Bounds, so a Bounds change only takes
 * effect at the next Clear. AddPoint returns the node that replaces the old one, which is how a
 * full leaf becomes a TreeNode in its parent's slot. Queries skip subtrees whose bounds miss the
 * box and test single points only in leaves.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class QuadTree
{
	private Node	m_root;
	private Bounds	m_bounds;

	public QuadTree(Bounds bounds)
	{
		m_bounds	= bounds;
	}

	public Bounds Bounds
	{
		get { return m_bounds; }
		set { m_bounds = value; }
	}

	public void Clear()
	{
		m_root	= new LeafNode(m_bounds);
	}

	public void AddPoint(Vector2 point)
	{
		m_root	= m_root.AddPoint(point);
	}

	public IEnumerable<Vector2> GetPoints(Bounds aabb)
	{
		if (m_bounds.Intersects(aabb))
		{
			foreach (Vector2 p in m_root.GetPoints(aabb))
			{
				yield return p;
			}
		}
	}

	public List<Vector2> GetPointList(Bounds aabb)
	{
		if (m_bounds.Intersects(aabb))
		{
			List<Vector2>	points	= new List<Vector2>();

			m_root.GetPointList(aabb, points);

			return points;
		}

		return new List<Vector2>();
	}

	public int GetPointCount(Bounds aabb)
	{
		return (m_bounds.Intersects(aabb)) ? m_root.GetPointCount(aabb) : 0;
	}

	#region Tree nodes

	public abstract class Node
	{
		protected	Bounds	m_bounds;

		public Bounds Bounds
		{
			get { return m_bounds; }
		}

		public abstract Node AddPoint(Vector2 point);
		public abstract IEnumerable<Vector2> GetPoints(Bounds aabb);
		public abstract void GetPointList(Bounds aabb, List<Vector2> list);
		public abstract int GetPointCount(Bounds aabb);
	}

	protected class TreeNode : Node
	{
		private	Node[]	m_childs	= new Node[4];

		public TreeNode(Bounds bounds)
		{
			m_bounds	= bounds;
		}

		public override Node AddPoint(Vector2 point)
		{
			int	index	= GetChildId(point);

			// Children are made only when a point first lands in their quadrant; empty quadrants
			// stay null and queries skip them.
			if (m_childs[index] == null)
			{
				LeafNode	node	= new LeafNode(GetChildBoundsById(index));
				m_childs[index]		= node.AddPoint(point);
			}
			else
			{
				m_childs[index]	= m_childs[index].AddPoint(point);
			}

			return this;
		}

		/// <summary>
		/// Bit 0 is set right of the center and bit 1 above it, so 0 is lower-left and 3
		/// upper-right; a point exactly on a center line goes to the lower or left side.
		/// </summary>
		private int GetChildId(Vector2 point)
		{
			int	index	= 0;

			if (point.x > m_bounds.center.x)
				index++;
			if (point.y > m_bounds.center.y)
				index += 2;

			return index;
		}

		private Bounds GetChildBoundsById(int id)
		{
			// Each child is half the parent's size on each axis, with its center moved a quarter
			// of the parent size in x and y toward its quadrant.
			Vector3	size	= m_bounds.size * 0.5f;
			Vector3	offset	= size * 0.5f;
			Vector3	center	= m_bounds.center;

			switch (id)
			{
			case 0:
				return new Bounds(m_bounds.center - offset, size);

			case 1:
				center.x	+= offset.x;
				center.y	-= offset.y;
				return new Bounds(center, size);

			case 2:
				center.x	-= offset.x;
				center.y	+= offset.y;
				return new Bounds(center, size);

			case 3:
				return new Bounds(m_bounds.center + offset, size);
			}

			// GetChildId only produces ids 0 to 3, so this is reached only for another id.
			throw new Exception();
		}

		/// <summary>
		/// Yields lazily through one nested iterator per tree level; GetPointList gathers the same
		/// points into a single caller list instead.
		/// </summary>
		public override IEnumerable<Vector2> GetPoints(Bounds aabb)
		{
			for (int index = 0; index < m_childs.Length; ++index)
			{
				Node	child	= m_childs[index];

				if (child != null)
				{
					if (child.Bounds.Intersects(aabb))
					{
						foreach (Vector2 p in child.GetPoints(aabb))
						{
							yield return p;
						}
					}
				}
			}
		}

		public override void GetPointList(Bounds aabb, List<Vector2> list)
		{
			for (int index = 0; index < m_childs.Length; ++index)
			{
				Node	child	= m_childs[index];

				if (child != null)
				{
					if (child.Bounds.Intersects(aabb))
					{
						child.GetPointList(aabb, list);
					}
				}
			}
		}

		public override int GetPointCount(Bounds aabb)
		{
			int	total	= 0;

			for (int index = 0; index < m_childs.Length; ++index)
			{
				Node	child	= m_childs[index];

				if (child != null)
				{
					if (child.Bounds.Intersects(aabb))
					{
						total	+= child.GetPointCount(aabb);
					}
				}
			}

			return total;
		}
	}

	protected class LeafNode : Node
	{
		private const int MaxLeafPoints	= 4;

		private List<Vector2>	m_points	= new List<Vector2>();

		public LeafNode(Bounds bounds)
		{
			m_bounds	= bounds;
		}

		public override Node AddPoint(Vector2 point)
		{
			// Leaves hold up to four points; the fifth splits it into a TreeNode and re-adds all
			// five, unless all are equal, which no split can part.
			if (m_points.Count < MaxLeafPoints || m_points.TrueForAll(p => p == point))
			{
				m_points.Add(point);
				return this;
			}

			// The new TreeNode keeps this leaf's bounds and routes each point by quadrant alone,
			// so points outside a node's bounds are still stored on their side of its center.
			TreeNode	node	= new TreeNode(m_bounds);

			for (int index = 0; index < m_points.Count; ++index)
			{
				node.AddPoint(m_points[index]);
			}

			node.AddPoint(point);

			return node;
		}

		public override IEnumerable<Vector2> GetPoints(Bounds aabb)
		{
			foreach (Vector2 p in m_points)
			{
				if (aabb.Contains(p))
				{
					yield return p;
				}
			}
		}

		public override void GetPointList(Bounds aabb, List<Vector2> list)
		{
			foreach (Vector2 p in m_points)
			{
				if (aabb.Contains(p))
				{
					list.Add(p);
				}
			}
		}

		public override int GetPointCount(Bounds aabb)
		{
			int	total	= 0;
			foreach (Vector2 p in m_points)
			{
				if (aabb.Contains(p))
				{
					total++;
				}
			}
			return total;
		}
	}

	#endregion
}

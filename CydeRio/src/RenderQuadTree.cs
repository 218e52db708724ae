/*
 * Draws each point of a QuadTree as a cube gizmo while the object is selected, querying either the
 * tree's bounds or a set display box, and placing point (x, y) at world (x, 0, y).
 */
using UnityEngine;

public class RenderQuadTree : MonoBehaviour
{
	[SerializeField]
	private QuadTree	m_tree	= null;

	[SerializeField]
	private bool	m_useDisplaySize	= false;
	[SerializeField]
	private Bounds	m_displaySize		= new Bounds();

	[SerializeField]
	private float	m_nodeSize;

	public void SetTree(QuadTree tree)
	{
		m_tree	= tree;
	}

	private void OnDrawGizmosSelected()
	{
		if (m_tree != null)
		{
			Bounds	bounds	= m_tree.Bounds;

			if (m_useDisplaySize)
			{
				bounds	= m_displaySize;
			}

			foreach (Vector2 p in m_tree.GetPoints(bounds))
			{
				Gizmos.DrawCube(new Vector3(p.x, 0.0f, p.y), Vector3.one * m_nodeSize);
			}
		}
	}
}

/*
 * Scatters random 2D points over a rectangular field and keeps a candidate only when no accepted
 * point already lies inside a box of size m_minDistance centred on it. The accepted points are
 * then copied into a PointGrid, which Grid exposes. Start builds the QuadTree from the field
 * corners, optionally runs Generate, and hands the tree to a RenderQuadTree on the same object if
 * one exists. Generate clears the tree first, so each call replaces the previous set.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

public class FieldGenerator : MonoBehaviour
{
    [SerializeField]
    private bool m_genOnStart;

    [SerializeField]
    private QuadTree m_tree;

    /// <summary>
    /// Number of random candidates tried, not the number kept; rejected candidates are not retried,
    /// so fewer points can result.
    /// </summary>
    [SerializeField]
    private int m_PointCount;

    [SerializeField]
    private Vector3 m_fieldMin;

    [SerializeField]
    private Vector3 m_fieldMax;
    
    [SerializeField]
    private Vector3 m_minDistance;

    [SerializeField]
    private int m_gridX = 50;

    [SerializeField]
    private int m_gridY = 50;

    private PointGrid m_grid;

    public PointGrid Grid
    {
        get { return m_grid; }
    }   

	// Use this for initialization
	void Start ()
    {
        Bounds bounds = new Bounds();

        // Bounds has no min/max constructor, so the empty bounds is sized from the two field
        // corners here.
        bounds.SetMinMax(m_fieldMin, m_fieldMax);

        m_tree = new QuadTree(bounds);

        if (m_genOnStart)
        {
            Generate();
        }

        RenderQuadTree render = GetComponent<RenderQuadTree>();

        if (render != null)
        {
            render.SetTree(m_tree);
        }
	}

    public void Generate()
    {
        m_tree.Clear();

        Bounds region = new Bounds();
        // Bounds.size is the full width, so a size of 2 on an axis rejects a candidate when an
        // existing point is within 1 unit of it on that axis.
        region.size = m_minDistance;

        int genCount = 0;

        for (int i = 0; i < m_PointCount; i++)
        {
            Vector2 point = Vector2.zero;

            point.x = UnityEngine.Random.Range(m_fieldMin.x, m_fieldMax.x);
            point.y = UnityEngine.Random.Range(m_fieldMin.y, m_fieldMax.y);

            region.center = point;

            if (m_tree.GetPointCount(region) <= 0)
            {
                m_tree.AddPoint(point);
                ++ genCount;
            }
        }

        // Reads the accepted points back from the tree over its whole bounds instead of keeping a
        // separate list.
        List<Vector2> points = m_tree.GetPointList(m_tree.Bounds);

        PointGrid grid = new PointGrid(m_tree.Bounds, m_gridX, m_gridY);

        foreach (Vector2 point in points)
        {
            grid.AddPoint(point);
        }

        // Grid stays null until the first Generate call reaches this line.
        m_grid = grid;

        Debug.Log("Generation done " + genCount + " " + points.Count);
    }
}

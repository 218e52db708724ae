/*
 * Combines the meshes of all child MeshFilters into one mesh on this object and hides the child
 * renderers that were merged. Bind creates the combined mesh and caches components lazily, so
 * UpdateMesh also works before Start has run. Children are added in order until the running vertex
 * total exceeds 65535, and the remaining children stay visible. The combined renderer uses the
 * material of the last merged child.
 */
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(MeshFilter))]
[RequireComponent(typeof(Renderer))]
public class MergeRenderer : MonoBehaviour
{
    MeshFilter m_meshFiler;
    Renderer m_render;
    Mesh m_mesh;
    private bool m_bound;

    // Use this for initialization
    void Start()
    {
        Bind();
    }

    private void Bind()
    {
        if (m_bound)
        {
            return;
        }

        m_mesh = new Mesh();

        m_render = GetComponent<Renderer>();

        m_meshFiler = GetComponent<MeshFilter>();
        // Assigned once; each UpdateMesh rebuilds this same Mesh in place.
        m_meshFiler.sharedMesh = m_mesh;

        m_bound = true;
    }

    public void UpdateMesh()
    {
        Bind();

        Material material = null;
        List<CombineInstance> instances = new List<CombineInstance>();
        // Multiplying by worldToLocal expresses each child's vertices in this object's local
        // space, so the result lines up under this transform.
        Matrix4x4 baseMatrix = this.transform.worldToLocalMatrix;

        int vertexCount = 0;

        foreach (MeshFilter filter in GetComponentsInChildren<MeshFilter>())
        {
            // GetComponentsInChildren also returns this object's own filter; skipping it keeps the
            // combined mesh out of its own input.
            if (filter != m_meshFiler)
            {
                CombineInstance instance = new CombineInstance();
                Renderer renderer = filter.GetComponent<Renderer>();

                // The total keeps growing after the limit is passed, so every later child is left
                // out. With children of 40000, 30000 and 1000 vertices, only the first is merged,
                // because the totals reach 70000 and 71000.
                vertexCount += filter.sharedMesh.vertexCount;

                // 65535 matches the limit of 16-bit vertex indices.
                if (vertexCount <= 65535)
                {
                    instance.mesh = filter.sharedMesh;

                    instance.transform = baseMatrix * filter.transform.localToWorldMatrix;

                    instances.Add(instance);
                    // Only one material is kept, so all merged children are drawn with the last
                    // merged child's material.
                    material = renderer.sharedMaterial;
                    renderer.enabled = false;
                }
                else
                {
                    renderer.enabled = true;
                }
            }

        }

        m_mesh.Clear();
        m_mesh.CombineMeshes(instances.ToArray());

        m_render.sharedMaterial = material;
        m_render.enabled = true;

    }
}

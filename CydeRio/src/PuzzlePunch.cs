/*
 * Owns the list of PuzzleNode children that define one puzzle layout, plus the spacing, scale and
 * zoom settings other code reads. FillNodes numbers the nodes and RefreshNodeList collects them.
 * UpdateLinksAndMesh swaps in meshes from another hierarchy by name, re-initialises the nodes and
 * then rebuilds their links. EnablePlay and GetPieces hand the nodes' PuzzlePiece components to
 * gameplay.
 */
using UnityEngine;
using System.Collections.Generic;

public class PuzzlePunch : MonoBehaviour 
{
    [SerializeField]
    private GameObject m_box;
    [SerializeField]
    private List<PuzzleNode> m_nodes = new List<PuzzleNode>();

    /// <summary>
    /// Multiplier applied to point-generator positions when PuzzlePieceGroup lays out pieces.
    /// </summary>
    [SerializeField]
    private float m_spawnSpacing = 80.0f;
    /// <summary>
    /// Factor PuzzlePiece.ScaleIntoSpace uses, with 0.7, to size a lone piece.
    /// </summary>
    [SerializeField]
    private float m_pieceScale = 2.0f;
    [SerializeField]
    private float m_zoomMin = 2.0f;
    [SerializeField]
    private float m_zoomMax = 19.0f;

    public float SpawnSpacing { get { return m_spawnSpacing; } }
    public float PieceScale { get { return m_pieceScale; } }
    public float ZoomMin { get { return m_zoomMin; } }
    public float ZoomMax { get { return m_zoomMax; } }

    public List<PuzzleNode> Nodes { get { return m_nodes; } }

    private void Start()
    {
        // When the generator has no punch assigned, this punch releases its pieces for play
        // itself.
        if (Services.PuzzleGenerator.Punch == null) {
            EnablePlay();
        }
    }

    /// <summary>
    /// Ids follow GetComponentsInChildren order starting at 0, so reordering the hierarchy
    /// renumbers nodes; every node is given this punch's world position.
    /// </summary>
    public void FillNodes()
    {
        Vector3 pos = transform.position;
        int nodeId = 0;

        foreach (MeshFilter mf in GetComponentsInChildren<MeshFilter>()) {
            PuzzleNode n = mf.GetComponent<PuzzleNode>();

            if (n == null) {
                 n = mf.gameObject.AddComponent<PuzzleNode>();
            }

            n.InitNode(nodeId, pos);
            nodeId++;
        }

        RefreshNodeList();
    }

    /// <summary>
    /// Rebuilds from scratch from all PuzzleNode children, including ones FillNodes did not number.
    /// </summary>
    public void RefreshNodeList()
    {
        m_nodes.Clear();
        m_nodes.AddRange(GetComponentsInChildren<PuzzleNode>());
    }

    public void ClearLinks() 
    {
        foreach (PuzzleNode n in m_nodes) {
            n.ClearLinks();
        }
    }

    /// <summary>
    /// The first MeshFilter with a given mesh name wins and later duplicates are logged and
    /// ignored. Matched nodes take the replacement mesh and its local transform. Every node is
    /// re-initialised with its existing Id whether matched or not.
    /// </summary>
    public void UpdateLinksAndMesh(GameObject meshRoot)
    {
        // Meshes are matched by name, so a replacement must carry the name of the mesh it replaces.
        Dictionary<string, MeshFilter> meshMap = new Dictionary<string, MeshFilter>();

        // Distroys the sharedMesh (Frees up memeory) if we dont disable auto mesh unloading 

        if (meshRoot != null) {
            foreach (MeshFilter rootMf in meshRoot.GetComponentsInChildren<MeshFilter>()) {
                string meshName = rootMf.sharedMesh.name;
                if (!meshMap.ContainsKey(meshName)) {
                    meshMap.Add(meshName, rootMf);
                } else {
                    Debug.Log("Duplicate mesh name " + meshName);
                }
            }
        }

        Vector3 pos = transform.position;

        foreach (PuzzleNode n in m_nodes) {
            MeshFilter otherMf = n.GetComponent<MeshFilter>();
            MeshFilter getMf = null;
            Mesh otherMesh = otherMf.sharedMesh;
            string otherID = otherMesh.name;
            if (meshMap.TryGetValue(otherID, out getMf)) {
                Debug.Log("Updated Mesh for " + n.name + " with mesh name " + otherMesh.name);
                otherMf.sharedMesh = getMf.sharedMesh;
                Transform getTrans = getMf.transform;
                Transform otherTrans = otherMf.transform;
                otherTrans.localPosition = getTrans.localPosition;
                otherTrans.localRotation = getTrans.localRotation;
                otherTrans.localScale = getTrans.localScale;
            } else {
                Debug.Log("Unable to find Mesh " + otherID);
            }
            n.InitNode(n.Id, pos);
        }
        
        // Links are rebuilt in a separate pass, only after every node has been re-initialised.
        foreach (PuzzleNode n in m_nodes) {
            n.UpdateLinks(this);
        }
    }

    /// <summary>
    /// Linear scan that returns the first node with the given Id.
    /// </summary>
    public bool TryGetNode(int id, out PuzzleNode node) {
        for(int i = 0; i < m_nodes.Count; i++) {
            node = m_nodes[i];
            if (node.Id == id) {
                return true;
            }
        }
        node = null;
        return false;
    }

    /// <summary>
    /// Unparents lone pieces from the punch; pieces already in a junk stay where they are.
    /// </summary>
    public void EnablePlay() {
        for (int i = 0; i < m_nodes.Count; i++) {
            PuzzlePiece p = m_nodes[i].GetComponent<PuzzlePiece>();
            if (p != null && !p.HasJunk) {
                p.transform.parent = null;
            }
        }
    }

    /// <summary>
    /// One entry per node in node order; a node without a PuzzlePiece gives a null entry.
    /// </summary>
    public List<PuzzlePiece> GetPieces()
    {
        List<PuzzlePiece> pieces = new List<PuzzlePiece>(m_nodes.Count);
        foreach (PuzzleNode n in m_nodes) {
            pieces.Add(n.GetComponent<PuzzlePiece>());
        }
        return pieces;
    }

    /// <summary>
    /// Only the root of the new box gets the piece layer; its children keep the prefab's layers.
    /// </summary>
    public GameObject CreateBox(Vector3 pos, Quaternion rot) {
        GameObject b = Instantiate(m_box, pos, rot);
        b.layer = PhysicsUtil.LayerPiece;
        return b;
    }
}

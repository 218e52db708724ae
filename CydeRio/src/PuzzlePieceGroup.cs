/*
 * Holds loose pieces, or whole junks, laid out under one transform with a single rigidbody so they
 * can be dragged as one unit. CreateGroup builds the object and its body. AddPiece strips each
 * piece's own rigidbody and places its root at the next point from the point generator. Break
 * detaches every member, restores their rigidbodies with gravity and destroys the group. Bounds
 * and piece count are cached and marked stale on each add or remove.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PuzzlePieceGroup : MonoBehaviour, IPuzzleDraggable
{
    /// <summary>
    /// Supplies successive 2D layout positions; each AddPiece consumes the next point.
    /// </summary>
    private IEnumerator<Vector2> m_pointGen;
    private List<PuzzlePiece> m_pieces = new List<PuzzlePiece>();
    private Rigidbody m_body;
    private bool m_validBounds;
    private Bounds m_bounds;
    private Transform m_trans;

    /// <summary>
    /// Cached sum of member piece counts, cleared by AddPiece and RemovePiece.
    /// </summary>
    private int m_pieceCountCached;
    private bool m_pieceCountValid;

    public Rigidbody RootRigidbody 
    {
        get { return m_body; }
    }

    public Bounds Bounds 
    {
        // Built in group-local space from each child box collider's center plus its transform's
        // localPosition and its size, without child rotation or scale. Starting from default
        // bounds means the origin is always inside.
        get {
            if (!m_validBounds) {
                m_bounds = default(Bounds);
    
                Bounds b;
                foreach(BoxCollider bx in GetComponentsInChildren<BoxCollider>()) {
                    b = new Bounds(bx.center + bx.transform.localPosition, bx.size);
                    m_bounds.Encapsulate(b);
                }

                m_validBounds = true;
            }

            return m_bounds;
        }
    }

    public string Ident {
        get {
            return gameObject.name;
        }
    }

    private void Start()
    {
        Bind();
    }

    public void Bind() 
    {
        if (m_trans == null) {
            m_trans = transform;
        }

        if (m_pointGen == null) {
            m_pointGen = Services.PointGenerator.GetPointEnumerator();
        }
    }

    /// <summary>
    /// Requires Bind first, because m_pointGen is read. A piece whose Id matches a member, or that
    /// lies inside a member's junk, is rejected. The root is placed at the next generated point
    /// times SpawnSpacing, at its aligned angle plus up to ±7° of jitter; for example point (1,2)
    /// with spacing 80 gives local position (80,160,0).
    /// </summary>
    public void AddPiece(PuzzlePiece piece)
    {
        // Do not allow duplicates to be added as it breaks most of the joing logic
        foreach (PuzzlePiece p in m_pieces) {
            if (p.Id == piece.Id || (p.HasJunk && p.Junk.ContainesPiece(piece))) {
                Debug.LogWarning("Already Added piece " + piece.Id + " Group " + gameObject.name);
                return;
            }
        }

        piece.ForceRiggedbodyEnabled(false);
        
        m_pieces.Add(piece);
        m_pieceCountValid = false;
        m_validBounds = false;

        Vector3 goalAng = new Vector3(0.0f, 0.0f, PuzzleDragSystem.AlignAngle(piece.Angle) + UnityEngine.Random.Range(-7.0f, 7.0f));

        Matrix4x4 mat = new Matrix4x4();
        mat.SetTRS(Vector3.zero, Quaternion.identity, Vector3.one * Services.PuzzleGenerator.Punch.SpawnSpacing);
        m_pointGen.MoveNext();
        Vector2 pt = m_pointGen.Current;
        Vector3 goalPos = new Vector3(pt.x, pt.y, 0.0f);
        goalPos = mat * goalPos;
        Transform pieceTrans = piece.RootTransfrom;
        // Parenting the root transform brings a whole junk into the group, not only this piece.
        pieceTrans.parent = m_trans;
        pieceTrans.localScale = Vector3.one;
        pieceTrans.localEulerAngles = goalAng;
        pieceTrans.localPosition = goalPos;
    }

    /// <summary>
    /// The rigidbody removed by AddPiece is not restored here; Break does that.
    /// </summary>
    public void RemovePiece(PuzzlePiece piece)
    {
        m_validBounds = false;
        m_pieces.Remove(piece);
        m_pieceCountValid = false;
        // A junked piece is parented through its junk root, so that root is detached.
        piece.RootTransfrom.parent = null;
    }

    /// <summary>
    /// The group body has gravity off, so the group floats until UseGravity is set. m_body is only
    /// assigned here, so groups need this factory.
    /// </summary>
    public static PuzzlePieceGroup CreateGroup() {
        GameObject groupObject = new GameObject("PuzzlePieceGroup");
        PuzzlePieceGroup group = groupObject.AddComponent<PuzzlePieceGroup>();
        group.Bind();
        group.m_body = groupObject.AddComponent<Rigidbody>();
        group.m_body.useGravity = false;
        return group;
    }

    /// <summary>
    /// Adds each member's PieceCount, so a member junk counts all of its pieces.
    /// </summary>
    public int PieceCount {
        get {
            if (!m_pieceCountValid) {
                m_pieceCountValid = true;
                m_pieceCountCached = 0;
                foreach (PuzzlePiece p in m_pieces) {
                    m_pieceCountCached += p.PieceCount;
                }
            }
            return m_pieceCountCached;
        }
    }

    /// <summary>
    /// Read from the first member, or 0 for an empty group; setting applies to every member.
    /// </summary>
    public int Layer {
        get {
            if (m_pieces.Count > 0) {
                return m_pieces[0].Layer;
            }
            return 0;
        }
        set {
            foreach (PuzzlePiece p in m_pieces) {
                p.Layer = value;
            }
        }
    }

    public PuzzlePiece[] GetJunkPieces() {
        return m_pieces.ToArray();
    }

    public Vector3 RotationOffset { 
        get { 
            return Vector3.zero;
        } 
    }

    public Transform DragTransfrom { 
        get { 
            return m_trans;
        } 
    }

    public float RiggedbodyDrag {
        get {
            return m_body.drag;
        }
        set {
            m_body.drag = value;
        }
    }

    public float RiggedbodyAngularDrag {
        get {
            return m_body.angularDrag;
        }
        set {
            m_body.angularDrag = value;
        }
    }

    /// <summary>
    /// The group object is destroyed only after every member root has been detached and given its
    /// rigidbody back.
    /// </summary>
    public void Break()
    {
        // Break the joined pieces into their respected pieces 
        foreach (PuzzlePiece p in m_pieces) {
            Transform pieceTrans = p.RootTransfrom;
            pieceTrans.parent = null;

            p.ForceRiggedbodyEnabled(true);

            Rigidbody body = p.RootRigidbody;
            body.useGravity = true;
        }

        GameObject.Destroy(gameObject);
    }

    public Vector3 WorldRotationPoint { get { return m_trans.position; } }

    void OnDrawGizmosSelected()
    {
        Bounds b = Bounds;
        Vector3 p = transform.localScale;
        p.x *= b.size.x;
        p.y *= b.size.y;
        p.z *= b.size.z;

        Gizmos.DrawWireCube(b.center + transform.position, p);
    }

    public DraggableType Type { get {
            return DraggableType.PieceGroup;
        } 
    }

    public bool UseGravity {
        get { return m_body.useGravity; }
        set { 
            m_body.useGravity = value; 
            if (!value) {
                m_body.velocity = Vector3.zero;
                m_body.angularVelocity = Vector3.zero;
            }
        }
    }

    /// <summary>
    /// Returns the bounds center times the goal scale with z set to 0, turned by the group
    /// rotation. Example: center (2,1,3) and goal scale 0.5 give (1,0.5,0) before rotation.
    /// </summary>
    public Vector3 ScaleIntoSpace(float space) 
    {
        Transform trans = m_trans;
        Bounds b = Bounds;

        float goalScale = PuzzleController.CalculateBoundsScale(space, b);
        Vector3 offset = b.center * goalScale;
        offset.z = 0.0f;
        
        if (!Mathf.Approximately(trans.localScale.x, goalScale)) {
            trans.localScale = new Vector3(goalScale, goalScale, goalScale);
            FixScaleIssues();
        }

        return trans.rotation * offset;
    }

    private void FixScaleIssues() {
    }
    

    /// <summary>
    /// Resets to unit scale every time, with no scaled flag as PuzzlePiece.ResetScale has.
    /// </summary>
    public void ResetScale()
    {
        DragTransfrom.localScale = Vector3.one;
    }

    public float Angle
    {
        get { return 0.0f; }
    }

    /// <summary>
    /// Every member is set to 180° about Z plus up to ±7° of jitter, regardless of its previous
    /// angle.
    /// </summary>
    public void AlignPieces()
    {
        foreach(PuzzlePiece p in m_pieces) {
            Vector3 goalAng = new Vector3(0.0f, 0.0f, 180.0f + UnityEngine.Random.Range(-7.0f, 7.0f));
            p.DragTransfrom.localEulerAngles = goalAng;
        }
    }

    /// <summary>
    /// Checks direct members only with the list's Contains, so unlike AddPiece's duplicate check it
    /// does not look inside junks.
    /// </summary>
    public bool ContainesPiece(PuzzlePiece piece)
    {
        return m_pieces.Contains(piece);
    }

    /// <summary>
    /// A group accepts rotate and align requests by returning true for any input.
    /// </summary>
    public bool TryHandleRotate(float angle) 
    {
        return true;
    }

    public bool TryHandleAlignAngle()
    {
        return true;
    }
}

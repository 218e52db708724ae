/*
 * A single puzzle piece driven by physics that can be dragged, scaled for display and fused with
 * linked neighbours into a PuzzleJunk. Once Junk is set, the piece's own Joint and Rigidbody are
 * destroyed. Most queries (bounds, root body, root transform, angle, ident, layer) then forward to
 * the junk, so callers can treat a lone piece and a whole junk alike. Collisions drive joining:
 * OnCollisionEnter calls TryJoin for two unlocked pieces, which checks the node link, angle and
 * offset and then creates or extends a junk. Bind must run, via Start or directly, before members
 * that read m_trans or m_node.
 */
using UnityEngine;

public class PuzzlePiece : MonoBehaviour, IPuzzleDraggable 
{
    /// <summary>
    /// When true, OnCollisionStay skips the upward push that lifts an unlocked piece touching a
    /// higher locked piece.
    /// </summary>
    public static bool LockSolveDissabled = false;
    /// <summary>
    /// Largest difference in degrees between two pieces' world rotations that CheckAngles accepts;
    /// for example 20° passes and 30° fails.
    /// </summary>
    public const float JOIN_ANGLE_LIMIT = 25f;
    /// <summary>
    /// Largest world distance between the linked offset point and the other piece's origin that
    /// CheckDistance accepts.
    /// </summary>
    public const float JOIN_OFFSET_LIMIT = 0.1f;
    /// <summary>
    /// Upward step per second, scaled by the fixed timestep in OnCollisionStay; with a 0.02 s step
    /// the root rises 0.02 units per physics tick.
    /// </summary>
    public static readonly Vector3 LOCK_INTERSECT_SOLVE_STEP = new Vector3(0f, 1f, 0f);
    public const bool ROTATE_JUNK_AROUND_CENTER = false;

    private PuzzleJunk m_junk;
    private Transform m_trans;
    /// <summary>
    /// Set by ScaleIntoSpace so that ResetScale only restores scale after a scale was actually
    /// applied.
    /// </summary>
    private bool m_isSacled;
    private Rigidbody m_body;
    [SerializeField]
    private PuzzleNode m_node;
    /// <summary>
    /// Marks m_bounds as filled from the BoxCollider on the first read of Bounds.
    /// </summary>
    private bool m_validBounds;
    private Bounds m_bounds;

    private bool m_posLocked;

    public PuzzleNode Node { 
        get { return m_node;} 
        set { m_node = value; } 
    }

    public int Id { 
        get { return m_node.Id; } 
    }

    public bool IsBorder { 
        get { return m_node.IsBorder; } 
    }

    // Returns Bounds in Object space
    public Bounds Bounds {
        // The collider box is cached even when a junk is present, but with a junk the junk's
        // bounds are returned instead.
        get {
            if (!m_validBounds) {
                BoxCollider bx = GetComponent<BoxCollider>();
                m_bounds = new Bounds(bx.center, bx.size);
                m_validBounds = true;
            }

            if (HasJunk) {
                return m_junk.Bounds;
            }

            return m_bounds;
        }
    }

    /// <summary>
    /// With a junk this counts every piece in it; a lone piece counts as 1.
    /// </summary>
    public int PieceCount {
        get {
            if (HasJunk) {
                return Junk.PieceCount;
            } else {
                return 1;
            }
        }
    }

    /// <summary>
    /// The body physics acts on: the junk's shared body once joined, otherwise this piece's own
    /// m_body as set by Bind or ForceRiggedbodyEnabled.
    /// </summary>
    public Rigidbody RootRigidbody {
        get {
            if (m_junk != null) {
                return m_junk.Rigidbody;
            }
            return m_body;
        }
    }

    public Transform RootTransfrom {
        get {
            if (m_junk != null) {
                return m_junk.transform;
            }
            if(m_trans == null) {
                m_trans = transform;
            }
            return m_trans;
        }
    }

    public PuzzleJunk Junk {
        get { return m_junk; }
        set 
        {
            m_junk = value;
            if (m_junk != null) {
                Destroy(GetComponent<Joint>());
                Destroy(GetComponent<Rigidbody>());
            } else {
                Debug.LogError("Unabel to restore riggedbody on PuzzleJunk");
            }
        }
    }

    /// <summary>
    /// When joined, the junk root's local rotation is read, so every piece in one junk reports the
    /// same angle.
    /// </summary>
    public float Angle {
        get {
            if (m_junk != null) {
                return PuzzleDragSystem.GetPieceAngle(m_junk.Trans.localRotation);
            } else {
                return PuzzleDragSystem.GetPieceAngle(m_trans.localRotation);
            }
        }
    }

    /// <summary>
    /// Joined pieces share the junk's identifier; a lone piece uses its node Id as text.
    /// </summary>
    public string Ident {
        get {
            if (m_junk != null) {
                return m_junk.Ident;
            }
            return Id.ToString();
        }
    }

    private void Start()
    {
        Bind();
    }

    /// <summary>
    /// Caches node, transform and rigidbody. Start calls it, and Angle, TryJoin, OnCollisionStay
    /// and the scale methods read m_trans or m_node, so it must have run before them.
    /// </summary>
    public void Bind() 
    {
        if (m_node == null) {
            m_node = GetComponent<PuzzleNode>();
        }

        if (m_trans == null) {
            m_trans = transform;
        }

        if (m_body == null) {
            m_body = GetComponent<Rigidbody>();
        }

        // This adds a rigidbody if none exists and keeps it as m_body.
        if (GetComponent<Rigidbody>() == null) {
            m_body = gameObject.AddComponent<Rigidbody>();
        }
    }

    /// <summary>
    /// Sizes the BoxCollider, adding one if missing, to the mesh's local bounds so the collider
    /// matches the current model.
    /// </summary>
    public void UpdateCollider() 
    {
        MeshFilter mf = GetComponent<MeshFilter>();
        Mesh m = mf.sharedMesh;

        BoxCollider bx = GetComponent<BoxCollider>();
        if (bx == null) {
            bx = gameObject.AddComponent<BoxCollider>();
        }

        Bounds b = m.bounds;
        bx.size = b.size;
        bx.center = b.center;
    }

    public void SetModel(Mesh mesh, Vector3 origPos, Material mat)
    { 
        // Every MeshFilter in the hierarchy gets the mesh, but only the renderer on this object
        // gets the material; the collider is then refit to the new mesh.
        MeshFilter[] mfs = GetComponentsInChildren<MeshFilter>();
        foreach (MeshFilter mf in mfs) {
            mf.sharedMesh = mesh;
        }

        MeshRenderer r = GetComponent<MeshRenderer>();
        r.sharedMaterial = mat;
        UpdateCollider();
    }

    /// <summary>
    /// While this piece is unlocked and touching a locked piece whose position is higher, its root
    /// body is moved up one step per physics tick for as long as the contact lasts.
    /// </summary>
    public void OnCollisionStay(Collision col) {
        if (Services.PuzzleController.IgnoreCollision) {
            return;
        }

        PuzzlePiece otherPiece = col.collider.GetComponent<PuzzlePiece>();
        if (otherPiece != null) {
            if(!LockSolveDissabled) {
                if (otherPiece.PosLocked) {
                    if (!PosLocked) {
                        if (otherPiece.m_trans.position.y > m_trans.position.y) {
                            Vector3 dir = LOCK_INTERSECT_SOLVE_STEP * Time.fixedDeltaTime;
                            RootRigidbody.position += dir;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Only two unlocked pieces are fused here. On success the sound, tracking and progress update
    /// run, the root stops, and the tutorial is signalled with the Ident, which is now the shared
    /// junk identifier.
    /// </summary>
    public void OnCollisionEnter(Collision col)
    {
        if(Services.PuzzleController.IgnoreCollision) {
            return;
        }
        // this needs to be before the tut has set the SAY command to DONE 
        if (!Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceFuse)) {
          return;
        }

        PuzzlePiece otherPiece = col.collider.GetComponent<PuzzlePiece>();
        if (otherPiece != null) {
            if (!m_posLocked) {
                if (!otherPiece.m_posLocked) {
                    JoinResult res = TryJoin(otherPiece);
                    if (res == JoinResult.Joined) {
                        PuzzleController.FuseTrack.TrackValue(1);
                        PuzzleController.PlayJoinSound();

                        // Zeroing the root's velocities keeps the newly fused group from moving on
                        // with the momentum of the impact.
                        RootRigidbody.angularVelocity = Vector3.zero;
                        RootRigidbody.velocity = Vector3.zero;

                        Services.PuzzleController.UpdateProgress();
                        Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceFuse, Ident);
                    }
                }
            }
        }
    }

    /// <summary>
    /// A join needs a direct link from this node to the other piece's Id; angle and position are
    /// then checked against the link's offset unless checkAnglePos is false. Without a direct link
    /// and with testJunk set, the search is handed to whichever side has a junk, this side first.
    /// Returns AlreadyJoined only when the piece is this one.
    /// </summary>
    public JoinResult TryJoin(PuzzlePiece piece, bool testJunk = true, bool checkAnglePos = true)
    {
        if (piece == this) {
            return JoinResult.AlreadyJoined;
        }

        PuzzleLink link = null;
        if (m_node.TryGetLink(piece.Id, out link)) {
            Transform thisT = m_trans;
            Transform otherT = piece.Trans;

            if (checkAnglePos) {
                if (!CheckAngles(thisT, otherT)) {
                    return JoinResult.NotJoined;
                }

                if (!CheckDistance(thisT, otherT, link.GetModOffset())) {
                    return JoinResult.NotJoined;
                }
            }

            // The higher piece (larger y) becomes leftP, whose junk absorbs the other, or a new
            // junk is made at its pose. Example: this at y 0 and other at y 1 makes the other
            // piece upper; on equal y this piece stays upper.
            Transform upper = thisT;
            PuzzlePiece leftP = this;
            PuzzlePiece rightP = piece;
            bool upside = thisT.position.y < otherT.position.y;
            if (upside) {
                upper = otherT;
                leftP = piece;
                rightP = this;
            }

            if (leftP.HasJunk) {
                if (rightP.HasJunk) {
                    return leftP.Junk.Join(rightP.Junk);
                } else {
                    leftP.Junk.AddPiece(rightP);
                    return JoinResult.Joined;
                }
            } else {
                // A fresh junk takes the upper piece's world position and rotation.
                PuzzleJunk junk = PuzzleJunk.CreateJunk(upper.position, upper.rotation);
                junk.AddPiece(leftP);
                if (rightP.HasJunk) {
                    return junk.Join(rightP.Junk);
                } else {
                    junk.AddPiece(rightP);
                    return JoinResult.Joined;
                }
            }
        } else if (testJunk) {
            if (HasJunk) {
                return Junk.TryJoin(piece, true);
            } else if (piece.HasJunk) {
                return piece.Junk.TryJoin(this, true);
            }
        }

        return JoinResult.NotJoined;
    }

    /// <summary>
    /// Turning collision off makes the collider a trigger instead of disabling it; a joined piece
    /// hands the flag to its junk.
    /// </summary>
    public void SetCollision(bool value)
    {
        if (HasJunk) {
            Junk.SetCollision(value);
        } else {
            Collider c = GetComponent<Collider>();
            c.isTrigger = !value;
        }
    }

    /// <summary>
    /// Compares full world rotations, so tilt about any axis counts, not only yaw.
    /// </summary>
    public static bool CheckAngles(Transform rhs, Transform lhs) {
        float ang = Quaternion.Angle(rhs.rotation, lhs.rotation);
        return ang <= JOIN_ANGLE_LIMIT;
    }
    
    /// <summary>
    /// offset is in rhs's local space and the point it maps to must lie within 0.1 of lhs's origin.
    /// Example: offset (1,0,0) on an unrotated rhs at the origin maps to (1,0,0), so lhs at
    /// (1.05,0,0) passes and at (1.2,0,0) fails.
    /// </summary>
    public static bool CheckDistance(Transform rhs, Transform lhs, Vector3 offset) {
        Vector3 p = rhs.TransformPoint(offset);
        float mag = Vector3.Distance(p, lhs.position);
        return mag <= JOIN_OFFSET_LIMIT;
    }

    /// <summary>
    /// Setting the layer applies to the root and everything under it, so a joined piece changes its
    /// whole junk.
    /// </summary>
    public int Layer { 
        get { return RootTransfrom.gameObject.layer; } 
        set { GameObjectUtil.SetLayerRecursively(RootTransfrom.gameObject, value); }
    }

    public Transform DragTransfrom { get { return RootTransfrom; } }

    /// <summary>
    /// Always returns only this piece, even when it belongs to a junk.
    /// </summary>
    public PuzzlePiece[] GetJunkPieces() {
        return new PuzzlePiece[] { this };
    }

    /// <summary>
    /// When joined, the piece's local position inside the junk; zero for a lone piece.
    /// </summary>
    public Vector3 RotationOffset { 
        get { 
            if (HasJunk) {
                return m_trans.localPosition;
            }
            return Vector3.zero;
        } 
    }

    public Vector3 WorldRotationPoint { get { return m_trans.position; } }

    public float RiggedbodyDrag {
        get {
            return RootRigidbody.drag;
        }
        set {
            RootRigidbody.drag = value;
        }
    }

    
    public float RiggedbodyAngularDrag {
        get {
            return RootRigidbody.angularDrag;
        }
        set {
            RootRigidbody.angularDrag = value;
        }
    }

    /// <summary>
    /// Unity calls this once per camera rendering the object, so the counter rises per render
    /// rather than once per piece.
    /// </summary>
    public void OnWillRenderObject()
    {
        // layer doesnt get tested as anything over 0 is considerd visible. PieceDrag though isnt really visible and this is only really processed when debug tracking is injected
        if (Layer == PhysicsUtil.LayerPiece || Layer == PhysicsUtil.LayerPieceDrag) {
            PuzzleController.s_visbilePieces++;
        }
    }

    public DraggableType Type { get {
            if (HasJunk) {
                return DraggableType.PieceJunk;
            }
            return DraggableType.Piece;
        } 
    }

    /// <summary>
    /// Kinematic (locked) bodies are left unchanged; otherwise gravity is set and all motion is
    /// zeroed. A junk's collider is switched with the flag in either case.
    /// </summary>
    public bool UseGravity {
        get { return RootRigidbody.useGravity; }
        set {
            Rigidbody root = RootRigidbody;
            if (root != null && !root.isKinematic) {
                root.useGravity = value;
                root.velocity = Vector3.zero;
                root.angularVelocity = Vector3.zero;
            }
            if (m_junk != null) {
                m_junk.ColliderEnabled = value;
            }
        }
    }

    /// <summary>
    /// A junk root is scaled uniformly to fit the space and its pieces reset to unit local scale;
    /// the returned offset points from a pivot toward the junk's world center. A lone piece is only
    /// scaled and returns zero offset.
    /// </summary>
    public Vector3 ScaleIntoSpace(float space) 
    {
        Vector3 offset = Vector3.zero;

        if (HasJunk) {
            Transform junkTrans = RootTransfrom;
            Bounds b = m_junk.Bounds;

            float goalScale = PuzzleController.CalculateBoundsScale(space, b);
            if (!Mathf.Approximately(junkTrans.localScale.x, goalScale)) {
                junkTrans.localScale = new Vector3(goalScale, goalScale, goalScale);
                foreach (PuzzlePiece p in m_junk.Pieces)  {
                    p.m_trans.localScale = Vector3.one;
                }
            }

            // While dragging, the offset lies 35% of the way from the center measured from this
            // piece toward the center measured from the junk root. Example: goal (1,0,0) and local
            // (3,0,0) give (1.7,0,0).
            if (Services.PuzzleTouchControler.IsDraging) {
                Vector3 goal = (m_junk.WorldCenter - m_trans.position);
                Vector3 local = (m_junk.WorldCenter - junkTrans.position);
                offset = Vector3.Lerp(goal, local, 0.35f);
            } else {
                offset = m_junk.WorldCenter - junkTrans.position;
            }

        } else {
            // Example: space 1 and PieceScale 2 give a uniform scale of 1 × 2 × 0.7 = 1.4.
            RootTransfrom.localScale = Vector3.one * space * Services.PuzzleGenerator.Punch.PieceScale * 0.7f;
        }
        m_isSacled = true;
        return offset;
    }

    public void ResetScale()
    {
        // Only after a ScaleIntoSpace: the junk root returns to unit scale and each piece, or a
        // lone piece's root, to the generator's piece scale.
        if (m_isSacled) {
            if (HasJunk) {
                Transform trans = RootTransfrom;
                trans.localScale = Vector3.one;
                foreach(PuzzlePiece p in m_junk.Pieces) {
                    p.m_trans.localScale = Services.PuzzleGenerator.PiceLocalScale;
                }
            }
            else {
                RootTransfrom.localScale = Services.PuzzleGenerator.PiceLocalScale;
            }
            m_isSacled = false;
        }
    }

    /// <summary>
    /// Matches by Id rather than by reference, and a joined piece also searches its junk.
    /// </summary>
    public bool ContainesPiece(PuzzlePiece piece)
    {
        if (piece.Id == Id) {
            return true;
        }
        if (HasJunk) {
            return m_junk.ContainesPiece(piece);
        }
        return false;
    }

    /// <summary>
    /// A lone piece declines rotate and align requests by returning false.
    /// </summary>
    public bool TryHandleRotate(float angle) {
        return false;
    }

    public bool TryHandleAlignAngle()
    {
        return false;
    }

    /// <summary>
    /// Locking makes the root body kinematic, so a locked junk freezes as a whole. OnCollisionEnter
    /// skips locked pieces and OnCollisionStay lifts unlocked pieces beneath them.
    /// </summary>
    public bool PosLocked 
    {
        get { return m_posLocked; }
        set { 
            m_posLocked = value;

            Rigidbody r = RootRigidbody;
            r.isKinematic = m_posLocked;
            
        }
    }

    /// <summary>
    /// Rotates the node's PunchPos about Y by 180° plus the current angle and adds it to the piece
    /// position. Example: angle 0 and PunchPos (1,0,2) add (-1,0,-2).
    /// </summary>
    public Vector3 ReconstrucPunshRootPos()
    {
        Matrix4x4 rot = Matrix4x4.TRS(Vector3.zero, Quaternion.Euler(0.0f, 180 + Angle, 0.0f), Vector3.one);
        Vector3 pos = m_trans.position + (Vector3)(rot * Node.PunchPos);
        return pos;
    }

    public bool HasJunk {
        get { return m_junk != null; }
    }

    /// <summary>
    /// PuzzlePieceGroup calls this with false when adding a piece and with true when breaking, so
    /// only the group's body moves its members in between.
    /// </summary>
    public void ForceRiggedbodyEnabled(bool state) 
    {
        // Only m_body is tracked.
        if (m_body == null && state) {
            m_body = gameObject.AddComponent<Rigidbody>();
        } else if(m_body != null && !state) {
            Destroy(m_body);
            m_body = null;
        }
    }

    public Transform Trans { get { return m_trans; } }
}

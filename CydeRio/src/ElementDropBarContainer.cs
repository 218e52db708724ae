/*
 * Holds one draggable (a single piece, a chunk or a piece group) in a slot of a drop bar, pinned
 * to an anchor by a physics joint or, without a rigidbody, by parenting. ParentBar must be set
 * before presses, drops or removals reach the container, since those paths call back into it.
 * Dropping onto an occupied slot merges both contents into one group. Pressing the slot hands its
 * content to the touch controller and empties the slot. Every add or remove reports to the bar
 * through InvalidatePieceCount, and a slot left empty after a removal also calls Cleanup.
 */
using UnityEngine;
using System;
using CydeRio;

public class ElementDropBarContainer : MonoBehaviour
{
 	/// <summary>
 	/// Point the content is fitted onto; Bind falls back to the container's own transform when none
 	/// is assigned.
 	/// </summary>
 	[SerializeField] private Transform m_piceAncor;
    /// <summary>
    /// Holds the content's root rigidbody through connectedBody; it is cleared before the content
    /// is moved or handed away.
    /// </summary>
    [SerializeField] private Joint m_joint;
    private IPuzzleDraggable m_dragable;
    /// <summary>
    /// The group component on the content's drag transform, used when more pieces are added to an
    /// existing group.
    /// </summary>
    private PuzzlePieceGroup m_dragableGroup;
    private Transform m_trans;

    /// <summary>
    /// Lets Reposition snap the jointed body onto the anchor only on the first layout pass.
    /// </summary>
    private bool m_firstReposition = true;

    public IPuzzleDraggable Dragabale
    {
        get
        {
            return m_dragable;
        }
    }

    public ElementDropBar ParentBar
    {
        get; set;
    }

    /// <summary>
    /// Fixed slot width in local units; CalcPosition and the fit sizes in ScaleIntoSpace,
    /// AlignPieces and HandleHover derive from it.
    /// </summary>
    public float Width
    {
        get
        {
            return 120f;
        }
    }

    public float TailWidth
    {
        get; set;
    }

    public Transform Trans
    {
        get
        {
            return m_trans;
        }
    }

    private void Start()
    {
        Bind();
        m_firstReposition = true;
    }

    /// <summary>
    /// Safe to call repeatedly; later calls change nothing once both transforms are set.
    /// </summary>
    private void Bind()
    {
        if(m_trans == null)
        {
            m_trans = transform;
        }

        if(m_piceAncor == null)
        {
            m_piceAncor = transform;
        }
    }

    /// <summary>
    /// An empty slot accepts anything; an occupied one refuses when either side is a chunk, so a
    /// chunk never merges here.
    /// </summary>
    public bool AllowDrop(IPuzzleDraggable dragable)
    {
        if(m_dragable == null)
        {
            return true;
        }

        if(dragable.Type == DraggableType.PieceJunk || m_dragable.Type == DraggableType.PieceJunk)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// A drag starts only if the slot holds content, no other touch action runs, exactly one touch
    /// is down and the tutorial allows both pickup and bar drop; the press is passed to the bar in
    /// every case.
    /// </summary>
    private void OnPress(bool pressed)
    {
        if (pressed && m_dragable != null)
        {
            if (Services.PuzzleTouchControler.ActiveAction == PuzzleTouchControler.Action.None)
            {
                if (UICamera.touchCount == 1)
                {
                    if (Services.TutorialManager.CheckCommandState(TutorialCommand.PiecePickUp))
                    {
                        if (Services.TutorialManager.CheckCommandState(TutorialCommand.DropBarDrop))
                        {
                            Services.TutorialManager.SignalCommand(TutorialCommand.PiecePickUp, m_dragable.Ident);

                            // Time is stopped while the content leaves the joint and passes to the
                            // controller, then the previous scale is restored.
                            float oldTimeScale = Time.timeScale;
                            Time.timeScale = 0f;

                            // Groups keep their size; other content has its bar scaling undone
                            // before it is dragged.
                            if (m_dragable.Type != DraggableType.PieceGroup)
                            {
                                m_dragable.ResetScale();
                            }

                            Services.PuzzleTouchControler.SetStartDragFromBar(m_dragable);
                            m_dragable = null;
                            m_dragableGroup = null;

                            m_joint.connectedBody = null;

                            ParentBar.FixedContainer = this;
                            ParentBar.DragStartContainer = this;

                            Time.timeScale = oldTimeScale;
                        }
                    }
                }
            }
        }

        ParentBar.OnPress(pressed);
    }

    private void OnDrag(Vector2 delta)
    {
        // Only the horizontal movement of the current touch scrolls the bar.
        ParentBar.ApplyDrag(UICamera.currentTouch.delta.x);
    }

    public void Reposition(float x)
    {
        if(m_trans == null)
        {
            Bind();
        }

        // x is the slot's left edge: x = 0 puts the centre at local x = 60.
        m_trans.localPosition = CalcPosition(x);

        if(m_firstReposition == true && m_joint != null && m_joint.connectedBody != null)
        {
            m_joint.connectedBody.position = m_piceAncor.position;
            m_firstReposition = false;
        }
    }

    public Vector3 CalcPosition(float x)
    {
        return new Vector3(x + Width*0.5f, 0f, 0f);
    }

    /// <summary>
    /// An empty slot takes the draggable and plays a drop sound by type; an occupied slot merges
    /// the new pieces into a group.
    /// </summary>
    public void AddPice(IPuzzleDraggable dragable, bool scaleIntoSpace = true)
    {
        Bind();
        if (m_dragable == null)
        {
            m_dragable = dragable;
            m_dragableGroup = m_dragable.DragTransfrom.GetComponent<PuzzlePieceGroup>();
            gameObject.name = "Container:" + dragable.Ident;

            if (PuzzleController.JoinSoundActive)
            {
                if (dragable.Type == DraggableType.PieceGroup)
                {
                    AudioManager.PlaySoundEvent("DropToBarGroup");
                }
                else if (dragable.Type == DraggableType.PieceJunk)
                {
                    AudioManager.PlaySoundEvent("DropToBarChunk");
                }
                else
                {
                    AudioManager.PlaySoundEvent("DropToBarSingle");
                }
            }
        }
        else
        {
            // A single piece or chunk is replaced by a new group holding the pieces of both the
            // old and the new content.
            if (m_dragable.Type == DraggableType.Piece || m_dragable.Type == DraggableType.PieceJunk)
            {
                m_joint.connectedBody = null;
                PuzzlePieceGroup pg = PuzzlePieceGroup.CreateGroup();
                pg.Bind();

                foreach (PuzzlePiece curPice in m_dragable.GetJunkPieces())
                {
                    pg.AddPiece(curPice);
                }

                foreach (PuzzlePiece curPice in dragable.GetJunkPieces())
                {
                    pg.AddPiece(curPice);
                }

                m_dragable = pg;
                m_dragableGroup = pg;

            }
            else if (m_dragable.Type == DraggableType.PieceGroup)
            {
                // An existing group absorbs the incoming pieces.
                PuzzlePieceGroup pg = m_dragableGroup;

                foreach (PuzzlePiece curPice in dragable.GetJunkPieces())
                {
                    pg.AddPiece(curPice);
                }

                if (PuzzleController.JoinSoundActive)
                {
                    AudioManager.PlaySoundEvent(dragable.Type == DraggableType.PieceGroup ? "DropToGroupGroup" : "DropToGroupSingle");
                }
            }
        }

        if (scaleIntoSpace)
        {
            ScaleIntoSpace();
        }

        // Applies to the incoming draggable in both the empty and the merge case.
        dragable.UseGravity = false;

        ParentBar.InvalidatePieceCount();
    }

    /// <summary>
    /// Turns the content to its aligned angle plus 15 degrees, scales it to 85% of the slot width
    /// and places it so the returned shift sits on the anchor, then holds it by joint or by
    /// parenting.
    /// </summary>
    public void ScaleIntoSpace()
    {
        if(m_dragable != null && m_piceAncor != null)
        {
            Transform dragTrans = m_dragable.DragTransfrom;
            m_joint.connectedBody = null;

            Vector3 euler = m_piceAncor.eulerAngles;
            euler.y = PuzzleDragSystem.AlignAngle(m_dragable.Angle) + 15f;
            euler.z = 0f;
            dragTrans.eulerAngles = euler;

            Matrix4x4 mat = m_trans.localToWorldMatrix;

            float w = this.Width*0.85f;
            // The Vector3 converts to a Vector4 with w = 0, so translation is ignored and only
            // world rotation and scale apply; for example, 102 local units under a world scale of
            // 0.01 give 1.02.
            w = (mat*new Vector3(w, 0f, 0f)).magnitude;

            Vector3 shift = m_dragable.ScaleIntoSpace(w);
            m_dragable.DragTransfrom.position = m_piceAncor.position - shift;

            Rigidbody rbody = m_dragable.RootRigidbody;

            if(rbody != null)
            {
                m_joint.connectedBody = rbody;
            }
            else
            {
                dragTrans.parent = m_piceAncor;
            }
        }
    }

    /// <summary>
    /// Clears the slot when the piece is the content itself, when it empties a group, or when it
    /// belongs to the held chunk.
    /// </summary>
    public void RemovePiece(PuzzlePiece piece)
    {
        if(m_dragable != null)
        {
            if(m_dragable == piece)
            {
                m_dragable = null;
                m_dragableGroup = null;
            }
            else if(m_dragable.Type == DraggableType.PieceGroup)
            {
                PuzzlePieceGroup pg = m_dragable.DragTransfrom.GetComponent<PuzzlePieceGroup>();
                pg.RemovePiece(piece);
                if(pg.PieceCount <= 0)
                {
                    m_dragable = null;
                    m_dragableGroup = null;
                }
            }
            else if(m_dragable.Type == DraggableType.PieceJunk)
            {
                PuzzlePiece p = (PuzzlePiece)m_dragable;
                // Chunks are matched by their first piece, so any piece of the same chunk clears
                // the slot.
                if(p.Junk.FirstPiece == piece.Junk.FirstPiece)
                {
                    m_dragable = null;
                    m_dragableGroup = null;
                }
            }

            m_joint.connectedBody = null;
        }

        if(m_dragable != null)
        {
            // The remaining content is fitted onto the anchor again and held by the joint.
            ScaleIntoSpace();
        }

        // An empty slot asks the bar to tidy up.
        if(m_dragable == null)
        {
            m_joint.connectedBody = null;
            ParentBar.Cleanup();
        }

        ParentBar.InvalidatePieceCount();
    }

    /// <summary>
    /// Shows a preview while a draggable hovers over the slot: it turns and scales it to 110% of
    /// the slot width and moves it through the controller, leaving the slot's own state unchanged.
    /// </summary>
    public void HandleHover(UICamera.MouseOrTouch touch, IPuzzleDraggable dragable, IPuzzleDragSystem controler, Vector3 offset)
    {
        Transform dragTrans = dragable.DragTransfrom;
        Matrix4x4 mat = m_trans.localToWorldMatrix;

        // offset is given in the container's local space and is converted to a world direction.
        Vector3 off = mat*offset;

        if(dragable.Type != DraggableType.PieceGroup)
        {
            Vector3 euler = dragTrans.localEulerAngles;
            euler.y = PuzzleDragSystem.AlignAngle(dragable.Angle) + 15f;
            euler.z = 0f;
            dragTrans.localEulerAngles = euler;
        }

        float w = this.Width*1.1f;
        w = (mat*new Vector3(w, 0f, 0f)).magnitude;

        Vector3 shift = dragable.ScaleIntoSpace(w);

        Vector3 piceBase = m_piceAncor.position;
        // The preview floats one unit above the anchor; a hit on the GUI layer under the touch
        // replaces its depth, otherwise the anchor's z is kept.
        piceBase.y += 1f;

        RaycastHit hit;
        if(Physics.Raycast(UICamera.mainCamera.ScreenPointToRay(touch.pos), out hit, 10000f, PhysicsUtil.LayerGUI))
        {
            piceBase.z = hit.point.z;
        }

        controler.SetRotationOffset(false);
        controler.SetPosition(piceBase - shift + off);
    }

    /// <summary>
    /// Forgets the content without touching the joint or notifying the bar.
    /// </summary>
    public void DragLost()
    {
        m_dragable = null;
        m_dragableGroup = null;
    }

    /// <summary>
    /// Groups align themselves; other content is turned to a fixed angle, refitted and reattached
    /// to whatever body the joint held before.
    /// </summary>
    public void AlignPieces()
    {
        if(m_dragable != null)
        {
            if(m_dragable.Type == DraggableType.PieceGroup)
            {
                PuzzlePieceGroup pg = m_dragable as PuzzlePieceGroup;
                pg.AlignPieces();
            }
            else
            {
                Rigidbody connected = m_joint.connectedBody;
                m_joint.connectedBody = null;

                Vector3 euler = m_piceAncor.rotation.eulerAngles;
                euler.y = 195f;
                euler.z = 0f;
                m_dragable.DragTransfrom.rotation = Quaternion.Euler(euler);

                Matrix4x4 mat = m_trans.localToWorldMatrix;

                float w = this.Width * 0.85f;
                w = (mat * new Vector3(w, 0f, 0f)).magnitude;

                Vector3 shift = m_dragable.ScaleIntoSpace(w);
                m_dragable.DragTransfrom.position = m_piceAncor.position - shift;

                m_joint.connectedBody = connected;
            }
        }
    }

    public bool ContainsPiece(PuzzlePiece piece)
    {
        if (m_dragable == null)
        {
            return false;
        }

        return m_dragable.ContainesPiece(piece);
    }

    /// <summary>
    /// Direct children without a rigidbody are detached and deactivated so they are not destroyed
    /// with the container.
    /// </summary>
    public void Destroy()
    {
        Transform[] trans = gameObject.GetComponentsInChildren<Transform>();
        for(int i = 0; i < trans.Length; ++i)
        {
            if(trans[i].parent == m_trans)
            {
                Rigidbody rb = trans[i].GetComponent<Rigidbody>();
                if(rb == null)
                {
                    trans[i].parent = null;
                    trans[i].gameObject.SetActive(false);
                }
            }
        }

        Destroy(gameObject);
    }

    public override string ToString()
    {
        return "ElementDropBarContainer:" + gameObject.name;
    }
}

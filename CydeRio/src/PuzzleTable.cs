/*
 * Acts as the table drop location for dragged pieces. Hover casts a ray from the touch point onto
 * the table and piece layers, shifting it up the screen by an offset that grows during the drag,
 * and lifts the piece slightly above the hit. DropPiece turns gravity on, ends the drag and plays
 * a sound by piece type. Awake registers it and picks the offset by platform. Start fetches the
 * table camera Hover needs.
 */
using UnityEngine;
using CydeRio;

public class PuzzleTable : MonoBehaviour, IPuzzleDropLocation 
{
    private Camera m_tableCam;
    /// <summary>
    /// Ramps from 0 to 1 during non-static hovering and scales the drag offset.
    /// </summary>
    private float m_offsetScale;

    [SerializeField]
    private float m_pieceDragHeight = 0.05f;

    /// <summary>
    /// Fraction of screen size: 5% of height by default, zero in the editor, 15% on phones.
    /// </summary>
    private Vector2 m_pieceDragOffset = new Vector2(0f, 0.05f);

    void Awake()
    {
        Services.Table = this;

        if(Application.isEditor)
        {
            m_pieceDragOffset = Vector2.zero;
        }
        else
        {
            if(SolbeVan.Fenvitia.Helpa.Helpers.HardwareHelper.IsPhone)
            {
                m_pieceDragOffset = new Vector2(0f, 0.15f);
            }
        }
    }
    
    void Start()
    {
        m_tableCam = Services.TableCamera.GetComponent<Camera>();
    }

    /// <summary>
    /// Example: scale 1 on a phone with 1920 px height gives a 288 px upward shift; static drags
    /// get none.
    /// </summary>
    private Vector2 GetPiceDragOffset(bool isStatic)
    {
        if(isStatic)
            return Vector3.zero;

        Vector2 offset = m_pieceDragOffset * m_offsetScale;
        offset.x *= Screen.width;
        offset.y *= Screen.height;
        return offset;
    }

    #region IDropLocation

    public void Reset()
    {
    }

    public bool CheckHover(UICamera.MouseOrTouch touch)
    {
        return (touch.hoveredObject == Services.PuzzleTouchControler.gameObject);
    }

    public bool Hover(UICamera.MouseOrTouch[] touches, IPuzzleDraggable piece, IPuzzleDragSystem controler, bool isStatic)
    {
        //find the first valid Touch (only for multitouch)
        UICamera.MouseOrTouch touch = touches[0];
        // Takes the first touch hovering this object, falling back to touches[0], so the array
        // must not be empty.
        for(int i = 0; i < touches.Length; i++)
        {
            if(touches[i].hoveredObject == this.gameObject)
            {
                touch = touches[i];
                break;
            }
        }
        //increase the offset over time
        m_offsetScale = isStatic ? 0f : Mathf.Clamp(m_offsetScale + 10f * Time.deltaTime, 0, 1f);
        
        if(touch.hoveredObject == Services.PuzzleTouchControler.gameObject)
        {
            RaycastHit raycastHit;
            Vector2 finalDragOffset = touch.pos + GetPiceDragOffset(isStatic);
            // Clamped so the shifted point stays on screen for the ray.
            finalDragOffset.x = Mathf.Clamp(finalDragOffset.x, 0f, Screen.width);
            finalDragOffset.y = Mathf.Clamp(finalDragOffset.y, 0f, Screen.height);
            Ray mouseRay = m_tableCam.ScreenPointToRay(new Vector3(finalDragOffset.x, finalDragOffset.y));
            // On a miss the position is left as is, but the rotation offset and layer change still
            // apply.
            if(Physics.Raycast(mouseRay, out raycastHit, 1000F, PhysicsUtil.MaskTable | PhysicsUtil.MaskPiece))
            {
                Vector3 pos = raycastHit.point;
                pos.y += m_pieceDragHeight;
                controler.SetPosition(pos);
			}
            controler.SetRotationOffset(true);

            // The drag layer is set once per drag and pushed immediately with ForceApply.
            if(piece.Layer != PhysicsUtil.LayerPieceDrag)
            {
                piece.Layer = PhysicsUtil.LayerPieceDrag;
                controler.ForceApply();
            }

            return true;
        }

        return false;
    }

    public void LostHover()
    {
    }

    public void DropPiece(IPuzzleDraggable piece, IPuzzleDragSystem controler, bool isStatic)
    {
        if(piece == null)
            return;

        piece.UseGravity = true;

        // A static drop keeps the piece where it is; single pieces and junks use the piece
        // transform instead of the drag transform. During the rotate tutorial step the tap also
        // rotates it, and velocity is zeroed.
        if(isStatic)
        {
            Vector3 pos = piece.DragTransfrom.position;

            if(piece.Type == DraggableType.Piece || piece.Type == DraggableType.PieceJunk)
            {
                PuzzlePiece pcPiece = piece as PuzzlePiece;
                pos = pcPiece.Trans.position;
            }

            if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceRotate))
            {
                controler.Rotate(Services.PuzzleTouchControler.QuickRotateAngle);
                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceRotate, piece.Ident);
            }
            controler.SetPosition(pos);
            controler.ForceApply();
            controler.SacaleVelocity(0);
            controler.EndDrag();


        }
        else
        {
            // A moving drop snaps the angle before ending the drag.
            controler.AlignAngle();
            controler.EndDrag();
        }

        if(piece.Type == DraggableType.PieceGroup)
        {
            PuzzlePieceGroup pieceGroup = piece as PuzzlePieceGroup;
            // Groups are dissolved on the table.
            pieceGroup.Break();
            AudioManager.PlaySoundEvent("DropToTableGroup");
        }
        else if(piece.Type == DraggableType.PieceJunk)
        {
            AudioManager.PlaySoundEvent("DropToTableChunk");
        }
        else
        {
            AudioManager.PlaySoundEvent("DropToTableSingle");
        }

        Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.TableDrop);
    }
    
    public void AlignPieces()
    {
    }

    #endregion
}

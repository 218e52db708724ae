/*
 * Declares the contracts for dragging puzzle items: a draggable exposes its identity, physics
 * body, bounds and rotation hooks; a drop location answers hover checks and accepts drops; a drag
 * system starts, moves, rotates and ends the drag of one draggable. A drop location receives both
 * the draggable and the drag system, tying the three together, and small enums name drop targets,
 * pickup sources, draggable kinds and snap modes.
 */
using System;
 
 
using UnityEngine;
 
public enum DropLocation { Table,Bar}

public enum PickUpSource
{
    Table,
    DropBar
}

public enum DraggableType { Piece, PieceGroup, PieceJunk }
/// <summary>
/// SnapMode.None is 0, so an unset SnapMode field means no snapping.
/// </summary>
public enum SnapMode { None, Auto, Extern }

public interface IPuzzleDraggable
{
    string Ident { get; }
    DraggableType Type { get; }
    float Angle { get; }
    int PieceCount { get; }
    Vector3 RotationOffset { get; }
    Vector3 WorldRotationPoint { get; }
    Transform DragTransfrom { get;}
    Rigidbody RootRigidbody { get; }
    int Layer { get; set; }
    float RiggedbodyDrag { get; set; }
    float RiggedbodyAngularDrag { get; set; }
    bool UseGravity { get; set; }
     
    Bounds Bounds { get;}
    PuzzlePiece[] GetJunkPieces();
    Vector3 ScaleIntoSpace(float space);
    void ResetScale();
    
    bool TryHandleRotate(float angle);
    bool TryHandleAlignAngle();
    bool ContainesPiece(PuzzlePiece piece);
}


public interface IPuzzleDropLocation
{
    void Reset();
    bool CheckHover(UICamera.MouseOrTouch touch);
    bool Hover(UICamera.MouseOrTouch[] touch, IPuzzleDraggable piece, IPuzzleDragSystem controler,bool isStatic);
    void LostHover();
    void DropPiece(IPuzzleDraggable piece, IPuzzleDragSystem controler, bool isStatic);
   void AlignPieces();
}
 
public interface IPuzzleDragSystem 
{
    bool IsDraging { get; }

    bool RotateSnap { set; get; }
    void StartDrag(IPuzzleDraggable Piece);
    void EndDrag();
    void AlignAngle();
    void Rotate(float angle);
    void SetPosition(Vector3 pos);
    void SacaleVelocity(float scale);
    void ForceApply();
    void QuickRotate(IPuzzleDraggable Piece, float angle);

    void SetRotationOffset(bool value);
    
}

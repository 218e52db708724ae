/*
 * Caches layer indices looked up by name, plus a single-bit mask for each. It also adds Rigidbody
 * extension methods that orbit a body around a world pivot or turn it about a world axis by
 * writing position and rotation directly. The static fields are computed once, when the class is
 * first used.
 */
using UnityEngine;

public static class PhysicsUtil
{
    /// <summary>
    /// NameToLayer returns -1 when no layer has the given name.
    /// </summary>
    public static int LayerDefault = LayerMask.NameToLayer("Default");
    public static int LayerTransparentFX = LayerMask.NameToLayer("TransparentFX");
    public static int LayerIgnroreRaycast = LayerMask.NameToLayer("Ignore Raycast");
    public static int LayerWater = LayerMask.NameToLayer("Water");
    public static int LayerTable = LayerMask.NameToLayer("Table");
    public static int LayerPiece = LayerMask.NameToLayer("Piece");
    public static int LayerPieceDrag = LayerMask.NameToLayer("PieceDrag");
    public static int LayerGUI = LayerMask.NameToLayer("GUI");
    public static int LayerGUIIgnoreCol = LayerMask.NameToLayer("GUIIgnoreCol");
    public static int LayerTableIgnoreRay = LayerMask.NameToLayer("TableIgnoreRay");

    /// <summary>
    /// Each mask sets only the bit at its layer index, e.g. layer 8 gives 256. A missing layer's -1
    /// is shifted as 31 in C#, giving int.MinValue.
    /// </summary>
    public static int MaskDefault = 1 << LayerDefault;
    public static int MaskTransparentFX = 1 << LayerTransparentFX;
    public static int MaskIgnoreRaycast = 1 << LayerIgnroreRaycast;
    public static int MaskWater = 1 << LayerWater;
    public static int MaskTable = 1 << LayerTable;
    public static int MaskPiece = 1 << LayerPiece;
    public static int MaskPieceDrag = 1 << LayerPieceDrag;
    public static int MaskGUI = 1 << LayerGUI;
    public static int MaskGUIIgnoreCol = 1 << LayerGUIIgnoreCol;
    public static int MaskTableIgnoreRay = 1 << LayerTableIgnoreRay;

    /// <summary>
    /// Rotating a body at (1,0,0) by 90 degrees about Vector3.up around the origin moves it to
    /// (0,0,-1) and turns it by the same 90 degrees, so it keeps its orientation relative to the
    /// pivot.
    /// </summary>
    public static void RotateAround(this Rigidbody body, Vector3 point, Vector3 axis, float angle)
    {
        Vector3 pos = body.position;
        Quaternion rot = Quaternion.AngleAxis(angle, axis);
        Vector3 dir = pos - point; // get point direction relative to pivot
        dir = rot * dir; // rotate it
        pos = point + dir; // calculate rotated point

        // Setting Rigidbody.position moves the body directly rather than through MovePosition.
        body.position = pos; // update position

        RotateAround(body, axis, angle);
    }

    public static void RotateAround(this Rigidbody body, Vector3 axis, float angle)
    {
        Quaternion rot = body.rotation;
        // The angle is applied about the world axis, before its current rotation.
        rot = Quaternion.AngleAxis(angle, axis) * rot;

        body.rotation = rot;
    }
}

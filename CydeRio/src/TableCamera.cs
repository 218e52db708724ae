/*
 * Moves a camera over the puzzle table, using its world height as the zoom level. Drag, Zoom and
 * DragZoom only store a pan offset in m_drag and a pending zoom in m_zoomDelta; Update applies
 * both each frame. Update also clamps the position to table limits, zooms out while a dragged
 * piece looks large, and pulls toward the nearest piece when none was visible. EnableDrag and
 * ClearDrag switch the damped panning on and off.
 */
using UnityEngine;
using System;

public class TableCamera : MonoBehaviour
{
    #region members
    [SerializeField]
        private float m_zoomMin;
    [SerializeField]
        private float m_zoomMax;

    [SerializeField]
        private float m_dragDamp = 0.2f;
    [SerializeField]
        private float m_zoomSensitivity = 1;
    [SerializeField]
        private Vector2 m_tableLimit;

    [SerializeField]
        private float m_outOfRangeMulti = 1f;
    [SerializeField]
        private float m_outOfRangeDistMulti = 0.1f;

    [SerializeField]
        private float m_dragMax = 10;

    /// <summary>
    /// Maps a dragged piece's viewport size, once above 1, to extra zoom; positive values raise the
    /// camera.
    /// </summary>
    [SerializeField]
        private AnimationCurve m_boundsZoom;

    private Transform m_trans;
    /// <summary>
    /// Pan offset in x/z added to the position each frame; damped while drag is active and zeroed
    /// otherwise.
    /// </summary>
    private Vector2 m_drag;
    private Vector2 m_dragSpring;
    /// <summary>
    /// Applied once in Update as movement toward m_zoomOrigin times the sensitivity, then cleared.
    /// </summary>
    private float m_zoomDelta;
    private Vector3 m_zoomOrigin;
    private bool m_dragActive = false;
    private Camera m_cam;
    #endregion

    #region properties
    public float ZoomMin {
        get {
            return m_zoomMin;
        }
        set {
            m_zoomMin = value;
        }
    }

    public float ZoomMax {
        get {
            return m_zoomMax;
        }
        set {
            m_zoomMax = value;
        }
    }



    /// <summary>
    /// Writes are clamped to [ZoomMin, ZoomMax]; reads return the height unchanged.
    /// </summary>
    public float CurrentZoom {
        get {
            return m_trans.position.y;
        }
        set {
            Vector3 v = m_trans.position;
            v.y = Mathf.Clamp(value, m_zoomMin, m_zoomMax);
            m_trans.position = v;
        }
    }

    /// <summary>
    /// Ground point under the camera with y 0; assigning moves x and z and keeps the height.
    /// </summary>
    public Vector3 TargetPos {
        get {
            Vector3 v = m_trans.position;
            v.y = 0;
            return v;
        }
        set {
            Vector3 v = value;
            v.y = m_trans.position.y;
            m_trans.position = v;
        }
    }
    #endregion

    #region unity events
    void Start()
    {
        // The properties and Update use these caches, so they work only after Start.
        m_trans = transform;
        m_cam = GetComponent<Camera>();
        m_dragActive = false;
    }
    #endregion

    #region utilities
    void OnConfig(Balancing cfg)
    {
        GetComponent<Camera>().fieldOfView = cfg.CamFov;
        transform.localEulerAngles = new Vector3(cfg.CamAngle, 0, 0);
        m_zoomMin = cfg.CamZoomMin;
    }
    #endregion

    #region updates
    public void Update()
    {
        Vector3 newPos = m_trans.position + new Vector3(m_drag.x, 0, m_drag.y);

        Vector2 tableLimit = m_tableLimit;
        // Below ZoomMax the limits widen with the height gap: at 16:9, x by about 1.01 and z by
        // 0.57 per unit, so a gap of 10 adds about 10.1 and 5.7.
        float diff = m_zoomMax - newPos.y;
        if (diff >= 0)
        {
            float aspect = (float)Screen.width / (float)Screen.height;
            float multi = aspect * 1.94f;
            multi /= 3.4f;
            tableLimit.x += diff*multi;
            tableLimit.y += diff*0.57f;
        }
        newPos.x = Mathf.Clamp(newPos.x, -tableLimit.x, tableLimit.x);
        newPos.z = Mathf.Clamp(newPos.z, -tableLimit.y, tableLimit.y);

        float boundsZoom = 0;
        if(Services.PuzzleTouchControler.IsDraging)
        {
            IPuzzleDraggable piece = Services.PuzzleTouchControler.Piece;
            float size = CalcScreenSize(piece.Bounds, piece.WorldRotationPoint);

            // Above 1 the piece spans over one viewport unit corner to corner. With no zoom
            // pending, the origin sits one unit straight above the camera, so positive curve
            // values lift it.
            if(size > 1)
            {
                boundsZoom = m_boundsZoom.Evaluate(size);
                if(m_zoomDelta == 0)
                {
                    m_zoomOrigin = m_trans.position + Vector3.up;
                }
            }
        }

        m_zoomDelta += boundsZoom;
        if (m_zoomDelta != 0)
        {
            Vector3 zoomDiff = m_zoomOrigin - m_trans.position;
            zoomDiff.Normalize();
            newPos += zoomDiff * m_zoomDelta * m_zoomSensitivity;

            // Only y is clamped again after zooming.
            newPos.y = Mathf.Clamp(newPos.y, m_zoomMin, m_zoomMax);
            m_zoomDelta = 0;
        }

        // With no piece visible last frame, pieces outside the drop bar and an unfinished puzzle,
        // drag is pulled toward the nearest piece: distance 20, multipliers 1 and 0.1 and a 0.02 s
        // frame add 0.04. It takes effect next frame and only while drag is active.
        if (PuzzleController.s_visbilePiecesLast <= 0 && Services.PuzzleController.TotalPieceCount > Services.DropBar.PieceCount && Services.PuzzleController.Progress<1.0f)
        {

            PuzzlePiece p = Services.PuzzleController.GetClosestPiece(m_trans.position);
            if (p != null)
            {
                Vector3 toPiece = p.Trans.position - m_trans.position;
                float dist = toPiece.magnitude;
                toPiece.Normalize();
                Vector2 dx = new Vector2(toPiece.x, toPiece.z);
                m_drag += dx * Time.deltaTime * m_outOfRangeMulti * m_outOfRangeDistMulti*dist;
            }
        }

        m_trans.position = newPos;
        if (m_dragActive)
        {
            if (m_drag.magnitude > m_dragMax)
            {
                m_drag.Normalize();
                m_drag = m_drag * m_dragMax;
            }
            NGUIMath.SpringDampen(ref m_drag, 10, Time.deltaTime);
        }
        else
        {
            m_drag = Vector3.zero;
        }
    }

    public float CalcScreenSize(Bounds bounds, Vector3 pos)
    {
        Vector3 s = bounds.size;
        // The bounds' y and z extents are swapped before the corners around pos are projected; the
        // result is the viewport distance between those corners.
        s = new Vector3(s.x, s.z, s.y);
        Vector3 p0 = pos + s * 0.5f;
        Vector3 p1 = pos + s * -0.5f;
        Vector3 p0p = m_cam.WorldToViewportPoint(p0);
        Vector3 p1p = m_cam.WorldToViewportPoint(p1);

        return (p0p - p1p).magnitude;
    }

    /// <summary>
    /// Turns two screen points into a pan; a point whose ray misses the table gives no pan.
    /// </summary>
    public void Drag(Vector2 p0, Vector2 p1)
    {
        Vector3 wp1 = Vector3.one;
        Vector3 wp2 = Vector3.one;
        RaycastHit hit;
        Ray ray;
        ray = m_cam.ScreenPointToRay(new Vector3(p0.x, p0.y));
        if (!Physics.Raycast(ray, out hit, 1000, PhysicsUtil.MaskTable))
        {
            return;
        }
        wp1 = hit.point;

        ray = m_cam.ScreenPointToRay(new Vector3(p1.x, p1.y));
        if (!Physics.Raycast(ray, out hit, 1000, PhysicsUtil.MaskTable))
        {
            return;
        }
        wp2 = hit.point;

        Vector3 cur = m_trans.position;
        Vector3 delta = wp2 - wp1;
        Vector3 fromLast = cur - wp1;
        // This works out to the camera position plus the finger delta, so a table point moved by
        // (2, 0, 1) gives a drag of (-2, -1), keeping it under the finger.
        Vector3 target = wp1 + fromLast + delta;
        m_drag = ToVector2(m_trans.position - target);
        // The spring keeps a half-and-half blend of successive drags.
        m_dragSpring = Vector2.Lerp(m_drag, m_dragSpring, 0.5f);
    }

    public void Zoom(float zoom, Vector2 zoomOrigin)
    {
        // The origin falls back to the screen point in world space at y 0, replaced by a table or
        // piece hit within 1000 units.
        if (zoom != 0)
        {
            m_zoomDelta = zoom;
            m_zoomOrigin = m_cam.ScreenToWorldPoint(zoomOrigin);
            m_zoomOrigin.y = 0;

            RaycastHit hit;
            Ray ray = m_cam.ScreenPointToRay(new Vector3(zoomOrigin.x, zoomOrigin.y));
            if (Physics.Raycast(ray, out hit, 1000, PhysicsUtil.MaskTable | PhysicsUtil.MaskPiece))
            {
                m_zoomOrigin = hit.point;
            }
        }
    }

    public void DragZoom(Vector2 l0, Vector2 p0, Vector2 l1, Vector2 p1)
    {
        Vector2 mv;
        float z, a;
        Vector2 o;
        CalcPinchZoom(m_cam, l0, p0, l1, p1, out mv, out z, out a, out o);

        m_zoomDelta = z;
        m_zoomOrigin = ToVector3(o);
        RaycastHit hit;
        Ray ray = m_cam.ScreenPointToRay(new Vector3(o.x, o.y));
        if (Physics.Raycast(ray, out hit, 1000, PhysicsUtil.MaskTable))
        {
            m_zoomOrigin = hit.point;
        }

        // The pan goes through Drag, so it is dropped when either point misses the table.
        Drag(mv+o, o);
    }

    public static void CalcPinchZoom(Camera cam, Vector2 l0, Vector2 p0, Vector2 l1, Vector2 p1, out Vector2 move, out float zoom, out float angle, out Vector2 origin)
    {
        // Points pass through the inverse view matrix and keep their x and z parts.
        Matrix4x4 inv = cam.worldToCameraMatrix.inverse;
        Vector2 lp0 = ToVector2(inv * new Vector3(l0.x, l0.y));
        Vector2 lp1 = ToVector2(inv * new Vector3(l1.x, l1.y));
        Vector2 cp0 = ToVector2(inv * new Vector3(p0.x, p0.y));
        Vector2 cp1 = ToVector2(inv * new Vector3(p1.x, p1.y));

        Vector2 cmid = cp0 - cp1;
        Vector2 lmid = lp0 - lp1;

        float curSpan = cmid.magnitude;
        float lastSpan = lmid.magnitude;

        // Positive when fingers spread: spans 100 then 120 give 20. The angle is negated when the
        // turn is clockwise or the vectors are parallel.
        zoom = curSpan - lastSpan;
        origin = cp1 + cmid * 0.5f;
        angle = Vector2.Angle(lmid, cmid);
        if (Vector3.Cross(lmid, cmid).z <= 0)
            angle *= -1;
        move = lp1 + lmid * 0.5f;
        move = move - origin;
    }

    public static void CalcPinchZoom(UICamera.MouseOrTouch t0, UICamera.MouseOrTouch t1, Camera cam, out Vector2 move, out float zoom, out float angle, out Vector2 origin)
    {
        // Previous positions are current positions minus this frame's delta.
        Vector2 last0 = t0.pos - t0.delta;
        Vector2 last1 = t1.pos - t1.delta;
        Vector2 cur0 = t0.pos;
        Vector2 cur1 = t1.pos;
        CalcPinchZoom(cam, last0, cur0, last1, cur1, out move, out zoom, out angle, out origin);
    }

    

    private static Vector2 ToVector2(Vector3 vec)
    {
        return new Vector2(vec.x, vec.z);
    }

    private static Vector3 ToVector3(Vector2 vec)
    {
        return new Vector3(vec.x, 0, vec.y);
    }

    public void EnableDrag()
    {
        m_dragActive = true;
        // Drag restarts with twice the smoothed spring as its pan, and the spring is reset.
        m_drag = m_dragSpring * 2;
        m_dragSpring = Vector2.zero;
    }

    public void ClearDrag()
    {
        m_dragActive = false;
        m_drag = Vector2.zero;
        m_dragSpring = Vector2.zero;
    }
    #endregion
}

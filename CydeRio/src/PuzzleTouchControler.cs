/*
 * Turns the shared UICamera touch list into one of five exclusive actions: idle, panning or
 * zooming the table camera, or dragging or rotating a picked piece. Each frame Update ends the
 * current action when no touch hovers this object, and otherwise dispatches to that action's
 * handler. Handlers switch actions through SetActiveAction, which checks tutorial command state
 * before allowing a change. A held piece is moved by the drag system that Bind instantiates and
 * hovers over the table or the drop bar. Ending the action drops it on the last hovered location
 * and raises Drop. Bind has to run before Update, since it sets the cameras, drop locations and
 * drag system.
 */
using System;
using UnityEngine;
using CydeRio;

public class PuzzleTouchControler : MonoBehaviour
{
    /// <summary>
    /// Raised with source Table when HandleDragPiece enters a drag, or with DropBar from
    /// SetStartDragFromBar.
    /// </summary>
    public event System.Action<IPuzzleDraggable, PickUpSource> PickUp;
    /// <summary>
    /// Raised only when HandleNoneStart drops the piece on a last hovered location.
    /// </summary>
    public event System.Action<IPuzzleDraggable> Drop;

    /// <summary>
    /// Recomputed in Start as 1% of screen width; e.g. 1080 pixels gives 10.8.
    /// </summary>
    public static float s_touchMinDist = 5f;

    public enum Action
    {
        None,
        DragPiece,
        RotatePiece,
        DragView,
        ZoomView
    }

    /// <summary>
    /// Changed only by SetActiveAction or directly by SetStartDragFromBar; Update uses it to pick
    /// one handler per frame.
    /// </summary>
    private Action m_activeAction;
    public Action ActiveAction 
    { 
        get { return m_activeAction; }
    }

    [SerializeField]
    private float m_delay = 0.1f;
    /// <summary>
    /// Flips the sign of QuickRotateAngle and is persisted by the property setter.
    /// </summary>
    private bool m_rotateCounterClockWise = false;

    /// <summary>
    /// Read in HandleDragView; it stops panning but not zooming.
    /// </summary>
    public bool LockTable = false;

    private TableCamera m_cam;

    /// <summary>
    /// Longest duration, in seconds, for a touch to still count as static in IsTouchStatic.
    /// </summary>
    [SerializeField]
    private float m_delayQuickRotate = 0.1f;

    [SerializeField]
    private AnimationCurve m_delayBySize;
    
    /// <summary>
    /// Scales each frame's two-finger twist; e.g. 1.5 turns a 10 degree twist into a 15 degree
    /// rotation.
    /// </summary>
    [SerializeField]
    private float m_rotateSensitivity = 1f;

    /// <summary>
    /// Radius of the sphere cast in ProbePiece, in world units.
    /// </summary>
    [SerializeField]
    private float m_pickUpArea = 0.05f;

    /// <summary>
    /// Each call to Bind instantiates a new copy, and its PuzzleDragSystem becomes m_dragControler.
    /// </summary>
    [SerializeField]
    private GameObject m_dragProto;

    /// <summary>
    /// Written by ProbePiece through its out parameter, so a miss sets it to null; cleared in
    /// HandleNoneStart after a drop.
    /// </summary>
    private IPuzzleDraggable m_piece = null;
    private Transform m_dragTrans;
    private IPuzzleDragSystem m_dragControler = null;

    /// <summary>
    /// Order sets priority in FindValidDropLocation: the table is checked before the drop bar.
    /// </summary>
    private IPuzzleDropLocation[] m_dropLocations;
    /// <summary>
    /// The location hovered in an earlier frame; Hover is tried on it first, and a drop goes to it.
    /// </summary>
    private IPuzzleDropLocation m_lastDropLocation = null;

    private Camera m_tableCam;

    /// <summary>
    /// Start time and summed first-touch travel in pixels, both read by IsTouchStatic;
    /// MarkTouchStart resets them when a table pick-up begins.
    /// </summary>
    private float m_touchStartTime;
    private float m_touchTravel;
    private SoundEvent m_dragSound;

    private UICamera.MouseOrTouch[] m_touch;

    #region Properties

    public bool RotateSnap
    {
        get
        {
            // Defaults to true while no drag system is bound.
            return m_dragControler != null ? m_dragControler.RotateSnap : true;
        }
        set
        {
            // The value is applied and stored as 1 or 0 only while the tutorial allows the toggle;
            // otherwise the call does nothing.
            if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.OptionsRotationSnapToggle))
            {
                m_dragControler.RotateSnap = value;
                PlayerPrefs.SetInt("option_rotation_snap", value ? 1 : 0);
                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.OptionsRotationSnapToggle);
            }
        }
    }

    public bool RotateCounterClockWise
    {
        get
        {
            return m_rotateCounterClockWise;
        }
        set
        {
            m_rotateCounterClockWise = value;
            PlayerPrefs.SetInt("option_rotate_direction", value ? 1 : 0);
        }
    }

    public float QuickRotateAngle
    {
        // HandleDragPiece negates this when the first finger is right of the second; e.g. default
        // direction, first x 500, second x 300 gives Rotate(-90).
        get { return m_rotateCounterClockWise ? -90f : 90f; }
    }

    public IPuzzleDraggable Piece
    {
        get { return m_piece; }
    }

    public bool IsDraging
    {
        // Reports false while no drag system is bound.
        get { return (m_dragControler != null) ? m_dragControler.IsDraging : false; }
    }

    #endregion

    private void Awake()
    {
        Services.PuzzleTouchControler = this;
    }

    // Use this for initialization
    private void Start ()
    {
        s_touchMinDist = Screen.width * 0.01f;

        Bind();
    }

    // bind modul to other services and code
	public void Bind()
	{
        m_dropLocations = new IPuzzleDropLocation[] { Services.Table, Services.DropBar };
        m_cam = Services.TableCamera;
        m_tableCam = m_cam.GetComponent<Camera>();

        // The controller disables itself when no table camera is found, so Update never runs
        // without one.
        enabled = m_cam != null && m_tableCam != null;

        GameObject dragObj = Instantiate(m_dragProto);
        m_dragControler = dragObj.GetComponent<PuzzleDragSystem>();

        // Used for continuous two-finger rotation; quick turns use PlayRotateSound instead.
        m_dragSound = new SoundEvent("RotateSingle");
	}

    private void OnConfig(Balancing cfg)
    {
        m_delay = cfg.PiecePickUpDelayBase;
    }
    /// <summary>
    /// m_activeAction changes only when the tutorial allows the action; otherwise the previous
    /// action stays.
    /// </summary>
    private void SetActiveAction(Action action, UICamera.MouseOrTouch[] touch)
    {
        switch (action)
        {
            // None is always accepted, and HandleNoneStart runs first so it can act on the action
            // that is ending.
            case Action.None:
                HandleNoneStart();
                m_activeAction = action;
                break;
            case Action.DragView:
	            if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.ViewDrag))
				{
                    Services.PuzzleController.SessionDirty = true;
                    HandleDragView(touch);
                    m_activeAction = action;
				}
                break;
            case Action.ZoomView:
                if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.ViewDragZoom))
                {
                    Services.PuzzleController.SessionDirty = true;
                    // The zoom baseline is taken here; m_lastZoomDif at 0 keeps the first frame
                    // from counting as a reversal.
                    m_zoomStart = m_cam.CurrentZoom;
                    m_lastZoomDif = 0;
                    HandleZoomView(touch);
                    m_activeAction = action;
                }
                break;
            case Action.DragPiece:
                // Non-short-circuit OR: every state check runs; dragging is allowed if any of the
                // three steps is open.
                if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceDrag)
                    | Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceRotate)
                    | Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PiecePickUp))
                {
                    Services.PuzzleController.SessionDirty = true;
                    // Each handler also runs at once, so the new action handles the current frame.
                    HandleDragPiece(touch);
                    m_activeAction = action;
                }
                break;
            case Action.RotatePiece:
                if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceRotate))
                {
                    Services.PuzzleController.SessionDirty = true;
                    // Reset so the 90 degree sector count in HandleRotatePiece starts from zero
                    // for each rotation.
                    m_rotationAmount = 0f;
                    HandleRotatePiece(touch);
                    m_activeAction = action;
                }
                break;
        }
    }

	private void MarkTouchStart(UICamera.MouseOrTouch touch)
	{
		m_touchStartTime = Time.time;
		m_touchTravel = 0;
	}


    private UICamera.MouseOrTouch[] GetTouch()
    {
        return m_touch = UICamera.GetTouchList(null);
    }

    private void Update()
    {
        UICamera.MouseOrTouch[] mTouch = GetTouch();

        // With no touch on this object, any ongoing action ends, which drops a held piece.
        bool noValidTouch = mTouch.Length <= 0;
        for(int i = 0; i < mTouch.Length; i++)
        {
            // Any touch hovering this object keeps the current action alive.
            if(mTouch[i].hoveredObject == gameObject)
                noValidTouch = false;
        }
        if(noValidTouch)
        {
            m_touchTravel = 0;
            SetActiveAction(Action.None, mTouch);
            return;
        }

        // Travel counts only the first touch and is used to tell taps from drags.
        m_touchTravel += mTouch[0].delta.magnitude;
        switch(m_activeAction)
        {
            case Action.None: HandleNone(mTouch); break;
            case Action.DragView: HandleDragView(mTouch); break;
            case Action.ZoomView: HandleZoomView(mTouch); break;
            case Action.DragPiece: HandleDragPiece(mTouch); break;
            case Action.RotatePiece: HandleRotatePiece(mTouch); break;
        }
    }

    /// <summary>
    /// Runs before m_activeAction is set to None, so it can still see which action is ending.
    /// </summary>
    private void HandleNoneStart()
    {
        if((m_activeAction == Action.DragPiece) || (m_activeAction == Action.RotatePiece))
        {
            if(m_piece != null)
            {
                if(m_lastDropLocation != null)
                {
                    // Travel and start time come from the touch that began the table pick-up.
                    bool isTouchStatic = IsTouchStatic();
                    m_lastDropLocation.DropPiece(m_piece, m_dragControler, isTouchStatic);
                    if(Drop != null)
                        Drop.Invoke(m_piece);
                }
                if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceDrag))
                {
                    Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceDrag, m_piece.Ident);
                }
                // Ending a two-finger rotation also counts as a rotate step for the tutorial.
                if(m_activeAction == Action.RotatePiece)
                {
                    Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceRotate, m_piece.Ident);
                }
                // Cleared so the next press probes for a piece afresh.
                m_piece = null;
            }
        }

        if((m_activeAction == Action.DragView) || (m_activeAction == Action.ZoomView))
        {
            m_cam.EnableDrag();
            // ViewDrag is signalled when either a pan or a zoom ends; a zoom also reports its net
            // zoom since m_zoomStart.
            Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ViewDrag);
            if(m_activeAction == Action.ZoomView)
            {
                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ViewDragZoom, m_cam.CurrentZoom - m_zoomStart);
            }
        }
    }

    private void HandleNone(UICamera.MouseOrTouch[] touch)
    {
        if(touch[0].isRelevant)
        {
            if(touch[0].hoveredObject == this.gameObject)
            {
                // A press on an unlocked piece starts a drag with fresh touch timing; any other
                // press on this object starts a pan.
                if(ProbePiece(touch[0], out m_piece))
                {
                    MarkTouchStart(touch[0]);
                    SetActiveAction(Action.DragPiece, touch);
                }
                else
                {
                    SetActiveAction(Action.DragView, touch);
                }
            }
        }
    }

    private void HandleDragView(UICamera.MouseOrTouch[] touch)
    {
	    // A second touch on this object turns a pan into a zoom.
	    if ( (touch.Length >= 2) && (touch[0].hoveredObject == this.gameObject) && (touch[1].hoveredObject == this.gameObject) )
        {
            SetActiveAction(Action.ZoomView, touch);
        }
        else
        {
			if(!Services.PuzzleTouchControler.LockTable)
			{
	            float touchTravel = m_touchTravel;
	            if((touch[0].hoveredObject == this.gameObject) && (touchTravel > s_touchMinDist))
	            {
	                // Panning fades in over one more s_touchMinDist of travel so the view does not
	                // jump when the threshold is crossed; e.g. min 10 and travel 15 give factor
	                // 0.5.
	                float travelFactor = Mathf.Clamp((touchTravel - s_touchMinDist) / s_touchMinDist, 0, 1);
	                Vector2 scaledDelta = touch[0].delta * travelFactor;
	                // The camera is dragged from the scaled previous position to the current one,
	                // so a factor of 0 moves nothing.
	                m_cam.Drag(touch[0].pos - scaledDelta, touch[0].pos);
	            }
			}
        }
    }

    private float m_zoomStart;
    private float m_lastZoomDif;
    private bool m_lastFrameWheelZoom;

    private void HandleZoomView(UICamera.MouseOrTouch[] touch)
    {
        if(touch.Length == 1 && touch[0].hoveredObject == gameObject)
        {
            // When one finger is left the zoom ends and its net amount is reported, and the view
            // goes back to panning at once.
            SetActiveAction(Action.DragView, touch);
            Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ViewDragZoom, m_cam.CurrentZoom - m_zoomStart);
        }
        else if(touch[0].hoveredObject == this.gameObject && touch[1].hoveredObject == this.gameObject)
        {
            Vector2 start1 = touch[0].pos - touch[0].delta;
            Vector2 start2 = touch[1].pos - touch[1].delta;
            // Both fingers' previous and current positions are passed, so the camera can zoom by
            // the change in their spacing.
            m_cam.DragZoom(start1, touch[0].pos, start2, touch[1].pos);
            // After the zoom direction reverses, the tutorial is told the amount zoomed so far and
            // the start is moved to measure the new direction from there.
            float difFromStart = m_cam.CurrentZoom - m_zoomStart;
            float difference = (difFromStart - m_lastZoomDif);
            if(m_lastZoomDif != 0)
            {
                // E.g. start 1.0, zoom 1.2, then 1.1: the second frame reports 0.2 and moves the
                // start to 1.2, the peak.
                if(difference > 0 && difFromStart < 0)
                {
                    Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ViewDragZoom, m_lastZoomDif);
                    m_zoomStart = m_cam.CurrentZoom - difference;
                    m_lastZoomDif = 0;
                }

                if(difference < 0 && difFromStart > 0)
                {
                    Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.ViewDragZoom, m_lastZoomDif);
                    m_zoomStart = m_cam.CurrentZoom - difference;
                    m_lastZoomDif = 0;
                }
            }
            m_lastZoomDif = difFromStart;
        }
    }

    private void HandleDragPiece(UICamera.MouseOrTouch[] touch)
    {
        // Pickup effects run only when entering from another action, not on every frame of an
        // ongoing drag.
        if(m_activeAction != Action.DragPiece && m_activeAction != Action.RotatePiece)
        {
            // Starting the drag, the pick-up sound and the tutorial and event signals happen only
            // when this object is hovered.
            if(touch[0].hoveredObject == this.gameObject)
            {
                m_dragControler.StartDrag(m_piece);
                
                if(m_piece.Type == DraggableType.PieceGroup)
                    AudioManager.PlaySoundEvent("PickUpGroup");
                else if(m_piece.Type == DraggableType.PieceJunk)
                    AudioManager.PlaySoundEvent("PickUpChunk");
                else
                    AudioManager.PlaySoundEvent("PickUpSingle");

                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PiecePickUp, m_piece.Ident);

                if(PickUp != null)
                    PickUp.Invoke(m_piece, PickUpSource.Table);
            }
        }


        bool doMove = false;

        if(touch.Length == 1)
        {
            doMove = true;
        }
        else if(touch.Length >= 2 && touch[0].hoveredObject == gameObject && touch[1].hoveredObject == gameObject)
        {
            // A second finger that has moved farther than s_touchMinDist in total becomes a
            // continuous rotation.
            if(touch[1].Phase == TouchPhase.Moved && (touch[1].totalDelta.magnitude > s_touchMinDist))
            {
                SetActiveAction(Action.RotatePiece, touch);
            }
            else if(touch[1].Phase == TouchPhase.Ended)
            {
                if(touch[0].pos.x > touch[1].pos.x)
                {
                    m_dragControler.Rotate(-QuickRotateAngle);
                }
                else
                {
                    m_dragControler.Rotate(QuickRotateAngle);
                }
                PlayRotateSound(m_piece);
				Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceRotate, m_piece.Ident);
            }
            else
            {
                doMove = true;
            }
        }
        else
        {
            doMove = true;
        }
            
        if(doMove)
        {
            // When no location is under any touch the action ends, and HandleNoneStart drops the
            // piece on the last hovered location.
            if(!UpdateDragPiecePosition(touch))
            {
                SetActiveAction(Action.None, touch);
                return;
            }
        }
        
    }

    /// <summary>
    /// The first touch and then the location order in m_dropLocations set priority: the table wins
    /// over the drop bar.
    /// </summary>
    private IPuzzleDropLocation FindValidDropLocation(UICamera.MouseOrTouch[] touches)
    {
        //find the first dropLocation that is valid
        //multitouch means more than only one touch active
        //and because multi touch allows us to check all layers at once
        //we have to make sure that no priority factor change between both
        for(int i = 0; i < touches.Length; i++)
        {
            UICamera.MouseOrTouch singleTouch = touches[i];
            for(int j = 0; j < m_dropLocations.Length; j++)
            {
                if(m_dropLocations[j].CheckHover(singleTouch))
				{
					return m_dropLocations[j];
				}
            }
        }
        // Null when no touch hovers any location.
        return null;
    }

    /// <summary>
    /// A touch is static when it moved less than s_touchMinDist and lasted at most
    /// m_delayQuickRotate seconds.
    /// </summary>
    private bool IsTouchStatic()
    {
        // E.g. min distance 10, travel 4, duration 0.08 with a limit of 0.1 is static; the same
        // touch held 0.2 s is not.
        float touchDuration = Time.time - m_touchStartTime;
		return (m_touchTravel < s_touchMinDist) && (touchDuration <= m_delayQuickRotate);
    }

    /// <summary>
    /// Returns false when no drop location is under any touch, which ends the drag.
    /// </summary>
    private bool UpdateDragPiecePosition(UICamera.MouseOrTouch[] touch)
    {
        if(m_lastDropLocation == null)
        {
            // On the first frame of a drag a location is searched; Hover is only called while the
            // PieceDrag tutorial step is open.
            m_lastDropLocation = FindValidDropLocation(touch);
            if(m_lastDropLocation != null)
            {
                if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceDrag))
                    m_lastDropLocation.Hover(touch, m_piece, m_dragControler, IsTouchStatic());
            }
            else
            {
                return false;
            }
        }
        else
        {
            // A new location is searched only when the current one rejects the hover; while
            // PieceDrag is closed the current location is kept and Hover is not called.
            if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceDrag) && !m_lastDropLocation.Hover(touch, m_piece, m_dragControler, IsTouchStatic()))
            {
                //find another DropLocation?
                IPuzzleDropLocation newDropLocation = FindValidDropLocation(touch);
                if(newDropLocation != null)
                {
                    // The old location gets LostHover before it is replaced, so it is not left
                    // showing a hover.
                    m_lastDropLocation.LostHover();
                    m_lastDropLocation = newDropLocation;
                    if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceDrag))
                        m_lastDropLocation.Hover(touch, m_piece, m_dragControler, IsTouchStatic());
                }
                else
                {
                    return false;
                }
            }
        }
        return true;
    }

    private float m_rotationAmount;

    private void HandleRotatePiece(UICamera.MouseOrTouch[] touch)
    {
        if ( (touch.Length == 1) && (touch[0].hoveredObject == gameObject) )
        {
            m_dragControler.AlignAngle();
            // After the piece's angle is aligned through the drag system, one remaining finger
            // returns to dragging.
            SetActiveAction(Action.DragPiece, touch);
			Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceRotate, m_piece.Ident);
        }
        else if(touch[0].hoveredObject == this.gameObject && touch[1].hoveredObject == this.gameObject)
        {
                // Both frame positions of the second finger are made relative to the first finger,
                // which is the pivot.
                Vector2 start = touch[1].pos - touch[1].delta;
                Vector2 end = touch[1].pos;
                start -= touch[0].pos;
                end -= touch[0].pos;

                // Atan2 takes (x, y) here, giving the angle from the screen y axis; the change
                // between last and current frame is the rotation of the second finger around the
                // first.
                float angle = (Mathf.Atan2(end.x, end.y) - Mathf.Atan2(start.x, start.y)) * Mathf.Rad2Deg;
                angle *= m_rotateSensitivity;
                m_dragControler.Rotate(angle);

            // apply to rotation amount
            m_rotationAmount += angle;

            // if we reached a full sector, fire snap event
            if(m_rotationAmount > 90.0f)
            {
                m_rotationAmount -= 90.0f;
                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceRotate, m_piece.Ident);
            }
            else if(m_rotationAmount < -90.0f)
            {
                m_rotationAmount += 90.0f;
                Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceRotate, m_piece.Ident);
            }

            if(!UpdateDragPiecePosition(touch))
            {
                // With no location under a touch, rotation falls back to DragPiece, whose handler
                // runs at once and ends the action if still nothing is found.
                SetActiveAction(Action.DragPiece, touch);
            }

            // The sound starts only when it is not already playing and this frame turned more than
            // 2 degrees, so small jitter stays silent.
            if(!m_dragSound.IsPlaying && Mathf.Abs(angle) > 2f)
            {
                m_dragSound.Play();
            }
        }
        else
        {
            if(!UpdateDragPiecePosition(touch))
            {
                SetActiveAction(Action.DragPiece, touch);
            }
        }
    }

    private bool ProbePiece(UICamera.MouseOrTouch touch, out IPuzzleDraggable piece)
    {
		// The ray starts at the touch's screen point on the table camera.
		Ray mouseRay = m_tableCam.ScreenPointToRay(touch.pos);

        RaycastHit hit;

		// A sphere cast of radius m_pickUpArea makes pieces easier to hit with a finger than a
		// thin ray; locked pieces cannot be picked up.
		if(Physics.CapsuleCast( mouseRay.origin, mouseRay.origin, m_pickUpArea, mouseRay.direction, out hit, 1000.0f, PhysicsUtil.MaskPiece ))
		{
            PuzzlePiece pcPiece = hit.collider.GetComponent<PuzzlePiece>();
            if(pcPiece!=null && !pcPiece.PosLocked)
            {
                piece = pcPiece;
                return true;
            }
		}
        piece = null;
        return false;
    }

    /// <summary>
    /// Bar pickups skip the tutorial check and touch timing, and enter DragPiece directly.
    /// </summary>
    public void SetStartDragFromBar(IPuzzleDraggable piece)
    {
        // The drag system takes the piece before the action is set, matching what HandleDragPiece
        // does on a table pick-up.
        m_piece = piece;
        m_dragControler.StartDrag(piece);
        m_activeAction = Action.DragPiece;

        if(piece.Type == DraggableType.PieceGroup)
            AudioManager.PlaySoundEvent("PickUpGroup");
        else if(piece.Type == DraggableType.PieceJunk)
            AudioManager.PlaySoundEvent("PickUpChunk");
        else
            AudioManager.PlaySoundEvent("PickUpSingle");

        if(PickUp != null)
            PickUp.Invoke(m_piece, PickUpSource.DropBar);
    }

    /// <summary>
    /// Used only for quarter turns; continuous rotation plays m_dragSound.
    /// </summary>
    private void PlayRotateSound(IPuzzleDraggable dragable)
    {
        if(dragable.Type == DraggableType.PieceGroup)
            AudioManager.PlaySoundEvent("RotateGroup");
        else if(dragable.Type == DraggableType.PieceJunk)
            AudioManager.PlaySoundEvent("RotateChunk");
        else
            AudioManager.PlaySoundEvent("RotateSingle");
    }

}

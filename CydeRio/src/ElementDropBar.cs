/*
 * Keeps a horizontally scrollable row of containers for dragged puzzle items, with the lead
 * container always laid out at the right end, and registers itself as Services.DropBar on Awake.
 * While an item is dragged over it, Hover either hands the item to the container under the pointer
 * or widens the gap after the container whose midpoint lies past the pointer. DropPiece then fills
 * that container or inserts a new one after it, and Cleanup removes containers left empty. Each
 * frame LateUpdate shrinks every gap except the hovered one and, when no drag is active, springs
 * the bar back into view. Reposition must follow any change in container widths or order, since it
 * recomputes the layout, the total width and the collider.
 */
using UnityEngine;
using System.Collections.Generic;

public class ElementDropBar : MonoBehaviour, IPuzzleDropLocation 
{
	[SerializeField]
	GameObject m_containerBlueprint;
	[SerializeField]
	ElementDropBarContainer m_lead;
	[SerializeField]
	float m_insertOpenSpeed = 10.0f;
	[SerializeField]
	float m_insertCloseSpeed = 2.0f;
	[SerializeField]
	UISprite m_background;

	Transform m_trans;
	float m_barWidth;
	/// <summary>
	/// Total laid-out width including the lead; set only by Reposition, so it is zero until
	/// Reposition first runs.
	/// </summary>
	float BarWidth { get{ return m_barWidth; } }
	BoxCollider m_col;
	float m_lastTailWidth;
	List<ElementDropBarContainer> m_containers = new List<ElementDropBarContainer>();
	ElementDropBarContainer m_fixedContainer;
	public ElementDropBarContainer FixedContainer { get{ return m_fixedContainer; }
		set {
			// Assignments are ignored unless the bar is scrollable, so setting null in Hover or
			// ResetHoverInfo has no effect on a bar narrower than the screen.
			if (IsDragable) {
				m_fixedContainer = value;
			}
		}
	}
	public ElementDropBarContainer DragStartContainer { get; set; }
	int m_lastHoverIndex = -1;
	ElementDropBarContainer m_lastHover;
	IPuzzleDraggable m_lastDragPiece;
	bool m_firstHover;
	Vector2 m_velocety;
	
	bool m_dragActive;
	bool IsDragable {
		get{
			// True only when the bar is wider than the screen width measured in the bar's local
			// units, which is when scrolling is possible.
			return BarWidth > ScreenToObjectLenght(Services.UICamera.GetComponent<Camera>(), m_trans, Screen.width);
		}
	}

	int m_pieceCountCahced;
	bool m_pieceCountValid = false;
	/// <summary>
	/// Summed from each filled container and cached until the flag is cleared by
	/// InvalidatePieceCount, Reset, Cleanup, AddPiece or the append branch of DropPiece.
	/// </summary>
	public int PieceCount {
		get {
			if(!m_pieceCountValid) {
				int pieceCount = 0;
				for(var i = 0; i < m_containers.Count; i++) {
					ElementDropBarContainer c = m_containers[i];
					if(c.Dragabale != null) {
						pieceCount += c.Dragabale.PieceCount;
					}
				}
				m_pieceCountValid = true;
				m_pieceCountCahced = pieceCount;
			}

			return m_pieceCountCahced;
		}
	}

	public void InvalidatePieceCount() {
		m_pieceCountValid = false;
	}

	public ElementDropBarContainer LeadContainer { get{ return m_lead; } }

	void Awake()
	{
		Services.DropBar = this;
	}

	void Start()
	{
		m_trans = transform;
		m_col = GetComponent<BoxCollider>();
		if (m_lead != null) {
			m_lead.ParentBar = this;
		}
	}

	/// <summary>
	/// Destroys every container, then Reposition shrinks the layout to the lead alone; the cleared
	/// hover index makes the next hover open its gap at once.
	/// </summary>
	public void Reset()
	{
		for(int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			c.Destroy();
		}
		m_containers.Clear();
		m_pieceCountValid = false;

		Reposition();
		m_lastHoverIndex = -1;
	}

	public void ResetHandleHover()
	{
	}
	
	float PosX {
		get{ return m_trans.position.x; }
		set{ 
			Vector3 pos = m_trans.position;
			// Writes smaller than 0.001 world units are dropped.
			if (Mathf.Abs(pos.x - value) > 0.001f)
			{
				pos.x = value;
				m_trans.position = pos;
			}
		}
	}

	float LocalPosX {
		get { return m_trans.localPosition.x; }
		set{
			// Also forces local y and z to zero and logs each value set.
			Debug.Log("LocalPosX:" + value);
			Vector3 pos = m_trans.localPosition;
			pos.y = 0.0f;
			pos.z = 0.0f;
			pos.x = value;
			m_trans.localPosition = pos;
		}
	}

	ElementDropBarContainer CreateContainer()
	{
		GameObject containerGo = GameObject.Instantiate(m_containerBlueprint) as GameObject;
		ElementDropBarContainer container = containerGo.GetComponent<ElementDropBarContainer>();
		container.ParentBar = this;
		Transform contTrans = container.transform;
		contTrans.parent = m_trans;
		// A new container waits at local x -5000 until Reposition places it; the caller must add
		// it to m_containers.
		contTrans.localPosition = new Vector3(-5000.0f, 0.0f, 0.0f);
		contTrans.localScale = Vector3.one;
		contTrans.localRotation = Quaternion.identity;
		container.gameObject.name = "Container:<empty>";
		return container;
	}

	/// <summary>
	/// Each container sits at the running offset, which advances by its Width plus its TailWidth
	/// gap. Example: widths 2 and 3 with a gap of 1 after the first, and a lead of width 1.5, give
	/// offsets 0 and 3, lead at 6, BarWidth 7.5. The collider then has half width 3, centered at 3,
	/// spanning 0 to 6, so it covers the containers but not the lead.
	/// </summary>
	public void Reposition()
	{
		float colWidth = 0.0f;
		float tailWidthTotal = 0.0f;
		for(int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			c.Reposition(colWidth);
			colWidth += c.Width;
			colWidth += c.TailWidth;
			tailWidthTotal += c.TailWidth;
		}
		m_barWidth = colWidth + m_lead.Width;
		m_lead.Reposition(colWidth);
		colWidth += m_lead.Width;

		m_lastTailWidth = tailWidthTotal;

		Vector3 extents = m_col.extents;
		extents.x = (colWidth - m_lead.Width) * 0.5f;
		m_col.extents = extents;
		m_col.center = new Vector3(extents.x, extents.y, m_col.center.z);
	}

	public bool CheckHover(UICamera.MouseOrTouch touch)
	{
		// Only while the tutorial permits DropBarDrop; the result is kept in m_firstHover so Hover
		// can snap the dragged item in once.
		if(Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.DropBarDrop)) {
			bool hover = touch.hoveredObject == this.gameObject || (touch.hoveredObject != null && touch.hoveredObject.GetComponent<ElementDropBarContainer>() != null);
			m_firstHover = hover;
			return hover;
		}

		return false;
	}

	public bool Hover(UICamera.MouseOrTouch[] touches, IPuzzleDraggable piece, IPuzzleDragSystem controler, bool isStatic)
	{
		UICamera.MouseOrTouch touch = touches[0];

		if (touch.hoveredObject == Services.PuzzleTouchControler.gameObject) {
			FixedContainer = null;
		}
		// True when the item was not yet on LayerGUIIgnoreCol, that is, on the first hover after
		// coming in from elsewhere.
		bool wasInDropbar = piece.Layer != PhysicsUtil.LayerGUIIgnoreCol;
		bool used = false;
		piece.UseGravity = false;
		bool overBar = false;
		// Get current hover over container
		ElementDropBarContainer container = FixedContainer;
		// The else branch sets overBar when a fixed container is in use or nothing is hovered; a
		// fixed container then takes the item even if its AllowDrop refuses it.
		if (container == null && touch.hoveredObject != null) {
			container = touch.hoveredObject.GetComponent<ElementDropBarContainer>();
		} else {
			overBar = true;
		}
		// Check if we changed away from the normal DragStartContainer, if so Cleanup
		if(DragStartContainer != null && container != DragStartContainer && m_containers.Count > 1) {
			DragStartContainer.DragLost();
			DragStartContainer = null;
			Cleanup();
		}

		bool isContainer = container != null;

		if (isContainer && (container.AllowDrop(piece) || overBar)) {
			piece.Layer = PhysicsUtil.LayerGUIIgnoreCol;
			container.HandleHover(touch, piece, controler, Vector3.zero);
			m_lastHoverIndex = -1;
			used = true;
		} else if (isContainer || touch.hoveredObject == this.gameObject) {
			bool first = m_lastHoverIndex == -1;
			piece.Layer = PhysicsUtil.LayerGUIIgnoreCol;
			Vector3 localMousePos = UICamera.currentCamera.GetComponent<Camera>().ScreenToWorldPoint(touch.pos);
			Vector3 localMousePosBar = m_trans.InverseTransformPoint(localMousePos);

			float width = 0.0f;
			int i = 0;
			for (int j = 0; j < m_containers.Count; j++) {
				i = j;
				ElementDropBarContainer c = m_containers[j];
				width += c.Width;
				width += c.TailWidth;
				// The running width is the end of container j including its gap, so the test
				// compares the pointer against that plus half a width. Example: two containers of
				// width 2 and pointer at local x 4: for j 0 the test is 3 > 4, false; for j 1 it
				// is 5 > 4, so container 1 gets the gap. At speed 10 and 60 fps the gap grows by
				// about 0.33 a frame, capped at the width.
				if (width + c.Width * 0.5f > localMousePosBar.x) {
					float lastTail = c.TailWidth + c.Width * m_insertOpenSpeed * Time.deltaTime;;
					lastTail = Mathf.Min(c.Width, lastTail);
					if (first) {
						// Open the spot for the first one imediatly if it's the first
						lastTail = c.Width;
					}
					c.TailWidth = lastTail;
					c.HandleHover(touch, piece, controler, new Vector3(lastTail, 0.0f, 0.0f));
					break;
				}
			}
			// If no container matched, i is the last index, or 0 for an empty row, so DropPiece
			// appends in those cases.
			m_lastHoverIndex = i;
			used = true;
		}

		m_lastHover = container;
		m_lastDragPiece = piece;
		// Snaps the item to the drag point once, when it moved onto the GUI layer on this bar's
		// first hover.
		if (used && wasInDropbar && piece.Layer == PhysicsUtil.LayerGUIIgnoreCol && m_firstHover) {
			controler.ForceApply();
			m_firstHover = false;
		}
		return used;
	}

	/// <summary>
	/// Restores the dragged item's scale, forgets the hover and removes containers that are now
	/// empty.
	/// </summary>
	public void LostHover()
	{
		if (m_lastDragPiece != null) {
			m_lastDragPiece.ResetScale();
		}
		ResetHoverInfo();
		Cleanup();
	}
	
	void ResetHoverInfo()
	{
		FixedContainer = null;
		m_lastHoverIndex = -1;
		m_lastHover = null;
		m_lastDragPiece = null;
		
		m_dragActive = false;
		DragStartContainer = null;
	}

	public void Cleanup()
	{
		bool changed = false;
		// Empty containers hand their width to the previous gap so the strip closes smoothly.
		// After a removal slot i is looked at again, as the next container has shifted into it.
		for(int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			if (c.Dragabale == null) {
				if (i > 0) {
					m_containers[i-1].TailWidth = c.Width;
				}
				m_containers.Remove(c);
				m_pieceCountValid = false;
				c.Destroy();
				changed = true;
				i--;
			}
		}

		if(changed) { Reposition(); }
	}

	/// <summary>
	/// A negative index appends a new container; an index past the end creates containers up to it
	/// and fills only the last, leaving the others empty until Cleanup. New containers stay off to
	/// the left until Reposition runs.
	/// </summary>
	public void AddPiece(IPuzzleDraggable piece, int index, bool scaleIntoSpace = true)
	{
		piece.UseGravity = false;
		piece.Layer = PhysicsUtil.LayerGUIIgnoreCol;

		ElementDropBarContainer container = null;
		if (index < 0) {
			container = CreateContainer();
			m_containers.Add(container);
			m_pieceCountValid = false;
		} else if (index >= m_containers.Count) {
			for (int i = m_containers.Count; i <= index; i++) {
				container = CreateContainer();
				m_containers.Add(container);
				m_pieceCountValid = false;
			}
		} else {
			container = m_containers[index];
		}
		container.AddPice(piece, scaleIntoSpace);
	}

	public void FitContainers()
	{
		for (int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			c.ScaleIntoSpace();
		}
	}

	public void DropPiece(IPuzzleDraggable piece, IPuzzleDragSystem controler, bool isStatic)
	{
		// The drag ends even when the tutorial blocks the drop.
		if (controler != null) {
			controler.EndDrag();
		}
		
		if(!Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.DropBarDrop)) {
			return;
		}
		piece.UseGravity = false;
		piece.Layer = PhysicsUtil.LayerGUIIgnoreCol;

		ElementDropBarContainer container = m_lastHover;
		if (container == null) {
			container = m_lead;
		}
		// The lead never keeps a dropped item; a new container goes after the hovered index, whose
		// gap is closed because the new container takes that space.
		if (container == null || container == m_lead || !container.AllowDrop(piece)) { 
			// Create a new one
			container = CreateContainer();
			if (m_lastHoverIndex <= -1 || m_lastHoverIndex >= m_containers.Count) {
				m_containers.Add(container);
				m_pieceCountValid = false;
			} else if(m_lastHoverIndex >= 0 && m_lastHoverIndex < m_containers.Count) {
				m_containers[m_lastHoverIndex].TailWidth = 0.0f;
				m_containers.Insert(m_lastHoverIndex + 1, container);
			}
		}
		container.AddPice(piece);
		Reposition();
		// Cleanup runs after the hover is reset so containers emptied by the drag, such as the one
		// it started from, are removed.
		ResetHoverInfo();
		Cleanup();
		Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.DropBarDrop, (int)(container.Dragabale.Type));

		// Records the largest container count reached so far.
		CydeRio.GameConfig.Interactions.DropBarMaxWidth = Mathf.Max(CydeRio.GameConfig.Interactions.DropBarMaxWidth, m_containers.Count);
		
		
		if(container != null && container.Dragabale != null){
			if (container.Dragabale.Type == DraggableType.Piece) {
				CydeRio.AnalyticsManager.LogGameEventPuzzleTool(CydeRio.PuzzleTool.dropbar_piece);	
			} else if (container.Dragabale.Type == DraggableType.PieceJunk) {
				CydeRio.AnalyticsManager.LogGameEventPuzzleTool(CydeRio.PuzzleTool.dropbar_chunk);
			} else if (container.Dragabale.Type == DraggableType.PieceGroup) {
				CydeRio.AnalyticsManager.LogGameEventPuzzleTool(CydeRio.PuzzleTool.dropbar_piece_group);					
			}
		}
	}

	// Drag methods
	
	public void ApplyDrag(float x)
	{
		if (IsDragable && Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.DropBarDrag)) {
			float xWorld = ScreenToWorldLenght(UICamera.currentCamera, x); // convert to world lenght
			// With zero frame time no velocity is derived, which avoids dividing by zero;
			// otherwise the velocity lets the bar coast after release.
			if (Time.deltaTime == 0.0f) {
				m_velocety = Vector2.zero;
			} else {
				Vector3 delta = new Vector3(xWorld, 0.0f, 0.0f);
				PosX += xWorld;
				m_velocety = delta / Time.deltaTime;
			}
			m_dragActive = true;
		}
	}
	
	public void OnPress( bool pressed ) 
	{
		// On release the tutorial is signalled only if ApplyDrag actually moved the bar.
		if (!pressed) {
			if (m_dragActive) {
				Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.DropBarDrag);
			}
			m_dragActive = false;
		}
	}
	
	private void OnDrag( Vector2 delta ) 
	{
		// Reads the current touch's x delta rather than the argument.
		ApplyDrag(UICamera.currentTouch.delta.x);
	}

	void LateUpdate()
	{
		bool changed = false;
		for (int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			if (c.TailWidth > 0.0f) {
				changed = true;
			}
			if (i != m_lastHoverIndex) {
				// Gaps other than the hovered one close at Width times the close speed per second;
				// width 2 at speed 2 closes a full gap in 0.5 s. changed is set before shrinking,
				// so one last Reposition runs as a gap reaches zero.
				c.TailWidth = Mathf.Max(0.0f, c.TailWidth - c.Width * m_insertCloseSpeed * Time.deltaTime);
			}
		}
		if (changed) {
			Reposition();
		}
		float cameraSpaceLenght = ScreenToObjectLenght(Services.UICamera.GetComponent<Camera>(), m_trans, Screen.width);
		
		float currentPos = m_trans.localPosition.x;
		float targetPos = currentPos;

		
		// A scrollable bar keeps its left end at or left of 0 and its right end at or past the
		// screen edge; with screen 10, width 14 and position -6, the right end is 8, so the target
		// is -4. A short bar returns to 0.
		if ( IsDragable ) {
			if(currentPos > 0.0f) {
				targetPos = 0.0f;
			} else if ( currentPos + BarWidth < cameraSpaceLenght) {
				targetPos = cameraSpaceLenght - BarWidth;
			}
		} else {
			targetPos = 0.0f;
		}

		if (!m_dragActive) {
			if (currentPos != targetPos) {
				float strength = Mathf.Min(Time.deltaTime, 0.1f);
				// The pull is 10% of the distance times the frame time, capped at 0.1 s, and is
				// then damped.
				m_velocety.x += (targetPos - currentPos) * strength * 0.1f;
			}
			PosX += m_velocety.x * Time.deltaTime;
			NGUIMath.SpringDampen(ref m_velocety, 30.0f, Time.deltaTime);
		}
	}
	
	float ScreenToWorldLenght(Camera cam, float l)
	{
		// Converts a pixel length to a world x length by projecting two points at depth 100 and
		// subtracting.
		var pt0 = cam.ScreenToWorldPoint(new Vector3(0f, 0f, 100f));
		return cam.ScreenToWorldPoint(new Vector3(l, 0f, 100f)).x - pt0.x;
	}
	
	float ScreenToObjectLenght(Camera cam, Transform trans, float l)
	{
		float camWorldLenght = ScreenToWorldLenght(cam, l);
		// A w of 0 applies only the rotation and scale of the bar's inverse transform, not its
		// translation.
		return (trans.worldToLocalMatrix * new Vector4(camWorldLenght, 0,0)).x;
	}
	
	public void AlignPieces()
	{
		for(int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			c.AlignPieces();
		}
	}

	/// <summary>
	/// Index of the first container holding the piece, or -1.
	/// </summary>
	public int GetDropBarIndex(PuzzlePiece piece) {
		for(int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			if(c.ContainsPiece(piece)) {
				return i;
			}
		}

		return -1;
	}

	/// <summary>
	/// Only the first matching container is changed, and it stays in the row until Cleanup runs.
	/// </summary>
	public bool TryRemovePiece(PuzzlePiece piece) {
		for(int i = 0; i < m_containers.Count; i++) {
			ElementDropBarContainer c = m_containers[i];
			if(c.ContainsPiece(piece)) {
				c.RemovePiece(piece);
				return true;
			}
		}

		return false;
	}

	/// <summary>
	/// Returns null for an index outside the row.
	/// </summary>
	public ElementDropBarContainer GetContainer(int index) {
		if(index >= 0 && index < m_containers.Count) {
			return m_containers[index];
		}
		return null;
	}
}

/*
 * Holds a group of fused puzzle pieces under one transform and rigidbody. Pieces are kept by id;
 * the first added piece sets the group's pose and becomes the reference that the others are placed
 * against using their node offsets. Joins happen on collision, through TryJoin, which looks for a
 * linked pair of pieces and lets the piece decide, or through Join, which moves every piece of the
 * smaller group into the larger one and destroys the smaller. Bounds, colliders and the connection
 * cache are cached and marked stale whenever pieces are added.
 */
using System.Collections.Generic;
using UnityEngine;

public class PuzzleJunk : MonoBehaviour {

	Transform m_trans;

	/// <summary>
	/// Pieces keyed by id; the count also sets the rigidbody mass.
	/// </summary>
	Dictionary<int,PuzzlePiece> m_pieces = new Dictionary<int, PuzzlePiece>();

	PuzzleNodeConnectionCache m_connectionCache = new PuzzleNodeConnectionCache();

	PuzzlePiece m_firstPiece;

	public PuzzlePiece FirstPiece{
		get{ 
			return m_firstPiece;
		}
	}

	public IEnumerable<PuzzlePiece> Pieces{
		get{ return m_pieces.Values;}
	}

	public int PieceCount{
		get{ return m_pieces.Count;}
	}

	Rigidbody m_body;

	public Rigidbody Rigidbody{
		get{ 
			return m_body;
		}
	}

	/// <summary>
	/// Cached local-space bounds, rebuilt on the next Bounds read after any change to the pieces.
	/// </summary>
	bool m_validBounds;
	Bounds m_bounds;

	public Bounds Bounds{
		get{ 
			if(!m_validBounds){
				CalcBounds();
			}
			return m_bounds;
		}
	}

	public Vector3 WorldCenter{
		get{ 
			return m_trans.TransformPoint(Bounds.center);
		}
	}

	public Transform Trans{
		get{ return m_trans;}
	}

	public string Ident{
		get{ return gameObject.name; }
	}

	/// <summary>
	/// Whether m_connectionCache matches the current pieces; TryJoin refreshes it when false.
	/// </summary>
	bool m_connectionCacheValid;

	bool m_collidersValid;
	Collider[] m_colliders;

	bool m_colliderEnabled;
	public bool ColliderEnabled{
		get{ 
			return m_colliderEnabled;
		}
		set{ 
			// Colliders are only toggled on a change of state, and the child collider list is
			// gathered again if pieces were added since the last gather.
			if(m_colliderEnabled != value){
				m_colliderEnabled = value;

				if(!m_collidersValid){
					m_colliders = GetComponentsInChildren<Collider>();
					m_collidersValid = true;
				}

				foreach(Collider collider in m_colliders){
					collider.enabled = value;
				}
			}
		}
	}

	public void Start (){
		Bind();
	}

	public void Bind(){
		if(m_trans == null){
			m_trans = transform;
		}
		if(m_body == null){
			m_body = GetComponent<Rigidbody>();
		}
	}

	public void OnCollisionEnter(Collision col){
		
		// Fusing is skipped while collisions are ignored or while the tutorial does not allow the
		// fuse command.
		if(Services.PuzzleController.IgnoreCollision || !Services.TutorialManager.CheckCommandState(CydeRio.TutorialCommand.PieceFuse)){
			return;
		}
		PuzzlePiece piece = col.collider.GetComponent<PuzzlePiece>();
		if(piece != null && !piece.PosLocked){
			// A locked group does not take in loose pieces that touch it.
			if(m_firstPiece == null || !m_firstPiece.PosLocked){

				// After a join the group stops moving, progress is recorded and the tutorial is
				// told which first piece fused.
				if(TryJoin(piece) == JoinResult.Joined){

					PuzzleController.FuseTrack.TrackValue(1);

					PuzzleController.PlayJoinSound();
					GetComponent<Rigidbody>().angularVelocity = Vector3.zero;
					GetComponent<Rigidbody>().velocity = Vector3.zero;

					Services.PuzzleController.UpdateProgress();

					Services.TutorialManager.SignalCommand(CydeRio.TutorialCommand.PieceFuse,m_firstPiece.Ident);

				}
			}
		}
	}

	/// <summary>
	/// Places a piece at a given local offset without a link check, resetting its local rotation; a
	/// piece already present is left untouched.
	/// </summary>
	public void ForceAddPiece(PuzzlePiece piece,Vector3 offset){

		m_connectionCacheValid = false;
		m_collidersValid = false;
		m_validBounds = false;

		if(!m_pieces.ContainsKey(piece.Id)){

			piece.Junk = this;

			Transform pieceTrans = piece.Trans;

			//new Junk incoming , Init it
			if(m_pieces.Count == 0){

				m_trans.position = pieceTrans.position;
				m_trans.rotation = pieceTrans.rotation;
			}

			pieceTrans.parent = m_trans;
			pieceTrans.localPosition = offset;
			pieceTrans.localRotation = Quaternion.identity;
			
			piece.PosLocked = m_firstPiece.PosLocked;
			m_pieces.Add(piece.Id,piece);

			m_body.mass = m_pieces.Count;

			
			
		}
	}

	/// <summary>
	/// The first piece sets the group's position and rotation, names the group and registers it
	/// with the controller; later pieces take the first piece's lock state and are placed from
	/// their node offsets. Any merged renderer is rebuilt afterwards.
	/// </summary>
	public void AddPiece(PuzzlePiece piece){

		m_connectionCacheValid = false;
		m_collidersValid = false;
		m_validBounds = false;

		piece.Junk = this;

		//new Junk incoming , Init it
		if(m_pieces.Count == 0){

			m_pieces.Add(piece.Id,piece);
			Transform pieceTrans = piece.Trans;

			m_trans.position = pieceTrans.position;
			m_trans.rotation = pieceTrans.rotation;


			pieceTrans.parent = m_trans;
			pieceTrans.localPosition = Vector3.zero;
			pieceTrans.localRotation = Quaternion.identity;

			piece.PosLocked = piece.PosLocked;
			

			m_firstPiece = piece;
	
			name = "Junk:"+piece.name;

			if(Services.PuzzleController != null){
				Services.PuzzleController.RegisterJunk(this);
			}

		}else{

			piece.PosLocked = m_firstPiece.PosLocked;

			 
			if(!m_pieces.ContainsKey(piece.Id)){
				if(PositionPiece(piece)){
					m_pieces.Add(piece.Id,piece);
				}
				
			}

			m_body.mass = m_pieces.Count;
		}

		MergeRenderer mr = GetComponent<MergeRenderer>();
		if(mr != null){
			mr.UpdateMesh();
		}
	}

	/// <summary>
	/// Parents the piece and places it by the difference between its punch position and the first
	/// piece's; always returns true.
	/// </summary>
	bool PositionPiece(PuzzlePiece piece){

		Transform pieceTrans = piece.Trans;

		pieceTrans.parent = m_trans;
		pieceTrans.localRotation = Quaternion.identity;

		pieceTrans.localPosition = piece.Node.GetJunOffset(m_firstPiece.Node.PunchPos);

		return true;

	}

	public JoinResult Join(PuzzleJunk junk){

		if(junk == this){
			return JoinResult.AlreadyJoined;
		}

		// The larger group absorbs the smaller one: a smaller caller hands itself to the other
		// group instead. Equal counts keep this group.
		if(m_pieces.Count < junk.m_pieces.Count){
			return junk.Join(this);
		}


		m_connectionCacheValid = false;
		m_collidersValid = false;
		m_validBounds = false;

		// Each moved piece is repositioned relative to this group's first piece; the other group
		// is then unregistered and destroyed.
		foreach(PuzzlePiece piece in junk.m_pieces.Values){

			piece.Junk = this;
			PositionPiece(piece);
			m_pieces.Add(piece.Id,piece);
		
		     
		}

		m_body.mass = m_pieces.Count;

		if(Services.PuzzleController != null){
			Services.PuzzleController.UnRegisterJunk(junk);
		}

		GameObject.Destroy(junk.gameObject);

		MergeRenderer mr = GetComponent<MergeRenderer>();
		if(mr != null){
			mr.UpdateMesh();
		}
		return JoinResult.Joined;
	}

	public JoinResult TryJoin(PuzzleJunk junk,bool checkAnglePos = true){
		if(junk == this){
			return JoinResult.AlreadyJoined;
		}
		// Joining a group tries its first piece, which TryJoin expands to that piece's whole
		// group.
		return TryJoin(junk.m_firstPiece,checkAnglePos);
	}



	/// <summary>
	/// Returns the first linked neighbour of the piece that belongs to this group, or null when
	/// none does.
	/// </summary>
	PuzzlePiece GetConnectingPiece(PuzzlePiece piece){

		foreach(PuzzleLink link in piece.Node.ListLinks()){
			
			PuzzlePiece joiner;

			if(m_pieces.TryGetValue(link.Id,out joiner)){
				
				return joiner;
			}
			
		}
		return null;
	}

	public JoinResult TryJoin(PuzzlePiece piece,bool checkAnglePos = true){

		if(m_pieces.ContainsKey(piece.Id)){
			return JoinResult.AlreadyJoined;
		}

		//we try to find a connecting piece, naive approach checking all pieces

		if(piece.HasJunk){

			// For a piece in a group, the cache of ids linked to but outside this group means only
			// pieces next to this group are tried.
			if(!m_connectionCacheValid){
				m_connectionCache.UpdateCache(m_pieces);
				m_connectionCacheValid = true;
			}

			
			foreach(PuzzlePiece collectedPiece in piece.Junk.m_pieces.Values){
				

				if(m_connectionCache.IsConnection(collectedPiece.Id)){

					PuzzlePiece joiner = GetConnectingPiece(collectedPiece);

					if(joiner == null){
						Debug.LogWarning("Unable to find Piece but cache has match");
						return JoinResult.NotJoined;
					}

					// The first outcome other than NotJoined is returned; a failure only logs when
					// the angle and position check is off, and the search goes on.
					JoinResult joinRes = joiner.TryJoin(collectedPiece,false,checkAnglePos);
					if(joinRes != JoinResult.NotJoined){

						return joinRes;
					}else{
						if(!checkAnglePos){
							
						Debug.LogWarning("Unable to join a surtain Join: "
						                  +joiner.Id+" and "
						                  +collectedPiece.Id
						                  );
						}
							 
					}
				}
			}
		}else{
		
			// A loose piece is offered to each member in turn until one accepts it.
			foreach(PuzzlePiece junkPiece in m_pieces.Values){

				JoinResult joinRes = junkPiece.TryJoin(piece,false,checkAnglePos);
				if(joinRes != JoinResult.NotJoined){
					return joinRes;
				}
				

			}
		}

		return JoinResult.NotJoined;
	}

	public void SetCollision(bool value){

		foreach(PuzzlePiece piece in m_pieces.Values){
			// Turning collision off makes each piece collider a trigger.
			piece.GetComponent<Collider>().isTrigger = !value;
		}
	}

	void CalcBounds(){
		m_bounds = new Bounds();

		BoxCollider[] cols = GetComponentsInChildren<BoxCollider>();


		foreach(BoxCollider col in cols){

			// Each box is placed by its center plus its transform's local position, without
			// rotation or scale. Starting from an empty Bounds at the origin keeps the origin
			// inside the result.
			Bounds newBounds = new Bounds(col.center + col.transform.localPosition,col.size);
			m_bounds.Encapsulate(newBounds);
		}

		m_validBounds = true;
	}

	public bool ContainesPiece(PuzzlePiece piece){

		return m_pieces.ContainsKey(piece.Id);
	}

	void OnDrawGizmosSelected(){

		Gizmos.DrawLine(WorldCenter,WorldCenter+ Vector3.up * 100);
	}

    

    /// <summary>
    /// Uses the generator's junk prototype when a generator is registered; otherwise builds a bare
    /// object with a PuzzleJunk and a rigidbody. Bind runs right away so the fields are set before
    /// Start.
    /// </summary>
    public static PuzzleJunk CreateJunk(Vector3 pos, Quaternion rot)
    {

        GameObject junkObject = null;

        if (Services.PuzzleGenerator != null)
        {
            junkObject = GameObject.Instantiate(Services.PuzzleGenerator.ProtoJunk, pos, rot);
        }
        else
        {
            junkObject = new GameObject();
            junkObject.AddComponent<PuzzleJunk>();
            
            junkObject.AddComponent<Rigidbody>();
        }

        PuzzleJunk junk = junkObject.GetComponent<PuzzleJunk>();

        junk.Bind();

        return junk;
    }

	public void RepositionPieces(){
		foreach(PuzzlePiece piece in m_pieces.Values){
			PositionPiece(piece);
		}
	}

	/// <summary>
	/// Places pieces by raw punch position differences, without the axis swap that PositionPiece
	/// applies through GetJunOffset.
	/// </summary>
	public void RepositionPiecesEditor(){
        if(m_firstPiece == null){
            return;
        }
        
		Vector3 parentPos = m_firstPiece.Node.PunchPos;

		foreach(PuzzlePiece piece in m_pieces.Values){
			piece.Trans.position = Vector3.zero;
			Vector3 pos = piece.Node.PunchPos - parentPos;
			piece.Trans.localPosition = pos;
		}
	}
    public void OnWillRenderObject()
    {
        // Counts a render of a group on a piece layer into the controller's static visible tally.
        if (gameObject.layer == PhysicsUtil.LayerPiece || gameObject.layer == PhysicsUtil.LayerPieceDrag)
        {
            PuzzleController.s_visbilePieces++;
        }
    }

}

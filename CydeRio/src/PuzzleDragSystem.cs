/*
 * Moves a single grabbed puzzle piece or group by steering a drag joint toward this object's
 * transform. StartDrag records the piece, swaps its rigidbody drag values for the drag-time ones,
 * points the joint at the piece and orients this transform to the piece's angle, snapped to a
 * quarter turn when RotateSnap is set. While a piece is held, SetPosition, Rotate and AlignAngle
 * move this transform and the joint follows. EndDrag restores the saved drag values and layer, so
 * it must follow StartDrag; only one piece is held at a time in m_piece.
 */
using UnityEngine;
using System;

public class PuzzleDragSystem : MonoBehaviour, IPuzzleDragSystem {

	[SerializeField]
	float m_drag = 10f;

	[SerializeField] float m_angularDrag = 5f;
    [SerializeField]
    DragJoint m_joint;

	[SerializeField]
	AnimationCurve m_dragForceScaleByDistance;

	Transform m_trans;

	IPuzzleDraggable m_piece;

	/// <summary>
	/// Drag values the piece had before StartDrag, written back by EndDrag; they hold one piece's
	/// values at a time.
	/// </summary>
	float m_ouldDrag;
	float m_ouldAngularDrag;

	public bool RotateSnap { get; set; }

	/// <summary>
	/// Half of a quarter turn; each boundary below sits 45 degrees past a cardinal angle, so
	/// AlignAngle rounds to the nearest multiple of 90.
	/// </summary>
	const float c_anglePart = 45;
	const float c_maxRight = 0 + c_anglePart;
	const float c_maxUp = 90 + c_anglePart;
	const float c_maxLeft = 180 + c_anglePart;
	const float c_maxDown = 270 + c_anglePart;

	void Start(){
        
        if (m_joint == null)
        {
            m_joint = GetComponent<DragJoint>();
        }
		m_trans = transform;
		RotateSnap = true;
    }

	void OnConfig(Balancing cfg){
        
		GetComponent<DragJoint>().UnBindVelocityScale = cfg.PieceDragForce;
	}

	public void StartDrag(IPuzzleDraggable piece){

        Services.PuzzleController.SessionDirty = true;
		// Restarting a drag on the held piece returns early so the saved drag values are not
		// overwritten with the drag-time ones.
		if(m_piece == piece){
			return;
		}

		m_piece = piece;

		Transform target = piece.DragTransfrom;

		m_ouldDrag = piece.RiggedbodyDrag;
		m_ouldAngularDrag = piece.RiggedbodyAngularDrag;


		piece.RiggedbodyDrag = m_drag;
		piece.RiggedbodyAngularDrag = m_angularDrag;

		m_joint.RotationOffset = piece.RotationOffset;

		m_joint.TargetObject = target.gameObject;

		Vector3 euler = target.eulerAngles;

		float pieceAngle = GetPieceAngle(target.rotation);

		// Pieces lie with x at -90, so the piece's turn in the table plane is carried in z here.
		if(RotateSnap){
			euler.z = AlignAngle(pieceAngle);
		}else{
			euler.z = pieceAngle;
		}
		euler.y =  0;
		euler.x = -90;
		            
		m_trans.eulerAngles = euler;

		piece.Layer = PhysicsUtil.LayerPieceDrag;
	}

	/// <summary>
	/// Projects the rotated up vector onto the x/z plane, takes its heading with Atan2, and returns
	/// the signed difference from the heading of the -90 degree x rest pose, in the range -180 to
	/// 180.
	/// </summary>
	public static float GetPieceAngle(Quaternion rot){

		Quaternion normalRot = new Quaternion();
		normalRot.eulerAngles = new Vector3(-90,0,0);

		Vector3 pieceUp = rot * Vector3.up;
		Vector3 normalUp = normalRot * Vector3.up;

		float angle = Mathf.Atan2(pieceUp.x,pieceUp.z) * Mathf.Rad2Deg;
		float normalAngel = Mathf.Atan2(normalUp.x,normalUp.z) * Mathf.Rad2Deg;

		return Mathf.DeltaAngle(normalAngel,angle);
	}

	public void EndDrag(){

		if(m_piece != null){

			// Scales joint velocity down with group size: 1 piece gives 1, 4 pieces give 0.4, and
			// large groups approach 0.2.
			m_joint.SacaleVelocity(1f/m_piece.PieceCount * 0.8f + 0.2f);
			m_joint.TargetObject = null;

			m_piece.RiggedbodyDrag = m_ouldDrag;
			m_piece.RiggedbodyAngularDrag = m_ouldAngularDrag;

			m_piece.Layer = PhysicsUtil.LayerPiece;
			m_piece = null;
		}

	}

	public void Rotate(float rotangle){

		if(m_piece == null){
			return;
		}

		// With pieces already aligned, a piece whose angle rounds to 180 is not turned further.
		if(Services.PuzzleController.AlreadyAlignedPieces && (Mathf.RoundToInt(m_piece.Angle) == 180))
		{
			return;
		}

		// The piece may handle the rotation itself; otherwise this transform turns about y and the
		// joint carries the piece along.
		if(!m_piece.TryHandleRotate(rotangle)){

			Vector3 euler = m_trans.eulerAngles;
			euler.y += rotangle;
			m_trans.eulerAngles = euler;
		}
	}

	public void SetPosition(Vector3 pos){

		m_trans.position = pos;
	}

	public void SetScale(float scale){
		 
		m_piece.DragTransfrom.localScale = new Vector3(scale,scale,scale);
	}

	public void SacaleVelocity(float scale){
		m_joint.SacaleVelocity(scale);
	}

	/// <summary>
	/// Negative angles are first raised by whole turns; e.g. -100 becomes 260, which lies between
	/// 225 and 315 and returns 270.
	/// </summary>
	public static float AlignAngle(float angle){

		while(angle < 0){
			angle += 360;
		}

		if(angle <= c_maxRight || angle >= c_maxDown){
			return 0;
		}else if(angle <= c_maxUp){
			return 90;
		}else if(angle <= c_maxLeft){
			return 180;
		}
		return 270;
	}

	public void ForceApply(){
        
        if(m_piece == null){
            return;
        }

        // Groups of more than 25 pieces get no extra force from the joint.
        if(m_piece.Type == DraggableType.PieceGroup && m_piece.PieceCount > 25)
        {
            return;
        }

        m_joint.ForceApply();

	}

	public void AlignAngle (){
        
		if(m_piece == null){
			return;
		}

		// Only when snapping is on and the piece does not handle alignment itself is this
		// transform's y angle rounded to a quarter turn.
		if ( RotateSnap && !m_piece.TryHandleAlignAngle() ) {

			Vector3 euler = m_trans.eulerAngles;
			euler.y = AlignAngle(euler.y);
			m_trans.eulerAngles = euler;
           } 

	}

	public void QuickRotate(IPuzzleDraggable piece,float rotangle){

		Services.PuzzleController.SessionDirty = true;

		 if(!piece.TryHandleRotate(rotangle)){

			Transform trans = piece.DragTransfrom;
	
			// Pieces with a count of at least one turn about their world rotation point on the
			// vertical axis; others spin in place about their forward axis.
			if ( piece.PieceCount >= 1 ) {
				trans.RotateAround( piece.WorldRotationPoint, Vector3.up, rotangle );
			}else{

				trans.Rotate(Vector3.forward,rotangle);
			}
		} 
		
	}


	public void SetRotationOffset(bool value){
		if(m_piece == null){
			return;
		}

		if(value){
			m_joint.RotationOffset = m_piece.RotationOffset;
		}else{
			m_joint.RotationOffset = Vector3.zero;
		}


	}

	public bool IsDraging{
		get{
			return m_piece != null;
		}
	}
}

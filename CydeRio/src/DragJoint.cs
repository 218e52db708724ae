using UnityEngine;

/**
 * This dirty little class provides an public interface for manipulating a dynamic object.
 * It sets up a kinematic object at its positoin whose default 'Idle' position is 
 * at its starting location. This is used to simulate Physic Forces on dynamic objects 
 * by simply manipultating it's transform.
 **/
public class DragJoint : MonoBehaviour 
{
	Rigidbody m_targetBody;
	Transform m_tragetTrans;
	[SerializeField]
	GameObject m_targetObject;
	[SerializeField]
	Vector3 m_rotationOffset;
	[SerializeField]
	float m_unBindVelocityScale = 1.0f;
	[SerializeField]
	float m_unBindVelovityLerp = 0.05f;
	[SerializeField]
	bool m_useRiggedbodyOnForceApply = false;
	Transform m_trans;
	Vector3 m_velocity;
	Joint m_joint;
	Transform m_jointTrans;
	
	public GameObject TargetObject { get { return m_targetObject; } set { 
			if (m_targetObject != value) {
				UnBind();
				Bind(value);
			}
		} 
	}
	public Vector3 RotationOffset { get { return m_rotationOffset; } set {
			if (m_targetObject != null && m_rotationOffset != value) {
				m_jointTrans.localPosition = value;
			}
			m_rotationOffset = value; 
		} 
	}
	public float UnBindVelocityScale { get { return m_unBindVelocityScale; } set { m_unBindVelocityScale = value; } }

	void Start () 
	{
		m_trans = transform;
		m_joint = GetComponentInChildren<Joint>();
		// Throws if no child Joint exists; Bind and Apply rely on m_jointTrans.
		m_jointTrans = m_joint.transform;
	}
	
	/// <summary>
	/// Targets with a Rigidbody are hooked to the child joint after this object is snapped onto
	/// them; targets without one are driven by writing their transform. Null is ignored, leaving
	/// the joint unbound.
	/// </summary>
	void Bind( GameObject targetObject )
	{
		if (targetObject != null) {
			Rigidbody body = targetObject.GetComponent<Rigidbody>();
			Transform targetTrans = targetObject.transform;
			if (body != null) {
				m_trans.position = targetTrans.position;
				m_trans.rotation = targetTrans.rotation;
				m_jointTrans.localPosition = m_rotationOffset;
				m_joint.connectedBody = body;
				m_tragetTrans = m_trans;
				m_targetBody = body;
			}
			m_targetObject = targetObject;
			m_tragetTrans = targetTrans;
		}
	}

	void UnBind()
	{
		if (m_joint != null) {
			m_joint.connectedBody = null;
		}
		// A released dynamic body keeps the drag velocity so it flings instead of stopping;
		// kinematic bodies take no velocity.
		if (m_targetBody != null && ! m_targetBody.isKinematic) {
			m_targetBody.velocity = m_velocity;
		}
		m_targetBody = null;
		m_targetObject = null;
		m_tragetTrans = null;
	}

	void Update ()
	{
		if ( m_targetObject != null ) {
			Apply();
		}
	}

	public void Apply()
	{
		Vector3 pos = m_trans.position;
		Quaternion q = m_trans.rotation;
		// Without a rigidbody the target copies rotation and position directly; with one, the
		// joint pulls it instead.
		if (m_targetBody == null) {
			m_tragetTrans.rotation = q;
		}
		// The grab point sits m_rotationOffset away from this transform, rotated with it, so the
		// target is placed that offset back from here.
		pos -= q * m_rotationOffset;
		Vector3 delta = pos - m_tragetTrans.position;
		// Keeps a smoothed velocity of the steered point so UnBind can hand it to the body on
		// release. The lerp factor is scaled by 60 times the frame time, so a 0.05 setting blends
		// 5% a frame at 60 frames a second.
		m_velocity = Vector3.Lerp(m_velocity, delta * m_unBindVelocityScale / Time.fixedDeltaTime, m_unBindVelovityLerp * 60.0f * Time.deltaTime);
		if (m_targetBody == null) {
			m_tragetTrans.position = pos;
		} else {
			m_trans.position = pos;
			m_jointTrans.localPosition = m_rotationOffset;
		}
	}

	/// <summary>
	/// Snaps the target at once, skipping velocity tracking; through the Rigidbody only when
	/// m_useRiggedbodyOnForceApply is set.
	/// </summary>
	public void ForceApply()
	{
		Vector3 pos = m_trans.position;
		Quaternion q = m_trans.rotation;
		pos -= q * m_rotationOffset;
		if (m_tragetTrans != null) {
			if (m_useRiggedbodyOnForceApply && m_targetBody != null) {
				m_targetBody.rotation = q;
				m_targetBody.position = pos;
			} else {
				m_tragetTrans.rotation = q;
				m_tragetTrans.position = pos;
			}
		}
	}
	/// <summary>
	/// Only touches the release velocity while a rigidbody is bound.
	/// </summary>
	public void SacaleVelocity(float scale)
	{
		if (m_targetBody != null) {
			m_velocity *= scale;
		}
	}
}

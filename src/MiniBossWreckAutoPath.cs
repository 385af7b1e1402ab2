/*
 * Moves a wreck along a ballistic arc, starting from its forward direction at _StartVelocity under
 * constant acceleration. Meanwhile it blends its rotation from the starting pose to a stored
 * target over _RotationTime seconds, shaped by a curve. The two context menu entries let that
 * target be posed in the editor.
 */
using UnityEngine;

public class MiniBossWreckAutoPath : MonoBehaviour
{
	public float _StartVelocity;
	public Vector3 _Acceleration;

	public Quaternion _TargetRotation;
	public float _RotationTime;
	public AnimationCurve _RotationBlendCurve;
	
	private Transform m_CoTransform;
	
	private Vector3 m_vGlobalVelocity;
	
	private Quaternion m_StartRotation;
	
	private float m_fTimer = 0;
	
	void Start()
	{
		m_CoTransform = transform;

		m_vGlobalVelocity = m_CoTransform.forward*_StartVelocity;
		
		m_StartRotation = m_CoTransform.rotation;
	}
	
	void Update()
	{
		m_fTimer += Time.deltaTime/_RotationTime;
		
		// Velocity is updated before position, so this frame's acceleration already affects this
		// frame's move.
		m_vGlobalVelocity += _Acceleration * Time.deltaTime;
		
		m_CoTransform.position += m_vGlobalVelocity * Time.deltaTime;
		
		m_CoTransform.rotation = Quaternion.Lerp(m_StartRotation,_TargetRotation,_RotationBlendCurve.Evaluate(m_fTimer));
	}
	
	/// <summary>
	/// Saves the current pose as the target and resets the rotation to identity, so the starting
	/// pose can be set up afterwards.
	/// </summary>
	[ContextMenu("Save Target Rotation and Reset")]
	private void SetTargetRotation()
	{
		_TargetRotation = transform.rotation;
		transform.rotation = Quaternion.identity; 
	}
	
	[ContextMenu("Load Target Rotation")]
	private void GetTargetRotation() { transform.rotation = _TargetRotation;}
}

/*
 * Makes this object follow a parent transform every frame at an offset, turning only with the
 * parent's yaw. SwitchToSecondary moves it to follow _SecondaryParent when one is set.
 */
using UnityEngine;

public class ShadowMaster : MonoBehaviour
{
	public Transform _Parent;
	public Transform _SecondaryParent;
	public Vector3 _Offset;
	public Vector3 _RotationOffset;
	public bool _ControlScale;
	public bool IsTank;

	Transform m_CurrentParent;
	Transform m_CoTransform;
	Vector3 m_vScale = Vector3.one;
	
	void Start()
	{
		m_CoTransform = transform;
		m_CurrentParent = _Parent;
		m_vScale = m_CoTransform.localScale;
	}
	
	void Update()
	{
		Vector3 vNewPos = m_CurrentParent.position + _Offset;
	
		// Unless IsTank is set, the height is the lower of the parent's height and _Offset.y.
		if(false == IsTank)
			vNewPos.y = Mathf.Min(m_CurrentParent.position.y, _Offset.y);
	
		m_CoTransform.position = vNewPos;
		m_CoTransform.eulerAngles = ( Vector3.up * m_CurrentParent.eulerAngles.y ) + _RotationOffset;
	
		if( _ControlScale == true )
		{
			float fZAngle = m_CurrentParent.eulerAngles.z;
			fZAngle = ( fZAngle > 180.0f ) ? fZAngle - 360.0f : fZAngle;
			// Example: a parent z angle of 350 becomes −10, then |−10 − 10| = 20. With an authored
			// x scale of 1, the x scale is 1 − 20/180 ≈ 0.89.
			fZAngle = Mathf.Abs( fZAngle - 10.0f );
			Vector3 vScale = m_vScale;
			vScale.x = 1.0f - (vScale.x * fZAngle / 180.0f);
			m_CoTransform.localScale = vScale;			
		}
	}

	public void SwitchToSecondary()
	{
		if( _SecondaryParent )
		{
			m_CurrentParent = _SecondaryParent;
		}
	}
}

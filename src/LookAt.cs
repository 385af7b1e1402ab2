using UnityEngine;

public class LookAt : MonoBehaviour 
{
	public Transform			_Target;
	public Transform			_Immovable;
	
	Transform					m_CoTransform;
	
	// Use this for initialization
	void Start () {		
		m_CoTransform = transform;		
	}
	
	// Update is called once per frame
	void Update () {
		m_CoTransform.LookAt(_Target, Vector3.Cross(m_CoTransform.forward, _Immovable.right));
	}
}

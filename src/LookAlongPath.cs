using UnityEngine;

public class LookAlongPath : MonoBehaviour {
	
	Transform	m_CoTransform;
	Vector3	m_vLastPos;
	
	// Use this for initialization
	void Start () 
	{
		m_CoTransform = transform;
		m_vLastPos = m_CoTransform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_CoTransform.LookAt(m_CoTransform.position + (m_CoTransform.position - m_vLastPos));
		m_vLastPos = m_CoTransform.position;
	}
}

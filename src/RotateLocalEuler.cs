/*
 * Rotates the local Euler angles by _RotationSpeed degrees per second. If _OneRandomRotation is
 * set, it instead applies a random fraction of that vector once in Start and then disables itself.
 */
using UnityEngine;

public class RotateLocalEuler : MonoBehaviour 
{
	public Vector3 _RotationSpeed;
	
	public bool _OneRandomRotation;
	
	private Transform m_CoTransform;
	
	// Use this for initialization
	private void Start () 
	{
		m_CoTransform = transform;
		
		if(_OneRandomRotation)
		{
			m_CoTransform.localEulerAngles += _RotationSpeed * Random.Range(0, 1f);
			this.enabled = false;
		}
	}
	
	// Update is called once per frame
	private void Update () 
	{
		m_CoTransform.localEulerAngles += _RotationSpeed * Time.deltaTime;
	}
	
	public void SetSpeed(Vector3 newSpeed)
	{
		_RotationSpeed = newSpeed;
	}
	
	public void SetSpeed(float[] newSpeed)
	{
		// The array must have at least three entries, read as x, y and z.
		_RotationSpeed = new Vector3(newSpeed[0], newSpeed[1], newSpeed[2]);
	}
}

/*
 * Eases the shared material's main texture offset toward the device tilt scaled by _ShiftFactor
 * over about _ShiftTime seconds. Because the material is shared, every renderer that uses it
 * shifts as well.
 */
using UnityEngine;

public class MaterialAccelerometer : MonoBehaviour 
{
	public float				_ShiftFactor;
	public float				_ShiftTime;
	
	Vector3						m_vRefVector;
	
	Renderer					m_CoRenderer;
	
	// Use this for initialization
	void Start () 
	{
		m_CoRenderer = renderer;
	}
	
	// Update is called once per frame
	void Update () 
	{
		Vector2 vInputAccel = Vector3.SmoothDamp(m_CoRenderer.sharedMaterial.GetTextureOffset("_MainTex"), Input.acceleration*_ShiftFactor, ref m_vRefVector, _ShiftTime);
		m_CoRenderer.sharedMaterial.SetTextureOffset("_MainTex", vInputAccel);
	}
}

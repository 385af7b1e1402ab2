/*
 * Scrolls two wave texture layers along the horizontal wind direction and hands their offsets and
 * scales to a water component each LateUpdate. The layers can also follow this object's movement,
 * and their scroll speed eases toward a target set by SetWavesScrollSpeed.
 */
using UnityEngine;
using System;

[AddComponentMenu("Util/WindTexture")]
public class WindTexture : MonoBehaviour
{
    public bool GlobalWind = true;
    public Vector3 CustomWind = Vector3.right;
 
    public float PredkoscWarstwy1 = 1.000f;
    private Vector2 offset1;
   
    public float PredkoscWarstwy2 = 1.000f;
    private Vector2 offset2;
   
    public Vector2 WaveScale1 = new Vector2(1.000f, 1.000f);
    public Vector2 WaveScale2 = new Vector2(0.400f, 0.450f);
   
    private Vector2 vecPredkoscWarstwy1;
    private Vector2 vecPredkoscWarstwy2;
   
    public Vector2 Offset;
    public Water WodaMAC;
    
    public bool _Follow = false;
    public float _FollowFactor;
    private Transform m_CoTransform;
    private Vector3 m_vLastPos;
    
    private Vector3	 m_vWavesScrollSpeed = Vector3.one;
    private Vector3	 m_vWavesTargetScrollSpeed = Vector3.one;
    private Vector3  m_vWavesAccel = Vector3.zero;
    private float	 m_fSmoothTime = 0.0f;
	
	void Start()
	{
		m_CoTransform = transform;
		m_vLastPos = m_CoTransform.position;
		
		// This overrides the field initialisers, so scrolling starts with no extra speed.
		m_vWavesScrollSpeed = m_vWavesTargetScrollSpeed = Vector3.zero;
	}
	
    void LateUpdate()
    {
        Vector3 vWind = this.CustomWind;
     
        vWind.y = 0.0f;
       
        vWind.Normalize();
        
        // Wind direction times (extra speed + layer speed) / 1000: wind along +x with layer speed
        // 1 gives (0.001, 0).
        this.vecPredkoscWarstwy1.x = (vWind.x * (m_vWavesScrollSpeed.x + this.PredkoscWarstwy1)) * 0.001f;
        this.vecPredkoscWarstwy1.y = (vWind.z * (m_vWavesScrollSpeed.z + this.PredkoscWarstwy1)) * 0.001f;
        this.vecPredkoscWarstwy2.x = (vWind.x * (m_vWavesScrollSpeed.x + this.PredkoscWarstwy2)) * 0.001f;
        this.vecPredkoscWarstwy2.y = (vWind.z * (m_vWavesScrollSpeed.z + this.PredkoscWarstwy2)) * 0.001f;
        
        if (WodaMAC)
        {
          // The water receives the offsets from the previous frame, since they are advanced only
          // below.
          WodaMAC.m_WaveSpeed.x = -offset1.x;
          WodaMAC.m_WaveSpeed.y = -offset1.y;
          WodaMAC.m_WaveSpeed.z = -offset2.x;
          WodaMAC.m_WaveSpeed.w = -offset2.y;
          WodaMAC.m_WaveScale.x = WaveScale1.x;
          WodaMAC.m_WaveScale.y = WaveScale1.y;
          WodaMAC.m_WaveScale.z = WaveScale2.x;
          WodaMAC.m_WaveScale.w = WaveScale2.y;
        }
        
        offset1 += Vector2.Scale(WaveScale1, (this.vecPredkoscWarstwy1 * Time.deltaTime));
        offset2 += Vector2.Scale(WaveScale2, (this.vecPredkoscWarstwy2 * Time.deltaTime));
        
        if (_Follow)
        {
        	// Adds the horizontal movement since the last frame, scaled by the follow factor, so
        	// the texture moves with the object.
        	Vector2 vOffset = new Vector2((m_CoTransform.position - m_vLastPos).x * _FollowFactor, (m_CoTransform.position - m_vLastPos).z * _FollowFactor);

	        offset1 += vOffset;
	        offset2 += vOffset;
	        
        	m_vLastPos = m_CoTransform.position;
        }
        
        // IEEERemainder keeps each offset within -0.5..0.5: 0.7 becomes -0.3.
        offset1.x = (float)Math.IEEERemainder(offset1.x, 1.0f);
        offset1.y = (float)Math.IEEERemainder(offset1.y, 1.0f);
        offset2.x = (float)Math.IEEERemainder(offset2.x, 1.0f);
        offset2.y = (float)Math.IEEERemainder(offset2.y, 1.0f);
        
        m_vWavesScrollSpeed = Vector3.SmoothDamp(m_vWavesScrollSpeed, m_vWavesTargetScrollSpeed, ref m_vWavesAccel, m_fSmoothTime);
    }
    
    void SetOffset(Vector2 offset)
    {
    	Offset = offset;
    }
    
    public void SetWavesScrollSpeed(float[] speed)
    {
    	// Arrays shorter than 2 are ignored; the third element, when present, sets the smoothing
    	// time, which otherwise keeps its last value.
    	if (speed.Length >= 2)
    	{
	    	m_vWavesTargetScrollSpeed.x = speed[0];
	    	m_vWavesTargetScrollSpeed.y = 0.0f;
	    	m_vWavesTargetScrollSpeed.z = speed[1];
	    	if (speed.Length >= 3)
	    		m_fSmoothTime = speed[2];
    	}
    }
}

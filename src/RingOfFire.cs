/*
 * Emits a burst of particles from evenly spaced points on a series of rings, one ring per
 * _TimeInterval seconds, by moving one particle system to each point and emitting a single
 * particle there. The flash emitters each emit one particle in Start. After the last ring, the
 * component disables itself and may destroy its object after _SuicideTimer seconds.
 */
using UnityEngine;

public class RingOfFire : MonoBehaviour 
{
	
	[System.Serializable]
	public class RingOfFireParameters
	{
		public float _Radius;
		public int _Points;
		public float _OffsetY;
	}
	
	public RingOfFireParameters[] _Rings;
	
	public float _TimeInterval = 1.0f;
	
	public ParticleSystem _PSystem;
	
	public ParticleEmitter[] _FlashEmitters;
	
	public float _SuicideTimer;
	
	private int m_nRingIndex;
	
	private float m_fNextEmitTime;
	
	private Transform m_PSystemTransform;
	
	// Use this for initialization
	
	
	void Start () 
	{
		m_PSystemTransform = _PSystem.transform;
		
		foreach(ParticleEmitter pe in _FlashEmitters)
			pe.Emit(1);
		
		// A next-emit time of 0 makes the first ring emit on the first Update.
		m_fNextEmitTime = 0;
		m_nRingIndex = 0;
		
		enabled = true;
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(Time.time >= m_fNextEmitTime)
		{
			for(int k = 0; k < _Rings[m_nRingIndex]._Points; k++)
			{
				
				// Points are 360/_Points degrees apart. For example, with 4 points and radius 2,
				// point 1 is at 90 degrees, which gives x 0 and z 2.
				float ang = Mathf.Cos(360f / _Rings[m_nRingIndex]._Points * k * Mathf.Deg2Rad) * _Rings[m_nRingIndex]._Radius;
				float tang = Mathf.Sin(360f / _Rings[m_nRingIndex]._Points * k * Mathf.Deg2Rad) * _Rings[m_nRingIndex]._Radius;
				
				m_PSystemTransform.localPosition = new Vector3(ang, _Rings[m_nRingIndex]._OffsetY, tang);
				// The yaw from Atan2(x, z) turns the emitter to face outward from the ring centre.
				m_PSystemTransform.localEulerAngles = Vector3.up * Mathf.Atan2(ang, tang) * Mathf.Rad2Deg;
				_PSystem.Emit(1);
			}
			
			m_nRingIndex++;
			if(m_nRingIndex == _Rings.Length)
			{
				enabled = false;
				// A timer of zero or less leaves the finished object in place.
				if(_SuicideTimer > 0f)
					Invoke("DestroyRing", _SuicideTimer);
			}
			
			m_fNextEmitTime = Time.time + _TimeInterval;
		}
	}
	
	void DestroyRing()
	{
		Destroy(gameObject);
	}
}

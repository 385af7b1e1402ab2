/*
 * Scales the transform from _MinSize toward _MaxSize by sampling the curve over _AnimationTime
 * seconds, then switches itself off. Play restarts the animation from the beginning, and Reset
 * returns the object to its first sample and stops it.
 */
using UnityEngine;

public class ResizeAnim : MonoBehaviour 
{
	public Vector3 _MinSize;
	public Vector3 _MaxSize;
	
	public AnimationCurve _ResizeAnimation;
	
	public float _AnimationTime;
	
	public bool _PlayOnAwake = true;
	
	private bool m_bPlay;
	private float m_fTimer;
	
	private void Awake()
	{
		UpdateSize();
		
		if(_PlayOnAwake)
			Play();
	}
	
	private void Update()
	{
		if(!m_bPlay)
			return;
		
		m_fTimer += Time.deltaTime;
		UpdateSize();
		
		if(m_fTimer >= _AnimationTime)
		{
			m_bPlay = false;
			// Disabling the component stops Update. Play enables it again.
			this.enabled = false;
		}
	}
	
	private void UpdateSize()
	{
		// Only the time is clamped, not the curve value. A curve value of 0.5 gives the midpoint
		// between the sizes, and a value above 1 scales past _MaxSize.
		float factor = _ResizeAnimation.Evaluate(Mathf.Clamp01(m_fTimer / _AnimationTime));
		transform.localScale = _MinSize + (_MaxSize - _MinSize) * factor;
	}
	
	public void Play()
	{
		this.enabled = true;
		m_bPlay = true;
		m_fTimer = 0f;
		UpdateSize();
	}
	
	public void Reset()
	{
		this.enabled = false;
		m_bPlay = false;
		m_fTimer = 0f;
		UpdateSize();
	}
}

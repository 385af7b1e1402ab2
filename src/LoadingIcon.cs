/*
 * Spins and scales a loading icon that survives scene loads and starts out inactive. Show(true)
 * grows it along scaleAnim, Show(false) runs the timer backwards from 1, and Update deactivates
 * the object once the timer drops below 0.
 */
using UnityEngine;

public class LoadingIcon : MonoBehaviour 
{
	public float			startRotation;
	public float			angularSpeed = 1f;
	public AnimationCurve	scaleAnim;
	public float			scaleAnimSpeed;
	public float			scaleDownSpeed;
	public Renderer			_Icon;
	public Renderer			_IconBkg;
	
	float					m_fSpeed;
	
	float					angle;
	float					animTimer;
		
	Vector3					startScale;
	
	Transform				m_Transform;
	
	bool					m_bHiding;
	
	
	void Awake() 
	{
		DontDestroyOnLoad(gameObject);
		angle = startRotation;
		m_Transform = _Icon.transform;
		m_fSpeed = scaleAnimSpeed;
		startScale = m_Transform.localScale;
		Enable(false);
	}
	
	void Update() 
	{
		UpdateScale();
		
		if (animTimer < 0 && m_bHiding)
		{
			Enable(false);
		}
	}
	
	void	UpdateScale()
	{
		float fScale = 1.0f;
		
		// A positive speed samples the growth curve, while a negative speed scales linearly with
		// the clamped timer. For example, with scaleDownSpeed 2 the icon shrinks from full size to
		// zero in half a second.
		if  (m_fSpeed > 0)
		{
			fScale = scaleAnim.Evaluate(animTimer);
		}
		else
		{
			fScale = Mathf.Clamp01(animTimer);
		}
		
		m_Transform.localScale = startScale*fScale;
		
		animTimer += m_fSpeed*Time.deltaTime;
		
		angle += angularSpeed * Time.deltaTime;
		m_Transform.rotation = Quaternion.Euler (0, 0, angle);
	}
	
	public void 	Show(bool bShow)
	{
		if (bShow)
		{
			animTimer = 0;
			m_fSpeed = scaleAnimSpeed;
			
			UpdateScale();
			Enable(true);
		}		
		else
		{
			animTimer = 1;
			m_fSpeed = -scaleDownSpeed;
		}
		
		m_bHiding = !bShow;
	}
	
	public void 	Enable(bool enable)
	{
		gameObject.SetActive(enable);
	}
	
	private void EvIntroStarted()
	{
		Show(false);
	}
	
}

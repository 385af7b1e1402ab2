/*
 * Cycles laser shots through three steps, turning the upper body toward the player on the second
 * and third.
 */
using UnityEngine;

public class ArachnotronSillyAI : MonoBehaviour 
{
	/// <summary>
	/// The first call only advances the step; later calls pick a clip by which side of the player
	/// on x this object is.
	/// </summary>
	public void FireLaser()
	{
		switch (m_nShotNumber)
		{
		case 0:
			m_nShotNumber = 1;
			break;
		case 1:
		{    
		   	// A positive value means this object lies to the right of the player.
		   	float fToPlayer = m_CoTransform.position.x - Player.singleton.Position.x;
			if (fToPlayer > 0.0f)
				m_CoAnimation.Play("AX_UpBodyRot_1");
			else
				m_CoAnimation.Play("AX_UpBodyRot_2");
		   
			m_nShotNumber = 2;
			break;
		}
		case 2:
		{
		    float fToPlayer = m_CoTransform.position.x - Player.singleton.Position.x;
			if (fToPlayer > 0.0f)
				m_CoAnimation.Play("AX_UpBodyRot_3");
			else
				m_CoAnimation.Play("AX_UpBodyRot_4");
				
			m_nShotNumber = 0;
			break;
		}
		}
	}
    
	
	private int m_nShotNumber;
	
	private Transform m_CoTransform;
	private Animation m_CoAnimation;
	
	void Start()
	{
		m_CoTransform = GetComponent<Transform>();
    	m_CoAnimation = GetComponent<Animation>();
	}
	
}

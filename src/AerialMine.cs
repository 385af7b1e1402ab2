/*
 * Mine that stays idle until a Player-tagged collider enters its trigger, then homes in on that
 * transform and, once close enough, damages the player, spawns effects, shakes the camera and
 * destroys itself.
 */
using UnityEngine;

public class AerialMine : MonoBehaviour
{
	public float    _Damage;
	public float    _Speed;
	public float    _KillDistance;
	
	public GameObject _DestroyFX;
	
	private Transform m_CoTransform;
	private Transform m_PlayerTransform;
	
	void Start()
	{
		m_CoTransform = transform;
		enabled = false;
	}
    
	void Update()
	{
		if (m_CoTransform && m_PlayerTransform)
		{
			// A lerp fraction of speed over distance moves about _Speed units per frame: speed 0.5
			// at distance 10 gives t = 0.05, a 0.5 step.
			m_CoTransform.position = Vector3.Lerp(m_CoTransform.position, m_PlayerTransform.position, _Speed / Vector3.Distance(m_CoTransform.position, m_PlayerTransform.position));
			if (Vector3.Distance(m_CoTransform.position, m_PlayerTransform.position) < _KillDistance)
			{
				Player.singleton.TakeDamage(_Damage, m_CoTransform.position, 0.0f);
				
				if (_DestroyFX) 
				{
					Instantiate(_DestroyFX, m_CoTransform.position, Quaternion.identity);
				}
				
				CameraFX.singleton.CallMediumShake();
                Destroy(gameObject);
			}
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			m_PlayerTransform = other.transform;
			m_CoTransform = transform;
			enabled = true;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			// Clearing the target and disabling stops the chase when the player leaves the
			// trigger.
			m_PlayerTransform = null;
			enabled = false;
		}
	}
}

using UnityEngine;

public class AtomicVaultIsComingAtYou : MonoBehaviour
{
	public Transform _VaultPivot;     // where the vault pieces are attached
	public Transform _Target;         // target may change with each camera angle
	public AnimationCurve _PositionCurve;
	public float _LinearSpeed;        // linear speed to break the barrier
	public float _MinScreenY;         // minimal height (normalized coordinates) where the object is projected on screen
	
	public float _SoundDelay;		  // time between the vault release and the firing sound
	public float _ShakeDelay;	      // time between the vault release and the screen shake
	
	public Vector3 _AngularSpeed;     // angular speed (degrees per second) of the vault spinning
	public Vector3 _TargetOffset;
	
	private Vector3 m_vOriginPosition;
	private Vector3 m_vTargetPosition;
	private float m_fTimer;
	
	void Start()
	{
		enabled = false;
	}
	
	void Update()
	{
		m_fTimer += Time.deltaTime * _LinearSpeed;
		
		_VaultPivot.localPosition = Vector3.Slerp(m_vOriginPosition, _Target.localPosition, _PositionCurve.Evaluate(m_fTimer));
		_VaultPivot.Rotate(_AngularSpeed * Time.deltaTime);
		
		if (m_fTimer > 1.0f) 
		{
			_VaultPivot.gameObject.SetActive(false);
			enabled = false;
		}
	}
	
	void DetachVault()
	{
		float screenY = Camera.main.WorldToScreenPoint(_VaultPivot.position).y / Screen.height;
		Debug.Log("Vault normalized screen position y = " + screenY);
		
		if (screenY > _MinScreenY)
		{ 
			m_fTimer = 0.0f;
			m_vOriginPosition = _VaultPivot.localPosition;
			
			_Target.position = GameObject.FindWithTag("MainCamera").transform.position + _TargetOffset;

			// keep distance (and do not update until animation is finished) 
			enabled = true; 
			
			Invoke("CameraShakeCall", _ShakeDelay);
			Invoke("SoundPlay", _SoundDelay);
		}
	}
	
	void CameraShakeCall()
	{
		GameObject.FindWithTag("MainCamera").SendMessage("CallBigShake", SendMessageOptions.DontRequireReceiver);
	}
	
	void SoundPlay()
	{
		if (audio) audio.Play();
	}
}

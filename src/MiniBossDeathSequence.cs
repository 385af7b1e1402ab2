/*
 * Plays the mini boss crash. Start picks one of three routes from the wreck's z position, and
 * Update then drives a small stage machine. Between the two lighthouse z limits, the wreck slerps
 * onto a tagged path object and then rides that path, with curves shaping its position and spin.
 * Below the lower limit, it plays the default animation, sinks toward a fixed height and spawns
 * water rings and a delayed splash once the right wing tip dips under the water plane. Otherwise
 * it plays a named animation and only levels out.
 */
using UnityEngine;

public class MiniBossDeathSequence : MonoBehaviour
{
	public Animation _WreckAnimation;
	public SfxFade _EngineSoundFade;
	
	public Transform _RightWingWaterRings;
	public Transform _RightWingTip;
	public Transform _WaterSplash;
	public float _WaterPlaneY;
	public float _WaterRingsOffset;
	public float _WaterSplashDelay;

	public float _LighthouseFallMinZ = 80;
	public float _LighthouseFallMaxZ = 80;

	public float _AlignmentSpeed = 1;
	public float _FallingSpeed = 0.1f;
	
	public AnimationCurve _FallingCurve;
	public AnimationCurve _SpinningCurve;
	
	private Transform m_CoTransform;
	private Transform m_PathTransform;
	
	private Transform m_FinalRotation;
	
	private GameObject m_Path;
	private IDT_RNS m_PathRNS;
	
	private float m_fStageTimer = 0;
	
	private WreckStage m_EStage;
	
	private Vector3 m_vWreckOrigin;
	private Vector3 m_vWreckEulerStart;
	
	private Quaternion m_WreckOriginRotation;
	
	private bool m_WaterSplashInvoked = false;
	
	public enum WreckStage
	{
		AligningToPath,
		FollowingPath,
		AnimationBeforeLighthouse,
		AnimationAfterLighthouse
	}
	
	private void Start()
	{
		m_CoTransform = transform;
		
		m_WreckOriginRotation = m_CoTransform.rotation;

		// Both bounds are exclusive, so a z equal to _LighthouseFallMinZ fails this test and the
		// next one, and ends in the last branch.
		if(m_CoTransform.position.z > _LighthouseFallMinZ && m_CoTransform.position.z < _LighthouseFallMaxZ)
		{
			m_Path = GameObject.FindWithTag("MiniBossLv1Path");
			m_PathTransform = m_Path.transform;
			m_FinalRotation = m_PathTransform.FindChild("NodeFinal");
			m_PathRNS = m_Path.GetComponent<IDT_RNS>();
			
			m_vWreckOrigin = m_CoTransform.position;
			
			m_EStage = WreckStage.AligningToPath;
			
			// Divides the speed by the z gap to the path, so the alignment lasts about gap/speed
			// seconds. With speed 1 and the path 10 units ahead, the timer gains 0.1 per second
			// and reaches 1 after 10 seconds.
			_AlignmentSpeed /= m_PathTransform.position.z - m_CoTransform.position.z;
		}
		else if(m_CoTransform.position.z < _LighthouseFallMinZ)
		{
			_WreckAnimation.Play();
			
			// Target for the sinking stage keeps the current x and z, with the height fixed at
			// -0.8.
			m_vWreckOrigin = new Vector3(m_CoTransform.position.x,-0.8f, m_CoTransform.position.z);
			
			m_EStage = WreckStage.AnimationBeforeLighthouse;
			_EngineSoundFade.Fade(0,1.75f,8);
		}
		else
		{
			_WreckAnimation.Play("MiniBoss_Stage_1");
			m_EStage = WreckStage.AnimationAfterLighthouse;
			
			_EngineSoundFade.Fade(0,1.75f,8);
		}
	}
	private void Update()
	{
		switch(m_EStage)
		{
			case WreckStage.AligningToPath:
			
				m_fStageTimer += Time.deltaTime*_AlignmentSpeed;
				
				// Slerp clamps the timer to 1, so an overshoot on the last frame still lands
				// exactly on the path position.
				m_CoTransform.position = Vector3.Slerp(m_vWreckOrigin,m_PathTransform.position,m_fStageTimer);
				m_CoTransform.rotation = Quaternion.Slerp(m_WreckOriginRotation,Quaternion.identity,m_fStageTimer);
				
				if(m_fStageTimer >= 1)
				{
					m_fStageTimer = 0;
					// The rotation reached here becomes the start of the spin blend used while
					// following the path.
					m_WreckOriginRotation = m_CoTransform.rotation;
					
					m_EStage = WreckStage.FollowingPath;
					_EngineSoundFade.Fade(0,1.75f,8);
				}
				
				break;
				
			case WreckStage.FollowingPath:
			
				// The timer is not clamped and this stage is never left, so the curves decide what
				// happens past their last key.
				m_fStageTimer += Time.deltaTime*_FallingSpeed;
				
				m_CoTransform.position = m_PathRNS.GetPosition(_FallingCurve.Evaluate(m_fStageTimer));
				m_CoTransform.rotation = Quaternion.Slerp(m_WreckOriginRotation,m_FinalRotation.rotation,_SpinningCurve.Evaluate(m_fStageTimer));
				
				break;
			case WreckStage.AnimationBeforeLighthouse:
			
				// Moves 1% of the remaining gap per frame, so the approach slows down and depends
				// on frame rate: after 100 frames about 63% of the gap is closed.
				m_CoTransform.rotation = Quaternion.Slerp(m_CoTransform.rotation,Quaternion.identity,0.01f);
				m_CoTransform.position = Vector3.Lerp(m_CoTransform.position,m_vWreckOrigin,0.01f);
				
				if(_RightWingTip.position.y < _WaterPlaneY)
				{
					// The flag schedules the splash only once, although the tip stays under water
					// for many frames.
					if(!m_WaterSplashInvoked)
					{ 
						m_WaterSplashInvoked=true;
						Invoke("WaterSplash",_WaterSplashDelay);
					}
					if(!_RightWingWaterRings.gameObject.activeSelf)
						_RightWingWaterRings.gameObject.SetActive(true);
						
					// Keeps the rings on the water surface under the wing tip, following its x and
					// z each frame.
					_RightWingWaterRings.position = new Vector3(_RightWingTip.position.x,
																_WaterPlaneY+_WaterRingsOffset,
																_RightWingTip.position.z);
				}
				
				break;
			// Reached by AnimationAfterLighthouse, which only eases the rotation toward level.
			default:
				m_CoTransform.rotation = Quaternion.Slerp(m_CoTransform.rotation,Quaternion.identity,0.01f);
				break;
			
		}
	}
	private void WaterSplash()
	{
		// Detaching leaves the splash in place in the world while the wreck keeps moving; only the
		// yaw is kept, so the effect stands level.
		_WaterSplash.parent = null;
		_WaterSplash.localEulerAngles = new Vector3(0,_WaterSplash.localEulerAngles.y,0);
		_WaterSplash.gameObject.SetActive(true);
	}
}

/*
 * Bends a vegetation node by summing delayed, decaying wind springs into a target that two
 * integrators follow, optionally over an idle sway. It registers with the wind manager in Start,
 * and stays disabled while there is neither sway nor spring motion.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindNode : MonoBehaviour
{
	public bool _IdleAnimation = false;
	
	float m_fPhaseStart;
	private Quaternion m_qInitialRotation;
	private Vector3 m_vI;
	
	
	private bool m_bSpringActive = false;
	List<WindSpring> m_Springs = new List<WindSpring>();
	RK4vec m_Integrator = new RK4vec();
	
	private Transform m_CoTransform;
	private int m_nFastPos;
	
	public static event System.Action<WindNode> EventCreated;
	public static event System.Action<WindNode> EventDestroyed;
	
	void Start()
	{
		m_CoTransform = transform;
		// Updates are skipped when the camera is more than 8 positions ahead of or 10 behind this
		// node.
		m_nFastPos = GameCamera.singleton.DistanceToFastPos(m_CoTransform.position.z);
		
		m_fPhaseStart = Random.Range(0.0f, 10.0f);
		m_qInitialRotation = m_CoTransform.rotation;
		
		m_Integrator.k = 20.0f;
		m_Integrator.b = 10.0f;
		m_Integrator.setTarget(0.0f);
		
		if (EventCreated!=null)
			EventCreated(this);

		// Update stays off until a spring arrives, unless idle animation is set.
		Enable(false);

        if (QualityManager._Selected != null)
        {
            bool animatedVegetation = QualityManager._Selected._AnimatedVegetation;
            if (!animatedVegetation)
                Destroy(this);
        }
	}
	
	void OnDestroy()
	{
		if (EventDestroyed!=null)
			EventDestroyed(this);
	}
	
	public void AddSpring(Vector3 vForward, float fStrength, float fDist, float fDelay)
	{
		float fMaxAngle = Random.Range(40.0f, 50.0f);
		
		m_bSpringActive = true;
		
		WindSpring spring = new WindSpring();
		spring._Direction = vForward;
		spring._Delay = fDelay;
		// The bend angle is capped at a random 40..50: strength 0.25 with a cap of 45 gives 11.25.
		spring.Target = Mathf.Min(fMaxAngle, fMaxAngle * fStrength);
		
		m_Springs.Add(spring);
		Enable(true);
	}
	
    float SmoothCurve(float x)
    {
        // Smoothstep: 0 maps to 0, 0.5 to 0.5 and 1 to 1.
        return x * x * (3.0f - 2.0f * x);
    }
 
    float TriangleWave(float x)
    {
        // A period-1 wave from 0 to 1: x = 0 gives 0, 0.25 gives 0.5 and 0.5 gives 1.
        return Mathf.Abs((Mathf.Repeat((x + 0.5f), 1.0f) * 2.0f) - 1.0f);
    }
 
    float SmoothTriangleWave(float x)
    {
        return SmoothCurve(TriangleWave(x));
    }
	
	void Update()
	{
		if (GameCamera.singleton.FastPos - m_nFastPos > 8 ||
			GameCamera.singleton.FastPos - m_nFastPos < -10)
			return;
		
		float dTime = Time.deltaTime;
		
		
		Vector3 vTarget = Vector3.zero;
		int i = 0;
		// Expired springs are removed in place, so the index advances only past kept entries.
		while (i < m_Springs.Count)
		{
			if (!m_Springs[i].Update(dTime))
				m_Springs.RemoveAt(i);
			else
			{
				vTarget += m_Springs[i].GetValue();
				++i;
			}
		}

		m_Integrator.setTarget(vTarget);
		
		Quaternion qFinalRot = m_qInitialRotation;
		if (_IdleAnimation)
		{      
			Vector3 idleEuler = Vector3.zero;
			
			Vector2 idleWindSpeed = WindManager.singleton._IdleWindSpeed;
			Vector2 idleWindAmplitude= WindManager.singleton._IdleWindAmplitude;
			// Sway angles are the amplitudes in degrees scaled by a 0..1 wave; a random phase
			// keeps nodes out of step.
			idleEuler.x = SmoothTriangleWave((m_fPhaseStart + Time.time) * idleWindSpeed.x) * idleWindAmplitude.x;
			idleEuler.z = SmoothTriangleWave((m_fPhaseStart + Time.time) * idleWindSpeed.y) * idleWindAmplitude.y;
			
			Quaternion idleRotation = Quaternion.Euler(idleEuler);
			qFinalRot = qFinalRot * idleRotation;
		}

		if (m_bSpringActive)
		{
			Vector3 vDeriv = m_Integrator.getValue();
			// The node settles when no springs remain and the integrated value moved less than
			// 0.001 since the last frame.
			if (m_Springs.Count == 0 && (m_vI - vDeriv).magnitude < 0.001f)
			{
				m_bSpringActive = false;
				Enable(false);
			}
			else
				m_Integrator.Update();
			
			m_vI = vDeriv;
		}
		
		
		if (_IdleAnimation || m_bSpringActive)
			m_CoTransform.rotation = Quaternion.Euler(m_vI.z, 0.0f, -m_vI.x) * qFinalRot;
	}
	
	void RemoveSpring(WindSpring spring)
	{
		m_Springs.Remove(spring);
		if (m_Springs.Count == 0)
			Enable(false);
	}
	
	void Enable(bool bEnable)
	{
		// Idle animation keeps the component enabled whatever is requested.
		enabled = bEnable || _IdleAnimation;
	}
	
	//---------------------------------------
	// RK4 Vector integrator
	class RK4vec
	{
		/// <summary>
		/// These setters apply k and b to both axis integrators; y is never integrated and stays
		/// zero.
		/// </summary>
		public float k
		{
			set
			{
				m_IntegratorX.k = value;
				m_IntegratorZ.k = value;
			}
		}
		public float b
		{
			set
			{
				m_IntegratorX.b = value;
				m_IntegratorZ.b = value;
			}
		}
		
		Vector3 m_vValue;
		RK4 m_IntegratorX = new RK4();
		RK4 m_IntegratorZ = new RK4();
		
		
		public Vector3 getValue()
		{
			return m_vValue;
		}
		
		public void setTarget(float fTarget)
		{
			m_IntegratorX.setTarget(fTarget);
			m_IntegratorZ.setTarget(fTarget);
		}
		
		
		public void setTarget(Vector3 vTarget)
		{
			m_IntegratorX.setTarget(vTarget.x);
			m_IntegratorZ.setTarget(vTarget.z);
		}
		
		public void Update()
		{
			float dTime = Time.deltaTime;
			m_IntegratorX.Update(dTime);
			m_IntegratorZ.Update(dTime);
			
			m_vValue.x = m_IntegratorX.getValue();
			m_vValue.z = m_IntegratorZ.getValue();
		}
	};
	
	//---------------------------------------
	// Wind spring
	class WindSpring
	{
		public Vector3 _Direction;
		public float _Delay;
		
		float m_fTarget;
		float m_fCurrentTarget;
		
		public WindSpring()
		{
		}
		
		public float Target
		{
			set
			{
				m_fTarget = value;
				// Setting a target restarts the output at zero.
				m_fCurrentTarget = 0.0f;
			}
		}
		
		public Vector3 GetValue()
		{
			return _Direction * m_fCurrentTarget;
		} 
		
		public bool Update(float fDeltaTime)
		{
			if (_Delay > 0.0f)
			{
				_Delay -= fDeltaTime;
				m_fCurrentTarget = 0.0f;
				return true;
			}
			
			// After the delay, the target drops by 30 per second, so a target of 11.25 lasts about
			// 0.375 s; a false return marks the spring as done.
			m_fTarget -= fDeltaTime * 30.0f;
			m_fCurrentTarget = m_fTarget;
			return m_fTarget > 0.0f;
		}
		
	};
	
	
	
	
} // class WindNode

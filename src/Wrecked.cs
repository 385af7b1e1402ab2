/*
 * Animates a wreck that spins toward a random angular velocity, slows down and dives under
 * gravity. If it hits water while a splash effect is set, it sinks slowly for five seconds and
 * then stops animating, and it is destroyed once its renderer is not visible. Any other hit calls
 * Detonate, which spawns an explosion, gives the smoke transforms a self-destruct component and
 * destroys the wreck. Falling to destroyPosition also destroys it.
 */
using UnityEngine;

public class Wrecked : MonoBehaviour
{

	public	bool 			animate = true;
	public	float			destroyPosition = -15;
	public	float			gravity = 3;
	public	Vector3 		randomRotation = new Vector3(0, 4, 720);
	public	Vector3 		angularAcceleration = new Vector3(720, 720, 720);
		
	public	GameObject		waterSplashFx;
	public	GameObject		explosionFx;
	
	public	Transform[]		smokes;
	
	public	bool			changeScale;
	public	Renderer		wreckRenderer;
	
	/// <summary>
	/// Awake sets this to 0. A value assigned after instantiation stays, because Awake has already
	/// run by then.
	/// </summary>
	[HideInInspector]
	public	float		speed;
	[HideInInspector]
	public	float		scaleAltitudeModifier;
	
	private	Transform	m_Transform;
	private	float		divingVelocity;
	private	Vector3		angles;
	private	Vector3		targetAngularVelocity;
	private	Vector3		angularVelocity;
	private	Quaternion	m_qRotation;
	private	Vector3		startScale;
	[HideInInspector]
	public	Quaternion	startRotation;
	private	float		timer;
	
	/// <summary>
	/// A negative value means the wreck is not yet in water. OnTriggerEnter sets it to 5, and the
	/// underwater branch counts it down.
	/// </summary>
	private float underwaterTimer = -1;
	
	private float targetSpeed;
	private float accel;
	
	void	Awake()
	{
		if (!wreckRenderer)
		{
			wreckRenderer = renderer;
		}
		
		speed = 0;
		scaleAltitudeModifier = 1;
		
		m_Transform = transform;
		m_qRotation = startRotation = m_Transform.rotation;
		startScale = m_Transform.localScale;
		
		// Compute a random orientation
		if (animate)
		{
			// Each axis is scaled separately. With the default randomRotation of (0, 4, 720) the x
			// target is 0, so pitch stays clamped to zero.
			targetAngularVelocity = Vector3.Scale(Random.onUnitSphere, randomRotation);
			// The clamps below use absolute values, so negating the target has no effect there.
			// The spin direction comes from negating angularAcceleration, a field of this
			// instance.
			if (Random.value <= 0.5f)
			{
				targetAngularVelocity *= -1;
				angularAcceleration *= -1;
			}
		}
	}
	
	private void	Start()
	{
		FlashHit flashHit = gameObject.GetComponent<FlashHit>();
		
		if (flashHit)
		{
			flashHit.FlashOnce(0.1f);
		}
	}
	
	void	Update()
	{
		float dt = Time.deltaTime;
		
		timer += dt;
		
		Vector3	position = m_Transform.position;
		
		// Animate parameters
		if (animate)
		{
			if(underwaterTimer < 0)
			{
				
				Vector3	direction = m_Transform.forward;
				
				// Velocity uses the speed from before this frame's damping, which eases speed
				// toward 0.5 with a smooth time of 2 seconds.
				Vector3 velocity = direction * speed;
				speed = Mathf.SmoothDamp(speed, 0.5f, ref accel, 2);//decrease speed
				
				angles += angularVelocity * dt;
				angularVelocity += angularAcceleration * dt;
				angularVelocity.x = Mathf.Clamp(angularVelocity.x, -Mathf.Abs(targetAngularVelocity.x), Mathf.Abs(targetAngularVelocity.x));
				angularVelocity.y = Mathf.Clamp(angularVelocity.y, -Mathf.Abs(targetAngularVelocity.y), Mathf.Abs(targetAngularVelocity.y));
				angularVelocity.z = Mathf.Clamp(angularVelocity.z, -Mathf.Abs(targetAngularVelocity.z), Mathf.Abs(targetAngularVelocity.z));
				
				m_Transform.rotation = m_qRotation * Quaternion.Euler(angles);
				
				// dive !
				velocity += -divingVelocity * Vector3.up;
				// Sinking speed grows by gravity each second; with gravity 3 it is about 3 units
				// per second after one second.
				divingVelocity += gravity * dt;
				position += velocity * dt;
				
			}
			else//under water, in the last seconds
			{
				// The velocity is already scaled by dt here, unlike in the airborne branch.
				Vector3 velocity = m_Transform.forward * (speed * dt);
				speed = Mathf.SmoothDamp(speed, 0, ref accel, 0.5f);//decrease speed
				
				velocity += Vector3.up * (-dt * divingVelocity * 0.1f);//softer dipping
				
				position += velocity;
				
				underwaterTimer -= dt;
				
				if (underwaterTimer <= 0)
				{
					animate = false;//just left floating, no dip, no spin, just waiting to dispair
				}
			}
			
			m_Transform.position = position ;
		}
		else
		{
			// Our justcame to rest and we're invisible, destroy it
			if (wreckRenderer && !wreckRenderer.isVisible)
			{
				Destroy(gameObject);
			}
		}
		
		// Sink along with boat
		if (changeScale && Mathf.Abs(scaleAltitudeModifier - 1) > float.Epsilon)
		{
			float y = position.y;
			
			float altFactor = 1;
			// For example, y = -2 and a modifier of 0.25 give a factor of 0.5. The factor never
			// drops below 0, and a modifier of exactly 1 skips the rescale.
			altFactor += y * scaleAltitudeModifier;
			altFactor = Mathf.Max(altFactor, 0);
			
			m_Transform.localScale = startScale * altFactor;
		}
		
		if (position.y <= destroyPosition)
		{
			Destroy(gameObject);
		}
	}
	
	void	OnTriggerEnter(Collider other)
	{
		if (other.gameObject.layer == GameSettings.WaterLayer)
		{
			if (waterSplashFx)
			{
				Instantiate(waterSplashFx, m_Transform.position, Quaternion.identity);
				
				// With the collider disabled, this object gets no further trigger calls, so the
				// sinking wreck cannot detonate.
				collider.enabled = false;
				rigidbody.detectCollisions = false;
				
				underwaterTimer = 5;
			}
			else
			{
				Detonate();
			}
		}
		else
		{
			Detonate();
		}
	}
	
	public	void	Detonate()
	{
		if (explosionFx)
		{
			Instantiate(explosionFx, m_Transform.position, Quaternion.identity);
		}
		
		foreach (Transform smoke in smokes)
		{
			if (smoke)
			{
				// Detach the smoke from us
				smoke.parent = transform.root;
				
				// An existing MrSelfdestruct is re-enabled; otherwise a new one is added.
				MrSelfdestruct smokeDestruct = smoke.gameObject.GetComponent<MrSelfdestruct>();
				if (smokeDestruct != null)
				{
					smokeDestruct.enabled = true;
				}
				else
				{
					smokeDestruct = smoke.gameObject.AddComponent<MrSelfdestruct>();
				}
			}
		}
		
		Destroy(gameObject);
	}
}

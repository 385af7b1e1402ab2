/*
 * Drives camera effects from one scene singleton. Shakes are queued as decaying instances that
 * Update advances each frame and sums into the main camera's local position and rotation.
 * Alongside them run a timed motion blur fade, random-interval storm thunders, and an optional
 * blend of the main camera toward an attached target camera. SingletonStart must run before any
 * static Shake, ShakeCamera or Flash call, because it builds the shake dictionary and both effect
 * lists. Storm flashes and thunders go through a StormFX component fetched when the game start
 * event fires.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraFX : TSingleton<CameraFX>
{
	/// <summary>
	/// Default bounds in seconds for the random gap between thunders; EnableThunders replaces them.
	/// </summary>
	public const float MIN_THUNDER_DELAY = 0.1f;
	public const float MAX_THUNDER_DELAY = 10.0f;

	/// <summary>
	/// Seconds Invoke waits after a thunder's storm effect before starting the thunder shake.
	/// </summary>
	public const float THUNDER_CAM_SHAKE = 0.6f;
	public const float ALARM_PERIOD = 0.5f;
	public const float ALARM_BRIGHTNESS = 0.3f;
	
	/// <summary>
	/// Colour, brightness and duration passed to StormFX.Flash by MegaBombBlast; the EnemyNuke trio
	/// below is used the same way by EnemyNukeBlast.
	/// </summary>
	public Color _MegaBombBlastColor;
	[Range( 0, 1 )]
	public float _MegaBombBlastBrightness;
	public float _MegaBombBlastAnimTime = 1.0f;
	public Color _EnemyNukeBlastColor;
	[Range( 0, 1 )]
	public float _EnemyNukeBlastBrightness;
	public float _EnemyNukeBlastAnimTime = 1.0f;

	/// <summary>
	/// Static so the static AttachObject can set them.
	/// </summary>
	static Camera targetCamera = null;
	static Transform attachedObject = null;
	Transform cameraTransform;
	
	public enum ShakeType
	{
		None,
		Small,
		Medium,
		Big,
		Huge,
		Thunder,
	}

	[System.Serializable]
	public class CameraFX_ShakeDef
	{
		public ShakeType type;
		public float time;
		public float amplitude;
		public float speed;
		public bool screenFlash = false;
		public float radius = -1;
		public Vector2 minMaxScale = new Vector2(0.75f, 1.0f);
	}
	public CameraFX_ShakeDef[] shakeDefinitions;
	/// <summary>
	/// Filled from shakeDefinitions in SingletonStart; Dictionary.Add throws on a repeated type, so
	/// each type may appear once. Types with no entry make Shake do nothing.
	/// </summary>
	static Dictionary<ShakeType, CameraFX_ShakeDef> shakeDictionary;

	public CameraFX_ShakeDef[] getShakeDefinitions() {
		return shakeDefinitions;
	}
	

	public class CameraFX_Shake
	{
		private float timer = 0.0f;
		private float amplitude = 0.0f;
		private float angle = 0.0f;
		private float speed = 0.0f;
		private float time = 0.0f;

		private Vector3 velocity = Vector3.zero;
		private Vector3 offset;
		private Quaternion rotation;
		
		public Vector3 Offset { get { return offset; } }
		public Quaternion Rotation { get { return rotation; } }
		
		public bool IsEnabled { get { return timer > 0; } }
		
		/// <summary>
		/// Setting time and timer together makes Update's timer/time ratio start at 1.
		/// </summary>
		public void Init(float amp, float a, float t, float s, float spd) {
			amplitude = amp;
			angle = a;
			time = timer = t;
            speed = spd;

			rotation = Quaternion.identity;
		}
		
		/// <summary>
		/// w = (timer/time)^2 falls from 1 to 0, so the offset circles in the XZ plane with
		/// shrinking radius. Example: time 1 and 0.5 s elapsed gives w 0.25 and radius
		/// amplitude*0.25. With zero amplitude the offset keeps its last value.
		/// </summary>
		public void Update(float delta_time) {
			timer -= delta_time;
			
			float w = Mathf.Max(timer / time, 0);
			w *= w;
			
			// Local phase angle; this.angle below is the rotation swing, applied without decay.
			float angle = w * speed * timer;
			
			if (amplitude > 0.0f) {
				Vector3 new_offset = Vector3.zero;
				new_offset.x = Mathf.Cos(angle) * amplitude * w;
				new_offset.z = Mathf.Sin(angle) * amplitude * w;
				new_offset.y = 0;
				
				offset = new_offset;
			}
			
			if (this.angle > float.Epsilon) {
				w = 1f;
				rotation = Quaternion.Euler(Mathf.Cos(speed * timer) * this.angle * w, Mathf.Sin(speed * timer) * this.angle * w, 0);
			}
		}
	}

	/// <summary>
	/// Alpha fades from color.a to 0 over time. Halfway through, Linear gives 0.5, Slow 0.25 and
	/// Fast 0.125 of the start alpha.
	/// </summary>
	public class CameraFX_Flash
	{
		public enum FlashType
		{
			Linear,
			Slow,
			Fast,
		}

		private float timer = 0;
		private Color currentColor;
		private Color color;
		private float time = 0.0f;
		private FlashType flashType;

		public Color CurrentColor { get { return currentColor; } }

		public bool IsEnabled { get { return timer > 0; } }

		public void Init(Color c, float t, FlashType type) {
			color = c;
			timer = time = t;
			flashType = type;
		}

		public void Update(float delta_time) {
			timer -= delta_time;

			float w = Mathf.Max(timer / time, 0);
			if (flashType == FlashType.Fast) {
				w = w * w * w;
			}
			else if (flashType == FlashType.Slow) {
				w *= w;
			}
			
			currentColor = color;
			currentColor.a = color.a * w;
		}
	}

	private float motionBlurAmount;
	private float motionBlurTimer;
	private float motionBlurTime;

	/// <summary>
	/// Only the instance that became the singleton subscribes, and OnDestroy unsubscribes under the
	/// same test.
	/// </summary>
	protected override void Awake() {
		base.Awake();

		if (singleton == this) {
			Stage.EventStartGame += EvStartGame;
		}
	}

	protected override void OnDestroy() {
		if (singleton == this) {
			Stage.EventStartGame -= EvStartGame;
		}
		base.OnDestroy();
	}
	
	protected override void SingletonStart() {
		base.SingletonStart();
		
		flashes = new List<CameraFX_Flash>();
		shakes = new List<CameraFX_Shake>();
		
		// Create shake dictionary.
		shakeDictionary = new Dictionary<ShakeType, CameraFX_ShakeDef>();
		for (int i = 0; i < shakeDefinitions.Length; ++i) {
			CameraFX_ShakeDef s = shakeDefinitions[i];
			shakeDictionary.Add(s.type, s);
		}

		// The camera's local pose at start is the rest pose that Update adds shake offsets and
		// rotations onto.
		mainCamera = GameCamera.singleton.MainCamera;
		cameraTransform = mainCamera.transform;
		startPosition = GameCamera.singleton.Position;
		cameraOffset = cameraTransform.localPosition;
		cameraRotation = cameraTransform.localRotation;
		
		motionBlur = mainCamera.gameObject.GetComponent<MotionBlur>();
	}

	/// <summary>
	/// Turns weapons off and hands rendering to the main camera, giving it the target camera's far
	/// clip distance.
	/// </summary>
	void StartSequence() {
		Player.singleton.EnableWeapons(false, false);
		
		if (targetCamera) {
			targetCamera.enabled = false;
			mainCamera.farClipPlane = targetCamera.farClipPlane;
		}
	}

	/// <summary>
	/// Parameter array overload: [amount, time]. Arrays shorter than two are ignored.
	/// </summary>
	void MotionBlur(float[] param) {
		if (param.Length >= 2) {
			MotionBlur(param[0], param[1]);
		}
	}

	/// <summary>
	/// Update then fades blur as amount*(timer/time)^2 and disables the component when the timer
	/// runs out.
	/// </summary>
	void MotionBlur(float amount, float time) {
		motionBlurTimer = motionBlurTime = time;
		motionBlur.blurAmount = motionBlurAmount = amount;
		motionBlur.enabled = true;
	}

	public static void FlashLong() {
		Flash(Color.white, 5.0f);
	}

	public static void FlashMedium(){
		Flash(Color.white, 1.0f);
	}
	
	public static void FlashShort(){
		Flash(Color.white, 0.5f);
	}
	
	/// <summary>
	/// Example: scale 0.8, defined amplitude 1, radius 10, pos 5 units from the player gives 0.8 *
	/// (1 - 5/10) = 0.4. pos.y is set to the player's height so only horizontal distance counts;
	/// beyond radius k clamps to 0.
	/// </summary>
	public static void Shake(ShakeType type, Vector3 pos)
	{
		if (type == ShakeType.None)
			return;

		CameraFX_ShakeDef s;
		if (shakeDictionary.TryGetValue(type, out s))
		{
			float scale = UnityEngine.Random.Range(s.minMaxScale.x, s.minMaxScale.y);

			float amplitude = s.amplitude * scale;
			float speed = s.speed * scale;
			float time = s.time * scale;

			if (s.radius > 0) {
				pos.y = Player.singleton.Position.y;
				float dist = (pos - Player.singleton.Position).magnitude;
				float k = Mathf.Clamp01(1 - dist / s.radius);
				amplitude = amplitude * k;
			}

			// Angle 0 gives a positional shake with no rotation.
			ShakeCamera( amplitude, 0f, time, 1, speed);

			if (s.screenFlash) {
				FlashShort();
			}
		}
	}
	
	public void CallSmallShake(){
		Shake(ShakeType.Small, Player.singleton.Position);
	}
	
	public void CallMediumShake(){
		Shake(ShakeType.Medium, Player.singleton.Position);
	}
	
	public void CallBigShake(){
		Shake(ShakeType.Big, Player.singleton.Position);
	}

	public void CallHugeShake(){
		Shake(ShakeType.Huge, Player.singleton.Position);
	}
	
	/// <summary>
	/// Queues a shake that Update advances and removes once its timer expires.
	/// </summary>
	public static void ShakeCamera( float amplitude, float angle, float time, float smooth, float speed){
		CameraFX_Shake s = new CameraFX_Shake();
		s.Init( amplitude, angle, time, smooth, speed);
		shakes.Add(s);
	}
	
	/// <summary>
	/// param[0] is the duration; with five or more values, param[1..4] are r, g, b, a, otherwise
	/// white. An empty array throws at param[0].
	/// </summary>
	void Flash(float[] param) {
		Color c = Color.white;
		if (param.Length >= 5) {
			c = new Color(param[1], param[2], param[3], param[4]);
		}
		
		Flash(c, param[0]);
	}
	
	void Flash(float time) {
		Flash(Color.white, time);
	}
	
	/// <summary>
	/// Every flash made here uses the Slow (squared) falloff.
	/// </summary>
	public static void Flash(Color color, float time) {
		CameraFX_Flash f = new CameraFX_Flash();
		f.Init(color, time, CameraFX_Flash.FlashType.Slow);
		flashes.Add(f);
	}
	
	static List<CameraFX_Flash> flashes;
	static List<CameraFX_Shake> shakes;
	
	/// <summary>
	/// While obj is non-null, Update blends the main camera toward cam, so cam must be non-null
	/// too.
	/// </summary>
	public static void AttachObject(Transform obj, Camera cam) {
		attachedObject = obj;
		targetCamera = cam;
	}

	MotionBlur motionBlur;
	Camera mainCamera;
	Vector3 startPosition;
	Quaternion cameraRotation;
	Vector3 cameraOffset;
	/// <summary>
	/// SmoothDamp velocity carried between frames.
	/// </summary>
	float fovVelocity = 0;

	float shakeAmplitude;
	float shakeTime;

	bool m_bThundersEnabled = false;
	float m_fThunderDelay;
	StormFX m_Storm;

	void Update(){
		float delta_time = Time.deltaTime;

		// Handle attached object.
		if (attachedObject) {
			Vector3 newPos = attachedObject.position;
			newPos.y = startPosition.y;
			float speed = 0.3f;
			// FOV eases over a 0.3 s smooth time; the Slerps move delta_time/0.3 of the remaining
			// gap, about 0.056 per frame at 60 fps.
			mainCamera.fieldOfView = Mathf.SmoothDamp(mainCamera.fieldOfView, targetCamera.fieldOfView, ref fovVelocity, speed);
			newPos = Vector3.Slerp(mainCamera.transform.position, targetCamera.transform.position, delta_time / speed);

			// The camera's rest local offset is subtracted when setting the GameCamera position.
			GameCamera.singleton.Position = newPos - cameraOffset;
			mainCamera.transform.rotation = Quaternion.Slerp(mainCamera.transform.rotation, targetCamera.transform.rotation, delta_time / speed);
		}
		
		if (motionBlurTimer > 0) {
			motionBlurTimer -= delta_time;
			// Remaining fraction, squared below, so blur drops fastest at the start.
			float w = motionBlurTimer / motionBlurTime;
			
			motionBlur.blurAmount = motionBlurAmount * w * w;
			if (motionBlurTimer <= 0) {
				motionBlur.enabled = false;
			}
		}
		
		// Offsets add and rotations compose across live shakes. Expired shakes are removed with
		// _i-- so the next one is not skipped.
		if (shakes.Count > 0){
			Vector3 totalOffset = Vector3.zero;
			Quaternion totalQuaternion = Quaternion.identity;
			for (int _i = 0; _i < shakes.Count; ++_i) {
				CameraFX_Shake c = shakes[_i];
				c.Update(delta_time);
				if (c.IsEnabled) {
					totalOffset += c.Offset;
					totalQuaternion = c.Rotation * totalQuaternion;
				}
				else {
					shakes.RemoveAt(_i--);
				}
				
				cameraTransform.localPosition = cameraOffset + totalOffset;
				cameraTransform.localRotation = totalQuaternion * cameraRotation;
			}
		}

		if (m_bThundersEnabled) {
			m_fThunderDelay -= delta_time;
			if (m_fThunderDelay <= 0) {
				Thunder();
				// A fresh random gap is drawn after each thunder.
				m_fThunderDelay = Random.Range(m_vThundersMinMaxDelay.x, m_vThundersMinMaxDelay.y);
			}
		}
	}

	Vector2 m_vThundersMinMaxDelay = new Vector2( MIN_THUNDER_DELAY, MAX_THUNDER_DELAY );

	/// <summary>
	/// Without a StormFX nothing happens; with one, the camera shake follows the storm effect after
	/// THUNDER_CAM_SHAKE seconds.
	/// </summary>
	void Thunder() {
		if (m_Storm) {
			Invoke("ThunderShake", THUNDER_CAM_SHAKE);
			m_Storm.Thunder();
		}
	}

	void AlarmFlash() {
		if (m_Storm) {
			m_Storm.Flash(Color.white, ALARM_BRIGHTNESS, ALARM_PERIOD);
		}
	}

	/// <summary>
	/// Parameter array overload: [min, max] delay.
	/// </summary>
	void EnableThunders( float[] delay ) {
		m_vThundersMinMaxDelay.x = delay[0];
		m_vThundersMinMaxDelay.y = delay[1];
		EnableThunders(m_vThundersMinMaxDelay);
	}

    /// <summary>
    /// Draws the first delay immediately, so the first thunder comes within the given range.
    /// </summary>
    public void EnableThunders( Vector2 vThundersMinMaxDelay ) {
        m_vThundersMinMaxDelay = vThundersMinMaxDelay;
		m_fThunderDelay = Random.Range(m_vThundersMinMaxDelay.x, m_vThundersMinMaxDelay.y);
		m_bThundersEnabled = true;
	}

	public void DisableThunders() {
		m_bThundersEnabled = false;
	}

	void MegaBombBlast() {
		if (m_Storm) {
			m_Storm.Flash(_MegaBombBlastColor, _MegaBombBlastBrightness, _MegaBombBlastAnimTime);
		}
	}

	void EnemyNukeBlast() {
		if (m_Storm) {
			m_Storm.Flash(_EnemyNukeBlastColor, _EnemyNukeBlastBrightness, _EnemyNukeBlastAnimTime);
		}
	}

	void ThunderShake(){
		Shake(ShakeType.Thunder, Player.singleton.Position);
	}

	/// <summary>
	/// Until the game starts m_Storm is null and every storm call is skipped.
	/// </summary>
	void EvStartGame() {
		m_Storm = GetComponent<StormFX>();
	}
}

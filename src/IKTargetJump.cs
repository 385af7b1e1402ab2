/*
 * Moves an object in a single hop to a point next to _Target, with a stomp at the end. Start
 * unparents it and disables it. TestPosition enables it when the object is more than _MinDistance
 * from the target on any axis, and Update then plays the hop from phase 0 to 1 before turning
 * itself off again.
 */
using System;
using UnityEngine;

public class IKTargetJump : MonoBehaviour
{
	public Transform _Target;

	public float _Speed;

	public float _MinDistance;

	public AnimationCurve _FlatCurve;

	public AnimationCurve _UpCurve;

	public AudioSource _StompSound;

	public ParticleSystem _StompFX;

	public float _MinPitch;

	public float _MaxPitch;

	private Vector3 m_vInitialPosition;

	private Vector3 m_vTargetPosition;

	private Vector3 m_vRandomOffset;

	private Vector3 m_vRef;

	private float m_fPhase;

	private Transform m_CoTransform;

	private void Start()
	{
		this.m_CoTransform = base.transform;
		this.m_CoTransform.parent = null;
		base.enabled = false;
	}

	private void Update()
	{
		this.m_fPhase += Time.deltaTime * this._Speed;
		// The flat curve blends from the start position to the target, and the up curve adds
		// height. At _Speed 2 a hop takes 0.5 s.
		this.m_CoTransform.position = Vector3.Lerp(this.m_vInitialPosition, this._Target.position + this.m_vRandomOffset, this._FlatCurve.Evaluate(this.m_fPhase)) + Vector3.up * this._UpCurve.Evaluate(this.m_fPhase);
		// On landing: a camera shake, a stomp sound at random pitch, an effect at the landing
		// spot, then disable.
		if (this.m_fPhase >= 1f)
		{
			TSingleton<CameraFX>.singleton.CallSmallShake();
			if (this._StompSound)
			{
				this._StompSound.pitch = UnityEngine.Random.Range(this._MinPitch, this._MaxPitch);
				this._StompSound.Play();
			}
			if (this._StompFX)
			{
				this._StompFX.transform.position = this.m_CoTransform.position;
				this._StompFX.Play();
			}
			base.enabled = false;
		}
	}

	public void TestPosition()
	{
		// A hop already in progress is never restarted.
		if (base.enabled)
		{
			return;
		}
		Vector3 vFromTarget = base.transform.position - this._Target.position;
		if (Mathf.Abs(vFromTarget.x) > this._MinDistance || Mathf.Abs(vFromTarget.y) > this._MinDistance || Mathf.Abs(vFromTarget.z) > this._MinDistance)
		{
			this.m_vInitialPosition = this.m_CoTransform.position;
			this.m_vRandomOffset.y = 0f;
			this.m_fPhase = 0f;
			base.enabled = true;
		}
    }
}

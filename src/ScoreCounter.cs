/*
 * Animates a displayed value from a start to an end value, as a plain number, percentage, inverted
 * percentage or "n/max", with an optional looping sound whose pitch follows a curve and an
 * optional ring driven by texture offset. Init sets the values and derives the duration; StartAnim
 * then enables Update. Update counts in unscaled time after an optional delay. When the time is
 * up, EvAnimationCompleted stops the loop, may swap the "not max" and "max" roots, and raises
 * EventEndCounting.
 */
using UnityEngine;

public class ScoreCounter : MonoBehaviour {
	
	public enum EFormatType {
		NUMBER,
		PERCENT,
		ONE_OF_MANY,
		INVERT_PERCENT
	}
	
	public TextMesh _TextMesh;
	public string _Format;
	public AnimationCurve _TimeLerp;
	public Vector2 _MinMaxTime = new Vector2(0.5f, 2.0f);
	public float _Delay;
	public AnimationCurve _Animation;
	public AnimationCurve _PitchAnimation;
	public Vector2 _MinMaxPitch = new Vector2(1.0f, 1.5f);
	public AudioSource _Sfx;
	public EFormatType _FormatType;
	public GameObject _RootNotMax;
	public GameObject _RootMax;
	public int _MaxVal = 1000;

	public Renderer _ProgressRing;
	
	private int m_nStartVal;
	private int m_nEndVal;
	private int m_nMaxVal;
	private int m_nDelta;
	private float m_fTimer;
	private float m_fDelay;
	private float m_fTime = 0.5f;

	public event System.Action EventEndCounting;
	
	// Use this for initialization
	void Awake () {
		enabled = false;
		if(_RootMax)
			_RootMax.SetActive(false);
	}
	
	// Update is called once per frame
	void Update () {
		// Unscaled time keeps counting while the game's time scale is zero.
		if(m_fDelay <= 0)
		{
			m_fTimer += Time.unscaledDeltaTime;
			if (m_fTimer >= m_fTime) {
				// Completion pins the timer to m_fTime, so the same frame evaluates the curve at 1
				// and shows the final value.
				EvAnimationCompleted();
			}
			float fLerp =  _Animation.Evaluate (m_fTimer / m_fTime);
			SetVal( m_nStartVal + (int )Mathf.RoundToInt (m_nDelta * fLerp), fLerp );
			if (_Sfx) {
				// Pitch progress is measured against the longest possible duration, not this
				// run's.
				UpdatePitch(m_fTimer / _MinMaxTime.y);
			}
		}
		else {
			m_fDelay -= Time.unscaledDeltaTime;
		}
	}
	
	/// <summary>
	/// Duration depends on the end value relative to _MaxVal. With _MaxVal at 1000, an end of 500
	/// and a linear _TimeLerp, the lerp between 0.5 and 2 gives 1.25 s. This overload leaves
	/// m_nMaxVal unchanged.
	/// </summary>
	public void Init(int nStartVal, int nEndVal) {
		m_nStartVal = nStartVal;
		m_nEndVal = nEndVal;
		m_fTime = Mathf.Lerp (_MinMaxTime.x, _MinMaxTime.y, _TimeLerp.Evaluate(Mathf.Clamp01((float)nEndVal / (float)_MaxVal)) );
		m_nDelta = m_nEndVal - m_nStartVal;
		SetVal (m_nStartVal, 0.0f);;
	}

	/// <summary>
	/// Stores nMaxVal for the "n/max" display; the duration still scales against _MaxVal.
	/// </summary>
	public void Init(int nStartVal, int nEndVal, int nMaxVal) {
		m_nStartVal = nStartVal;
		m_nEndVal = nEndVal;
		m_nMaxVal = nMaxVal;
		m_fTime = Mathf.Lerp (_MinMaxTime.x, _MinMaxTime.y, _TimeLerp.Evaluate(Mathf.Clamp01((float)nEndVal / (float)_MaxVal)) );
		m_nDelta = m_nEndVal - m_nStartVal;
		SetVal (m_nStartVal, 0.0f);;
	}
	
	/// <summary>
	/// Equal start and end values skip the animation and sound and complete at once.
	/// </summary>
	public void StartAnim() {
		if(m_nStartVal != m_nEndVal)
		{
			m_fTimer = 0.0f;
			m_fDelay = _Delay;
			enabled = true;
			if (_Sfx) {
				UpdatePitch(0.0f);
				_Sfx.loop = true;
				_Sfx.Play();
			}
		}
		else
		{
			EvAnimationCompleted();
		}
	}

	void UpdatePitch(float t) {
		if (_Sfx) {
			float fPitchLerp = Mathf.Clamp01(_PitchAnimation.Evaluate(t));
			_Sfx.pitch = Mathf.Lerp(_MinMaxPitch.x, _MinMaxPitch.y, fPitchLerp);
		}
	}

	private void SetVal(int nCurrentVal, float fProgress) {
		switch(_FormatType) {
		case EFormatType.NUMBER:
			SetNumber(nCurrentVal);
			break;
		case EFormatType.PERCENT:
			SetPercent(nCurrentVal);
			break;
		case EFormatType.ONE_OF_MANY:
			SetOneOfMany(nCurrentVal, fProgress);
			break;
		case EFormatType.INVERT_PERCENT:
			SetInvertPercent(nCurrentVal);
			break;
		}
	}
	
	private void SetNumber(int nCurrentVal) {
		if(_Format.Length == 0) {
			_TextMesh.text = nCurrentVal.ToString();
		}
		else {
			// "D9" pads to nine digits and groups them in threes, for example 1234567 becomes
			// "001234567", then "001 234 567".
			if(_Format == "D9") {
				string strFormattedText = nCurrentVal.ToString(_Format);
				strFormattedText = strFormattedText.Insert(3, " ");
				strFormattedText = strFormattedText.Insert(7, " ");
				_TextMesh.text = strFormattedText;

			}
			else {
				_TextMesh.text = nCurrentVal.ToString(_Format);
			}
		}
		if(_ProgressRing)
		{
			// The ring offset runs from -0.5 at zero to 0.5 at the end value.
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2( -0.5f + Mathf.Clamp01((float)nCurrentVal /  (float) m_nEndVal),0));
		}
	}
	
	private void SetPercent(int nCurrentVal) {
		if (_Format.Length == 0) {
			_TextMesh.text = nCurrentVal.ToString() + "%";
		}
		else {
			_TextMesh.text = nCurrentVal.ToString(_Format) + "%";
		}
		if(_ProgressRing)
		{
			_ProgressRing.enabled = nCurrentVal > 0;
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(nCurrentVal / 100.0f),0));
		}
	}

	/// <summary>
	/// The text shows 100 minus the value, so 30 reads "70%", while the ring still follows the raw
	/// value.
	/// </summary>
	private void SetInvertPercent(int nCurrentVal) {
		if(_TextMesh)
		{
			if (_Format.Length == 0) {
				_TextMesh.text = (100 - nCurrentVal).ToString() + "%";
			}
			else {
				_TextMesh.text = (100 - nCurrentVal).ToString(_Format) + "%";
			}
		}
		if(_ProgressRing)
		{
			_ProgressRing.enabled = nCurrentVal > 0;
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.5f + Mathf.Clamp01(nCurrentVal / 100.0f),0));
		}
	}

	private void SetOneOfMany(int nCurrentVal, float fProgress) {
		if (_Format.Length == 0) {
			_TextMesh.text = nCurrentVal.ToString() + "/" + m_nMaxVal.ToString();
		}
		else {
			_TextMesh.text = nCurrentVal.ToString(_Format) + "/" + m_nMaxVal.ToString();
		}
		if(_ProgressRing)
		{
			// The ring fills only up to end/max, scaled by the curve progress, with a small 0.01
			// padding on a -0.51 base.
			_ProgressRing.material.SetTextureOffset("_MainTex", new Vector2(-0.51f + Mathf.Clamp01(((float)m_nEndVal / (float) m_nMaxVal + 0.01f) * fProgress),0));
		}
	}
	
	/// <summary>
	/// Shortens the remaining duration: 2 s at speed 4 becomes 0.5 s, and any delay is dropped. If
	/// the timer has already passed the new time, the next Update completes.
	/// </summary>
	public void FastForward(float fSpeed) {
		m_fTime /= fSpeed;
		_Delay = 0;
		m_fDelay = 0;
	}

	/// <summary>
	/// Turning loop off lets the current sound play out rather than stopping it. NUMBER always
	/// switches to the max root; the other formats switch only when the end value reaches 100 or
	/// the maximum.
	/// </summary>
	private void EvAnimationCompleted()
	{
		m_fTimer = m_fTime;
		enabled = false;
		if (_Sfx) {
			_Sfx.loop = false;
		}
		if (_RootNotMax && _RootMax)
		{
			switch(_FormatType)
			{
			case EFormatType.NUMBER:
				_RootNotMax.SetActive(false);
				_RootMax.SetActive(true);
				break;
			case EFormatType.PERCENT:
				if(m_nEndVal == 100)
				{
					_RootNotMax.SetActive(false);
					_RootMax.SetActive(true);
				}
				break;
			case EFormatType.ONE_OF_MANY:
				if(m_nEndVal == m_nMaxVal)
				{
					_RootNotMax.SetActive(false);
					_RootMax.SetActive(true);
				}
				break;
			case EFormatType.INVERT_PERCENT:
				if(m_nEndVal == 100)
				{
					_RootNotMax.SetActive(false);
					_RootMax.SetActive(true);
				}
				break;
			}
		}
		if(EventEndCounting != null) EventEndCounting();
	}
}

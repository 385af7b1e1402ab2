/*
 * Drives a talking-portrait overlay as a timed state machine in Update, moving through ShowDelay,
 * Show, FillText, optional HideDelay and Hide. During FillText, the dialogue audio plays on two
 * sources kept sample-aligned, the localized line is typed out one character at a time, and the
 * face swaps between two textures. ShowAvatar starts an avatar at once when nothing is on screen;
 * otherwise it queues one index, which the Hide state picks up when the hide animation ends. Every
 * timer is scaled by 1/Time.timeScale, so the sequence keeps real-time pace while slow mode lowers
 * the time scale. Pause, resume, quit and skip events from other components stop, resume or cut
 * the sequence.
 */
using System;
using UnityEngine;

public class RadioAvatarManager : MonoBehaviour
{
	public static RadioAvatarManager singleton;

	/// <summary>
	/// The values follow the order the states run in. Update advances from one state to the next
	/// when m_fStateTimer reaches zero.
	/// </summary>
	public enum EAvatarState { ShowDelay = 0, Show, FillText, HideDelay, Hide };

	public RadioAvatarData[] _Avatars;
	
	public Camera _ReferenceCamera;
	
	public AudioSource _InterruptAudio;

	/// <summary>
	/// The x value is a fraction of the viewport width, y is a fraction of the screen height, and z
	/// is the distance from _ReferenceCamera. SetupCurrentAvatar turns these into a world position.
	/// </summary>
	public Vector3 _PositionLeft = new Vector3(0.25f, 0.72f, 5f);
	public Vector3 _PositionRight = new Vector3(0.72f, 0.72f, 5f);

	public Animation _AnimationPivot;
	public Renderer _FaceRenderer;
	/// <summary>
	/// Indexed by casting ERadioPerson to int, so the array order must match that enum.
	/// </summary>
	public TextMesh[] _TextMeshes;
	public Vector3 _BossTextPivot;
	
	public ParticleSystem _GirlParticleFX;

	public AudioSource _ExtraAudioSource;
	
	public float _CharacterFillInterval;

	public Transform _ShadowPlane;

	private float m_fTimeFactor = 1f;
	/// <summary>
	/// Holds the clip position saved by EvPause, or -1 when there is none to resume.
	/// </summary>
	private float m_fClipPlaybackTime = -1f;
	
	private TextMesh m_TextMesh;
	
	private EAvatarState m_EState;
	private RadioAvatarData m_CurrentAvatar;
	/// <summary>
	/// Holds -1 when no avatar is queued. SetupCurrentAvatar resets it, and the Hide state reads
	/// it.
	/// </summary>
	private int m_nNextAvatarIndex;
	private int m_nTextIndex;

	private int m_nFaceAnimFrameIndex;
	
	private char[] m_TextChars;

	private float m_fFaceFrameTimer;

	private float m_fTargetTimeScale;
	
	private AudioSource m_CoAudioSource;

	private Texture2D[] m_AvatarFrames;
	private float m_fNextCharacterTimer;
	private float m_fStateTimer;
	private float m_fShowingTime;
	
	
	private bool m_bEnabled;
	private bool Enabled
	{
		get
		{
			return m_bEnabled;
		}
		// Turning this off also disables the component, so Update stops and the state machine
		// freezes until SetupCurrentAvatar turns it on again.
		set
		{
			m_bEnabled = value;
			
			_FaceRenderer.enabled = m_bEnabled;
			base.enabled = m_bEnabled;
		}
	}

	public static event Action EventAvatarFinished;
	
	[ContextMenu("Clear Saved IDs")]
	public void ClearIDs()
	{
		
		// Only ShowOnce avatars write keys, so only theirs are removed. There is one key per
		// difficulty suffix, matching the SaveID plus difficulty name written in
		// SetupCurrentAvatar.
		foreach (RadioAvatarData av in _Avatars)
		{
			if (av._ShowOnce)
			{
				PlayerPrefsWrapper.DeleteKey(av._SaveID + "Default");
				PlayerPrefsWrapper.DeleteKey(av._SaveID + "Hard");
				PlayerPrefsWrapper.DeleteKey(av._SaveID + "Insane");
			}
		}
	}
	
	#region Unity Events

	private void Awake()
	{
        singleton = this;		
		
		DialogQuitStage.EventBtnResumePressed += EvUnpause;
		DialogQuitStage.EventQuitStage += EvQuit;
		DialogGamePanel.EventBtnPausePressed += EvPause;
		GameInput.EventSkipPressed += EvGamePadButtonDown;		
		
		m_CoAudioSource = base.audio;
		
		m_nNextAvatarIndex = -1;
		
		// Starts hidden, and Update does not run until an avatar is set up.
		Enabled = false;
		
		if (GameSettings.LandscapeMode)
            _ShadowPlane.localScale = new Vector3(1.75f, 1, 1);
	}
	
	private void Update()
	{
		
		if(m_CoAudioSource.isPlaying)
		{
			// Keeps the second source on the same sample as the main one, so the two copies of the
			// clip cannot drift apart.
			if(m_CoAudioSource.timeSamples - _ExtraAudioSource.timeSamples != 0)
				_ExtraAudioSource.timeSamples = m_CoAudioSource.timeSamples;
		}
		
		if(m_CurrentAvatar == null)
		{
			Enabled = false;
			return;
		}
		
		if(m_CurrentAvatar._SlowMode)
			AlterTime();
		
		// This factor turns scaled deltaTime back into real time. For example, at timeScale 0.1
		// the factor is 10, so a 0.0016 s scaled frame subtracts 0.016 s. At timeScale 0 the
		// factor is infinite, so the frame is skipped and every timer stays frozen.
		m_fTimeFactor = 1f / Time.timeScale;
		if(m_fTimeFactor == float.PositiveInfinity || m_fTimeFactor == 0)
			return;
		
		switch(m_EState)
		{
		case EAvatarState.ShowDelay:
			
			m_fStateTimer -= Time.deltaTime * m_fTimeFactor;
			_FaceRenderer.enabled = false;
			
			if(m_fStateTimer <= 0f)
			{
				// The Show state lasts exactly as long as the per-person show clip, whose name is
				// built from the enum name.
				m_fStateTimer = _AnimationPivot["RadioAvatarShow_" + m_CurrentAvatar._Person.ToString()].length;

				_AnimationPivot.Play("RadioAvatarShow_" + m_CurrentAvatar._Person.ToString());
				m_EState = EAvatarState.Show;
				
			}
			
			break;
		case EAvatarState.Show:
			m_fStateTimer -= Time.deltaTime * m_fTimeFactor;
			// Sets the clip speed to the same factor so the animation plays at real-time speed
			// under slow motion.
			_AnimationPivot["RadioAvatarShow_" + m_CurrentAvatar._Person.ToString()].speed = m_fTimeFactor;
			if(m_fStateTimer <= 0f)
			{
				m_fNextCharacterTimer = _CharacterFillInterval;
				
				// Both sources are rewound and started together. The FillText duration then comes
				// from the avatar data rather than from the clip length.
				m_CoAudioSource.time = 0;
				_ExtraAudioSource.time = 0;
				
				m_CoAudioSource.Play();
				_ExtraAudioSource.Play();
				
				m_fStateTimer = m_fShowingTime;
				
				m_EState = EAvatarState.FillText;
			}
			break;
		case EAvatarState.FillText:
			
			m_fStateTimer -= Time.deltaTime * m_fTimeFactor;
			
			m_fFaceFrameTimer -= Time.deltaTime * m_fTimeFactor;
			
			if(m_fFaceFrameTimer <= 0f)
			{
				m_fFaceFrameTimer = m_CurrentAvatar._FrameTime;
				m_nFaceAnimFrameIndex++;
				// Toggles 0,1,0,1, so only the first two frames are ever used.
				m_nFaceAnimFrameIndex %= 2;
				_FaceRenderer.material.SetTexture("_MainTex", m_AvatarFrames[m_nFaceAnimFrameIndex]);
			}
			
			m_fNextCharacterTimer -= Time.deltaTime * m_fTimeFactor;
			
			if(m_fNextCharacterTimer <= 0f)
			{
				m_fNextCharacterTimer = _CharacterFillInterval;
				// After the last character, the timer keeps cycling but appends nothing. The state
				// ends only when m_fStateTimer runs out, so with a 0.05 s interval a 40-character
				// line is complete after 2 s.
				if(m_nTextIndex < m_TextChars.Length)
				{
					m_TextMesh.text += m_TextChars[m_nTextIndex];
					m_nTextIndex++;
				}
			}
			
			if(m_fStateTimer <= 0f)
			{
				
				_FaceRenderer.material.SetTexture("_MainTex", m_AvatarFrames[0]);
				
				if(m_CurrentAvatar._Person == RadioAvatarData.ERadioPerson.GIRL && _GirlParticleFX)
					_GirlParticleFX.Play();
				
				// Both paths call AvatarFinishedShowing before the hide animation starts, either
				// now or when HideDelay expires.
				if(m_CurrentAvatar._HideDelay > 0f)
				{
					m_EState = EAvatarState.HideDelay;
					m_fStateTimer = m_CurrentAvatar._HideDelay;
				}
				else
				{
					AvatarFinishedShowing();
					_AnimationPivot.Play("RadioAvatarHide_" + m_CurrentAvatar._Person.ToString());
					m_EState = EAvatarState.Hide;
					m_fStateTimer = _AnimationPivot["RadioAvatarHide_" + m_CurrentAvatar._Person.ToString()].length;
				}
			}
			
			break;
		case EAvatarState.HideDelay:
			
			m_fStateTimer -= Time.deltaTime * m_fTimeFactor;
			
			if(m_fStateTimer <= 0f)
			{			
				AvatarFinishedShowing();
				
				m_fStateTimer = _AnimationPivot["RadioAvatarHide_" + m_CurrentAvatar._Person.ToString()].length;
				_AnimationPivot.Play("RadioAvatarHide_" + m_CurrentAvatar._Person.ToString());
				m_EState = EAvatarState.Hide;
			}
			
			break;
		case EAvatarState.Hide:
			
			// Resets the slow-mode target so AlterTime eases the time scale back to 1 while the
			// portrait hides.
			m_fTargetTimeScale = 1f;
			
			m_fStateTimer -= Time.deltaTime * m_fTimeFactor;
			_AnimationPivot["RadioAvatarHide_" + m_CurrentAvatar._Person.ToString()].speed = m_fTimeFactor;
			
			if(m_fStateTimer <= 0f)
			{
				foreach(GameObject show_me in m_CurrentAvatar._ActivateOnHide)
					show_me.SetActive(true);
				
				// Starts the queued avatar, or hides the portrait if no valid index is queued.
				if(m_nNextAvatarIndex >= 0 && m_nNextAvatarIndex < _Avatars.Length)
				{
					m_CurrentAvatar = _Avatars[m_nNextAvatarIndex];
					SetupCurrentAvatar();
				}
				else Enabled = false;
			}
			break;
		}
	}
	#endregion
	
	private void AlterTime()
	{
		// Moves 7% of the way toward the target each frame. For example, going from 1 toward 0.1
		// gives 0.937 after one frame.
		Time.timeScale = Mathf.Lerp(Time.timeScale, m_fTargetTimeScale, 0.07f);
		
		// Any mouse button cancels slow motion by setting the target back to 1.
		if(Input.GetMouseButtonDown(0) || Input.GetMouseButtonDown(1) || Input.GetMouseButtonDown(2))
			m_fTargetTimeScale = 1f;
		
		if(_GirlParticleFX)
			_GirlParticleFX.playbackSpeed = 1f / Time.timeScale;
	}
	
	/// <summary>
	/// Does the same as the mouse cancel in AlterTime and ignores bActive.
	/// </summary>
	private void EvGamePadButtonDown(bool bActive)
	{
		if(m_CurrentAvatar != null)
			if(m_CurrentAvatar._SlowMode)
			{
				Time.timeScale = Mathf.Lerp(Time.timeScale, m_fTargetTimeScale, 0.07f);
				m_fTargetTimeScale = 1f;
				
				if(_GirlParticleFX)
					_GirlParticleFX.playbackSpeed = 1f / Time.timeScale;
			}
	}
	
	private void SetupCurrentAvatar()
	{
		// Avatars flagged _UnlessBossWins are not recorded here. SaveAvatarID can record them
		// later, once _AlreadyShown is set below.
		if(m_CurrentAvatar._ShowOnce && !m_CurrentAvatar._UnlessBossWins)
			PlayerPrefsWrapper.SetInt(m_CurrentAvatar._SaveID + GameSettings.SelectedDifficulty.ToString(), 1);
		
		m_CurrentAvatar._AlreadyShown = true;
		
		m_nTextIndex = 0;
		string finalString;
		// An empty text ID shows a fixed placeholder line instead of calling localization.
		if(m_CurrentAvatar.GetTextID() != string.Empty)
			finalString = LocalizationManager.singleton.GetText(m_CurrentAvatar.GetTextID());
		else finalString = "<MISSING LOCALIZATION ID>";
		
		m_TextChars = finalString.ToCharArray();
		
		if(m_CurrentAvatar._SlowMode)
			m_fTargetTimeScale = 0.1f;
		
		switch(m_CurrentAvatar._Person)
		{
		case RadioAvatarData.ERadioPerson.GIRL:
			// The girl appears at the left position and the boss at the right one. Each is
			// converted from a viewport-relative screen point to world space.
			transform.position = _ReferenceCamera.ScreenToWorldPoint(new Vector3(ResizeViewport.Left + ResizeViewport.Width * _PositionLeft.x, Screen.height * _PositionLeft.y, _PositionLeft.z));
			m_AvatarFrames = new Texture2D[]{Avatars.GetGrilAvatar(1), Avatars.GetGrilAvatar(2)};
			break;
		case RadioAvatarData.ERadioPerson.BOSS:
			transform.position = _ReferenceCamera.ScreenToWorldPoint(new Vector3(ResizeViewport.Left + ResizeViewport.Width * _PositionRight.x, Screen.height * _PositionRight.y, _PositionRight.z));
			m_AvatarFrames = new Texture2D[]{Avatars.GetEvilAvatar(m_CurrentAvatar._SpriteIndex, 1), Avatars.GetEvilAvatar(m_CurrentAvatar._SpriteIndex, 2)};
			break;
		}
		
		// The face texture is reset only when both frames exist. Otherwise the material keeps
		// whatever texture it had.
		if(m_AvatarFrames[0] != null && m_AvatarFrames[1] != null)
		{
			m_fFaceFrameTimer = m_CurrentAvatar._FrameTime;
			m_nFaceAnimFrameIndex = 0;
			_FaceRenderer.material.SetTexture("_MainTex", m_AvatarFrames[0]);
		}
		
		m_fShowingTime = m_CurrentAvatar.GetTime();
		
		m_CoAudioSource.clip = m_CurrentAvatar.GetAudioClip();
		_ExtraAudioSource.clip = m_CurrentAvatar.GetAudioClip();
		
		m_TextMesh = _TextMeshes[(int)m_CurrentAvatar._Person];
		
		if(m_CurrentAvatar._Person == RadioAvatarData.ERadioPerson.BOSS)
		{
			
			// The full line is assigned briefly so its rendered width can be measured. The boss
			// text is then placed that far to the left of _BossTextPivot before the text is
			// cleared for typing.
			m_TextMesh.text = finalString;
			
			m_TextMesh.transform.localPosition = _BossTextPivot - (Vector3.right * m_TextMesh.renderer.bounds.size.x);
			
		}
		
		m_TextMesh.text = string.Empty;

		foreach(GameObject show_me in m_CurrentAvatar._ActivateOnShow)
			show_me.SetActive(true);
		
		// A zero or negative delay skips ShowDelay and starts the show clip right away.
		if(m_CurrentAvatar._ShowDelay <= 0f)
		{
			m_fStateTimer = _AnimationPivot["RadioAvatarShow_" + m_CurrentAvatar._Person.ToString()].length;
			_AnimationPivot.Play("RadioAvatarShow_" + m_CurrentAvatar._Person.ToString());
			m_EState = EAvatarState.Show;
		}
		else
		{
			m_fStateTimer = m_CurrentAvatar._ShowDelay;
			m_EState = EAvatarState.ShowDelay;
		}
		
		if(m_CurrentAvatar._BlockStartButton)
			((GenericButton)TSingleton<DialogManager>.singleton.GetDialog("DialogEquipShip")._Components[1]).gameObject.SetActive(false);
		
		if(_GirlParticleFX)
			_GirlParticleFX.Stop();
		
		// Clears any queued avatar, so a request made while the previous one was hiding is dropped
		// once this one starts.
		m_nNextAvatarIndex = -1;
		
		Enabled = true;
	}
	
	public void ShowAvatar(int avatarIndex, GameObject[] overrideOnShow = null, GameObject[] overrideOnHide = null)
	{
		
		// Avatars that fail CanBeShown are ignored and never queued.
		if(!_Avatars[avatarIndex].CanBeShown())
			return;
		
		if(m_CoAudioSource == null)
			m_CoAudioSource = base.audio;
		
		// Override arrays replace the avatar's own lists permanently, so later shows of the same
		// avatar keep them.
		if(overrideOnShow != null && overrideOnShow.Length > 0)
			_Avatars[avatarIndex]._ActivateOnShow = overrideOnShow;
		
		if(overrideOnHide != null && overrideOnHide.Length > 0)
			_Avatars[avatarIndex]._ActivateOnHide = overrideOnHide;
		
		if(Enabled)
		{
		
			// Re-requesting the avatar already on screen does nothing. A different one overwrites
			// any index already queued.
			if(_Avatars[avatarIndex] == m_CurrentAvatar)
				return;
			
			m_nNextAvatarIndex = avatarIndex;
		}
		else
		{
			m_CurrentAvatar = _Avatars[avatarIndex];
			SetupCurrentAvatar();
		}
		
	}

	public void ShowAvatarBySequencer(float floatingIndex)
	{
		// Rounds to the nearest index, for example 2.6 becomes 3.
		ShowAvatar(Mathf.RoundToInt(floatingIndex), null, null);
	}

	public void SaveAvatarID(int avIndex)
	{
		// Writes the key for the current difficulty only if the avatar was set up at least once
		// since it was loaded.
		if(_Avatars[avIndex]._AlreadyShown)
			PlayerPrefsWrapper.SetInt(_Avatars[avIndex]._SaveID + GameSettings.SelectedDifficulty.ToString(), 1);
	}

	public void ForceClose()
	{
		
		if(!Enabled)
			return;
		
		// An avatar already hiding is left to finish normally.
		if(m_EState == EAvatarState.Hide)
			return;
		
		m_nNextAvatarIndex = -1;
		
		AvatarFinishedShowing();
		
		m_CoAudioSource.Stop();
		_ExtraAudioSource.Stop();
		
		// Stops the dialogue and plays the interrupt sound. The Hide state in Update then runs the
		// normal end-of-hide steps.
		_InterruptAudio.Play();
		
		m_fStateTimer = _AnimationPivot["RadioAvatarHide_" + m_CurrentAvatar._Person.ToString()].length;
		_AnimationPivot.Play("RadioAvatarHide_" + m_CurrentAvatar._Person.ToString());
		m_EState = EAvatarState.Hide;
	}
	
	private void AvatarFinishedShowing()
	{
		
		if(m_CurrentAvatar._EventOnFinish)
			if(EventAvatarFinished != null)
		   		EventAvatarFinished();
		
		if(m_CurrentAvatar._BlockStartButton)
			((GenericButton)TSingleton<DialogManager>.singleton.GetDialog("DialogEquipShip")._Components[1]).gameObject.SetActive(true);
	}
	
	public bool IsShowing
	{
		get
		{
			return Enabled;
		}
	}
	
	public void CacheSamples(int[] sampleIndices)
	{
		foreach(int i in sampleIndices)
			_Avatars[i].CacheAudioSample();
	}
	
	#region Event Handler
	
	void EvPause()
	{
		if(m_CoAudioSource.isPlaying)
		{
			m_fClipPlaybackTime = m_CoAudioSource.time;
			
			m_CoAudioSource.Stop();
			_ExtraAudioSource.Stop();
		}
	}
	
	void EvUnpause()
	{
		if(Enabled)
		{
			m_fFaceFrameTimer = m_CurrentAvatar._FrameTime;
			m_fNextCharacterTimer = _CharacterFillInterval;
			
			// Resumes only when a positive position was saved. The stored -1 means there is
			// nothing to resume.
			if(m_fClipPlaybackTime > 0f)
			{
				m_CoAudioSource.Play();
				m_CoAudioSource.time = m_fClipPlaybackTime;
				
				_ExtraAudioSource.Play();
				_ExtraAudioSource.time = m_fClipPlaybackTime;
				
				m_fClipPlaybackTime = -1;
			}
		}
	}
	
	void EvQuit()
	{
		if(!Enabled)
			return;
		
		if(m_EState == EAvatarState.Hide)
			return;
		
		m_nNextAvatarIndex = -1;
		
		AvatarFinishedShowing();
		
		m_CoAudioSource.Stop();
		_ExtraAudioSource.Stop();
		
		// Unlike ForceClose, this runs the hide clip at ten times speed and disables the component
		// at once. The Hide state never completes, so _ActivateOnHide objects are not activated.
		_AnimationPivot["RadioAvatarHide_" + m_CurrentAvatar._Person.ToString()].speed = 10f;
		_AnimationPivot.Play("RadioAvatarHide_" + m_CurrentAvatar._Person.ToString());
		
		Enabled = false;
	}
	
	void OnDestroy()
	{
		// Removes every handler from the static events so they do not keep calling this destroyed
		// instance.
		DialogQuitStage.EventBtnResumePressed -= EvUnpause;
		DialogGamePanel.EventBtnPausePressed -= EvPause;
		DialogQuitStage.EventQuitStage -= EvQuit;
		
		GameInput.EventSkipPressed -= EvGamePadButtonDown;
	}
	#endregion
}

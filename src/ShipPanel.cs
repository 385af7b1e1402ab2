/*
 * Shows one player's health percentage, laser energy bar and a line back to the ship on a
 * world-space panel that trails that ship. The panel is detached from its parent in Awake, and
 * each frame it eases toward the player's position plus its original local offset. Static game
 * events drive it: health changes, laser energy updates and laser presses fade it in. A DelayHide
 * coroutine fades it out after _ActiveTime unless health is at or below
 * _MinHealthPercentToAlwaysShow or the laser is held. Low health starts a blink animation and a
 * looping warning sound, which stop when health recovers or reaches zero, or the loop sound when
 * the game ends.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ShipPanel : MonoBehaviour
{
	public DialogFadeInOut			_FadeInOut;
	public TextMesh					_TextHealthPercent;
	public IDT_MeshQuad				_LaserEnergyBar;
	public GUILineRenderer 			_LineToShip;
	public Color					_ColorHealthWarning;
	public Animation				_AnimHealthWarning;
	public Renderer					_RendererTextHealth;
	public Renderer					_RendererIconHealth;
	public GameObject				_LaserData;
	public GameObject				_SfxHealthLow;
	public AudioSource				_SfxHealthLowLoop;

	public Player					_Player;
	
	/// <summary>
	/// Multiplied by Time.deltaTime in Update, so at 60 fps a value of 0.9 closes about 1.5% of the
	/// remaining gap per frame.
	/// </summary>
	public float					_PositionLerp = 0.9f;
	public float					_MinHealthPercentToAlwaysShow = 50;
	public float					_MinHealthPercentToBlink = 25;
	public float					_ActiveTime = 2.0f;
	
	bool							m_bPauseEnabled = false;
	bool							m_bLaserIsPressed = false;
	bool							m_bHealthWarning = false;
	float							m_fLaserEnergyBarSizeX = 1;
	float							m_fHealthPercent = 100;
	float							m_fLaserPercent;
	Color							m_vColorInitHealthText;
	Vector3							m_vInitLocalPos = Vector3.zero;
	
	Transform						m_COTransform;
	Transform						m_COTransformLineToShip;
	List<GUILineRenderer.GUILinePoint>  m_LinePoints = new List<GUILineRenderer.GUILinePoint>();

	public bool Visible
	{
		get { return _FadeInOut.Visible; }
		set
		{
			// Snap into place only on a hidden-to-visible change, so the panel does not glide in
			// from where it was last left; the laser row stays off until the next energy update.
			if(value && !_FadeInOut.Visible)
			{
				m_COTransform.position = _Player.Position + m_vInitLocalPos;
				_LaserData.SetActive(false);
			}
			_FadeInOut.Visible = value;
		}
	}

	void Awake()
	{
		m_COTransform = transform;
		// Full bar width, kept so SetLaserEnergyBar can scale from it.
		m_fLaserEnergyBarSizeX = _LaserEnergyBar._QuadSize.x;
		m_vInitLocalPos = m_COTransform.localPosition;

		m_COTransformLineToShip = _LineToShip.transform;
		// Unparented so only Update's lerp sets its world position.
		m_COTransform.parent = null;

		m_vColorInitHealthText = _TextHealthPercent.color;
		// Point 0 stays at the line's origin; point 1 is moved to the ship each frame.
		m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));
		m_LinePoints.Add(new GUILineRenderer.GUILinePoint(Vector3.zero, 1));

		Player.EventHealthChanged		+= EvHealthChanged;
		Player.EventPlayerDestroyed		+= EvPlayerDestroyed;
		Stage.EventGameOver				+= EvGameOver;
		Stage.EventGameCompleted		+= EvGameCompleted;
		Stage.EventQuitGame				+= EvQuitGame;
		Weapon_Laser.EventLaserStopped	+= EvLaserEnergyChanged;
		DialogGamePanel.EventBtnLaserPressed += EvBtnLaserPressed;
		DialogGamePanel.EventPauseFadeVisible += EvPauseFadeVisible;
	}

	void OnDestroy()
	{
		Player.EventHealthChanged		-= EvHealthChanged;
		Player.EventPlayerDestroyed		-= EvPlayerDestroyed;
		Stage.EventGameOver				-= EvGameOver;
		Stage.EventGameCompleted		-= EvGameCompleted;
		Stage.EventQuitGame				-= EvQuitGame;
		Weapon_Laser.EventLaserStopped	-= EvLaserEnergyChanged;
		DialogGamePanel.EventBtnLaserPressed -= EvBtnLaserPressed;
		// The touch-up handler is added per laser press, so it may still be attached here.
		GameInput.EventTouchUp			-= EvBtnLaserUp;
		DialogGamePanel.EventPauseFadeVisible -= EvPauseFadeVisible;
	}
	
	void Update()
	{
		m_COTransform.position = Vector3.Lerp(m_COTransform.position, _Player.Position + m_vInitLocalPos, _PositionLerp * Time.deltaTime);
		
		if(m_LinePoints.Count > 1)
		{
			// Offset from the line's transform to the ship, flattened onto the horizontal plane.
			Vector3 vTargetPosShip = _Player.Position - m_COTransformLineToShip.position;
			vTargetPosShip.y = 0;
			m_LinePoints[1].pos = vTargetPosShip;
			_LineToShip.SetPoints(m_LinePoints);
		}

		if(Stage.singleton._BonusStage)
		{
			m_COTransform.rotation = GameCamera.singleton.Rotation;
		}
	}

	void EvHealthChanged(float fPercent, Player player)
	{
		if(_Player != player)
		{
			return;
		}

		// While the pause fade is shown, health changes update the text without revealing the
		// panel.
		if(!m_bPauseEnabled)
		{
			Visible = true;
		}

		m_fHealthPercent = fPercent * 100;
		// Rounding keeps the text honest at the ends: 0.2% shows 1% rather than 0%, and 99.6%
		// shows 99% rather than 100%.
		if(m_fHealthPercent <= 99)
		{
			_TextHealthPercent.text = Mathf.CeilToInt(m_fHealthPercent) + "%";
		}
		else
		{
			_TextHealthPercent.text = Mathf.FloorToInt(m_fHealthPercent) + "%";
		}

		// Three bands: 0 to blink threshold starts the warning, exactly zero or below ends it but
		// keeps the warning color, above the threshold restores normal color.
		if(m_fHealthPercent <= _MinHealthPercentToBlink)
		{
			if(m_fHealthPercent > 0)
			{
				if(!m_bHealthWarning)
				{
					m_bHealthWarning = true;
					if(!_AnimHealthWarning.isPlaying)
					{
						_AnimHealthWarning.Play();
					}
					_TextHealthPercent.color = _ColorHealthWarning;
					SfxManager.singleton.Play(_SfxHealthLow);
					_SfxHealthLowLoop.loop = true; 
					if(!_SfxHealthLowLoop.isPlaying)
					{
						_SfxHealthLowLoop.Play();
					}
				}
			}
			else
			{
				if(m_bHealthWarning)
				{
					m_bHealthWarning = false;
					_SfxHealthLowLoop.loop = false; 
					_SfxHealthLowLoop.Stop();
					if(_AnimHealthWarning.isPlaying)
					{
						_AnimHealthWarning.Stop();
					}				
					_RendererTextHealth.enabled = true;
					_RendererIconHealth.enabled = true;
				}
				_TextHealthPercent.color = _ColorHealthWarning;
			}
		}
		else
		{
			if(m_bHealthWarning)
			{
				m_bHealthWarning = false;
				_SfxHealthLowLoop.loop = false; 
				_SfxHealthLowLoop.Stop();
				if(_AnimHealthWarning.isPlaying)
				{
					_AnimHealthWarning.Stop();
				}				
				_RendererTextHealth.enabled = true;
				_RendererIconHealth.enabled = true;
			}
			_TextHealthPercent.color = m_vColorInitHealthText;
		}
		
		// Any health change cancels a pending hide and restarts the countdown.
		StopAllCoroutines();
		if(!m_bPauseEnabled && CanHide())
		{
			StartCoroutine(DelayHide(_ActiveTime));
		}
	}
	
	void OnEnable()
	{
		// Renderers are forced back on, and the blink resumes if the warning is still active.
		_RendererTextHealth.enabled = true;
		_RendererIconHealth.enabled = true;
		if(m_bHealthWarning && !_AnimHealthWarning.isPlaying)
		{
			_AnimHealthWarning.Play();
		}
	}
	
	void SetLaserEnergyBar(float fPercent)
	{
		// With fPercent 0.25 the quad is a quarter of full width and samples the texture from U
		// 0.75 to 1.0, so the bar shrinks toward its right edge.
		_LaserEnergyBar._QuadSize.x = m_fLaserEnergyBarSizeX * fPercent;
		_LaserEnergyBar._UVs.x = 1.0f - fPercent;
		_LaserEnergyBar._UVs.width = fPercent;
		_LaserEnergyBar.GenerateQuad();
	}
	
	void EvGameOver()
	{
		Visible = false;
		m_fHealthPercent = 0;
		// Drop the touch-up handler so a later release does not start a hide.
		if(m_bLaserIsPressed)
		{
			GameInput.EventTouchUp -= EvBtnLaserUp;
			m_bLaserIsPressed = false;
		}
		
		if(m_bHealthWarning)
		{
			_SfxHealthLowLoop.loop = false; 
			_SfxHealthLowLoop.Stop();
		}
	}

	void EvGameCompleted()
	{
		if(m_bHealthWarning)
		{
			_SfxHealthLowLoop.loop = false; 
			_SfxHealthLowLoop.Stop();
		}
	}
	
	void EvQuitGame()
	{
		if(m_bHealthWarning)
		{
			_SfxHealthLowLoop.loop = false; 
			_SfxHealthLowLoop.Stop();
		}
	}

	void EvPlayerDestroyed(Player player)
	{
		if(_Player == player)
		{
			StopAllCoroutines();
			Visible = false;
			m_fHealthPercent = 0;
			if(m_bLaserIsPressed)
			{
				GameInput.EventTouchUp -= EvBtnLaserUp;
				m_bLaserIsPressed = false;
			}
		}
	}
	
	void EvBtnLaserPressed(int nTouchID, Player player)
	{
		if(_Player == player)
		{
			// Removed again in EvBtnLaserUp, EvGameOver, EvPlayerDestroyed or OnDestroy.
			GameInput.EventTouchUp += EvBtnLaserUp;
			m_bLaserIsPressed = true;
			Visible = true;
			StopAllCoroutines();
		}
	}
	
	void EvBtnLaserUp(int nTouchID)
	{
		m_bLaserIsPressed = false;
		if(CanHide())
		{
			StartCoroutine(DelayHide(_ActiveTime));
		}
		GameInput.EventTouchUp -= EvBtnLaserUp;
	}
	
	void EvLaserEnergyChanged(Weapon_Laser coLaser)
	{
		m_fLaserPercent = coLaser.energyPercent;
        // The laser row is shown only while some energy remains.
        _LaserData.SetActive((m_fLaserPercent > 0));
        SetLaserEnergyBar(m_fLaserPercent);
		
		if(!m_bLaserIsPressed)
		{
			StopAllCoroutines();
			Visible = true;
			if(CanHide())
			{
				StartCoroutine(DelayHide(_ActiveTime));
			}
		}
	}

	IEnumerator DelayHide(float fTime)
	{
		if(fTime > 0)
		{
			yield return new WaitForSeconds(fTime);
		}

		if(m_fHealthPercent > _MinHealthPercentToAlwaysShow)
		{
			Visible = false;
		}
	}
	
	bool CanHide()
	{
		return m_fHealthPercent > _MinHealthPercentToAlwaysShow && !m_bLaserIsPressed;
	}
	
	void EvPauseFadeVisible(bool bVisible)
	{
		m_bPauseEnabled = bVisible;
		
		// At zero health pause changes do nothing; on unpause the panel returns only if it must
		// stay visible.
		if(m_fHealthPercent > 0)
		{
			if(bVisible)
			{
				StopAllCoroutines();
				Visible = false;
			}
			else
			{
				if(!CanHide())
				{
					StopAllCoroutines();
					Visible = true;
				}			
			}
		}
	}
}

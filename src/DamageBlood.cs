using UnityEngine;
using System.Collections.Generic;

public class DamageBlood : MonoBehaviour
{
    public Renderer                     _DamageVignette;

    public float                        _RecoverySpeed;
    public float                        _NearDeathBlinkFrequency = 1;
    public Color                        _VignetteColor = Color.black;
    public Color                        _BloodColor = Color.red;
    public float                        _SingleHitStrength;

    public Vector3                      _LandscapeModeScale;

    List<Player>                        m_Players = new List<Player>();

    bool                                m_bGameOver;
    float                               m_ColorBlend;
    bool                                m_bAlarm;

    void Awake()
    {
        if (QualityManager._Selected != null && !QualityManager._Selected._RenderVignette)
            Object.Destroy(gameObject);

        if (GameSettings.LandscapeMode)
        {
            transform.localScale = _LandscapeModeScale;
        }

        _DamageVignette.enabled = true;
        _DamageVignette.material.color = _VignetteColor;
        Enable(false);

        Player.EventShipTookDamage += EvShipTookDamage;
        Player.EventPlayerDestroyed += EvPlayerDestroyed;

        Stage.EventStartGame += EvStartGame;
        Stage.EventGameOver += EvGameOver;
        Stage.EventGameCompleted += EvGameOver;
        Stage.EventQuitGame += EvHideVignette;

        DialogStageSummary.EventStartAnimation += EvHideVignette;
    }

    void OnDestroy()
    {
        Player.EventShipTookDamage -= EvShipTookDamage;
        Player.EventPlayerDestroyed -= EvPlayerDestroyed;

        Stage.EventStartGame -= EvStartGame;
        Stage.EventGameOver -= EvGameOver;
        Stage.EventGameCompleted -= EvGameOver;
        Stage.EventQuitGame -= EvHideVignette;

        DialogStageSummary.EventStartAnimation -= EvHideVignette;
    }

    void Update()
    {
		float nearestPlayerShield01 = 1.0f;
		for (int i = 0; i < m_Players.Count; i++)
		{
			if (m_Players[i] != null)
			{
				nearestPlayerShield01 = Mathf.Min(nearestPlayerShield01, m_Players[i].Shield01());
			}
		}

		if (m_bGameOver)
		{
			if (m_ColorBlend < 1)
				m_ColorBlend += (Time.deltaTime * _NearDeathBlinkFrequency) * 0.45f;
			m_ColorBlend = Mathf.Min(m_ColorBlend, 1);
		}
		else if (m_bAlarm || nearestPlayerShield01 <= 0.25f)
		{
			m_ColorBlend = 0.55f + Mathf.Sin(Time.time * _NearDeathBlinkFrequency) * 0.45f;
		}
		else
		{
			m_ColorBlend -= _RecoverySpeed * Time.deltaTime;
		}

		if (m_ColorBlend <= 0)
		{
			m_ColorBlend = 0;
			Enable(false);
		}
		Color m_Color = Color.Lerp(_VignetteColor, _BloodColor,	m_ColorBlend);
		_DamageVignette.material.color = m_Color;
    }

    public void Damage()
    {
        Enable(true);
        m_ColorBlend += _SingleHitStrength;
        m_ColorBlend = Mathf.Clamp01(m_ColorBlend);
    }

    public void EvShipTookDamage(Player player)
    {
		Damage();
    }

    void EvStartGame()
    {
        if (Player.singleton != null)
        {
            m_Players.Add(Player.singleton);
        }

        if (Player.secondPlayer != null)
        {
            m_Players.Add(Player.secondPlayer);
        }
	}

    void EvGameOver()
    {
        m_bGameOver = true;
    }

    void EvHideVignette()
    {
        renderer.enabled = false;
        enabled = false;
        gameObject.SetActive(false);
    }

    void EvPlayerDestroyed(Player player)
    {
        for (int i = 0; i < m_Players.Count; i++)
        {
            if (m_Players[i] == player)
            {
                m_Players[i] = null;
            }
        }
    }

    void Enable(bool enable)
    {
        this.enabled = enable;
    }
}

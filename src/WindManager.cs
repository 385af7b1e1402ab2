/*
 * Keeps a list of wind nodes, which register and unregister through static events, and pushes each
 * one in range a delayed, fading spring from a spherical blast. Blasts come from ApplyWind
 * presets, megabomb use and player death. When the selected quality turns off animated vegetation,
 * nothing is subscribed and the manager disables itself.
 */
using UnityEngine;
using System.Collections.Generic;

public class WindManager : TSingleton<WindManager>
{
	public enum eWindType
	{
		None = 0,
		SphericalLow,
		SphericalMedium,
		SphericalHigh,
		SphericalAtomic,
		Custom
	};
	
	public WindSetup _SphericalLow;
	public WindSetup _SphericalMedium;
	public WindSetup _SphericalHigh;
	public WindSetup _SphericalAtomic;
	
	public Vector2 _IdleWindSpeed = new Vector2(0.4f, 0.3f);
	public Vector2 _IdleWindAmplitude = new Vector2(2.5f, 1.5f);
	
	
	List<WindNode> m_WindNodes = new List<WindNode>();
    protected override void Awake()
    {
        base.Awake();

        bool animateVegetation = true;

        // With no selected quality setting, vegetation animation defaults to on.
        if (QualityManager._Selected != null)
            animateVegetation = QualityManager._Selected._AnimatedVegetation;

        if (animateVegetation)
        {
            WindNode.EventCreated += EvCreatedNode;
            WindNode.EventDestroyed += EvDestroyedNode;
            Weapon_MegaBomb.EventMegaBombActivated += EvMegaBombActivated;
            Player.EventPlayerDestroyed += EvPlayerDestroyed;
        }
        else
        {
            enabled = false;
        }
    }
	
	protected override void OnDestroy()
	{
		base.OnDestroy();
		
		// Removing handlers that were never added has no effect, so this also holds when Awake
		// took the disabled path.
		WindNode.EventCreated -= EvCreatedNode;
		WindNode.EventDestroyed -= EvDestroyedNode;
		Weapon_MegaBomb.EventMegaBombActivated -= EvMegaBombActivated;
		Player.EventPlayerDestroyed -= EvPlayerDestroyed;
	}
	
	public void ApplyWind(Vector3 vPosition, eWindType type)
	{
		// None and Custom match no case and produce no wind.
		switch (type)
		{
		case eWindType.SphericalLow:
			SphericalWind(vPosition, _SphericalLow);
			break;

	   
		case eWindType.SphericalMedium:
			SphericalWind(vPosition, _SphericalMedium);
			break;
	
      
		case eWindType.SphericalHigh:
			SphericalWind(vPosition, _SphericalHigh);
			break;
		
      
		case eWindType.SphericalAtomic:
			SphericalWind(vPosition, _SphericalAtomic);
			break;
		}
	}
	
   
	private void SphericalWind(Vector3 vPosition, WindSetup setup)
	{
		SphericalWind(vPosition, setup._Radius, setup._Strength, setup._WaveSpeed);
	}
	
	public void SphericalWind(Vector3 vPosition, float fRadius, float fStrength, float fSpeed)
	{
		foreach (WindNode element in m_WindNodes)
		{
			if (element)
			{
                // Distance is measured on the camera's main plane and only horizontally, with y
                // zeroed.
                Vector3 vPos = GameCamera.singleton.GetMainPlanePosition(element.transform.position);
				Vector3 vDir = vPos - vPosition;
				vDir.y = 0.0f;
				float dist = vDir.magnitude;
				
				
				if (dist < fRadius)
				{
					vDir.Normalize();
					// The falloff is squared and the delay grows with distance: radius 10 and
					// distance 5 give power 0.5 and strength × 0.25; speed 20 gives a delay of
					// 0.25 s.
					float fPower = Mathf.Clamp01(1.0f - dist / fRadius);
					element.AddSpring(vDir, fStrength * fPower * fPower, dist, dist / fSpeed);
				}
			} // !null
		} // foreach
		
	} // spericalWind
	
	#region Node Manager
	
	private void EvCreatedNode(WindNode node)
	{
		m_WindNodes.Add(node);
	}
	
	private void EvDestroyedNode(WindNode node)
	{
		m_WindNodes.Remove(node);
	}
	
	
	/// <summary>
	/// Calls to this method are compiled only in editor builds.
	/// </summary>
	[System.Diagnostics.Conditional("UNITY_EDITOR")]
	private void DebugUpdate()
	{
		if (Input.GetKeyDown(KeyCode.Alpha8))
		{
			ApplyWind(Player.singleton.Position, eWindType.SphericalLow);
		}
		if (Input.GetKeyDown(KeyCode.Alpha9))
		{
			ApplyWind(Player.singleton.Position, eWindType.SphericalMedium);
		}
		if (Input.GetKeyDown(KeyCode.Alpha0))
		{
			ApplyWind(Player.singleton.Position, eWindType.SphericalHigh);
		}
		
	}
	
	#endregion
	
	#region Spherical Events
	
	private void EvMegaBombActivated(int nMegabombs)
	{
		ApplyWind(Player.singleton.Position, eWindType.SphericalHigh);
	}
	
	private void EvPlayerDestroyed(Player player)
	{
		ApplyWind(player.Position, eWindType.SphericalHigh);
	}
	
	
	#endregion
} // class WindManager

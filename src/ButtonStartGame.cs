/*
 * Drives a start button through three visual states. Assigning State stores the value and runs the
 * matching setter. Each setter switches Enabled, picks the circle colour through the write-only
 * Available property, and gives the ships text, the start text and the ship-count icon one shared
 * colour, keeping their alpha. The Enabled override also plays or stops the particle systems in
 * _SfxClearOnDisable, and OnDisable wipes their existing particles.
 */
using UnityEngine;

public class ButtonStartGame : TButton
{
	/// <summary>
	/// ACTIVE enables the button, DISABLED disables it but keeps the available circle colour, and
	/// NOT_AVAILABLE disables it and uses the not-available circle colour.
	/// </summary>
	public enum EState
	{
		ACTIVE,
		DISABLED,
		NOT_AVAILABLE
	}

	public TextMesh _Ships;
	public TextMesh _Start;
	public Renderer _IconNumShips;
	public Renderer _RendererDisabledCircle;
	public ParticleSystem[] _SfxClearOnDisable;
	
	public Color _ColorCircleNotAvailable = Color.white;
	public Color _ColorCircleDisabled = Color.white;
	
	public Color _ColorZeroPlanes = Color.white;
	public Color _ColorMoreThanZeroPlanes = Color.white;
	
	public Color _ColorTimerAvailable = Color.white;
	public Color _ColorNotAvailable = Color.white;
	
	private EState m_eState;
		
	/// <summary>
	/// Write-only: true selects _ColorCircleDisabled and false selects _ColorCircleNotAvailable for
	/// the circle renderer.
	/// </summary>
	private bool Available
	{
		set
		{
			if(value)
			{
				Util.SetMaterialColorKeepAlpha( _RendererDisabledCircle.material, _ColorCircleDisabled );
			}
			else
			{
				Util.SetMaterialColorKeepAlpha( _RendererDisabledCircle.material, _ColorCircleNotAvailable );
			}
		}	
	}
	
	/// <summary>
	/// The setter reapplies colours and the enabled state even when the new value equals the
	/// current one, so assigning it can be used to refresh the visuals.
	/// </summary>
	public EState State
	{
		get
		{
			return m_eState;
		}
		set
		{
			m_eState = value;
		
			switch(m_eState)
			{
				case EState.ACTIVE:
					SetActive();
					break;
				case EState.DISABLED:
					SetDisabled();
					break;
				case EState.NOT_AVAILABLE:
					SetNotAvailable();
					break;
			}
		}
	}
	
	private void SetActive()
	{
		Enabled = true;
		Available = true;
		
		Util.SetTextColorKeepAlpha( _Ships, _ColorMoreThanZeroPlanes );
		Util.SetTextColorKeepAlpha( _Start, _ColorMoreThanZeroPlanes );
		Util.SetMaterialColorKeepAlpha( _IconNumShips.material, _ColorMoreThanZeroPlanes );
	}
	
	private void SetDisabled()
	{
		Enabled = false;
		Available = true;
		
		Util.SetTextColorKeepAlpha( _Ships, _ColorZeroPlanes );
		Util.SetTextColorKeepAlpha( _Start, _ColorZeroPlanes );
		Util.SetMaterialColorKeepAlpha( _IconNumShips.material, _ColorZeroPlanes );
	}
	
	private void SetNotAvailable()
	{
		Enabled = false;
		Available = false;
		
		Util.SetTextColorKeepAlpha( _Ships, _ColorNotAvailable );
		Util.SetTextColorKeepAlpha( _Start, _ColorNotAvailable );
		Util.SetMaterialColorKeepAlpha( _IconNumShips.material, _ColorNotAvailable );
	}
	
	/// <summary>
	/// Enabling starts only the systems that are not already playing, and disabling stops only the
	/// playing ones. Stop leaves particles already emitted on screen; OnDisable is what clears
	/// them.
	/// </summary>
	public override bool Enabled
	{
		get
		{
			return base.Enabled;
		}
		set
		{
			base.Enabled = value;
			
			if ( value )
			{
				for( int nI = 0; nI < _SfxClearOnDisable.Length; ++nI )
				{
					if ( !_SfxClearOnDisable[ nI ].isPlaying )
						_SfxClearOnDisable[ nI ].Play();
				}
			}
			else
			{
				for( int nI = 0; nI < _SfxClearOnDisable.Length; ++nI )
				{
					if (_SfxClearOnDisable[ nI ].isPlaying )
						_SfxClearOnDisable[ nI ].Stop();
				}
			}
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		// Null entries are skipped here before Clear is called.
		for( int nI =0; nI < _SfxClearOnDisable.Length; ++nI )
		{
			if ( _SfxClearOnDisable[ nI ] != null )
				_SfxClearOnDisable[ nI ].Clear();
		}
	}
}

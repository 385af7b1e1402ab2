/*
 * Shows one normal stage in the stage-select dialog. Init reads the stage's saved state and its
 * per-mission results through PlayerPrefsWrapper, repairs those saved values, and then sets the
 * medal materials, medal rows, line colour, lock icon, name and button. The stored stage value
 * means 0 locked, 1 unlocked and 2 completed. Each of the 4 missions has one value per difficulty,
 * where 1 means done and 2 means done in the last game. The other overrides adjust the same
 * objects after Init, and SetJustUnlocked also writes to the saved prefs.
 */
using UnityEngine;
using System;

[Serializable]
public class NormalStageData : StageData
{
    public int		_MedalsToUnlock;
	/// <summary>
	/// Each medal array is indexed by mission number 0 to 3 in Init, so it needs at least four
	/// renderers.
	/// </summary>
	public Renderer		[] _MedalsDefault;
	public Renderer		[] _MedalsHard;
	public Renderer		[] _MedalsInsine;
	public Renderer		[] _MedalsNightmare;
	public GameObject		_MedalsDefaultRoot;
	public GameObject		_MedalsHardRoot;
	public GameObject		_MedalsInsineRoot;
	public GameObject		_MedalsNightmareRoot;
	/// <summary>
	/// Compared in SufficientNumVotes against the vote count stored under the stage's poll key.
	/// </summary>
	public int		_NumVotesToUnlock;
	/// <summary>
	/// When assigned, the stage counts as unlocked by poll. Whether it is active also decides which
	/// branch of the Selected setter runs.
	/// </summary>
	public GameObject		_ProgressRoot;
	public Renderer		_ProgressRing;
	public TextMesh		_ProgressPercent;
	public GameObject		_MarkerProgress;
	/// <summary>
	/// The percent text takes these colours when the progress ring is showing and the stage is
	/// selected or not.
	/// </summary>
	public Color		_ProgressTextSelectedColor = Color.white;
	public Color		_ProgressTextNotSelectedColor = Color.white;
    public TextMesh     _StageName;
	public bool		_CommingSoon;
	
	// Accessors
	public override bool Selected
    {
        // Reports selected if either the unlocked marker or the locked-selected icon is active, so
        // a locked stage can also read as selected.
        get
        {
            return _Marker.activeSelf || _LockedSelected.activeSelf;
        }
        // There are three cases: an unlocked stage toggles its marker and selection effect; a
        // locked stage with no visible progress ring swaps the locked icon for the locked-selected
        // one; a locked stage with a visible ring only changes the progress marker and the percent
        // colour.
        set
        {
			if( Unlocked )
			{
                _Marker.SetActive(value);
                FxSelectedEnabled = value;
			}
			else if( ! _ProgressRoot || ! _ProgressRoot.activeSelf )
			{
                _LockedSelected.SetActive(value);
                _Locked.SetActive(!value);
			}
			else
			{
				// Without a progress marker only the text colour changes; in this branch
				// _ProgressPercent is used with no null check.
				if( _MarkerProgress)
				{
					_MarkerProgress.SetActive(value);
					_ProgressPercent.color = value ? _ProgressTextSelectedColor : _ProgressTextNotSelectedColor;
				}
				else
				{
					_ProgressPercent.color = value ? _ProgressTextSelectedColor : _ProgressTextNotSelectedColor;
				}
			}
            
        }
    }
    
    public override bool IconLockedVisible
    {
        get
        {
            return base.IconLockedVisible;
        }
        set
        {            
            base.IconLockedVisible = value;
            // The stage name is shown exactly when the lock icon is hidden.
            _StageName.gameObject.SetActive(!value);
        }
    }

    public override bool IsUnlockedByPoll
    {
        get
        {
            return _ProgressRoot != null;
        }
    }

    public override int NumMedalsToUnlock
    {
        get
        {
            return _MedalsToUnlock;
        }
    }

    public override int NumVotesToUnlock
    {
        get
        {
            return _NumVotesToUnlock;
        }
    }

    public override bool SufficientNumVotes
    {
        get
        {
            int numVotes = 0;
            // The default "1" makes a missing key count as one vote, and a value that cannot be
            // parsed leaves numVotes at 0. Example: a stored "3" with NumVotesToUnlock 5 gives
            // false.
            int.TryParse(PlayerPrefsWrapper.GetString("poll_level" + m_nStageNumber, "1"), out numVotes);
            return numVotes >= NumVotesToUnlock;
        }
    }

    
	// Public functions    
	public override void Init( int nSelectedStage, DialogSelectStage coDialog, GameSettings.EStageType eStageType )
	{
        // Everything below reads m_sSelectedStageName, so it has to be set before this point.
        base.Init(nSelectedStage, coDialog, eStageType);
        // A saved value of 2 counts as both completed and unlocked.
        m_bCompleted = PlayerPrefsWrapper.GetInt(m_sSelectedStageName, 0) == 2;
        m_bUnlocked = PlayerPrefsWrapper.GetInt(m_sSelectedStageName, 0) != 0;

        // HARD, INSINE and NIGHTMARE button pressed state
        m_bBtnHardPressed = (PlayerPrefsWrapper.GetInt("Btn_Hard_St" + m_sSelectedStageName, 0) == 1);				
        m_bBtnInsinePressed = (PlayerPrefsWrapper.GetInt("Btn_Insine_St" + m_sSelectedStageName, 0) == 1);				
        m_bBtnNightmarePressed = (PlayerPrefsWrapper.GetInt("Btn_Nightmare_St" + m_sSelectedStageName, 0) == 1);				

		// The second index uses the difficulty enum cast to int, while the medal lines use the
		// literals 0 to 3. Default, Hard, Insane and Nightmare must therefore map to 0 to 3 in
		// that order for the medals to match.
		for( int nMissionIndex = 0; nMissionIndex < 4; nMissionIndex++ )
		{
			// Get the state of all missions
			_MissionsComplete[ nMissionIndex, (int)EGameDifficulty.Default ] = PlayerPrefsWrapper.GetInt( MissionsManager.GetNameForMission( nSelectedStage, nMissionIndex, EGameDifficulty.Default, eStageType ), 0 );
			_MissionsComplete[ nMissionIndex, (int)EGameDifficulty.Hard ] = PlayerPrefsWrapper.GetInt( MissionsManager.GetNameForMission( nSelectedStage, nMissionIndex, EGameDifficulty.Hard, eStageType  ), 0 );
			_MissionsComplete[ nMissionIndex, (int)EGameDifficulty.Insane ] = PlayerPrefsWrapper.GetInt( MissionsManager.GetNameForMission( nSelectedStage, nMissionIndex, EGameDifficulty.Insane, eStageType  ), 0 );
			_MissionsComplete[ nMissionIndex, (int)EGameDifficulty.Nightmare ] = PlayerPrefsWrapper.GetInt( MissionsManager.GetNameForMission( nSelectedStage, nMissionIndex, EGameDifficulty.Nightmare, eStageType  ), 0 );

			// Material of each medal, depending on completed or not
			_MedalsDefault[ nMissionIndex ].material = ( _MissionsComplete[ nMissionIndex, 0 ] == 1 ) ? coDialog._MaterialMedalsOn[ nMissionIndex ] : coDialog._MaterialMedalsOff[ nMissionIndex ];
			// Each row gets the On material only for state exactly 1, so a mission in state 2
			// shows Off here until ClearJustCompleted turns it on.
			_MedalsHard[ nMissionIndex ].material = ( _MissionsComplete[ nMissionIndex, 1 ] == 1 ) ? coDialog._MaterialMedalsOn[ nMissionIndex ] : coDialog._MaterialMedalsOff[ nMissionIndex ];
			_MedalsInsine[ nMissionIndex ].material = ( _MissionsComplete[ nMissionIndex, 2 ] == 1 ) ? coDialog._MaterialMedalsOn[ nMissionIndex ] : coDialog._MaterialMedalsOff[ nMissionIndex ];
			_MedalsNightmare[ nMissionIndex ].material = ( _MissionsComplete[ nMissionIndex, 3 ] == 1 ) ? coDialog._MaterialMedalsOn[ nMissionIndex ] : coDialog._MaterialMedalsOff[ nMissionIndex ];

			// Clear any state 2's
			for( int nDifficulty = 0; nDifficulty < 4; nDifficulty++ )
			{
				// Only the saved value drops to 1; the in-memory 2 stays for this session, which
				// ClearJustCompleted checks for.
				if( _MissionsComplete[ nMissionIndex, nDifficulty ] == 2 )
				{
					// Clear the state that meant the mission was completed last game
					PlayerPrefsWrapper.SetInt( MissionsManager.GetNameForMission( m_nStageNumber, nMissionIndex, (EGameDifficulty)nDifficulty, eStageType ), 1 );
				}
			}
		}

		// If we intermediately have a different state that is bigger than 0, it means we need to unlock the Stage
		if( m_bUnlocked == false )
		{
			// Writing 1 persists the unlock, so the next Init finds the stage unlocked without
			// this loop.
			for( int nMissionIndex2 = 0; nMissionIndex2 < 4; nMissionIndex2++ )
			{
				if (_MissionsComplete[nMissionIndex2, 0] > 0) // _MissionsComplete[nMissionIndex,0] is always the lowest one
				{
					PlayerPrefsWrapper.SetInt(m_sSelectedStageName, 1);
                    m_bUnlocked = true;
					break; // exit for
				}
			}
		}

		// Example: a locked stage whose mission 1 on Default is 2 first becomes unlocked above,
		// then is saved as 2 here.
		if (m_bUnlocked && !m_bCompleted)
		{
			if (_MissionsComplete[1, 0] > 0 || _MissionsComplete[3, 0] > 0) // medals 2 or 4 -> survive and enemies
			{
				PlayerPrefsWrapper.SetInt(m_sSelectedStageName, 2);
                m_bCompleted = true;
			}
		}

        // Keep medal state compatible with top scores
        if (!m_bUnlocked && (PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + nSelectedStage + "_HiS", 0) > 0))
        {
            // A secure high score above 0 for this stage unlocks it, even when no mission state
            // was saved.
            PlayerPrefsWrapper.SetInt(m_sSelectedStageName, 1);
            m_bUnlocked = true;
        }
        // A high score for the next stage number marks this one completed. Example: stage 3
        // unlocked and stage 4 with a high score of 500 gives a saved 2 for stage 3.
        if (m_bUnlocked && !m_bCompleted && (PlayerPrefsWrapper.GetIntSecure(GameSettings.GetShortStageNamePrefix(GameSettings.EStageType.NORMAL) + (nSelectedStage + 1) + "_HiS", 0) > 0))
        {
            PlayerPrefsWrapper.SetInt(m_sSelectedStageName, 2);
            m_bCompleted = true;
        }


		_MedalsDefaultRoot.SetActive( true );

        // A higher row stays hidden while the row below it has a just-completed mission;
        // ShowSmallMedalsRows reveals it later.
        _MedalsHardRoot.SetActive(HardUnlocked && !IsMissionJustCompleted(EGameDifficulty.Default));
        _MedalsInsineRoot.SetActive(InsineUnlocked && !IsMissionJustCompleted(EGameDifficulty.Hard));
        _MedalsNightmareRoot.SetActive(NightmareUnlocked && !IsMissionJustCompleted(EGameDifficulty.Insane));

		// Unlock all stages ...........
		if( GameSettings.UnlockAll )
		{
			// This only changes the in-memory flags after every prefs write above, so nothing is
			// saved, and the medal rows decided above stay as they are.
			m_bUnlocked = true;
			m_bCompleted = true;
		}
		
		if( m_bUnlocked )
		{
			if( _Line )
			{
				Color vColor = coDialog._ColorStageUnlocked;
				Util.SetMaterialColor( _Line.material, vColor );
			}
		}
		else
		{
			_MedalsDefaultRoot.SetActive( false );

			if( _Line )
			{
                Util.SetMaterialColor(_Line.material, coDialog._ColorStageLocked);
			}
				
			// A locked stage loses its touch-down target; SetJustUnlocked restores it from
			// m_GOBtnOnTouchDown.
			_Button._GameObjectOnTouchDown = null;
		}

        _Button.Enabled = true;

		if( _ProgressRoot )
		{
			// The progress ring starts hidden; SetProgressUnlockVisible shows it.
			_ProgressRoot.SetActive( false );
		}

		_Locked.SetActive( ! m_bUnlocked );
	    _BkgLeft.gameObject.SetActive( m_bUnlocked );		
	    _StageName.gameObject.SetActive( m_bUnlocked );		
	}

    public override void SetJustUnlocked()
	{        
		// Saves the stage as unlocked (value 1) and restores the button and line colour. The lock
		// icon is left on unless a progress ring is active, and the name stays hidden.
		m_bUnlocked = true;
        JustUnlocked = true;
        ExclamationMarkVisible = true;

		_MedalsDefaultRoot.SetActive( true );

        
        _Button._GameObjectOnTouchDown = m_GOBtnOnTouchDown;


        if (_Line)
        {
            Color colorLine = m_CODialogSelectStage._ColorStageUnlocked;
            Util.SetMaterialColor(_Line.material, colorLine);
        }

		if( _ProgressRoot == null )
		{
			_Locked.SetActive( true );
		}
		else
		{
			_Locked.SetActive( ! _ProgressRoot.activeSelf );			
		}

		
	    _BkgLeft.gameObject.SetActive( m_bUnlocked );		
        _StageName.gameObject.SetActive(false);		

		PlayerPrefsWrapper.SetInt( m_sSelectedStageName, 1 );
	}

	public override void SetUnlocked( bool bUnlocked, Color vNotSelected, Color vSelected )
	{
		// The name uses the selected colour when unlocked and the not-selected colour when locked.
		base.SetUnlocked( bUnlocked, vNotSelected, vSelected );
	
		if( bUnlocked )
		{
			_StageName.color = vSelected;
		}
		else
		{
			_StageName.color = vNotSelected;
		}		
	}

	public override void ShowSmallMedalsRows()
	{
		// Unlike Init, this ignores the just-completed state, so every unlocked difficulty row
		// appears.
		_MedalsHardRoot.SetActive( HardUnlocked );
		_MedalsInsineRoot.SetActive( InsineUnlocked );
		_MedalsNightmareRoot.SetActive( NightmareUnlocked);
	}

	public override void ClearJustCompleted( int nMissionIndex, EGameDifficulty eDifficulty )
	{
		// This only acts on state 2, so a second call for the same mission does nothing. The saved
		// value is already 1 from Init.
		if( _MissionsComplete[ nMissionIndex, (int)eDifficulty ] == 2 )
		{
			_MissionsComplete[ nMissionIndex, (int)eDifficulty ] = 1;
			
			switch( eDifficulty )
			{
				case EGameDifficulty.Default:
				{
					_MedalsDefault[ nMissionIndex ].gameObject.SetActive( true );
					_MedalsDefault[ nMissionIndex ].material = m_CODialogSelectStage._MaterialMedalsOn[ nMissionIndex ];
				}
				break;
	
				case EGameDifficulty.Hard:
				{
					_MedalsHard[ nMissionIndex ].gameObject.SetActive( true );
					_MedalsHard[ nMissionIndex ].material = m_CODialogSelectStage._MaterialMedalsOn[ nMissionIndex ];
				}
				break;
	
				case EGameDifficulty.Insane:
				{
					_MedalsInsine[ nMissionIndex ].gameObject.SetActive( true );
					_MedalsInsine[ nMissionIndex ].material = m_CODialogSelectStage._MaterialMedalsOn[ nMissionIndex ];
				}
				break;
	
				case EGameDifficulty.Nightmare:
				{
					_MedalsNightmare[ nMissionIndex ].gameObject.SetActive( true );
					_MedalsNightmare[ nMissionIndex ].material = m_CODialogSelectStage._MaterialMedalsOn[ nMissionIndex ];
				}
				break;				
			}
		}
	}
	
	public override void SetProgressUnlockVisible( bool bVisible, float fProgress )
	{
		if( _ProgressRoot )
		{
			_ProgressRoot.SetActive( bVisible );
		}
		
		if( bVisible )
		{
			_Locked.SetActive( false );
			_LockedSelected.SetActive( false );

			if( _ProgressRing )
			{
				// fProgress is taken as a 0 to 1 fraction that slides the ring texture: 0.25 gives
				// an x offset of -0.25.
				_ProgressRing.material.SetTextureOffset( "_MainTex", new Vector2( -0.5f + fProgress, 0.0f ) );
			}

			if( _ProgressPercent )
			{
				// The percent is floored, so 0.999 shows "99%".
				_ProgressPercent.text = Mathf.FloorToInt( fProgress * 100 ).ToString() + "%";
			}
		}
		else
		{
			// Reapplying the stored selection restores the lock icons that were hidden above,
			// because the ring root is now inactive and the Selected setter takes its locked
			// branch.
			Selected = m_bSelected;
		}
	}
}

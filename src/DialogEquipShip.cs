/*
 * Runs the pre-stage equipment screen, where collected stars buy laser, energy shield and mega
 * bomb charges, each shown as a bar of quads. ShowDialog calls InitDialog, which resets or keeps
 * each count using one-shot PlayerPrefs flags and tops it up from CardsManager extras. InitDialog
 * then lights each bar and calls RefreshButtons to set the plus buttons, lock icons and price
 * labels. A plus press, by touch or gamepad, takes stars, raises the SaveGame count, lights one
 * more quad, refreshes and moves gamepad focus. Closing hides the dialog and raises
 * EventStartStagePressed.
 */
using System;
using UnityEngine;
using Parabox;

public class DialogEquipShip : TDialog
{
	/// <summary>
	/// Raised by EvEndFadingToGame once the dialog is hidden and its close button is disabled.
	/// </summary>
	public static event Action	EventStartStagePressed;
	/// <summary>
	/// Raised at the end of ShowDialog, after InitDialog, so listeners see the counts and bars
	/// already set.
	/// </summary>
	public static event Action	EventDialogIsVisible;

	/// <summary>
	/// One purchasable item's scene objects, set in the inspector. It also holds runtime state: how
	/// many quads are lit, and the quads' original materials for restoring them.
	/// </summary>
	[Serializable]
	public class EquipmentSlot
	{
		public GameObject			_SlotRoot;
		public ShipEqipmentPrice 	_Price;
		public GameObject			_Bar;
		public Renderer[]			_Quads;
		public TButton				_BtnPlus;
		public GameObject			_IconLocked;
		public GameObject			_PriceActiveRoot;
		public GameObject			_PriceDisabledRoot;
		
		/// <summary>
		/// Quads with index 0 up to this value minus one are lit, and AddActiveQuad lights the quad
		/// at this index next.
		/// </summary>
		private int					m_nNumActiveQuads = 0;
		/// <summary>
		/// Filled on the first SetNumQuadsActive call and never refreshed, so it keeps the inactive
		/// look even after quads get the active material.
		/// </summary>
		private Material[]			m_aInactiveMaterials = null;

		/// <summary>
		/// The price is looked up at the current count, so the next purchase's price is compared
		/// with the stars held.
		/// </summary>
		public bool					CanBuyUpgrade( int nCurrentUpgrade, int nCurrentNum, int nMaxNum, int nNumStars ) { return CanShowButton( nCurrentUpgrade, nCurrentNum, nMaxNum) && GetBuyPrice( nCurrentNum ) <= nNumStars; }
		/// <summary>
		/// A slot is unlocked when its upgrade level is 0 or more. Example: level 0, count 2, max 3
		/// gives true, and count 3 gives false; level -1 is always false.
		/// </summary>
		public bool					CanShowButton( int nCurrentUpgrade, int nCurrentNum, int nMaxNum ) { return nCurrentUpgrade > -1 && nCurrentNum < nMaxNum; }
		/// <summary>
		/// nLvl is the number already bought, so it indexes the price table. A negative value falls
		/// back to ActivationPrice.
		/// </summary>
		public int					GetBuyPrice( int nLvl ) { 
			if (nLvl >= 0)
				return _Price[nLvl]; 
			return _Price.ActivationPrice;
		}
		
		/// <summary>
		/// Lights the first nNumQuadsActive quads and restores the rest, also setting each quad's
		/// fade ceiling so later fades stop at the right alpha.
		/// </summary>
		public void					SetNumQuadsActive( int nNumQuadsActive, Material coMaterialActive , DialogFadeInOut _Fade ) {
			// The snapshot must come before any material is replaced, or the restore loop below
			// would copy active materials back.
			if( m_aInactiveMaterials == null )
			{
				m_aInactiveMaterials = new Material[_Quads.Length];
				for( int i=0;i<_Quads.Length; ++i )
					m_aInactiveMaterials[i] = _Quads[i].sharedMaterial;
			}
			
			// Example: 7 with 5 quads clamps to 5, and -1 clamps to 0, lighting nothing.
			m_nNumActiveQuads = Mathf.Clamp( nNumQuadsActive, 0, _Quads.Length );
			
			// Unlit quads go back to their cached shared material, and their fade ceiling becomes
			// that material's own alpha.
			for( int i=m_nNumActiveQuads;i<_Quads.Length; ++i )
			{
				_Quads[i].sharedMaterial = m_aInactiveMaterials[i];
				_Fade.SetMaxAlpha( _Quads[i], m_aInactiveMaterials[i].color.a );
			}
			
			// The active colour is forced fully opaque, matching the fade ceiling of 1 set below.
			Color colMaterial = coMaterialActive.color;
			colMaterial.a = 1.0f;
			
			for( int i=0;i<m_nNumActiveQuads; ++i )
			{
				// Reading Renderer.material after assigning gives the renderer its own material
				// instance, so the colour change affects this quad only.
				_Quads[i].material = coMaterialActive;
				_Fade.SetMaxAlpha( _Quads[i], 1.0f );
				Util.SetMaterialColor( _Quads[i].material, colMaterial );
			}
		}
		
		/// <summary>
		/// Lights one more quad after a purchase and does nothing once all quads are lit. Unlike
		/// SetNumQuadsActive, it leaves the fade ceiling untouched.
		/// </summary>
		public void					AddActiveQuad( Material coMaterialActive ) {
			Color colMaterial = coMaterialActive.color;
			colMaterial.a = 1.0f;
			if( m_nNumActiveQuads < _Quads.Length )
			{
				_Quads[m_nNumActiveQuads].material = coMaterialActive;
				Util.SetMaterialColor( _Quads[m_nNumActiveQuads].material, colMaterial);
				m_nNumActiveQuads++;
			}
		}
		
	}
	
	/// <summary>
	/// Updated by the purchase handlers, while _CurrentNumStart below is updated by RefreshButtons
	/// whenever _StarsLeft is active.
	/// </summary>
	public TextMesh	_CurrentNumStars;
	public Material	_MaterialQuadLaserActive;
	public Material _MaterialQuadMegabombActive;
	public Material _MaterialQuadEnergyShieldActive;
	public GameObject	_StarsLeft;
	public TextMesh	_CurrentNumStart;
	
	public float 	_FadeTimeToStage = 0.2f;
	
	/// <summary>
	/// Text colours for each slot's label once its count reaches the maximum.
	/// </summary>
	public Color	_ColorMaxShield = Color.white;
	public Color	_ColorMaxLaser = Color.white;
	public Color	_ColorMaxBomb = Color.white;
	
	
	public EquipmentSlot	_MegabombSlot;
	public EquipmentSlot	_LaserSlot;
	public EquipmentSlot	_EnergyShieldSlot;
	
	public Transform		_StartButton;

	/// <summary>
	/// Equipment is off for the boss stage, and for a selected tournament stage whose current level
	/// is Level4. This check gates the slots, buttons and star counter.
	/// </summary>
	public bool		isEquipEnabled()
	{
		if (GameSettings.SelectedStage == (int)Tournament.TournamentStages.LevelBoss)
			return false;				
		if (TSingleton<Tournament>.IsSingletonCreated && GameSettings.IsSelectedTournamentStage && TSingleton<Tournament>.singleton.LevelID() == (int)Tournament.TournamentStages.Level4)
			return false;
		return true;			
	}
	
	public bool CanBuyUpgrade(int nNumStars)
	{
		return true;
	}
	
	/// <summary>
	/// True if any slot is unlocked and still below its maximum count.
	/// </summary>
	public bool CanShow {  
		get {
			return 	 _LaserSlot.CanShowButton(SaveGame.UpgradeLevelLaserEnergy, SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser) ||
				 	_EnergyShieldSlot.CanShowButton(SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield) ||
			 		 _MegabombSlot.CanShowButton(SaveGame.UpgradeLevelMegaBomb, SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb);	
		}
	}
	
	/// <summary>
	/// The base call comes first, and the event fires only after InitDialog has set up counts and
	/// bars.
	/// </summary>
	public override void ShowDialog()
	{
		base.ShowDialog();
		GameCamera.singleton.EnableCameras(true, true, false);
		InitDialog();
		if (EventDialogIsVisible != null)
		{
			EventDialogIsVisible();
		}
					
	}
	
	/// <summary>
	/// Makes each slot's button, lock icon and price label match SaveGame state; the three blocks
	/// follow the same pattern.
	/// </summary>
	void			RefreshButtons()
	{	
		if (isEquipEnabled())
		{
			// A locked slot (level below 0) gets its button hidden rather than disabled.
			if ( SaveGame.UpgradeLevelLaserEnergy >= 0 )
				_LaserSlot._BtnPlus.Enabled 	= _LaserSlot.CanBuyUpgrade( SaveGame.UpgradeLevelLaserEnergy, SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser, SaveGame.CurrentNumCollectedStars );
			else
				_LaserSlot._BtnPlus.Visible = false;
			
			_LaserSlot._IconLocked.SetActive(SaveGame.UpgradeLevelLaserEnergy < 0);
				
			// Below the maximum, the price shows under the active root if affordable and under the
			// disabled root if not. Example: 10 stars and a price of 15 gives a disabled button
			// and "15±" under the disabled root.
			if( SaveGame.CollectedNumLaser < TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser )
			{
				bool bShowBuyUpgrade = _LaserSlot.CanShowButton( SaveGame.UpgradeLevelLaserEnergy, SaveGame.CollectedNumLaser, TSingleton<GlobalGameData>.singleton._MaxNumCollectedLaser );
				// This reads the Enabled value just set above. For a locked slot bShowBuyUpgrade
				// is false, so neither price root shows.
				_LaserSlot._PriceActiveRoot.SetActive(_LaserSlot._BtnPlus.Enabled && bShowBuyUpgrade);
				_LaserSlot._PriceDisabledRoot.SetActive(!_LaserSlot._BtnPlus.Enabled && bShowBuyUpgrade);			
				
				
				if (_LaserSlot._PriceActiveRoot.activeSelf)
				{
					TextMesh textBuyAdd = _LaserSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					textBuyAdd.text = _LaserSlot.GetBuyPrice( SaveGame.CollectedNumLaser ).ToString() + "±";
				}
			
				if (_LaserSlot._PriceDisabledRoot.activeSelf)
				{
					TextMesh textBuyAdd = _LaserSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					textBuyAdd.text = _LaserSlot.GetBuyPrice( SaveGame.CollectedNumLaser ).ToString() + "±";
				}					
			}
			else
			{
				// At the maximum, the active root shows localized text in the slot's max colour in
				// place of a price.
				_LaserSlot._PriceActiveRoot.SetActive(true);
				_LaserSlot._PriceDisabledRoot.SetActive(false);
				TextMesh textMax = _LaserSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				textMax.text = LocalizationManager.singleton.GetText("ID_M_060");
				textMax.color = _ColorMaxLaser;
			}
		}
				
		// energy shield upgrades
		if (isEquipEnabled())
		{
			// Same structure as the laser block.
			if ( SaveGame.UpgradeLevelEnergyShield >= 0 )
				_EnergyShieldSlot._BtnPlus.Enabled = isEquipEnabled() && _EnergyShieldSlot.CanBuyUpgrade( SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield, SaveGame.CurrentNumCollectedStars );
			else
				_EnergyShieldSlot._BtnPlus.Visible = false;		
			
			_EnergyShieldSlot._IconLocked.SetActive(SaveGame.UpgradeLevelEnergyShield < 0);
			
			if( SaveGame.CollectedNumEnergyShield < TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield )
			{
				bool bShowBuyUpgrade = _EnergyShieldSlot.CanShowButton( SaveGame.UpgradeLevelEnergyShield, SaveGame.CollectedNumEnergyShield, TSingleton<GlobalGameData>.singleton._MaxNumCollectedEnergyShield );
				_EnergyShieldSlot._PriceActiveRoot.SetActive(_EnergyShieldSlot._BtnPlus.Enabled && bShowBuyUpgrade);
				_EnergyShieldSlot._PriceDisabledRoot.SetActive(!_EnergyShieldSlot._BtnPlus.Enabled && bShowBuyUpgrade);
				
				if (_EnergyShieldSlot._PriceActiveRoot.activeSelf)
				{
					TextMesh textBuyAdd = _EnergyShieldSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					textBuyAdd.text = _EnergyShieldSlot.GetBuyPrice( SaveGame.CollectedNumEnergyShield ).ToString() + "±";
				}
			
				if (_EnergyShieldSlot._PriceDisabledRoot.activeSelf)
				{
					TextMesh textBuyAdd = _EnergyShieldSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					textBuyAdd.text = _EnergyShieldSlot.GetBuyPrice( SaveGame.CollectedNumEnergyShield ).ToString() + "±";
				}					
			}
			else
			{
				_EnergyShieldSlot._PriceActiveRoot.SetActive(true);
				_EnergyShieldSlot._PriceDisabledRoot.SetActive(false);
				TextMesh textMax = _EnergyShieldSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				textMax.text = LocalizationManager.singleton.GetText("ID_M_060");
				textMax.color = _ColorMaxShield;
			}
		}
		
		// mega bomb upgrade
		
		if (isEquipEnabled())
		{
			// Same structure as the laser block.
			if ( SaveGame.UpgradeLevelMegaBomb >= 0 )
				_MegabombSlot._BtnPlus.Enabled = isEquipEnabled() && _MegabombSlot.CanBuyUpgrade( SaveGame.UpgradeLevelMegaBomb, SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb, SaveGame.CurrentNumCollectedStars );
			else
				_MegabombSlot._BtnPlus.Visible = false;
			
			_MegabombSlot._IconLocked.SetActive(SaveGame.UpgradeLevelMegaBomb < 0);
			
			if( SaveGame.CollectedNumMegaBomb < TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb )
			{
				bool bShowBuyUpgrade = _MegabombSlot.CanShowButton( SaveGame.UpgradeLevelMegaBomb, SaveGame.CollectedNumMegaBomb, TSingleton<GlobalGameData>.singleton._MaxNumCollectedMegaBomb );
				_MegabombSlot._PriceActiveRoot.SetActive(_MegabombSlot._BtnPlus.Enabled && bShowBuyUpgrade);
				_MegabombSlot._PriceDisabledRoot.SetActive(!_MegabombSlot._BtnPlus.Enabled && bShowBuyUpgrade);
				
				if (_MegabombSlot._PriceActiveRoot.activeSelf)
				{
					TextMesh textBuyAdd = _MegabombSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
					textBuyAdd.text = _MegabombSlot.GetBuyPrice( SaveGame.CollectedNumMegaBomb ).ToString() + "±";
				}
			
				if (_MegabombSlot._PriceDisabledRoot.activeSelf)
				{
					TextMesh textBuyAdd = _MegabombSlot._PriceDisabledRoot.GetComponentInChildren<TextMesh>();
					textBuyAdd.text = _MegabombSlot.GetBuyPrice( SaveGame.CollectedNumMegaBomb ).ToString() + "±";
				}					
			}
			else
			{
				_MegabombSlot._PriceActiveRoot.SetActive(true);
				_MegabombSlot._PriceDisabledRoot.SetActive(false);
				TextMesh textMax = _MegabombSlot._PriceActiveRoot.GetComponentInChildren<TextMesh>();
				textMax.text = LocalizationManager.singleton.GetText("ID_M_060");
				textMax.color = _ColorMaxBomb;
			}
		}
		// The star counter text refreshes only while its root is active, as InitDialog decides.
		if (_StarsLeft.activeSelf)
		{
			_CurrentNumStart.text = "±" + SaveGame.CurrentNumCollectedStars.ToString();
		}
		
	}
	
	/// <summary>
	/// Sets this stage's counts, slot visibility and quad bars, then refreshes buttons and moves
	/// focus to close. It must run before any purchase, since it fills the cached materials.
	/// </summary>
	void InitDialog()
	{
		// With no flag (0), the count resets for the new stage. A set flag keeps the count once
		// and clears itself, so the next showing resets again.
		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipLaser", 0) == 0)
		{
			SaveGame.CollectedNumLaser = 0;
		}
		else
		{
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipLaser", 0);
		}
		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipShield", 0) == 0)
		{
			SaveGame.CollectedNumEnergyShield = 0;
		}
		else
		{
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipShield", 0);
		}
		if (PlayerPrefsWrapper.GetIntSecure("DontResetEquipBomb", 0) == 0)
		{
			SaveGame.CollectedNumMegaBomb = 0;
		}
		else
		{
			PlayerPrefsWrapper.SetIntSecure("DontResetEquipBomb", 0);
		}
		
		// Slots show only if at least one item is unlocked and equipment is enabled for this
		// stage.
		bool bShowEquipment = (SaveGame.UpgradeLevelLaserEnergy >= 0 || SaveGame.UpgradeLevelEnergyShield >= 0 || SaveGame.UpgradeLevelMegaBomb >= 0);
		
		_LaserSlot._SlotRoot.SetActive(bShowEquipment && isEquipEnabled());
		_EnergyShieldSlot._SlotRoot.SetActive(bShowEquipment && isEquipEnabled());
		_MegabombSlot._SlotRoot.SetActive(bShowEquipment && isEquipEnabled());
			
		if (isEquipEnabled())
		{
			_StarsLeft.SetActive(SaveGame.UpgradeLevelLaserEnergy >= 0 || SaveGame.UpgradeLevelEnergyShield >= 0 || SaveGame.UpgradeLevelMegaBomb >= 0);
		
			if ( SaveGame.UpgradeLevelLaserEnergy >= 0 )
			{
				// Card extras seed only an empty count. Example: count 0 and 2 extra lasers gives
				// 2; count 1 stays 1.
				if (SaveGame.CollectedNumLaser == 0 && TSingleton<CardsManager>.singleton.NumExtraLasers > 0)
				{
					SaveGame.CollectedNumLaser = TSingleton<CardsManager>.singleton.NumExtraLasers;
				}
				// Passes the dialog's in/out handler as a DialogFadeInOut so quad fade ceilings
				// can be set.
				_LaserSlot.SetNumQuadsActive( SaveGame.CollectedNumLaser, _MaterialQuadLaserActive, _DialogInOut as DialogFadeInOut );
			}
			if ( SaveGame.UpgradeLevelEnergyShield >= 0 )
			{
				if (SaveGame.CollectedNumEnergyShield == 0 && TSingleton<CardsManager>.singleton.NumExtraEnergyShields > 0)
				{
					SaveGame.CollectedNumEnergyShield = TSingleton<CardsManager>.singleton.NumExtraEnergyShields;
				}
				_EnergyShieldSlot.SetNumQuadsActive( SaveGame.CollectedNumEnergyShield, _MaterialQuadEnergyShieldActive, _DialogInOut as DialogFadeInOut );
			}
			if( SaveGame.UpgradeLevelMegaBomb >= 0 )
			{
				if (SaveGame.CollectedNumMegaBomb == 0 && TSingleton<CardsManager>.singleton.NumExtraMegaBombs > 0)
				{
					SaveGame.CollectedNumMegaBomb = TSingleton<CardsManager>.singleton.NumExtraMegaBombs;
				}
				_MegabombSlot.SetNumQuadsActive( SaveGame.CollectedNumMegaBomb, _MaterialQuadMegabombActive, _DialogInOut as DialogFadeInOut );
			}
		}
		else
		{
			_StarsLeft.SetActive(false);
		}
		
		// RefreshButtons runs after the counts are final, so the prices match them.
		RefreshButtons();
		GamePadSetFocus(GetDialogComponent("BtnClose"));
	}
	
	/// <summary>
	/// The dialog starts hidden and appears only through ShowDialog.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		HideDialog();
	}
	
	/// <summary>
	/// Each frame, places the start button at the player's screen position, mapped into GUI camera
	/// world space and 10 units lower. Its z stays as it was.
	/// </summary>
	void Update()
	{
		if(Player.singleton != null)
		{
			// Example: a player at viewport (0.5, 0.5) puts the button at the GUI camera's centre,
			// 10 units down.
			Vector3 viewportPoint = GameCamera.singleton.MainCamera.WorldToViewportPoint(Player.singleton.transform.position);
			if ((TSingleton<GUICamera>.singleton != null) && TSingleton<GUICamera>.singleton.camera)
			{
				Vector3 whipPosition = _StartButton.position;
				viewportPoint = TSingleton<GUICamera>.singleton.camera.ViewportToWorldPoint(viewportPoint);
				whipPosition.x = viewportPoint.x;
				whipPosition.y = viewportPoint.y - 10;
				_StartButton.position = whipPosition;
				
			}
		}
	}
	
	/// <summary>
	/// X buys shield, Y buys laser and B buys mega bomb, but only if that button is visible and
	/// enabled. The purchase runs first, then the button plays its press visual.
	/// </summary>
	public override void EvGamePadButtonPressed( GameInput.EGamePadButton eButton )
	{
        base.EvGamePadButtonPressed(eButton);
        switch (eButton)
        {
            case GameInput.EGamePadButton.ButtonX:
                if (_EnergyShieldSlot._BtnPlus.Visible && _EnergyShieldSlot._BtnPlus.Enabled)
                {
                    EvBtnPlusEnergyShieldPressed();
                    _EnergyShieldSlot._BtnPlus.EvGamePadBtnDown();
                }
                break;

            case GameInput.EGamePadButton.ButtonY:
                if (_LaserSlot._BtnPlus.Visible && _LaserSlot._BtnPlus.Enabled)
                {
                    EvBtnPlusLaserEnergyPressed();
                    _LaserSlot._BtnPlus.EvGamePadBtnDown();
                }
                break;

            case GameInput.EGamePadButton.ButtonB:
                if (_MegabombSlot._BtnPlus.Visible && _MegabombSlot._BtnPlus.Enabled)
                {
                    EvBtnPlusMegaBombPressed();
                    _MegabombSlot._BtnPlus.EvGamePadBtnDown();
                }
                break;
        }
	}

	
	/// <summary>
	/// Touch presses are routed by the dialog component's GameObject name.
	/// </summary>
	protected override void ButtonPressed( TDialogComponent coDialogComponent, int nTouchID, Camera coCamera )
	{
		switch( coDialogComponent.name )
		{
			case "plus_laser":
				EvBtnPlusLaserEnergyPressed();
				break;
			case "plus_energy_shield":
				EvBtnPlusEnergyShieldPressed();
				break;
			case "plus_mega_bomb":
				EvBtnPlusMegaBombPressed();
				break;
			case "BtnClose":
				EvBtnClosePressed();
				break;
		}	
	}
	
	/// <summary>
	/// Left empty without calling the base, so ESC has no effect while this dialog shows.
	/// </summary>
	public override void EvKeyESCPressed()
	{
	}
	
	protected void EvBtnClosePressed()
	{
		EvEndFadingToGame();
	}
	
	/// <summary>
	/// The close button is disabled and its touch-up object hidden before the event fires, so the
	/// stage cannot be started twice.
	/// </summary>
	public void EvEndFadingToGame()
	{
		HideDialog();
		(GetDialogComponent("BtnClose") as TButton).Enabled = false;
		(GetDialogComponent("BtnClose") as TButton)._GameObjectOnTouchUp.SetActive(false);
		
		if (EventStartStagePressed != null)
		{
			EventStartStagePressed();
		}
		
	}
	
	/// <summary>
	/// The same count is used for the check and the charge, so the price paid is the one shown.
	/// Example: 20 stars with a price of 5 at count 0 leaves 15 stars and count 1.
	/// </summary>
	protected void EvBtnPlusLaserEnergyPressed()
	{
		//buy laser upgrade
		if (SaveGame.CurrentNumCollectedStars >= _LaserSlot.GetBuyPrice( SaveGame.CollectedNumLaser ))
		{
			SaveGame.CurrentNumCollectedStars -= _LaserSlot.GetBuyPrice( SaveGame.CollectedNumLaser );
			SaveGame.CollectedNumLaser++;		
		
			_LaserSlot.AddActiveQuad(_MaterialQuadLaserActive);
		
			// Updated before RefreshButtons, which re-derives affordability from the new star
			// total.
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
			RefreshButtons();
			
			// Focus stays on this slot if it can still buy, otherwise moves to the first other
			// slot that can, and then to close.
			if (_LaserSlot._BtnPlus.Visible && _LaserSlot._BtnPlus.Enabled)
				GamePadSetFocus(_LaserSlot._BtnPlus);
			else 
			if (_MegabombSlot._BtnPlus.Visible && _MegabombSlot._BtnPlus.Enabled)
				GamePadSetFocus(_MegabombSlot._BtnPlus);
			else 
			if (_EnergyShieldSlot._BtnPlus.Visible && _EnergyShieldSlot._BtnPlus.Enabled)
				GamePadSetFocus(_EnergyShieldSlot._BtnPlus);
			else
				GamePadSetFocus(GetDialogComponent("BtnClose"));
		}
	}
	
	/// <summary>
	/// Same purchase flow as the laser. Focus falls back to laser, then mega bomb, then close.
	/// </summary>
	protected void EvBtnPlusEnergyShieldPressed()
	{
		if (SaveGame.CurrentNumCollectedStars >= _EnergyShieldSlot.GetBuyPrice( SaveGame.CollectedNumEnergyShield))
		{
			SaveGame.CurrentNumCollectedStars -= _EnergyShieldSlot.GetBuyPrice( SaveGame.CollectedNumEnergyShield);
			SaveGame.CollectedNumEnergyShield++;
			
			_EnergyShieldSlot.AddActiveQuad(_MaterialQuadEnergyShieldActive);
			
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
      		RefreshButtons();
			
			if (_EnergyShieldSlot._BtnPlus.Visible && _EnergyShieldSlot._BtnPlus.Enabled)
				GamePadSetFocus(_EnergyShieldSlot._BtnPlus);
			else 
			if (_LaserSlot._BtnPlus.Visible && _LaserSlot._BtnPlus.Enabled)
				GamePadSetFocus(_LaserSlot._BtnPlus);
			else 
			if (_MegabombSlot._BtnPlus.Visible && _MegabombSlot._BtnPlus.Enabled)
				GamePadSetFocus(_MegabombSlot._BtnPlus);
			else
				GamePadSetFocus(GetDialogComponent("BtnClose"));
			
		}
	}
	
	/// <summary>
	/// Same purchase flow as the laser. Focus falls back to energy shield, then laser, then close.
	/// </summary>
	protected void EvBtnPlusMegaBombPressed()
	{
		if (SaveGame.CurrentNumCollectedStars >= _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb))
		{
			SaveGame.CurrentNumCollectedStars -= _MegabombSlot.GetBuyPrice(SaveGame.CollectedNumMegaBomb);
			SaveGame.CollectedNumMegaBomb++;
			_MegabombSlot.AddActiveQuad(_MaterialQuadMegabombActive);
			
			_CurrentNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
			RefreshButtons();
			
			if (_MegabombSlot._BtnPlus.Visible && _MegabombSlot._BtnPlus.Enabled)
				GamePadSetFocus(_MegabombSlot._BtnPlus);
			else 
			if (_EnergyShieldSlot._BtnPlus.Visible && _EnergyShieldSlot._BtnPlus.Enabled)
				GamePadSetFocus(_EnergyShieldSlot._BtnPlus);
			else 
			if (_LaserSlot._BtnPlus.Visible && _LaserSlot._BtnPlus.Enabled)
				GamePadSetFocus(_LaserSlot._BtnPlus);
			else
				GamePadSetFocus(GetDialogComponent("BtnClose"));
		}
	}
	
	
	/// <summary>
	/// Editor-only action that refills each slot's quad array from the children of its bar. The
	/// prefix runs up to and including the first underscore in the first child's name; for example,
	/// "quad_3" gives "quad_".
	/// </summary>
	[ContextMenu("InitQuads")]
	public void	InitQuads()
	{
		// If that name has no underscore, IndexOf gives -1, the prefix is empty, and children must
		// then be named just by index.
		string strQuadPrefix = _LaserSlot._Bar.transform.GetChild(0).name.Substring(0, _LaserSlot._Bar.transform.GetChild(0).name.IndexOf("_")+1);
		_LaserSlot._Quads = new Renderer[_LaserSlot._Bar.transform.childCount];
		// Children must be named prefix0 up to prefix(count-1). A missing name makes Find return
		// null, and reading renderer then throws.
		for( int i=0; i<_LaserSlot._Bar.transform.childCount;++i )
			_LaserSlot._Quads[i] = _LaserSlot._Bar.transform.Find(strQuadPrefix + i.ToString()).renderer;
		
		strQuadPrefix = _EnergyShieldSlot._Bar.transform.GetChild(0).name.Substring(0, _EnergyShieldSlot._Bar.transform.GetChild(0).name.IndexOf("_")+1);
		_EnergyShieldSlot._Quads = new Renderer[_EnergyShieldSlot._Bar.transform.childCount];
		for( int i=0; i<_EnergyShieldSlot._Bar.transform.childCount;++i )
			_EnergyShieldSlot._Quads[i] = _EnergyShieldSlot._Bar.transform.Find(strQuadPrefix + i.ToString()).renderer;

		strQuadPrefix = _MegabombSlot._Bar.transform.GetChild(0).name.Substring(0, _MegabombSlot._Bar.transform.GetChild(0).name.IndexOf("_")+1);
		_MegabombSlot._Quads = new Renderer[_MegabombSlot._Bar.transform.childCount];
		for( int i=0; i<_MegabombSlot._Bar.transform.childCount;++i )
			_MegabombSlot._Quads[i] = _MegabombSlot._Bar.transform.Find(strQuadPrefix + i.ToString()).renderer;
	}
}

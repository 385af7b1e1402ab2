/*
 * The upgrade shop of the hangar. One ShopSlot per ship item (Shield, SingleShot, DoubleShot,
 * Magnet, Missile, Laser, EnergyShield, MegaBomb) shows the item's level, price and production
 * timer with the colours, materials and texts kept here. Buying an item (its plus button) spends
 * the stars and starts its production in UpgradeManager; when the production ends UpgradeManager
 * raises the level in SaveGame and the slot shows it. The "now" button pays the stars that finish
 * the running production at once. Close fades back to the stage selector (EventEndHidingToStage),
 * the IAP button fades over to the in-app shop. In the tutorial, buying the shield shows the
 * tutorial's countdown (TutorialDialogTimer), whose speed-up ends the production; the shield's
 * upgrade ends the tutorial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DialogUpgradeShop : TDialog
{
	public static event Action EventDialogBecameVisible;
	public static event Action EventEndShowing;
	public static event Action EventEndHidingToStage;
	public static event Action EventBtnClosePressed;
	public static event Action EventBtnIAPPressed;
	public static event Action EventNotEnaughtStars;

	/// <summary>
	/// The quads of one item's level bar: the active ones by their place in the bar, the ones
	/// just added, the empty ones and the one in production (which blinks).
	/// </summary>
	[Serializable]
	public class QuadMaterials
	{
		public string		_UpgradeName;
		public Material[]	_Active;
		public Material		_Added;
		public Material		_NotActive;
		public Material		_Upgrading;
	}

	[Header("Slots")]
	public ShopSlot[]		_Slots;
	public TextMesh			_TextNumStars;
	public string			_DialogIAP = "DialogMobileIAP";

	[Header("Level quads")]
	public QuadMaterials	_DefaultQuadMaterials = new QuadMaterials();
	public QuadMaterials[]	_QuadMaterials;
	public float			_UpgradingBlinkTime = 0.5f;

	[Header("Colors")]
	public Color			_ColorBtnPlusTextEquip = Color.white;
	public Color			_ColorBtnPlusTextUpgradeEquip = Color.white;
	public Color			_ColorBtnPlusTextCanUpgrade = Color.white;
	public Color			_ColorBtnPlusTextUpgradeCanUpgrade = Color.white;
	public Color			_ColorBtnPlusTextCanNotUpgrade = Color.gray;
	public Color			_ColorBtnPlusTextFull = Color.white;
	public Color			_ColorBtnPlusSale = Color.white;
	public Color			_ColorNameEquip = Color.white;
	public Color			_ColorNameCanUpgrade = Color.white;
	public Color			_ColorNameCanNotUpgrade = Color.gray;
	public Color			_ColorNameFull = Color.white;

	[Header("Materials")]
	public Material			_MaterialBtnPlusStarEquip;
	public Material			_MaterialBtnPlusStarCanUpgrade;
	public Material			_MaterialBtnPlusStarCanNotUpgrade;
	public Material			_MaterialBtnPlusSale;
	public Material			_MaterialSlotBkgCanUpgrade;
	public Material			_MaterialSlotBkgCanNotUpgrade;
	public Material			_MaterialSlotBkgFull;

	[Header("Texts")]
	[LocalizationID]
	public string			_EquipTextID;
	[LocalizationID]
	public string			_UpgradeTextID;
	[LocalizationID]
	public string			_FullTextID;

	[Header("Fx")]
	public GameObject		_TutorialFxJustCompleted;

	[Header("Tutorial")]
	public TutorialDialogTimer	_TutorialDialogTimer;

	private bool			m_bUpgradeQuadActive = true;
	private float			m_fBlinkTimer = 0.0f;
	private bool			m_bHidingToStage = false;
	private bool			m_bLeaving = false;

	// The quad in production blinks between its upgrading and its empty material.
	public bool UpgradeQuadActiveMaterial
	{
		get { return m_bUpgradeQuadActive; }
	}

	#region Unity Methods
	public override void Awake()
	{
		base.Awake();

		// The slots' buttons take their touches through this dialog.
		List<TDialogComponent> vButtons = new List<TDialogComponent>();
		if (_Slots != null)
		{
			for (int i = 0; i < _Slots.Length; ++i)
			{
				if (_Slots[i] == null)
					continue;
				AddSlotButton(vButtons, _Slots[i]._BtnPlus);
				AddSlotButton(vButtons, _Slots[i]._BtnPlusNow);
				AddSlotButton(vButtons, _Slots[i]._BtnInfo);
			}
		}
		if (vButtons.Count > 0)
			AddComponents(vButtons.ToArray());

		UpgradeManager.EventShieldCompleted			+= EvShieldCompleted;
		UpgradeManager.EventSingleShotCompleted		+= EvSingleShotCompleted;
		UpgradeManager.EventDoubleShotCompleted		+= EvDoubleShotCompleted;
		UpgradeManager.EventMagnetCompleted			+= EvMagnetCompleted;
		UpgradeManager.EventMissileCompleted		+= EvMissileCompleted;
		UpgradeManager.EventLaserCompleted			+= EvLaserCompleted;
		UpgradeManager.EventEnergyShieldCompleted	+= EvEnergyShieldCompleted;
		UpgradeManager.EventMegaBombCompleted		+= EvMegaBombCompleted;

		// Hidden before any Start; the selector asks it about new things to buy meanwhile.
		HideDialog();
	}

	public override void OnDestroy()
	{
		UpgradeManager.EventShieldCompleted			-= EvShieldCompleted;
		UpgradeManager.EventSingleShotCompleted		-= EvSingleShotCompleted;
		UpgradeManager.EventDoubleShotCompleted		-= EvDoubleShotCompleted;
		UpgradeManager.EventMagnetCompleted			-= EvMagnetCompleted;
		UpgradeManager.EventMissileCompleted		-= EvMissileCompleted;
		UpgradeManager.EventLaserCompleted			-= EvLaserCompleted;
		UpgradeManager.EventEnergyShieldCompleted	-= EvEnergyShieldCompleted;
		UpgradeManager.EventMegaBombCompleted		-= EvMegaBombCompleted;

		FadeScreen.EventEndShowing -= EvEndFadingToStage;
		FadeScreen.EventEndShowing -= EvEndFadingToIAP;

		base.OnDestroy();
	}

	void Update()
	{
		m_fBlinkTimer += Time.unscaledDeltaTime;
		if (m_fBlinkTimer >= _UpgradingBlinkTime)
		{
			m_fBlinkTimer = 0.0f;
			m_bUpgradeQuadActive = !m_bUpgradeQuadActive;
		}
	}
	#endregion

	#region TDialog
	public override void ShowDialog()
	{
		base.ShowDialog();

		m_bLeaving = false;
		InitDialog();

		if (EventDialogBecameVisible != null)
			EventDialogBecameVisible();
	}

	public override void EvEndShowing()
	{
		base.EvEndShowing();

		if (EventEndShowing != null)
			EventEndShowing();
	}

	public override void EvEndHiding()
	{
		base.EvEndHiding();

		if (m_bHidingToStage)
		{
			m_bHidingToStage = false;

			if (EventEndHidingToStage != null)
				EventEndHidingToStage();

			TSingleton<FadeScreen>.singleton.Visible = false;
		}
	}

	protected override void ButtonPressed(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{
		switch (coDialogComponent.name)
		{
			case "BtnClose":
				EvBtnClosePressed();
				return;

			case "BtnIAP":
				EvBtnIAPPressed();
				return;
		}

		// The slots are copies of one another, so their buttons are told apart by the slot.
		for (int i = 0; i < _Slots.Length; ++i)
		{
			ShopSlot coSlot = _Slots[i];
			if (coSlot == null)
				continue;

			if (coDialogComponent == coSlot._BtnPlus)
			{
				EvBtnPlusPressed(coSlot);
				return;
			}
			if (coDialogComponent == coSlot._BtnPlusNow)
			{
				EvBtnPlusNowPressed(coSlot);
				return;
			}
			if (coDialogComponent == coSlot._BtnInfo)
			{
				EvBtnInfoPressed(coSlot);
				return;
			}
		}
	}

	public override void EvKeyESCPressed()
	{
		EvBtnClosePressed();

		base.EvKeyESCPressed();
	}
	#endregion

	#region Public
	public Material GetMaterialQuadActive(string strUpgradeName, int nIndex)
	{
		Material[] vActive = GetQuadMaterials(strUpgradeName)._Active;
		if (vActive == null || vActive.Length == 0)
			return null;
		return vActive[Mathf.Clamp(nIndex, 0, vActive.Length - 1)];
	}

	public Material GetMaterialQuadAdded(string strUpgradeName)
	{
		return GetQuadMaterials(strUpgradeName)._Added;
	}

	public Material GetMaterialQuadNotActive(string strUpgradeName)
	{
		return GetQuadMaterials(strUpgradeName)._NotActive;
	}

	public Material GetMaterialQuadUpgrading(string strUpgradeName)
	{
		return GetQuadMaterials(strUpgradeName)._Upgrading;
	}

	/// <summary>
	/// True when an item not in production and not at its top level costs no more than nNumStars.
	/// Asked by the stage selector also while the shop has not been shown yet.
	/// </summary>
	public bool IsNewThingToBuy(int nNumStars)
	{
		if (_Slots == null)
			return false;

		for (int i = 0; i < _Slots.Length; ++i)
		{
			ShopSlot coSlot = _Slots[i];
			if (coSlot == null || TSingleton<UpgradeManager>.singleton.IsUpgradeCounterEnabled(coSlot._UpgradeName))
				continue;

			int nLevel = GetUpgradeLevel(coSlot._UpgradeName);
			if (nLevel >= GetMaxUpgradeLevel(coSlot._UpgradeName))
				continue;

			coSlot.CardPriceModificator = TSingleton<CardsManager>.singleton.ShopPriceModificator;
			if (coSlot.GetUpgradePrice(nLevel) <= nNumStars)
				return true;
		}
		return false;
	}
	#endregion

	#region Private
	void AddSlotButton(List<TDialogComponent> vButtons, TDialogComponent coButton)
	{
		if (coButton != null && Array.IndexOf(_Components, coButton) < 0 && !vButtons.Contains(coButton))
			vButtons.Add(coButton);
	}

	QuadMaterials GetQuadMaterials(string strUpgradeName)
	{
		if (_QuadMaterials != null)
		{
			for (int i = 0; i < _QuadMaterials.Length; ++i)
			{
				if (_QuadMaterials[i] != null && _QuadMaterials[i]._UpgradeName == strUpgradeName)
					return _QuadMaterials[i];
			}
		}
		return _DefaultQuadMaterials;
	}

	void InitDialog()
	{
		// The tutorial's countdown shows from the tutorial's shield bought until the shop is left.
		if (_TutorialDialogTimer != null)
			_TutorialDialogTimer.gameObject.SetActive(false);

		m_fBlinkTimer = 0.0f;
		m_bUpgradeQuadActive = true;

		int nNumStars = SaveGame.CurrentNumCollectedStars;
		for (int i = 0; i < _Slots.Length; ++i)
		{
			if (_Slots[i] == null)
				continue;

			string strName = _Slots[i]._UpgradeName;
			int nLevel = GetUpgradeLevel(strName);
			_Slots[i].Init(nLevel, GetMaxUpgradeLevel(strName), this, nNumStars, nLevel < 0);
		}

		RefreshStars();

		GamePadSetFocus(GetDialogComponent("BtnClose"));
	}

	// After stars were spent every slot may have changed between can and can not.
	void RefreshSlots()
	{
		int nNumStars = SaveGame.CurrentNumCollectedStars;
		for (int i = 0; i < _Slots.Length; ++i)
		{
			if (_Slots[i] != null)
				_Slots[i].UpdateSlot(nNumStars);
		}

		RefreshStars();
	}

	void RefreshStars()
	{
		if (_TextNumStars != null)
			_TextNumStars.text = SaveGame.CurrentNumCollectedStars.ToString();
	}

	bool SpendStars(int nPrice)
	{
		if (SaveGame.CurrentNumCollectedStars < nPrice)
		{
			if (EventNotEnaughtStars != null)
				EventNotEnaughtStars();
			return false;
		}

		SaveGame.CurrentNumCollectedStars -= nPrice;
		SaveGame.StarsSpentInShop += nPrice;
		return true;
	}

	// Buying starts the production of the next level (or of the item itself).
	void EvBtnPlusPressed(ShopSlot coSlot)
	{
		string strName = coSlot._UpgradeName;
		if (TSingleton<UpgradeManager>.singleton.IsUpgradeCounterEnabled(strName))
			return;

		int nLevel = GetUpgradeLevel(strName);
		int nMaxLevel = GetMaxUpgradeLevel(strName);
		if (nLevel >= nMaxLevel)
			return;

		if (!SpendStars(coSlot.GetUpgradePrice(nLevel)))
			return;

		TSingleton<UpgradeManager>.singleton.StartUpgrade(strName, nLevel, nMaxLevel);

		// The tutorial's shield: its production countdown with the speed-up hint.
		if (strName == "Shield" && SaveGame.ShowTutorial != (int)TutorialMode.Normal && _TutorialDialogTimer != null)
			_TutorialDialogTimer.gameObject.SetActive(true);

		RefreshSlots();
	}

	// Pays for the rest of the production; UpgradeManager then ends it and raises the level.
	void EvBtnPlusNowPressed(ShopSlot coSlot)
	{
		string strName = coSlot._UpgradeName;
		if (!TSingleton<UpgradeManager>.singleton.IsUpgradeCounterEnabled(strName))
			return;

		if (!SpendStars(TSingleton<UpgradeManager>.singleton.GetCostUpgradeNow(strName)))
			return;

		TSingleton<UpgradeManager>.singleton.SpeedUpProduction(strName);

		RefreshSlots();
	}

	void EvBtnInfoPressed(ShopSlot coSlot)
	{
		if (coSlot._WeaponDetails != null)
			coSlot._WeaponDetails.SetActive(!coSlot._WeaponDetails.activeSelf);
	}

	void EvBtnClosePressed()
	{
		if (m_bLeaving)
			return;
		m_bLeaving = true;

		if (EventBtnClosePressed != null)
			EventBtnClosePressed();

		FadeScreen.EventEndShowing -= EvEndFadingToStage;
		FadeScreen.EventEndShowing += EvEndFadingToStage;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvEndFadingToStage()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToStage;

		// EvEndHiding hands over to the selector and clears the fade.
		m_bHidingToStage = true;
		HideDialog();
	}

	void EvBtnIAPPressed()
	{
		if (m_bLeaving)
			return;
		m_bLeaving = true;

		if (EventBtnIAPPressed != null)
			EventBtnIAPPressed();

		FadeScreen.EventEndShowing -= EvEndFadingToIAP;
		FadeScreen.EventEndShowing += EvEndFadingToIAP;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	void EvEndFadingToIAP()
	{
		FadeScreen.EventEndShowing -= EvEndFadingToIAP;

		HideDialog();
		TSingleton<DialogManager>.singleton.ShowDialog(_DialogIAP);
		TSingleton<FadeScreen>.singleton.Visible = false;
	}

	// UpgradeManager has raised the level: the slot shows it (with its sound).
	void EvUpgradeCompleted(string strUpgradeName)
	{
		if (strUpgradeName == "Shield" && SaveGame.UpgradeLevelShield > 0 && SaveGame.ShowTutorial != (int)TutorialMode.Normal)
		{
			// The tutorial ends with the first shield upgrade, as on a cloud sync.
			SaveGame.ShowTutorial = (int)TutorialMode.Normal;
		}

		int nNumStars = SaveGame.CurrentNumCollectedStars;
		for (int i = 0; i < _Slots.Length; ++i)
		{
			if (_Slots[i] != null && _Slots[i]._UpgradeName == strUpgradeName)
				_Slots[i].SetUpgradePoints(GetUpgradeLevel(strUpgradeName), 0, nNumStars);
		}

		RefreshSlots();
	}

	void EvShieldCompleted()
	{
		EvUpgradeCompleted("Shield");
	}

	void EvSingleShotCompleted()
	{
		EvUpgradeCompleted("SingleShot");
	}

	void EvDoubleShotCompleted()
	{
		EvUpgradeCompleted("DoubleShot");
	}

	void EvMagnetCompleted()
	{
		EvUpgradeCompleted("Magnet");
	}

	void EvMissileCompleted()
	{
		EvUpgradeCompleted("Missile");
	}

	void EvLaserCompleted()
	{
		EvUpgradeCompleted("Laser");
	}

	void EvEnergyShieldCompleted()
	{
		EvUpgradeCompleted("EnergyShield");
	}

	void EvMegaBombCompleted()
	{
		EvUpgradeCompleted("MegaBomb");
	}

	// The item names are UpgradeManager's; -1 is an item not bought yet.
	static int GetUpgradeLevel(string strUpgradeName)
	{
		switch (strUpgradeName)
		{
			case "Shield":			return SaveGame.UpgradeLevelShield;
			case "SingleShot":		return SaveGame.UpgradeLevelSingleShotFrequency;
			case "DoubleShot":		return SaveGame.UpgradeLevelDoubleShotFrequency;
			case "Magnet":			return SaveGame.UpgradeLevelMagnet;
			case "Missile":			return SaveGame.UpgradeLevelMissileShotFrequency;
			case "Laser":			return SaveGame.UpgradeLevelLaserEnergy;
			case "EnergyShield":	return SaveGame.UpgradeLevelEnergyShield;
			case "MegaBomb":		return SaveGame.UpgradeLevelMegaBomb;
		}
		Debug.LogError("DialogUpgradeShop: no upgrade " + strUpgradeName);
		return 0;
	}

	static int GetMaxUpgradeLevel(string strUpgradeName)
	{
		switch (strUpgradeName)
		{
			case "Shield":			return UpgradeManager._MaxUpgradeShieldLvl;
			case "SingleShot":		return UpgradeManager._MaxUpgradeSingleShotLvl;
			case "DoubleShot":		return UpgradeManager._MaxUpgradeDoubleShotLvl;
			case "Magnet":			return UpgradeManager._MaxUpgradeMagnetLvl;
			case "Missile":			return UpgradeManager._MaxUpgradeMissileLvl;
			case "Laser":			return UpgradeManager._MaxUpgradeLaserLvl;
			case "EnergyShield":	return UpgradeManager._MaxUpgradeEnergyShieldLvl;
			case "MegaBomb":		return UpgradeManager._MaxUpgradeMegaBombLvl;
		}
		return 0;
	}
	#endregion
}

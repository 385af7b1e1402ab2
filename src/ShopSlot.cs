/*
 * Drives one equipment row of the upgrade shop. Init stores the item's current and maximum upgrade
 * points, spawns its particle effects once and calls UpdateSlot. UpdateSlot picks one of four
 * looks (not owned yet, can upgrade, can't afford, full), or the timer look while UpgradeManager
 * reports a running upgrade counter for _UpgradeName. The component stays disabled except during
 * that countdown; then Update refreshes the timer every frame and calls UpdateSlot once the
 * counter stops. Points are kept as an initial count plus extra points and drawn as a row of
 * _MaxUpgradeVal quads per level, with level and effect progress kept in PlayerPrefsWrapper keys
 * built from _UpgradeName.
 */
using UnityEngine;

public class ShopSlot : MonoBehaviour
{
	public ShipEqipmentPrice _EquipmentPrice;
	/// <summary>
	/// Quads for the points within one level; UpdateQuadsColor indexes them up to _MaxUpgradeVal -
	/// 1, so the array needs at least that many entries.
	/// </summary>
	public Renderer[] _LvlUpgradeQuad;
    public Renderer _Icon;
	public Renderer _SlotBkg;
	public GameObject _SlotsRoot;
	public TextMesh _Name;
	public TextMesh _UpgradeLevelNo;
	public TextMesh _TextActionOff;
	public TextMesh _TextPriceOff;
	public Renderer _StarOff;
	public TextMesh _TextActionOn;
	public TextMesh _TextPriceOn;
	public Renderer _StarOn;
	/// <summary>
	/// Key for UpgradeManager lookups, the dialog's quad materials and the PlayerPrefs keys "Quad"
	/// + name + "JC" and "Quad" + name + "JUL".
	/// </summary>
	public string _UpgradeName;
	public TButton _BtnInfo;
	public TButton _BtnPlus;
	public TButton _BtnPlusNow;
	public TextMesh _Timer;
	public TextMesh _CostUpgradeNow;
	public GameObject	_DiscountAvailable;
	public AudioClip _SfxUpgraded;
    public AudioClip _SfxEquipped;
	public Transform _LevelUpPivot;
	public GameObject _LevelUpFx;
    public GameObject _WeaponDetails;
	// Ring indicatuing the upgrade progress
	public Renderer _UpgradingProgressRing;

	// BlinkRenderer for adding / removing from loadout
	public BlinkRenderer _AnimEquip;

	/// <summary>
	/// Added to the struck-out price and star widths when SetSale scales _SaleLine.
	/// </summary>
	public float _SaleLineExtraLength = 0.5f;
	public GameObject _PriceBeforeSaleRoot;
	public Transform _SaleLine;
	public TextMesh _PriceBeforeSale;
	public Renderer _MaterialSaleStar;
	/// <summary>
	/// Gap left between the current price text and the struck-out price in SetSale.
	/// </summary>
	public float _TxtSaleOffset = 2.0f;

	/// <summary>
	/// Blink colors for the equip animation: the Equip pair is used while m_nInitUpgradePoints is
	/// -1, the Upgrade pair otherwise; _ColorItemActive is restored when the blink stops.
	/// </summary>
	public Color _ColorItemEquipActive = Color.white;
    public Color _ColorItemEquipNotActive = Color.white;
    public Color _ColorItemUpgradeActive = Color.white;
    public Color _ColorItemUpgradeNotActive = Color.white;
    public Color _ColorItemActive = Color.white;
	
	bool m_bIsEquip;
	/// <summary>
	/// Points added on top of m_nInitUpgradePoints; UpdateQuadsColor paints them with the dialog's
	/// added material.
	/// </summary>
	int m_nExtraPoints;
	/// <summary>
	/// Negative means the item is not owned yet (equip state, activation price); AddExtraPoint
	/// turns it into 0.
	/// </summary>
	int m_nInitUpgradePoints;
	int m_nMaxUpgradePoints;

	ParticleSystem[] m_tFxJustCompleted;

	ParticleSystem[] m_tFxUpgradeLevelUp;

	/// <summary>
	/// Lets the just-completed effect play once; cleared when it plays and set again by
	/// DisableFxJustCompleted and InitTimer.
	/// </summary>
	bool m_bCanShowFXJustCompleted = true;
	/// <summary>
	/// Multiplier applied to every price in GetUpgradePrice; Init overwrites it with CardsManager's
	/// shop modifier.
	/// </summary>
	float m_fCardPriceModificator = 1.0f;

	DialogUpgradeShop m_CODialog;



	public float CardPriceModificator
	{
		get { return m_fCardPriceModificator; }
		set { m_fCardPriceModificator = value; }
	}
	
	public bool Visible
	{
		// activeSelf reports the object's own flag, so this can be true while a parent is
		// inactive.
		get { return gameObject.activeSelf; }
		set { gameObject.SetActive(value); }
	}
	
	void Awake()
	{
		// Starts disabled so Update runs only after UpdateSlot sees a running upgrade counter.
		enabled = false;
	}

	public void Init(int nCurrentUpgradePoints, int nMaxUpgradePoints, DialogUpgradeShop coDialog, int nNumStars, bool bIsEquip)
	{
		m_fCardPriceModificator = CardsManager.singleton.ShopPriceModificator;
		m_bIsEquip = bIsEquip;
		m_nInitUpgradePoints = nCurrentUpgradePoints;
		m_nMaxUpgradePoints = nMaxUpgradePoints;
		m_nExtraPoints = 0;

		m_CODialog = coDialog;

		// The null checks make repeated Init calls reuse the spawned effects instead of
		// instantiating new copies.
		if (m_tFxJustCompleted == null)
		{
			GameObject tutObject = Instantiate(coDialog._TutorialFxJustCompleted) as GameObject;
			tutObject.transform.parent = transform;

			m_tFxJustCompleted = tutObject.GetComponentsInChildren<ParticleSystem>();
		}

		if (m_tFxUpgradeLevelUp == null)
		{
			GameObject tutObject = (GameObject)Instantiate(_LevelUpFx);
			tutObject.transform.parent = _LevelUpPivot;
			tutObject.transform.localPosition = Vector3.zero;
			tutObject.transform.localRotation = Quaternion.identity;

			m_tFxUpgradeLevelUp = tutObject.GetComponentsInChildren<ParticleSystem>();
		}

		// Must come last: UpdateSlot reads the points, dialog and price modifier stored above.
		UpdateSlot(nNumStars);
	}

	private void ActivateFxJustCompleted(Vector3 vPos)
	{
		if (m_tFxJustCompleted != null && m_tFxJustCompleted.Length > 0)
		{
			// Only the first system's transform is moved to vPos; the rest are played where they
			// are.
			m_tFxJustCompleted[0].transform.position = vPos;

			for (int i = 0; i < m_tFxJustCompleted.Length; ++i)
			{
				m_tFxJustCompleted[i].Play();
			}
		}
	}

	public void DisableFxJustCompleted()
	{
		if (m_tFxJustCompleted != null)
		{
			for (int i = 0; i < m_tFxJustCompleted.Length; ++i)
			{
				m_tFxJustCompleted[i].Stop();
			}
		}

		m_bCanShowFXJustCompleted = true;
	}

	private void ActivateFxUpgradeLevelUp()
	{
		if (m_tFxUpgradeLevelUp != null && m_tFxUpgradeLevelUp.Length > 0)
		{
			for (int i = 0; i < m_tFxUpgradeLevelUp.Length; ++i)
			{
				m_tFxUpgradeLevelUp[i].Play();
			}
		}
	}

	#region Update
	void Update()
	{
		// Re-checked every frame; once the counter has stopped, the else branch redraws the slot
		// with the saved star count, and UpdateSlot keeps the component disabled.
		enabled = UpgradeManager.singleton.IsUpgradeCounterEnabled(_UpgradeName);
		
		if (enabled)
			UpdateTimer();
		else
			UpdateSlot(SaveGame.CurrentNumCollectedStars);
	}
	
	public void UpdateQuadsColor()
	{
	    // A stored 1 means the current point has just completed; the quad at Index is then
	    // highlighted.
	    bool bJustCompleted = PlayerPrefsWrapper.GetInt("Quad" + _UpgradeName + "JC", 0) == 1;

		int nCurrentUpgradePoints = m_nInitUpgradePoints;
		// While the equip animation is not blinking, one point is taken off before rounding so an
		// exact multiple still shows a full row: with _MaxUpgradeVal 5 and 5 points, 4 rounds to
		// 0, the level text stays hidden and all five quads are active; without this step 5 would
		// show level 2 with an empty row.
		if (_AnimEquip && !_AnimEquip.IsBlinking)
		{
			nCurrentUpgradePoints = Mathf.Max(0, nCurrentUpgradePoints - 1);
		}

		// Integer division rounds down to the first point of the current level, e.g. 7 points with
		// _MaxUpgradeVal 5 gives 5.
		nCurrentUpgradePoints = nCurrentUpgradePoints / GlobalGameData.singleton._MaxUpgradeVal * GlobalGameData.singleton._MaxUpgradeVal;

		// Quad of the last point reached, counting extras: 7 points and no extras give (7 - 1) % 5
		// = 1.
		int Index = Mathf.Max(0, (m_nInitUpgradePoints + m_nExtraPoints) - 1) % GlobalGameData.singleton._MaxUpgradeVal;

		// True when the level saved under the JUL key is below the current level, so the level-up
		// effect below fires once per new level, even across sessions.
		bool bIncreaseLvlCount = PlayerPrefsWrapper.GetInt("Quad" + _UpgradeName + "JUL", 0) < nCurrentUpgradePoints/GlobalGameData.singleton._MaxUpgradeVal;

		if (nCurrentUpgradePoints/GlobalGameData.singleton._MaxUpgradeVal < 1)
		{
			_UpgradeLevelNo.gameObject.SetActive(false);
		}
		else
		{	
			_UpgradeLevelNo.gameObject.SetActive(true);

			// Shown one above the number of completed levels, so the first level (no text) is
			// followed by "2".
			_UpgradeLevelNo.text = (nCurrentUpgradePoints/GlobalGameData.singleton._MaxUpgradeVal + 1).ToString();
		}
	
		if (bIncreaseLvlCount && (nCurrentUpgradePoints % GlobalGameData.singleton._MaxUpgradeVal) == 0  && nCurrentUpgradePoints >= GlobalGameData.singleton._MaxUpgradeVal)
		{
			PlayerPrefsWrapper.SetInt("Quad" + _UpgradeName + "JUL", nCurrentUpgradePoints/GlobalGameData.singleton._MaxUpgradeVal);

			ActivateFxUpgradeLevelUp();
		}

		// The counter walks from the level start through the row: points below the initial count
		// are active, the next m_nExtraPoints are added, the rest not active. With level start 5,
		// init 7 and 1 extra: quads 0-1 active, 2 added, 3-4 not active.
		for (int i = 0; i < GlobalGameData.singleton._MaxUpgradeVal; ++i)
		{
			if (nCurrentUpgradePoints < m_nInitUpgradePoints)
			{
				_LvlUpgradeQuad[i].material = m_CODialog.GetMaterialQuadActive(_UpgradeName, i);
			}
			else if (nCurrentUpgradePoints < m_nInitUpgradePoints + m_nExtraPoints)
			{
				_LvlUpgradeQuad[i].material = m_CODialog.GetMaterialQuadAdded(_UpgradeName);
			}
			else
			{
				_LvlUpgradeQuad[i].material = m_CODialog.GetMaterialQuadNotActive(_UpgradeName);
			}

			++nCurrentUpgradePoints;
		}

		if (bJustCompleted)
		{
			_LvlUpgradeQuad[Index].material = m_CODialog.GetMaterialQuadAdded(_UpgradeName);
			// The effect is skipped while an upgrade is counting and plays once until
			// DisableFxJustCompleted re-arms it.
			if (m_bCanShowFXJustCompleted && !UpgradeManager.singleton.IsUpgradeCounterEnabled(_UpgradeName))
			{
				ActivateFxJustCompleted(_LvlUpgradeQuad[Index].transform.position);

				m_bCanShowFXJustCompleted = false;
			}
		}
		else
		{
			DisableFxJustCompleted();
		}
	}

	public void AddExtraPoint(int nNumStars)
	{
		// Buying an unowned item only moves it to 0 points (equipped); later calls add extra
		// points.
		if (m_nInitUpgradePoints < 0)
		{
			m_nInitUpgradePoints = 0;
		}
		else
		{
			++m_nExtraPoints;
		}

		UpdateSlot(nNumStars);
	}

	public void SetUpgradePoints(int nInitUpgradePoints, int nExtraPoints, int nNumStars)
	{
		// Play the upgraded sound
		AudioClip audioClip = (nInitUpgradePoints == 0) ? _SfxEquipped : _SfxUpgraded;
		// Zero initial points plays the equip clip instead; either clip plays at the world origin
		// with the game's sfx volume.
		AudioSource.PlayClipAtPoint(audioClip, Vector3.zero, GameSettings.SfxVolume);

		m_nInitUpgradePoints = nInitUpgradePoints;
		m_nExtraPoints = nExtraPoints;

		UpdateSlot(nNumStars);
	}
	
	public void SetFull(int nNumStars, int nMaxPoints)
	{
		m_nInitUpgradePoints = nMaxPoints;
		m_nExtraPoints = 0;
		
		UpdateSlot(nNumStars);
	}

	public void RemoveExtraPoint(int nNumStars)
	{
		--m_nExtraPoints;

		UpdateSlot(nNumStars);
	}

	public void UpdateSlot(int nNumStars)
	{
		_DiscountAvailable.SetActive(_EquipmentPrice.IsDiscountAvailable);

		// A running counter wins over everything; otherwise a negative initial count means equip,
		// a total below the maximum means upgrade, and anything else is full.
		if (!UpgradeManager.singleton.IsUpgradeCounterEnabled(_UpgradeName))
		{
			enabled = false;
	
			if (_BtnPlusNow)
			{	
				_BtnPlusNow.Visible = false;
			}
			
			if (m_nInitUpgradePoints < 0)
			{
				InitEquip(nNumStars);
			}
			else if (m_nInitUpgradePoints + m_nExtraPoints < m_nMaxUpgradePoints)
			{
				// The price is indexed by the total, i.e. the next point to buy: with 3 initial
				// and 1 extra, price entry 4 is compared with the stars.
				if (GetUpgradePrice(m_nInitUpgradePoints + m_nExtraPoints) <= nNumStars)
				{
					InitActiveCanUpgrade();
				}
				else
				{
					InitActiveCanNotUpgrade();
				}
			}
			else
			{
				InitFull();
			}
		}
		else
		{		
			enabled = true;
			InitTimer();
		}
	}

	public int GetUpgradePrice(int nLvl)
	{
		// Negative levels mean the item is not owned and use the activation price; both are scaled
		// by the modifier and rounded, e.g. 120 * 0.75 = 90.
		if (nLvl >= 0)
			return Mathf.RoundToInt(_EquipmentPrice[nLvl] * m_fCardPriceModificator);
		return Mathf.RoundToInt(_EquipmentPrice.ActivationPrice * m_fCardPriceModificator);
	}

	public bool CanBuyUpgrade(int nNumStars, int nLvl)
	{
		return true;
	}
	
	void SetBtnPlusText(string strText, string strPrice, Color vPriceColor, Color vActionColor, Material _StarMaterial)
	{
		if (_TextActionOff)
		{
			_TextActionOff.text = strText;
			_TextActionOff.color = vActionColor;
		}

		if (_TextActionOn)
		{	
			_TextActionOn.text = strText;
			_TextActionOn.color = vActionColor;
		}

		if (_TextPriceOff)
		{	
			_TextPriceOff.text = strPrice;
			_TextPriceOff.color = vPriceColor;
		}

		if (_TextPriceOn)
		{	
			_TextPriceOn.text = strPrice;
			_TextPriceOn.color = vPriceColor;
		}

		// Only the Off star gets the material; _StarOn is not changed here.
		_StarOff.material = _StarMaterial;
	}
	
	void InitEquip(int nNumStars)
	{
		_BtnPlus.Visible = true;

		if (_AnimEquip)
		{
			_AnimEquip._Root.SetActive(false);
		}

		bool bCanUpgrade = GetUpgradePrice(m_nInitUpgradePoints + m_nExtraPoints) <= nNumStars;
	
		if (bCanUpgrade)
		{
			// m_nInitUpgradePoints is negative here, so the shown price is the activation price.
			SetBtnPlusText(LocalizationManager.singleton.GetText(m_CODialog._EquipTextID), GetUpgradePrice(m_nInitUpgradePoints).ToString(), m_CODialog._ColorBtnPlusTextEquip, m_CODialog._ColorBtnPlusTextUpgradeEquip, m_CODialog._MaterialBtnPlusStarEquip);

			// The struck-out price is twice the current one and shows only when the price object
			// reports a discount.
			SetSale(_EquipmentPrice.IsDiscountAvailable, GetUpgradePrice(m_nInitUpgradePoints) * 2, m_CODialog._ColorBtnPlusSale, m_CODialog._MaterialBtnPlusSale);
		}
		else
		{	
			if (_TextPriceOff)
			{	
				_TextPriceOff.gameObject.SetActive(true);
			}

			_StarOff.gameObject.SetActive(true);

			SetBtnPlusText(LocalizationManager.singleton.GetText(m_CODialog._EquipTextID), GetUpgradePrice(m_nInitUpgradePoints).ToString(), m_CODialog._ColorBtnPlusTextCanNotUpgrade, m_CODialog._ColorBtnPlusTextCanNotUpgrade, m_CODialog._MaterialBtnPlusStarCanNotUpgrade);

			SetSale(_EquipmentPrice.IsDiscountAvailable, GetUpgradePrice(m_nInitUpgradePoints) * 2, m_CODialog._ColorBtnPlusTextCanNotUpgrade, m_CODialog._MaterialBtnPlusStarCanNotUpgrade);

		}
		
		if (_BtnInfo)
		{
			_BtnInfo.Visible = true;
		}
		
		_BtnPlus.Enabled = bCanUpgrade;
		
		_Name.color = m_CODialog._ColorNameEquip;
		
		// Unowned items hide the quad row and level number.
		ShowSlots(false);

		SetMaterialSlotBgr(m_CODialog._MaterialSlotBkgCanNotUpgrade);
	}

	void InitActiveCanUpgrade()
	{
		_BtnPlus.Visible = true;

        if (_AnimEquip)
        {
            _AnimEquip.Stop();

            for (int i = 0; i < _AnimEquip._Renderer.Length; i++)
            {
                // Renderer.material gives this renderer its own material instance, so the color
                // reset doesn't change other objects sharing the material.
                _AnimEquip._Renderer[i].material.color = _ColorItemActive;
            }
        }

		if (_TextPriceOff)
		{
			_TextPriceOff.gameObject.SetActive(true);
		}
		
		_StarOff.gameObject.SetActive(true);
				
		// m_bIsEquip picks the equip wording even for an owned item; the price is for the next
		// point, initial plus extra.
		SetBtnPlusText(LocalizationManager.singleton.GetText(m_bIsEquip ? m_CODialog._EquipTextID : m_CODialog._UpgradeTextID), GetUpgradePrice(m_nInitUpgradePoints + m_nExtraPoints).ToString(), m_CODialog._ColorBtnPlusTextCanUpgrade, m_CODialog._ColorBtnPlusTextUpgradeCanUpgrade, m_CODialog._MaterialBtnPlusStarCanUpgrade);
		
		SetSale(_EquipmentPrice.IsDiscountAvailable, GetUpgradePrice(m_nInitUpgradePoints + m_nExtraPoints) * 2, m_CODialog._ColorBtnPlusSale, m_CODialog._MaterialBtnPlusSale);
		
		_BtnPlus.Enabled = true;
		
		if (_BtnInfo)
		{
			_BtnInfo.Visible = false;
		}
		
		_Name.color = m_CODialog._ColorNameCanUpgrade;
		
		// ShowSlots turns the level number on and UpdateQuadsColor then hides it again below one
		// full level, so this order matters.
		ShowSlots(true);

		UpdateQuadsColor();


		SetMaterialSlotBgr(m_CODialog._MaterialSlotBkgCanUpgrade);
	}
	
	void InitActiveCanNotUpgrade()
	{
		_BtnPlus.Visible = true;

		// Stop any equip animation
		if (_AnimEquip)
		{
			_AnimEquip.Stop();

			for (int i = 0; i < _AnimEquip._Renderer.Length; i++)
			{
				_AnimEquip._Renderer[i].material.color = _ColorItemActive;
			}
		}
				
		if (_TextPriceOff)
		{
			_TextPriceOff.gameObject.SetActive(true);
		}
		
		_StarOff.gameObject.SetActive(true);
				
		SetBtnPlusText(LocalizationManager.singleton.GetText(m_bIsEquip ? m_CODialog._EquipTextID : m_CODialog._UpgradeTextID), GetUpgradePrice(m_nInitUpgradePoints + m_nExtraPoints).ToString(), m_CODialog._ColorBtnPlusTextCanNotUpgrade, m_CODialog._ColorBtnPlusTextCanNotUpgrade, m_CODialog._MaterialBtnPlusStarCanNotUpgrade);
			
		SetSale(_EquipmentPrice.IsDiscountAvailable, GetUpgradePrice(m_nInitUpgradePoints + m_nExtraPoints) * 2, m_CODialog._ColorBtnPlusTextCanNotUpgrade, m_CODialog._MaterialBtnPlusStarCanNotUpgrade);
		
		// Same layout as the can-upgrade state but with greyed colors and a disabled button.
		_BtnPlus.Enabled = false;
		
		if (_BtnInfo)
		{
			_BtnInfo.Visible = false;
		}
		
		_Name.color = m_CODialog._ColorNameCanNotUpgrade;
		
		ShowSlots(true);

		UpdateQuadsColor();

		SetMaterialSlotBgr(m_CODialog._MaterialSlotBkgCanUpgrade);
	}
	
	void InitFull()
	{
		// Stop any upgrade animation
		if (_AnimEquip)
		{
			_AnimEquip.Stop();

			for (int i = 0; i < _AnimEquip._Renderer.Length; i++)
			{
				_AnimEquip._Renderer[i].material.color = _ColorItemActive;
			}
		}

		if (_TextActionOff)
		{	
			_TextActionOff.text = LocalizationManager.singleton.GetText(m_CODialog._FullTextID);
			_TextActionOff.color = m_CODialog._ColorBtnPlusTextFull;
		}

		if (_TextPriceOff)
		{
			_TextPriceOff.gameObject.SetActive(false);
		}
		
		_StarOff.gameObject.SetActive(false);

		// Full items drop the plus button; only the Off action text is changed.
		_BtnPlus.Visible = false;
		
		if (_BtnInfo)
		{
			_BtnInfo.Visible = false;
		}
		
		_Name.color = m_CODialog._ColorNameFull;
		
		ShowSlots(true);
		
		UpdateQuadsColor();

		SetMaterialSlotBgr(m_CODialog._MaterialSlotBkgFull);
	}
	
	void InitTimer()
	{
		m_bCanShowFXJustCompleted = true;
		// Clearing the JC flag keeps a just-completed highlight from showing while the next
		// upgrade counts down.
		PlayerPrefsWrapper.SetInt("Quad" + _UpgradeName + "JC", 0);
		DisableFxJustCompleted();

		_BtnPlus.Visible = false;

		if (_BtnPlusNow)
		{	
			_BtnPlusNow.Visible = true;
		}
		
		if (_BtnInfo)
		{
			_BtnInfo.Visible = false;
		}

		if (_Timer)
		{
			if (_AnimEquip != null && !_AnimEquip.IsBlinking)
			{
				_AnimEquip._Root.SetActive(true);
				// -1 initial points is the equip case and gets the equip blink colors.
				_AnimEquip.StartAnim(m_nInitUpgradePoints == -1 ? _ColorItemEquipActive : _ColorItemUpgradeActive, m_nInitUpgradePoints == -1 ? _ColorItemEquipNotActive : _ColorItemUpgradeNotActive);
			}
	
			_Timer.text = UpgradeManager.singleton.GetTextProductionTimeLeft(_UpgradeName);
		
			int nCostNow = UpgradeManager.singleton.GetCostUpgradeNow(_UpgradeName);
			_CostUpgradeNow.text = nCostNow.ToString();

			// The instant-finish button is enabled only when the saved star count covers the cost.
			if (nCostNow <= SaveGame.CurrentNumCollectedStars)
			{
				_CostUpgradeNow.color = m_CODialog._ColorBtnPlusTextCanUpgrade;
				_BtnPlusNow.Enabled = true;
			}
			else
			{
				_BtnPlusNow.Enabled = false;
				_CostUpgradeNow.color = m_CODialog._ColorBtnPlusTextCanNotUpgrade;
			}

			// UpdateQuadsColor below repaints every quad, so this upgrading look shows again from
			// the first UpdateTimer call.
			UpdateUpgradingQuad(m_CODialog.UpgradeQuadActiveMaterial);

			if (_UpgradingProgressRing)
			{			
				// The offset is 0.5 minus the remaining fraction: all time left gives -0.5, half
				// left gives 0, so the ring texture slides as time runs out.
				_UpgradingProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - UpgradeManager.singleton.GetProductionTimeLeft01(_UpgradeName), 0));
			}
		}

		// Unowned items being equipped keep the slots hidden and the not-upgradable background.
		if (m_nInitUpgradePoints >= 0)
		{		
			ShowSlots(true);
			UpdateQuadsColor();
		}
		else
		{
			ShowSlots(false);
			SetMaterialSlotBgr(m_CODialog._MaterialSlotBkgCanNotUpgrade);
		}
	}
	
	void UpdateTimer()
	{
		// Per-frame version of InitTimer's timer block; it does not touch slot visibility or the
		// just-completed flag.
		if (_Timer)
		{
			// If upgrade animation is done, set us to active animation again
            if (_AnimEquip != null && !_AnimEquip.IsBlinking)
            {
				_AnimEquip._Root.SetActive(true);
                _AnimEquip.StartAnim(m_nInitUpgradePoints == -1 ? _ColorItemEquipActive : _ColorItemUpgradeActive, m_nInitUpgradePoints == -1 ? _ColorItemEquipNotActive : _ColorItemUpgradeNotActive);
            }

			_Timer.text = UpgradeManager.singleton.GetTextProductionTimeLeft(_UpgradeName);
			int nCostNow = UpgradeManager.singleton.GetCostUpgradeNow(_UpgradeName);
			_CostUpgradeNow.text = nCostNow.ToString();

			if (nCostNow <= SaveGame.CurrentNumCollectedStars)
			{
				_CostUpgradeNow.color = m_CODialog._ColorBtnPlusTextCanUpgrade;
				_BtnPlusNow.Enabled = true;
			}
			else
			{
				_BtnPlusNow.Enabled = false;
				_CostUpgradeNow.color = m_CODialog._ColorBtnPlusTextCanNotUpgrade;
			}

			UpdateUpgradingQuad(m_CODialog.UpgradeQuadActiveMaterial);

			if (_UpgradingProgressRing)
			{			
				_UpgradingProgressRing.material.SetTextureOffset("_MainTex", new Vector2(0.5f - UpgradeManager.singleton.GetProductionTimeLeft01(_UpgradeName), 0));
			}
		}
	}

	public void UpdateUpgradingQuad(bool bActive)
	{
		// Only for an owned, not-full item while the instant-finish button is showing.
		if (_BtnPlusNow.Visible && m_nInitUpgradePoints >= 0 && m_nInitUpgradePoints + m_nExtraPoints < m_nMaxUpgradePoints)
		{
			// Position within the row: with _MaxUpgradeVal 5, 7 initial and 0 extra points, index
			// 2, the third quad, is the one being upgraded.
			int nModulatedUpgradeState = m_nInitUpgradePoints % GlobalGameData.singleton._MaxUpgradeVal + m_nExtraPoints;

			// bActive chooses between the upgrading and the not-active material; the callers here
			// pass the dialog's UpgradeQuadActiveMaterial.
			if (bActive)
			{
				_LvlUpgradeQuad[nModulatedUpgradeState].material  = m_CODialog.GetMaterialQuadUpgrading(_UpgradeName);
			}
			else
			{
				_LvlUpgradeQuad[nModulatedUpgradeState].material  = m_CODialog.GetMaterialQuadNotActive(_UpgradeName);
			}
		}
	}
	#endregion
	
	public void ShowSlots(bool bVisible)
	{
		_SlotsRoot.SetActive(bVisible);
		// The level number shares the slots' visibility here; UpdateQuadsColor may hide it again.
		_UpgradeLevelNo.gameObject.SetActive(bVisible);
	}

	public void SetMaterialSlotBgr(Material coMaterial)
	{
		_SlotBkg.material = coMaterial;
	}

	public void SetSale(bool bVisible, int nPriceBeforeSale, Color _ColorBtnPlus, Material coMaterialStarBtnPlus)
	{
		// if nothing to show hide them
		_PriceBeforeSaleRoot.SetActive(bVisible);

		if (bVisible)
		{
			_PriceBeforeSale.text	= nPriceBeforeSale.ToString();
			//Calculate the size of the Sale sign.
			float NoSaleTagWidth = 2 * _PriceBeforeSale.renderer.bounds.extents.x;
			// The line spans text width plus star width plus _SaleLineExtraLength; only the x
			// scale changes.
			_SaleLine.localScale = new Vector3(NoSaleTagWidth + _MaterialSaleStar.bounds.extents.x * 2 + _SaleLineExtraLength, _SaleLine.localScale.y, _SaleLine.localScale.z);
		
			if (_TextPriceOff)
			{	
				_TextPriceOff.color = _ColorBtnPlus;
			}

			if (_TextPriceOn)
			{			
				_TextPriceOn.color = _ColorBtnPlus;
			}

			if (_TextPriceOff)
			{	
				Vector3 vSalePriceTextPos = _PriceBeforeSaleRoot.transform.position;
				// Places the struck-out price left of the current price: its x is the price text x
				// minus that text's width minus _TxtSaleOffset; the On text is used only when
				// there is no Off text.
				vSalePriceTextPos.x = _TextPriceOff.transform.position.x - _TextPriceOff.renderer.bounds.extents.x*2 - _TxtSaleOffset;
				_PriceBeforeSaleRoot.transform.position = vSalePriceTextPos;
			}
			else if (_TextPriceOn)
			{	
				Vector3 vSalePriceTextPos = _PriceBeforeSaleRoot.transform.position;
				vSalePriceTextPos.x = _TextPriceOn.transform.position.x - _TextPriceOn.renderer.bounds.extents.x*2 - _TxtSaleOffset;
				_PriceBeforeSaleRoot.transform.position = vSalePriceTextPos;
			}

			// Overrides the star material set by SetBtnPlusText, since the callers run SetSale
			// after it.
			_StarOff.material = coMaterialStarBtnPlus;
		}
	}
}

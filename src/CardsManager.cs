/*
 * Tracks how many of each collectible card the player owns, decides whether and which card drops
 * during a game, animates a picked-up card to the HUD and then to screen centre, and turns the
 * owned counts into gameplay modifiers. Awake loads the counts and luck counters from secure prefs
 * and subscribes to stage, dialog and cloud events. Starting a stage rebuilds the set of droppable
 * cards. CheckIfCanSpawnCard and CreateRandomCard choose the drop, EvCardCollected flies its icon,
 * and EvStageCompleted starts ShowCollectedCard, which stores the new count. Luck counters grow
 * after games without a card and reset once one is chosen. The modifier properties index fixed IDs
 * CCard1 to CCard24, so the dictionary indexer throws if any of them is missing from _AllCards.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Diagnostics;

public class CardsManager : TSingleton<CardsManager>
{
    /// <summary>
    /// Builds the key "CCard24" in LastCardCollected and keeps card number 24 out of the
    /// AddAwardedCard fallback.
    /// </summary>
    public const int NUM_CARDS = 24;

    /// <summary>
    /// Seconds EvStageCompleted passes to ShowCollectedCard as its wait before the showcase starts.
    /// </summary>
    public float _DelayShowingCard = 0.5f;
    /// <summary>
    /// Durations in seconds of the icon flight and of the showcase move to screen centre.
    /// </summary>
    public float _TimeMovingCard = 1f;
    public float _TimeShowingCard = 1f;

    public GameObject               _PrefabMovingCollectedCard;
    public GameObject               _PrefabShowingCollectedCard;
    public GameObject               _PrefabSfxCollecedCard;
    /// <summary>
    /// Added to the top-left corner of the GUI camera to give the HUD slot the icon flies to; its z
    /// alone also sets the depth of the icon's start point.
    /// </summary>
    public Vector3                  _IconOffset;
    /// <summary>
    /// Scales GUICamera.NarrowScreenCameraOffset before it is added to the HUD slot position.
    /// </summary>
    public float                    _OffsetIphoneX;
    /// <summary>
    /// Added to the screen-centre world point to give the showcase card's final position.
    /// </summary>
    public Vector3                  _CompletedOffset;
    public TCard[]                  _AllCards;

    [HeaderAttribute ("Luck Settings")]
    public float    _ExtraLuckFromBadLuck = 0.1f;
    public float    _MaxExtraLuckFromBadLuck = 0.5f;
    /// <summary>
    /// Added per finished game without a card while active, up to the cap; with 0.005 and 0.6 that
    /// takes 120 games.
    /// </summary>
    public float    _ExtraLuckFromGamesWithoutCards = 0.005f;
    public float    _MaxExtraLuckFromGamesWithoutCards = 0.6f;
    /// <summary>
    /// Once this many games pass without a card, CheckIfCanSpawnCard forces the chance to 1 and
    /// GetRandomCard drops its threshold to 0.
    /// </summary>
    public int      _MaxNumGamesWithoutCard = 100;

    [SerializeField]
    public Sprite[] _CardIconss;

    public Color    _GoldTextColor;
    public Color    _GoldIconColor;
    
    /// <summary>
    /// Every card keyed by its ID with its owned count; filled once in Awake.
    /// </summary>
    private Dictionary<string, CardData>    m_vAllCardsData = new Dictionary<string, CardData>();
    /// <summary>
    /// Cards that can drop in the current game, rebuilt on each stage start; a card leaves this set
    /// once it reaches its maximum count.
    /// </summary>
    private Dictionary<string, TCard>       m_vCardsAvailable = new Dictionary<string, TCard>();
    /// <summary>
    /// Cards already at their maximum count; only its size is used, to decide whether card 24 may
    /// drop.
    /// </summary>
    private Dictionary<string, TCard>       m_vCardsAllCollected = new Dictionary<string, TCard>();

    private bool            m_bActive = false; // turn it on after passing level3 
    /// <summary>
    /// Set when GetRandomCard picks a card, which limits each game to one card; cleared at game end
    /// and stage start.
    /// </summary>
    private bool            m_bCardCreatedOnStage = false;

    /// <summary>
    /// Set when the player touches the bonus card; EvStageCompleted shows the card only if this is
    /// set and a card was created.
    /// </summary>
    private bool            m_bCollectedCard = false;
    /// <summary>
    /// One tween and one object are shared by the icon flight and the showcase; each new step
    /// removes the previous tween first.
    /// </summary>
    private GoTween         m_COCardTween;
    private GameObject      m_GOCollectedCard;
    private TCard           m_COCreatedCard;

    /// <summary>
    /// These three luck values are read in Awake and written on pause and quit under "NGWC",
    /// "ELFGWC" and "ELFBL".
    /// </summary>
    private int             m_nNumGamesWithoutCard = 0;
    private float           m_fBoxExtraLuckFromGamesWithoutCard = 0.0f;
    private float           m_fCardsExtraLuckFromBadLuck = 0.0f;
    
    public static event Action                  EventMovingCardIconCompleted;
    public static event Action                  EventStartShowingCollectedCard;
    public static event Action                  EventShowingCollectedCardCompleted;
    public static event Action<CardData>        EventNewCardFromCloud;
    public static event Action<CardData>        EventCollectedCard;

    public bool IsActive
    {
        get { return m_bActive; }
        protected set { m_bActive = value; }
    }

    public bool IsCardCollected
    {
        get { return m_bCollectedCard; }
    }

    public bool WasCardCreated
    {
        get { return m_bCardCreatedOnStage; }
    }

    public bool LastCardCollected
    {
        // Reads the stored count for "CCard24" directly from prefs, not from m_vAllCardsData.
        get { return PlayerPrefsWrapper.GetIntSecure("CCard" + NUM_CARDS) > 0; }
    }

    public bool HasCollectedAnyCard
    {
        get {
            foreach (var item in m_vAllCardsData)
            {
                if (item.Value._NumCollected > 0)
                    return true;
            }
            return false;
        }
    }

    public int NumAvailableCards
    {
        get { return m_vCardsAvailable.Count; }
    }   


    public int HangarNumExtraSpace
    {
        // Counts of cards 1 to 3 add up; owning 2, 1 and 0 gives 3 extra spaces.
        get { return m_vAllCardsData["CCard1"]._NumCollected + m_vAllCardsData["CCard2"]._NumCollected + m_vAllCardsData["CCard3"]._NumCollected; }
    }

    public float HangarProductionSpeedModificator
    {
        // The combined modifiers are clamped to 0.9, so the multiplier stays between 0.1 and 1; a
        // sum of 0.3 gives 0.7 and a sum of 1.2 gives 0.1.
        get { return 1.0f - Mathf.Clamp(m_vAllCardsData["CCard4"].Modificator + m_vAllCardsData["CCard5"].Modificator + m_vAllCardsData["CCard6"].Modificator, 0.0f, 0.9f); }
    }

    public float UpgradeProductionSpeedModificator
    {
        get { return 1.0f - Mathf.Clamp(m_vAllCardsData["CCard7"].Modificator + m_vAllCardsData["CCard8"].Modificator + m_vAllCardsData["CCard9"].Modificator, 0.0f, 0.9f); }
    }

    public int NumExtraFirerates
    {
        get { return m_vAllCardsData["CCard10"]._NumCollected + m_vAllCardsData["CCard11"]._NumCollected + m_vAllCardsData["CCard12"]._NumCollected; }
    }

    public float MissileForceModificator
    {
        // A bonus multiplier of 1 plus the card's modifier; two copies with a value of 0.1 give
        // 1.2.
        get { return 1.0f + m_vAllCardsData["CCard13"].Modificator; }
    }

    public float LaserForceModificator
    {
        get { return 1.0f + m_vAllCardsData["CCard14"].Modificator; }
    }

    public float MegabombForceModificator
    {
        get { return 1.0f + m_vAllCardsData["CCard15"].Modificator; }
    }

    public float EnergyShieldTimeModificator
    {
        get { return 1.0f + m_vAllCardsData["CCard16"].Modificator; }
    }

    public float ShipRescueRangeModificator
    {
        get { return 1.0f + m_vAllCardsData["CCard17"].Modificator; }
    }

    public float ShopPriceModificator
    {
        // A discount multiplier; unlike the production modifiers it has no clamp.
        get { return 1.0f - m_vAllCardsData["CCard18"].Modificator; }
    }

    public bool HasHealthRegen
    {
        get { return m_vAllCardsData["CCard19"]._NumCollected > 0; }
    }

    public float HealthRegenSpeed
    {
        get { return m_vAllCardsData["CCard19"].Modificator; }
    }

    public int NumExtraEnergyShields
    {
        get { return m_vAllCardsData["CCard20"]._NumCollected; }
    }

    public int NumExtraLasers
    {
        get { return m_vAllCardsData["CCard21"]._NumCollected; }
    }

    public int NumExtraMegaBombs
    {
        get { return m_vAllCardsData["CCard22"]._NumCollected; }
    }

    public float ShipSpeedModificator
    {
        get { return 1.0f + m_vAllCardsData["CCard23"].Modificator; }
    }

    public bool HasShipExtraTexture
    {
        get { return m_vAllCardsData["CCard24"]._NumCollected > 0; }
    }

    /// <summary>
    /// Only the instance that ends up as the singleton loads data and subscribes; Dictionary.Add
    /// throws if two cards share an ID.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();
        
        if (TSingleton<CardsManager>.singleton == this)
        {
            for (int i = 0; i < _AllCards.Length; ++i)
            {
                m_vAllCardsData.Add(_AllCards[i]._CardID, new CardData(PlayerPrefsWrapper.GetIntSecure(_AllCards[i]._CardID), _AllCards[i]));
            }

            m_fBoxExtraLuckFromGamesWithoutCard = PlayerPrefsWrapper.GetFloatSecure("ELFGWC");
            m_nNumGamesWithoutCard = PlayerPrefsWrapper.GetIntSecure("NGWC");
            m_fCardsExtraLuckFromBadLuck = PlayerPrefsWrapper.GetFloatSecure("ELFBL");

            // Each subscription here is removed in OnDestroy under the same singleton check.
            BonusCard.EventCardCollected += EvCardCollected;
            Stage.EventGameCompleted += EvStageCompleted;
            Stage.EventGameOver += EvGameOver;
            DialogSelectStage.EventBtnStartStagePressed += EvBtnStartGamePressed;
            IDCloudManager.EventCardFromCloud += EvCardFromCloud;
            IDRefundator.EventCardFromCloud += EvCardFromCloud;
        }
    }

    protected override void OnDestroy()
    {
        if (TSingleton<CardsManager>.singleton == this)
        {
            BonusCard.EventCardCollected -= EvCardCollected;
            DialogSelectStage.EventBtnStartStagePressed -= EvBtnStartGamePressed;
            Stage.EventGameCompleted -= EvStageCompleted;
            Stage.EventGameOver -= EvGameOver;
            IDCloudManager.EventCardFromCloud -= EvCardFromCloud;
            IDRefundator.EventCardFromCloud -= EvCardFromCloud;
        }
        
        base.OnDestroy();
    }

    private void OnApplicationPause(bool bPause)
    {
        // Card counts are stored as soon as they change, so only the luck counters need saving
        // here.
        if (bPause)
        {
            PlayerPrefsWrapper.SetFloatSecure("ELFGWC", m_fBoxExtraLuckFromGamesWithoutCard);
            PlayerPrefsWrapper.SetIntSecure("NGWC", m_nNumGamesWithoutCard);
            PlayerPrefsWrapper.SetFloatSecure("ELFBL", m_fCardsExtraLuckFromBadLuck);
        }
    }

    private void OnApplicationQuit()
    {
        PlayerPrefsWrapper.SetFloatSecure("ELFGWC", m_fBoxExtraLuckFromGamesWithoutCard);
        PlayerPrefsWrapper.SetIntSecure("NGWC", m_nNumGamesWithoutCard);
        PlayerPrefsWrapper.SetFloatSecure("ELFBL", m_fCardsExtraLuckFromBadLuck);
    }

    public int GetNumCollectedCards(string strCardID)
    {
        // Unknown IDs return 0 instead of throwing.
        if (m_vAllCardsData.ContainsKey(strCardID))
        {
            return m_vAllCardsData[strCardID]._NumCollected;
        }
        return 0;
    }

    public CardData GetCollectedCards(int ID) 
    {
        // Builds the key from the card number, so 5 looks up "CCard5"; unknown numbers return
        // null.
        string strID = "CCard" + ID;
        if (m_vAllCardsData.ContainsKey(strID))
        {
            return m_vAllCardsData[strID];
        }
        return null;
    }

    /// <summary>
    /// Picks in two stages: a random threshold, lowered by the bad-luck bonus, filters the
    /// available cards, and then a weighted draw picks among those left. For example, a bonus of
    /// 0.2 and a roll of 0.5 give a threshold of 0.3. Cards weighted 0.4, 0.1 and 0.6 leave the
    /// first and third, with a sum of 1.0. A draw of 0.7 passes the running total 0.4 and stops at
    /// 1.0, on the third card. Returns null when nothing is available or nothing qualifies.
    /// </summary>
    public TCard GetRandomCard(EGameDifficulty eDifficulty)
    {
        if (m_vCardsAvailable.Count > 0)
        {
            List<TCard> vPotentiallyCards = new List<TCard>();
            
            float fRnd = m_nNumGamesWithoutCard < _MaxNumGamesWithoutCard ? Mathf.Clamp01(UnityEngine.Random.value - m_fCardsExtraLuckFromBadLuck) : 0.0f;
            foreach (var item in m_vCardsAvailable)
            {
                if (item.Value.GetProbability(eDifficulty) >= fRnd) 
                {
                    vPotentiallyCards.Add(item.Value);
                }
            }

            if (vPotentiallyCards.Count > 0)
            {
                float fProbabilitySum = 0.0f;
                for (int i = 0; i < vPotentiallyCards.Count; ++i)
                {
                    fProbabilitySum += vPotentiallyCards[i].GetProbability(GameSettings.SelectedDifficulty);
                }

                float fRandom = UnityEngine.Random.Range(0, fProbabilitySum);
                fProbabilitySum = 0.0f;
                for (int i = 0; i < vPotentiallyCards.Count; ++i)
                {
                    fProbabilitySum += vPotentiallyCards[i].GetProbability(GameSettings.SelectedDifficulty);

                    // Using <= means a draw equal to the full sum still lands on the last card.
                    if (fRandom <= fProbabilitySum)
                    {
                        // A successful pick marks this game's card and clears all three luck
                        // counters.
                        m_bCardCreatedOnStage = true;
                        m_nNumGamesWithoutCard = 0;
                        m_fBoxExtraLuckFromGamesWithoutCard = 0.0f;
                        m_fCardsExtraLuckFromBadLuck = 0.0f;

                        return vPotentiallyCards[i];
                    }
                }
            }
            else
            {
                // No card passed the threshold, so the bonus grows and lowers the next threshold.
                m_fCardsExtraLuckFromBadLuck = Mathf.Clamp(m_fCardsExtraLuckFromBadLuck + _ExtraLuckFromBadLuck, 0.0f, _MaxExtraLuckFromBadLuck);
            }
        }
        return null;
    }

    /// <summary>
    /// Grants one card outright, with no animation. It prefers non-gold cards below their maximum,
    /// then any card below its maximum except number 24, then card 24 only if it is not yet owned.
    /// The choice is uniform, and nothing happens when every list is empty.
    /// </summary>
    public void AddAwardedCard() 
    {
        List<TCard> vPotentiallyCards = new List<TCard>();
        for (int i = 0; i < _AllCards.Length; ++i)
        {
            if (!_AllCards[i].IsMaxNumber && _AllCards[i]._Gold == false)
                vPotentiallyCards.Add(_AllCards[i]);
        }

        if (vPotentiallyCards.Count == 0)
        {
            for (int i = 0; i < _AllCards.Length; ++i)
            {
                if (!_AllCards[i].IsMaxNumber && _AllCards[i]._CardNumber != NUM_CARDS)
                    vPotentiallyCards.Add(_AllCards[i]);
            }
        }

        if (vPotentiallyCards.Count == 0 && !HasShipExtraTexture)
        {
            vPotentiallyCards.Add(m_vAllCardsData["CCard24"]._Card);
        }

        if (vPotentiallyCards.Count > 0)
        {
            TCard COCard = vPotentiallyCards[UnityEngine.Random.Range(0, vPotentiallyCards.Count)];
            IncNumCollectedCard(COCard._CardID);
        }
    }

    public bool CreateRandomCard(EGameDifficulty eDifficulty) 
    { 
        // Only one card per game, and only once card drops are active; the chosen card waits in
        // m_COCreatedCard until collection.
        if (!WasCardCreated && IsActive)
        {
            m_COCreatedCard = GetRandomCard(eDifficulty);
            return m_COCreatedCard != null;
        }

        return false;
    }

    private void IncNumCollectedCard(string strCardId)
    {
        // Empty or unknown IDs and counts already at _MaxNumber are ignored without notice;
        // otherwise the new count is stored at once and EventCollectedCard fires.
        if (!string.IsNullOrEmpty(strCardId) && m_vAllCardsData.ContainsKey(strCardId) && (m_vAllCardsData[strCardId]._NumCollected + 1 <= m_vAllCardsData[strCardId]._Card._MaxNumber))
        {
            m_vAllCardsData[strCardId]._NumCollected++;
            PlayerPrefsWrapper.SetIntSecure(strCardId, m_vAllCardsData[strCardId]._NumCollected);

            if (EventCollectedCard != null) EventCollectedCard(m_vAllCardsData[strCardId]);
        }
    }

    /// <summary>
    /// Converts the pickup's world position to the screen and then into GUI camera space, and flies
    /// an icon from there to the HUD slot. Any earlier tween and icon are removed first, so only
    /// one icon exists. m_bCollectedCard is set even when no card was created, but then no icon is
    /// spawned.
    /// </summary>
    void EvCardCollected(BonusCard coCard)
    {
        TSingleton<SfxManager>.singleton.Play(_PrefabSfxCollecedCard);

        Vector3 PositionScreen = Camera.main.WorldToScreenPoint(coCard.Position);
        Vector3 PositionGUI = TSingleton<GUICamera>.singleton._GUICamera.ScreenToWorldPoint(PositionScreen) + new Vector3(0.0f, 0.0f, _IconOffset.z);
        Vector3 DestinationGUI = TSingleton<GUICamera>.singleton._GUICamera.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, 0.0f)) + _IconOffset + GUICamera.NarrowScreenCameraOffset*_OffsetIphoneX;

        if (m_COCardTween != null)
            Go.removeTween(m_COCardTween);

        if (m_GOCollectedCard)
            UnityEngine.Object.Destroy(m_GOCollectedCard);

        if (m_COCreatedCard != null)
        {
            m_GOCollectedCard = Instantiate(_PrefabMovingCollectedCard, PositionGUI, Quaternion.identity) as GameObject;
            m_COCardTween = Go.to(m_GOCollectedCard.transform,
                                  _TimeMovingCard,
                                  new GoTweenConfig().position(DestinationGUI, false).setEaseType(GoEaseType.QuadOut).onComplete(EvIconMovingCardCompleted));
        }

        m_bCollectedCard = true;
    }

    void EvIconMovingCardCompleted(AbstractGoTween coTween)
    {
        if (EventMovingCardIconCompleted != null) EventMovingCardIconCompleted();
    }
    
    /// <summary>
    /// Starts the showcase from the icon's current screen position, or from the HUD slot if the
    /// icon is gone, and tweens it to screen centre. Then it adds the card to the owned count,
    /// dresses the prefab if the card is still in the available set, and finally notifies the card.
    /// </summary>
    IEnumerator ShowCollectedCard(float fDelay)
    {
        //delay for one frame to give some OnDestroy time on stage3 to finish
        yield return null;


        // Listeners hear the start before the delay, so they can react while the wait runs.
        if (EventStartShowingCollectedCard != null) EventStartShowingCollectedCard();

        yield return new WaitForSeconds(fDelay);

        if (m_COCardTween != null)
            Go.removeTween(m_COCardTween);

        Vector3 PositionGUI;
        if (m_GOCollectedCard)
        {
            PositionGUI = TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(m_GOCollectedCard.transform.position);
            UnityEngine.Object.Destroy(m_GOCollectedCard);
        }
        else
        {
            PositionGUI = TSingleton<GUICamera>.singleton._GUICamera.ScreenToWorldPoint(new Vector3(0.0f, Screen.height, 0.0f)) + _IconOffset + GUICamera.NarrowScreenCameraOffset*_OffsetIphoneX;
            PositionGUI = TSingleton<GUICamera>.singleton._GUICamera.WorldToScreenPoint(PositionGUI);
        }
        

        m_GOCollectedCard = Instantiate(_PrefabShowingCollectedCard) as GameObject;
        CollectedCardIntro coIntroObject = m_GOCollectedCard.GetComponent<CollectedCardIntro>();
        // Places the card halfway between the showcase camera's clip planes; near 0.3 and far 1000
        // give a depth of 500.15.
        PositionGUI.z = coIntroObject._Camera.nearClipPlane + (coIntroObject._Camera.farClipPlane - coIntroObject._Camera.nearClipPlane)/2.0f;
        coIntroObject._MovingObject.position = coIntroObject._Camera.ScreenToWorldPoint(PositionGUI);

        Vector3 DestinationGUI = coIntroObject._Camera.ScreenToWorldPoint(new Vector3(Screen.width/2.0f, Screen.height/2.0f, PositionGUI.z)) + _CompletedOffset;
        m_COCardTween = Go.to(coIntroObject._MovingObject, 
                              _TimeShowingCard, 
                              new GoTweenConfig().position(DestinationGUI, false).setEaseType(GoEaseType.QuadOut).onComplete(EvMovingCardToShowCompleted));

        // The count is stored here, after the stage ends, not when the bonus card is touched.
        IncNumCollectedCard(m_COCreatedCard._CardID);

        // This is initializing awarded card
        if (m_vCardsAvailable.ContainsKey(m_COCreatedCard._CardID))
        {
            var coCard = m_GOCollectedCard.GetComponentInChildren<CollectedCardRotator>();
            coCard._Card.renderer.material.SetTexture("_MainTex", m_COCreatedCard.LoadTexture());
            // Each texture holds two card faces side by side; the x scale of 0.5 shows one half,
            // and 0.5 * _TextureOffset selects which, so an offset of 1 starts at x = 0.5.
            coCard._Card.renderer.material.SetTextureScale("_MainTex", new Vector2(0.5f, 0.835f));
            coCard._Card.renderer.material.SetTextureOffset("_MainTex", new Vector2(0.5f*m_COCreatedCard._TextureOffset, 0.165f));
            // Two-digit format, so card 7 shows "07".
            coCard._Number.text = m_COCreatedCard._CardNumber.ToString("00");
            coCard._Label.GetComponent<LocalizationTextMesh>()._TextID = m_COCreatedCard._DescriptionID;
            coCard._Label.text = TSingleton<LocalizationManager>.singleton.GetText(m_COCreatedCard._DescriptionID);

            Sprite spriteIcon = _CardIconss[m_COCreatedCard._IconID-1];
            coCard._Icon.renderer.material.SetTexture("_MainTex", spriteIcon.texture);
            // Converts the sprite's pixel rect into UV offset and scale on its atlas; a rect
            // starting at x 128 on a 512-wide texture gives an offset of 0.25.
            coCard._Icon.renderer.material.SetTextureOffset("_MainTex", new Vector2(spriteIcon.textureRect.xMin/spriteIcon.texture.width, spriteIcon.textureRect.yMin/spriteIcon.texture.height));
            coCard._Icon.renderer.material.SetTextureScale("_MainTex", new Vector2(spriteIcon.textureRect.width/spriteIcon.texture.width, spriteIcon.textureRect.height/spriteIcon.texture.height));

            // Gold cards swap the frame texture, tint the text and icon, and shift the offset of
            // the back texture.
            if (m_COCreatedCard._Gold)
            {
                coCard._Rewers.renderer.material.SetTextureOffset("_MainTex", new Vector2(0.5f, 0.167f));
                coCard._Frame.renderer.material.SetTexture("_MainTex", coCard._GoldFrameTexture);
                coCard._Label.color = _GoldTextColor;
                coCard._Number.color = _GoldTextColor;
                coCard._Icon.renderer.material.SetColor("_TintColor", _GoldIconColor);
                coCard._Icon.renderer.material.SetColor("_Color", _GoldTextColor);
            }

            // The text shader is replaced only after three frames have finished rendering.
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();

            coCard._Label.renderer.material.shader = coCard._TextShaderHack;
            coCard._Number.renderer.material.shader = coCard._TextShaderHack;

            // A card that reached its maximum is removed so it cannot drop again in this game.
            if (m_vCardsAvailable[m_COCreatedCard._CardID].IsMaxNumber)
            {
                m_vCardsAvailable.Remove(m_COCreatedCard._CardID);
            }
        }

        // Runs even when the card was no longer in the available set and so was not dressed.
        m_COCreatedCard.EvCollectedCard();
    }   

    void EvMovingCardToShowCompleted(AbstractGoTween coTween)
    {
        if (EventShowingCollectedCardCompleted != null) EventShowingCollectedCardCompleted();
    }

    /// <summary>
    /// Clears per-game state and rebuilds the droppable set from the selected stage type,
    /// difficulty and stage. The references are only dropped, not destroyed. Cards already at their
    /// maximum go to m_vCardsAllCollected rather than the available set.
    /// </summary>
    void EvBtnStartGamePressed()
    {
        m_bCardCreatedOnStage = false;
        m_bCollectedCard = false;
        m_COCardTween = null;
        m_GOCollectedCard = null;
        m_COCreatedCard = null;

        m_vCardsAvailable.Clear();
        m_vCardsAllCollected.Clear();

        for (int i = 0; i < _AllCards.Length; ++i)
        {
            if (_AllCards[i].IsAvailableAtStage(GameSettings.SelectedStageType, GameSettings.SelectedDifficulty, GameSettings.SelectedStage) && !_AllCards[i].IsMaxNumber)
            {
                m_vCardsAvailable.Add(_AllCards[i]._CardID, _AllCards[i]);
            }
            else if (_AllCards[i].IsMaxNumber)
            {
                m_vCardsAllCollected.Add(_AllCards[i]._CardID, _AllCards[i]);
            }
        }

        // Card 24 is withheld until every other card is at its maximum; with 24 cards, 23 must be
        // in m_vCardsAllCollected.
        if (m_vCardsAvailable.ContainsKey("CCard24") && m_vCardsAllCollected.Count < _AllCards.Length - 1)
        {
            m_vCardsAvailable.Remove("CCard24");
        }

        // Active depends on a plain, non-secure pref holding stage 3's status.
        IsActive = PlayerPrefsWrapper.GetInt("Stage3Status", 0) == ((int)StageData.EStageStatus.COMPLETED);
    }

    /// <summary>
    /// Zeros the counts in memory only; stored counts in prefs are not changed here.
    /// </summary>
    public void Reset()
    {
        for (int i = 0; i < _AllCards.Length; ++i)
        {
            m_vAllCardsData[_AllCards[i]._CardID]._NumCollected = 0;
        }
        IsActive = false;
    }

    public void ShowCard(bool bShow)
    {
        // The animator and particle emission are turned off whether the card is being shown or
        // hidden; only the active state follows bShow.
        if (m_GOCollectedCard)
        {
            Animator coAnimator = m_GOCollectedCard.GetComponentInChildren<Animator>();
            if (coAnimator)
                coAnimator.enabled = false;

            ParticleSystem[] arrParticles = m_GOCollectedCard.GetComponentsInChildren<ParticleSystem>();
            for (int i = 0; i < arrParticles.Length; ++i)
            {
                arrParticles[i].enableEmission = false;
            }

            m_GOCollectedCard.SetActive(bShow);
        }
    }

    void EvStageCompleted()
    {
        // The showcase needs both a touched bonus card and a created card.
        if (m_bCollectedCard && m_COCreatedCard != null)
            StartCoroutine(ShowCollectedCard(_DelayShowingCard));

        // extra box luck should be applied only befor creating new card
        if (IsActive && !WasCardCreated)
        {
            // The counter and the luck grow only for games that produced no card.
            m_nNumGamesWithoutCard++;
            m_fBoxExtraLuckFromGamesWithoutCard = Mathf.Clamp(m_fBoxExtraLuckFromGamesWithoutCard + _ExtraLuckFromGamesWithoutCards, 0.0f, _MaxExtraLuckFromGamesWithoutCards);
        }

        m_bCardCreatedOnStage = false;

        // Activation comes after the counting, so finishing normal stage 3 for the first time does
        // not count as a game without a card.
        if (GameSettings.SelectedStage == 3 &&
            GameSettings.SelectedStageType == GameSettings.EStageType.NORMAL)
        {
            IsActive = true;
        }
    }

    /// <summary>
    /// Same counting as a completed stage, but with no showcase and no activation.
    /// </summary>
    void EvGameOver()
    {
        // extra box luck should be applied only befor creating new card
        if (IsActive && !WasCardCreated)
        {
            m_nNumGamesWithoutCard++;
            m_fBoxExtraLuckFromGamesWithoutCard = Mathf.Clamp(m_fBoxExtraLuckFromGamesWithoutCard + _ExtraLuckFromGamesWithoutCards, 0.0f, _MaxExtraLuckFromGamesWithoutCards);
        }

        m_bCardCreatedOnStage = false;
    }

    void EvCardFromCloud(string strKey)
    {
        // The caller has already written the new count to prefs; this reloads it for known keys
        // only, with no max check and no change to the available set.
        if (!string.IsNullOrEmpty(strKey) && m_vAllCardsData.ContainsKey(strKey))
        {
            m_vAllCardsData[strKey]._NumCollected = PlayerPrefsWrapper.GetIntSecure(strKey);
            if (EventNewCardFromCloud != null) EventNewCardFromCloud(m_vAllCardsData[strKey]);
        }
    }

    public bool CheckIfCanSpawnCard(float fMinProb)
    {
        // After the game limit the chance becomes 1, so a spawn then depends only on the other
        // conditions.
        if (m_nNumGamesWithoutCard >= _MaxNumGamesWithoutCard)
            fMinProb = 1.0f;
        // The box bonus is added to the caller's chance; 0.1 with a bonus of 0.3 spawns when the
        // roll is 0.4 or less.
        if (IsActive && !WasCardCreated && NumAvailableCards > 0 && UnityEngine.Random.value <= fMinProb + m_fBoxExtraLuckFromGamesWithoutCard)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// Calls compile away unless ENABLE_DEBUG_CARDS is defined.
    /// </summary>
    [Conditional("ENABLE_DEBUG_CARDS")]
    public void Log(string strLog)
    {
        UnityEngine.Debug.Log(this.GetType().Name + " -> " + strLog);
    }
    
    /// <summary>
    /// Pairs a card definition with its owned count; the count changes on collection, cloud restore
    /// and Reset.
    /// </summary>
    public class CardData
    {
        public TCard    _Card;
        public int      _NumCollected = 0;

        public CardData(int nNumCollected, TCard coCard)
        {
            _NumCollected = nNumCollected;
            _Card = coCard;
        }

        public float Modificator
        {
            // Count times the card's value; three copies at 0.05 give 0.15, and zero copies give
            // 0.
            get { return _NumCollected * _Card.GetValue(); }
        }
    }
}

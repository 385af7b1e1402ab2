/*
 * Chooses, requests and shows ads for named placements in the game. Every placement keeps its own
 * list of ad network nodes, a refresh interval and an optional cap on ads per period. Awake builds
 * the placement table, creates one adapter component per network and prepares the selection
 * weights. After that, InitAds binds each node to its adapter and subscribes to the adapter
 * events. The static API looks placements up by name and sends them through ShowAd and
 * SelectAdapter, where the refresh interval, skip count and display count are applied. A placement
 * setup downloaded from the server is saved to secure player prefs and read back by Awake on a
 * later launch.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.Linq;
using System.Runtime.InteropServices;
using Prime31;
using System.Security.Cryptography;
using System.Globalization;

/// <summary>
/// Singleton that owns every ad placement and every adapter. State is held on the singleton
/// instance and in a few static flags, so the static methods do nothing until the singleton exists.
/// </summary>
public class IDAdsManager : TSingleton<IDAdsManager>
{
    /// <summary>
    /// Network kinds a placement node can name. The enum names double as adapter dictionary keys
    /// and as the whitelist for adapter names in the downloaded setup, so renaming a member breaks
    /// both lookups.
    /// </summary>
    public  enum            eAdsAdapterType
    {
        None            = 0,
        iAds            = 1,
        AdMob           = 2,
        Chartboost      = 3,
        Vungle          = 4,
        Supersonic      = 5,
        Flurry          = 6,
        Amazon          = 7,
        UnityAds        = 8,
        ChartboostVideo = 9,
        AdMobVideo      = 10,
        AdMobBanner     = 11,
        Offline         = 100,
    }
    
    /// <summary>
    /// One candidate network for a placement: which adapter to use, the ad ID to pass to it, and
    /// how strongly to prefer it.
    /// </summary>
    [System.Serializable]
    public  class                       AdsNode
    {
        #region properties
        public eAdsAdapterType          _Adapter;
        public string                   _AdID;
        /// <summary>
        /// Raw weight from the inspector or the downloaded setup. NormalizePriorities either scales
        /// it into a share of the placement's total or uses it as the sort key for queue order.
        /// </summary>
        [Range(0,1)]
        public float                    _Priority;
        /// <summary>
        /// Share of the placement's total weight, used by the weighted draw in SelectAdapter. It is
        /// set only for placements in random mode with more than one node, and is otherwise left at
        /// zero.
        /// </summary>
        [System.NonSerialized]
        public float                    _NormalizedPriority;

        /// <summary>
        /// Live adapter component for this node, assigned in InitializeLocation. It stays null when
        /// no adapter of that type was created, and every selection path skips null adapters.
        /// </summary>
        public IDAdsAdapter             Adapter
                                        { get { return m_Adapter; } 
                                          set { m_Adapter = value; } }
        #endregion
        
        #region members
        IDAdsAdapter                    m_Adapter;
        #endregion
        
        #region interface
        public string                   GetAdID ()
                                        {
                                            return _AdID;
                                        }
        #endregion
    }

    /// <summary>
    /// Settings and runtime state for one named ad placement, such as a banner slot or an
    /// interstitial break.
    /// </summary>
    [System.Serializable]
    public  class                       AdsLocation
    {
        #region properties
        public string                   _LocationName;
        /// <summary>
        /// True picks a node by weighted chance on each show. False uses nodes in descending
        /// priority order and takes the first one whose interstitial is ready.
        /// </summary>
        public bool                     _RandomAdapter = true;
        [HideInInspector]
        public AdsNode[]                _Adapters;
        public AdsNode[]                _AdaptersIPhone;
        public AdsNode[]                _AdaptersIPad;
        public AdsNode[]                _AdaptersAndroid;
        /// <summary>
        /// Minimum number of seconds between two shows, measured with Time.realtimeSinceStartup
        /// against _AdShowTime.
        /// </summary>
        public float                    _RefreshTime;
        public float                    _FirstAdDelay;
        public int                      _SkipAds;
        public bool                     _Banner;
        public bool                     _ManualInitialization;
        public int                      AdsLimit
                                        { get { return _AdsLimit; } }
        /// <summary>
        /// Maximum ads counted per restore period. Zero or less means unlimited, and AdsDisplayed
        /// then always clamps to zero.
        /// </summary>
        public int                      _AdsLimit;
        /// <summary>
        /// Number of hours since the last counted ad after which CheckForAds resets the count to
        /// zero.
        /// </summary>
        public int                      _HoursToRestoreAds;
        [System.NonSerialized]
        public IDAdsAdapter             _ActiveBannerAdapter;
        [System.NonSerialized]
        public string                   _ActiveBannerAdID;
        [System.NonSerialized]
        public IDAdsAdapter             _ActiveInterstitialAdapter;
        [System.NonSerialized]
        public string                   _ActiveInterstitialAdID;
        /// <summary>
        /// Realtime seconds of the last show. Many paths set it to now minus RefreshTime so that
        /// the next refresh check passes at once.
        /// </summary>
        [System.NonSerialized]
        public float                    _AdShowTime;
        /// <summary>
        /// Guards InitializeLocation, so that adapters are initialized only once per placement.
        /// </summary>
        [System.NonSerialized]
        public bool                     _Initialized;

        /// <summary>
        /// Display count clamped to the range from zero to AdsLimit. A change is saved at once,
        /// together with a minute-resolution timestamp, and CheckForAds uses that timestamp to
        /// decide when the count resets.
        /// </summary>
        public int                      AdsDisplayed
                                        { 
                                            get { return m_nAdsDisplayed; }
                                            set 
                                            {
                                                value = Mathf.Clamp(value, 0, AdsLimit);
                                                // Writes happen only on a real change. Setting zero
                                                // when the count is already zero leaves the stored
                                                // timestamp untouched.
                                                if (m_nAdsDisplayed != value)
                                                {
                                                    m_nAdsDisplayed = value;
                                                    Debug.Log("m_nAdsDisplayed: " + m_nAdsDisplayed);
                                                    PlayerPrefsWrapper.SetIntSecure(_LocationName + "_AdsDisplayed", m_nAdsDisplayed);
                                                    string sTime = DateTime.Now.ToString(m_sTimeFormat);
                                                    PlayerPrefsWrapper.SetStringSecure(_LocationName + "_AdsDisplayTime", sTime);
                                                    Debug.Log(_LocationName + "_AdsDisplayTime: " + sTime);
                                                }
                                            }
                                        }
        int                             m_nAdsDisplayed;

        public float                    RefreshTime
                                        { get { return _RefreshTime; } }
        #endregion
        
        #region members
        /// <summary>
        /// Minute-resolution format shared by the writer in AdsDisplayed and the parser in
        /// CheckForAds. Changing it makes older stored timestamps fail to parse, and the count then
        /// resets.
        /// </summary>
        string                          m_sTimeFormat = "yyyy/MM/dd/HH/mm";
        #endregion
        
        #region public
        /// <summary>
        /// Restores the display count from prefs, then resets it when the stored period has passed,
        /// when the year has changed, or when the stored time is missing or cannot be parsed.
        /// </summary>
        public void                     CheckForAds ()
                                        {
                                            // check last save time
                                            m_nAdsDisplayed = PlayerPrefsWrapper.GetIntSecure(_LocationName + "_AdsDisplayed", 0);
                                            // Assigned to the field directly, not through the
                                            // setter, so loading the value does not rewrite the
                                            // stored count or timestamp.
                                            m_nAdsDisplayed = Mathf.Min(m_nAdsDisplayed, AdsLimit);
                                            DateTime currTime = System.DateTime.Now;
                                            string sLastTime = PlayerPrefsWrapper.GetStringSecure(_LocationName + "_AdsDisplayTime", string.Empty);
                                            DateTime lastTime;
                                            if (DateTime.TryParseExact(sLastTime, m_sTimeFormat, null, DateTimeStyles.None, out lastTime))
                                            {
                                                // Minutes are counted from day of year, so a year
                                                // change cannot be compared that way and always
                                                // resets the count.
                                                if (currTime.Year != lastTime.Year)
                                                    AdsDisplayed = 0;
                                                else
                                                {
                                                    // Example: last show on day 10 at 22:30 gives
                                                    // (10*24+22)*60+30 = 15750, and now on day 11 at
                                                    // 01:15 gives 15915. The difference is 165 minutes,
                                                    // which is at least 120 when _HoursToRestoreAds is
                                                    // 2, so the count resets.
                                                    int nCurrMin = (currTime.DayOfYear * 24 + currTime.Hour) * 60 + currTime.Minute;
                                                    nCurrMin -= (lastTime.DayOfYear * 24 + lastTime.Hour) * 60 + lastTime.Minute;
                                                    if (nCurrMin >= _HoursToRestoreAds * 60)
                                                        AdsDisplayed = 0;
                                                }                                                
                                            }
                                            else
                                                AdsDisplayed = 0;
                                        }
        #endregion
    }

    #region unity members
    /// <summary>
    /// Placement setup URLs. Only the Android one is read, by UpdateAdsProviders.
    /// </summary>
    public string                       _AdsConfigURL_Android;
    public string                       _AdsConfigURL_iPad;
    public string                       _AdsConfigURL_iPhone;

    /// <summary>
    /// Placements set in the inspector. Awake replaces them with the stored downloaded setup when
    /// its version matches.
    /// </summary>
    public AdsLocation[]                _AdsLocations;

    [Header("Offline Ads")]
    public GameObject                   _OfflineAds;
    /// <summary>
    /// Device model names compared with SystemInfo.deviceModel, ignoring case, that switch the game
    /// to offline ads. Empty entries are ignored.
    /// </summary>
    public string[]                     _OfflineAdsDevicesFilter;

    // banner ads animations
    [Header("Banner Ads")]
    public AnimationCurve               _BannerSlideAnimIn;
    public AnimationCurve               _BannerSlideAnimOut;
    public float                        _BannerAnimTime;
    #endregion

    #region members
    /// <summary>
    /// Format version of the stored placement setup. UpdateAdsProviders writes it after a complete
    /// parse, and Awake only loads a stored setup whose saved version equals it.
    /// </summary>
    int                                 m_nAdsVersion = 3;
    /// <summary>
    /// Adapters keyed by their AdapterName. Nodes find their adapter through the enum name of
    /// _Adapter, so the two names must match.
    /// </summary>
    Dictionary<string, IDAdsAdapter>    m_AdaptersDict = new Dictionary<string, IDAdsAdapter>();
    /// <summary>
    /// Placements keyed by _LocationName. Every static API call resolves its placement here, and
    /// duplicate names make Awake throw.
    /// </summary>
    Dictionary<string, AdsLocation>     m_LocationsDict = new Dictionary<string, AdsLocation>();
    /// <summary>
    /// Placement whose interstitial is currently on screen. It lets the adapter finish and video
    /// events find the placement again, and it is cleared when the interstitial finishes.
    /// </summary>
    AdsLocation                         m_CurrentInterstitialLocation;
    /// <summary>
    /// Static, so the static properties can read these flags. m_bNoAds records removal of ads by
    /// purchase, and m_bAdsEnabled controls whether adapters may show interstitials.
    /// </summary>
    static bool                         m_bAdsEnabled;
    static bool                         m_bNoAds;
    /// <summary>
    /// Makes InitAds run only once, so event handlers are not subscribed twice.
    /// </summary>
    bool                                m_bInitialized;
    /// <summary>
    /// Enum member names. UpdateAdsProviders drops downloaded adapter entries whose names are not
    /// in this list.
    /// </summary>
    List<string>                        m_SupportedAdapters;
    public static bool                  _IsTablet = false;
    #endregion

    #region singleton
    /// <summary>
    /// Builds the whole ad setup once on the singleton instance. The steps run in this order: read
    /// the flags, load the stored setup, choose the adapters, register the placements, then
    /// normalize the weights. Duplicate instances skip all of it.
    /// </summary>
    protected override void         Awake ()
                                    {
                                        base.Awake ();

                                        if (this == singleton)
                                        {
                                            DontDestroyOnLoad(gameObject);

                                            // make list of supported adapters
                                            m_SupportedAdapters = new List<string>(Enum.GetNames(typeof(eAdsAdapterType)));

                                            // Every placement's active list starts from the
                                            // Android node list. A stored setup or the offline
                                            // override below may replace it.
                                            for (int a = 0; a < _AdsLocations.Length; a++)
                                                _AdsLocations[a]._Adapters = _AdsLocations[a]._AdaptersAndroid;

                                            // is ads enabled
                                            m_bNoAds = PlayerPrefsWrapper.GetIntSecure("IAP_RemoveAds", 0) != 0;
                                            // Removal by purchase takes precedence over the stored
                                            // enabled flag.
                                            m_bAdsEnabled = m_bNoAds ? false : (PlayerPrefsWrapper.GetIntSecure("AdsEnabled", 0) != 0);
                                            IDAdsAdapter.InterstitialEnabled = m_bAdsEnabled;

                                            // load configurations
                                            if (m_nAdsVersion == PlayerPrefsWrapper.GetIntSecure("AdsVersion", 0))
                                            {
                                                // Null means no stored setup or a failed read, and
                                                // the inspector placements are then kept.
                                                AdsLocation[] loadedLocations = LoadLocations();
                                                if (loadedLocations != null)
                                                    _AdsLocations = loadedLocations;
                                            }

                                            // init adapters
                                            string sDevice = SystemInfo.deviceModel.ToLower();
                                            // These values only feed the offline-ads device test
                                            // below, compared in lower case.
                                            string sGraphics = SystemInfo.graphicsDeviceName.ToLower();
                                            string sMachine = SystemInfo.processorType.ToLower();
                                            float fVersion = SystemManager.SystemVersion;

                                            bool bHackFilter = false;
                                            // The device test runs only when
                                            // SystemManager.SystemVersion is below 5.9. Otherwise
                                            // bHackFilter stays false and the normal networks are
                                            // created.
                                            if (fVersion < 5.9f)
                                            {
                                                bHackFilter = (sDevice.Contains("samsung") && sGraphics.Contains("adreno"));
                                                bHackFilter |= sMachine.Contains("x86");
                                                foreach (string sDeviceName in _OfflineAdsDevicesFilter)
                                                {
                                                    if (!string.IsNullOrEmpty(sDeviceName))
                                                        bHackFilter |= (sDeviceName.ToLower() == sDevice);
                                                }
                                            }

                                            // On matching devices every placement whose name
                                            // contains "StageSelector" gets a single offline node
                                            // with full priority, and only the offline adapter is
                                            // created in place of AdMob and Chartboost.
                                            if (bHackFilter)
                                            {
                                                for (int i = 0; i < _AdsLocations.Length; i++)
                                                {
                                                    if (_AdsLocations[i]._LocationName.Contains("StageSelector"))
                                                    {
                                                        List<AdsNode> nodes = new List<AdsNode>();
                                                        AdsNode node = new AdsNode();
                                                        node._Priority = 1f;
                                                        node._Adapter = eAdsAdapterType.Offline;
                                                        node._AdID = "default";
                                                        nodes.Add(node);
                                                        // Separate arrays are built for _Adapters and
                                                        // _AdaptersAndroid, so the two lists do not share
                                                        // one array.
                                                        _AdsLocations[i]._Adapters = nodes.ToArray();
                                                        _AdsLocations[i]._AdaptersAndroid = nodes.ToArray();
                                                    }
                                                }

                                                _OfflineAds.SetActive(true);
                                                // create new "Offline" ads
                                                CreateAdapter<IDAdsAdapter_Offline>();
                                            }
                                            else
                                            {
                                                // These nodes become live only because these
                                                // components exist. A node that names any other
                                                // network type gets a null Adapter in
                                                // InitializeLocation.
                                                CreateAdapter<IDAdsAdapter_AdMob>();
                                                CreateAdapter<IDAdsAdapter_Chartboost>();
                                            }

                                            // Created on every device, including those switched to
                                            // offline ads.
                                            CreateAdapter<IDAdsAdapter_UnityAds>();

                                            if (_AdsLocations != null)
                                            {
                                                for (int i = 0; i < _AdsLocations.Length; i++)
                                                {
                                                    m_LocationsDict.Add(_AdsLocations[i]._LocationName, _AdsLocations[i]);
                                                    // Backdates the last show by one refresh interval,
                                                    // so the first request passes the refresh check at
                                                    // once. InitializeLocation may set it again later.
                                                    _AdsLocations[i]._AdShowTime = Time.realtimeSinceStartup - _AdsLocations[i].RefreshTime;
                                                    if (_AdsLocations[i].AdsLimit > 0)
                                                        _AdsLocations[i].CheckForAds();
                                                }
                                            }

                                            // Must run after the dictionary is filled, because it
                                            // iterates m_LocationsDict rather than _AdsLocations.
                                            NormalizePriorities();
                                        }
                                    }

    // initialize all locations
    public bool                     InitAds ()
                                    {
                                        // Initializes every placement that is not marked for
                                        // manual initialization and subscribes to the adapter
                                        // events. The m_bInitialized flag makes the work happen
                                        // once. Returns true only on the call that did the work,
                                        // and it is called from SingletonStart.
                                        bool bFirstTime = false;
                                        if (!m_bInitialized && _AdsLocations != null)
                                        {
                                            m_bInitialized = true;
                                            bFirstTime = true;

                                            for (int i = 0; i < _AdsLocations.Length; i++)
                                            {
                                                if (!_AdsLocations[i]._ManualInitialization)
                                                    InitializeLocation(_AdsLocations[i]);
                                            }

                                            // subscribe to events
                                            IDAdsAdapter.EventInterstitialDidFinish += new Action<IDAdsAdapter>(EvInterstitialDidFinish);
                                            // OnDestroy removes these subscriptions, which keeps
                                            // the shared static adapter events from holding on to
                                            // a destroyed manager.
                                            IDAdsAdapter.EventInterstitialDidInit += new Action<IDAdsAdapter>(EvInterstitialDidInit);
                                            IDAdsAdapter.EventVideoDidLoad += new Action<IDAdsAdapter>(EvVideoDidLoad);
                                            IDAdsAdapter.EventVideoDidFinish += new Action<IDAdsAdapter, bool>(EvVideoDidFinish);
                                        }
                                        return bFirstTime;
                                    }
    
    /// <summary>
    /// Static entry for placements marked for manual initialization. It does nothing when ads were
    /// removed, when the singleton is missing or when the name is unknown.
    /// </summary>
    public static void              InitializeLocation (string sLocationName)
                                    {
                                        if (AdsEnabled && (singleton != null) && singleton.m_LocationsDict.ContainsKey(sLocationName))
                                        {
                                            AdsLocation location = singleton.m_LocationsDict[sLocationName];
                                            singleton.InitializeLocation(location);
                                        }
                                    }

    /// <summary>
    /// Binds each node of the placement to its adapter and initializes that adapter with the node's
    /// ad ID and banner flag, only on the first call. The display-count check runs on every call.
    /// </summary>
    void                            InitializeLocation (AdsLocation location)
                                    {
                                        if (location != null && !location._Initialized)
                                        {
                                            location._Initialized = true;

                                            // Sets the first show time. Manual and banner
                                            // placements can show at once. Automatic interstitials
                                            // wait 30 seconds: with RefreshTime 60, _AdShowTime
                                            // becomes now minus 30, so the refresh check first
                                            // passes 30 seconds later.
                                            float fShowTime = Time.realtimeSinceStartup - location.RefreshTime;
                                            if (!location._ManualInitialization)
                                                fShowTime += location._Banner ? 0 : 30f;
                                            location._AdShowTime = fShowTime;

                                            AdsNode[] adapters = location._Adapters;
                                            for (int j = 0; j < adapters.Length; j++)
                                            {
                                                string sAdapterName = adapters[j]._Adapter.ToString();
                                                IDAdsAdapter adapter = null;
                                                // Looks up the adapter by enum name, matching the
                                                // AdapterName key used in CreateAdapter.
                                                if (m_AdaptersDict.ContainsKey(sAdapterName))
                                                    adapter = m_AdaptersDict[sAdapterName];

                                                // With ads removed the adapter is not initialized,
                                                // but it is still attached to the node below.
                                                if (adapter != null && !m_bNoAds)
                                                {
                                                    adapter.Init(adapters[j].GetAdID(), location._Banner);
                                                }
                                                adapters[j].Adapter = adapter;
                                            }
                                        }

                                        // Restores or resets the capped display count from prefs
                                        // each time the placement is initialized.
                                        if (location.AdsLimit > 0)
                                            location.CheckForAds();
                                    }

    // This function is called when the MonoBehaviour will be destroyed
    // either when the scene is switched or the game ends. OnDestroy can be used for any last minute cleanup
    // that you might need to do, such as deallocating memory etc.

    protected override void         OnDestroy ()
                                    {
                                        // Only the live singleton subscribed in InitAds, so only
                                        // it unsubscribes.
                                        if (singleton == this)
                                        {
                                            // unsubscribe from events
                                            IDAdsAdapter.EventInterstitialDidFinish -= EvInterstitialDidFinish;
                                            IDAdsAdapter.EventInterstitialDidInit -= EvInterstitialDidInit;
                                            IDAdsAdapter.EventVideoDidLoad -= EvVideoDidLoad;
                                            IDAdsAdapter.EventVideoDidFinish -= EvVideoDidFinish;
                                        }
                                        base.OnDestroy();
                                    }
    #endregion

    #region events
    /// <summary>
    /// Game-facing events. Video events carry the placement name, which is empty when no
    /// interstitial placement is current.
    /// </summary>
    public static event Action<string, bool>        EventVideoDidFinish;
    public static event Action<string>              EventVideoDidLoad;
    /// <summary>
    /// Also raised when ShowAd shows no interstitial and when ads are disabled, so code waiting for
    /// an ad to close always gets this call.
    /// </summary>
    public static event Action                      EventInterstitialDidFinish;
    public static event Action                      EventInterstitialLoaded;
    /// <summary>
    /// The getter reports only whether ads were removed by purchase. The setter can only switch
    /// interstitials on, never off, and is ignored after removal.
    /// </summary>
    public static bool              AdsEnabled
                                    {
                                        get { return !m_bNoAds; }
                                        set
                                        {
                                            if (!m_bAdsEnabled && !m_bNoAds && value)
                                            {
                                                m_bAdsEnabled = true;
                                                IDAdsAdapter.InterstitialEnabled = true;
                                                PlayerPrefsWrapper.SetIntSecure("AdsEnabled", 1);
                                            }
                                        }
                                    }
    #endregion
        
    #region init
    /// <summary>
    /// Downloads the Android placement setup and stores it field by field in secure prefs under
    /// indexed keys. The running session keeps its current placements, and Awake reads the stored
    /// setup on a later launch.
    /// </summary>
    IEnumerator                     UpdateAdsProviders ()
                                    {
                                        string config_path = _AdsConfigURL_Android;
                                        string timestamp = MineTra.UtilTime.GetTimeStamp();
                                        // A timestamp query parameter makes each request URL
                                        // unique, so a cached copy is not returned.
                                        config_path += "?p" + timestamp;

                                        WWW www = new WWW(config_path);
                                        yield return www;

                                        // A network error or an empty body leaves the stored setup
                                        // untouched.
                                        if (string.IsNullOrEmpty(www.error) && !string.IsNullOrEmpty(www.text))
                                        {
                                            try
                                            {
                                                // Missing keys or an unexpected shape throw inside
                                                // the try block and reach the catch.
                                                JsonObject data = Json.decode(www.text) as JsonObject;

                                                // load locations
                                                JsonArray locations = data["Locations"] as JsonArray;

                                                // The placement count is written first. If parsing
                                                // fails later, the catch deletes it, and
                                                // LoadLocations then finds no stored setup.
                                                PlayerPrefsWrapper.SetIntSecure("AdsLocations", locations.Count);

                                                for (int i = 0; i < locations.Count; i++)
                                                {
                                                    // Key prefix per placement index. Placement 0 gives
                                                    // keys such as "AdsLoc0_Name" and
                                                    // "AdsLoc0_RefreshTime".
                                                    string loc_id = "AdsLoc" + i.ToString() + "_";
                                                    JsonObject location = Json.decode<JsonObject>(locations[i].ToString());

                                                    // save parameters
                                                    SaveObject(location, "Name", loc_id + "Name");
                                                    SaveObject(location, "RefreshTime", loc_id + "RefreshTime");
                                                    SaveObject(location, "Banner", loc_id + "Banner");
                                                    SaveObject(location, "ManualInit", loc_id + "ManualInit");
                                                    SaveObject(location, "RandomAdapter", loc_id + "RandomAdapter");
                                                    SaveObject(location, "AdsLimit", loc_id + "AdsLimit");
                                                    SaveObject(location, "HoursToRestoreAds", loc_id + "HoursToRestoreAds");

                                                    JsonArray adapters = location["Adapters"] as JsonArray;
                                                    int idx = 0;
                                                    for (int a = 0; a < adapters.Count; a++)
                                                    {
                                                        // Uses the count of accepted adapters, not the loop
                                                        // index, so stored adapter keys stay contiguous even
                                                        // after an unsupported entry is skipped.
                                                        string node_id = loc_id + "Adapter" + idx.ToString();
                                                        JsonObject adapter = Json.decode<JsonObject>(adapters[a].ToString());

                                                        // Entries without a name, or with a name that is not
                                                        // an eAdsAdapterType member, are dropped. This keeps
                                                        // Enum.Parse in LoadLocations from failing on them.
                                                        if (adapter.ContainsKey ("Name") && m_SupportedAdapters.Contains(adapter["Name"].ToString()))
                                                        {
                                                            SaveObject(adapter, "Name", node_id);
                                                            SaveObject(adapter, "Id", node_id + "Id");
                                                            SaveObject(adapter, "Prio", node_id + "Prio");
                                                            idx++;
                                                        }
                                                    }
                                                    // Tells LoadLocations how many "Adapter{n}" key
                                                    // groups exist for this placement.
                                                    PlayerPrefsWrapper.SetIntSecure(loc_id + "AdaptersNum", idx);
                                                }
                                                // Marks the stored setup as complete and in the
                                                // current format. Only a run that reaches this line
                                                // lets Awake load it.
                                                PlayerPrefsWrapper.SetIntSecure("AdsVersion", m_nAdsVersion);
                                            }
                                            catch (Exception e)
                                            {
                                                // Any parse or save failure removes the stored
                                                // placement count, so a setup written only in part
                                                // is never loaded.
                                                PlayerPrefsWrapper.DeleteKeySecure("AdsLocations");
                                            }
                                        }
                                    }

    /// <summary>
    /// Rebuilds placements from the keys written by UpdateAdsProviders. Returns null when nothing
    /// is stored or when reading fails.
    /// </summary>
    AdsLocation[]                   LoadLocations ()
                                    {
                                        AdsLocation[] loadedConfig = null;
                                        int nAdsLocations = PlayerPrefsWrapper.GetIntSecure("AdsLocations", 0);
                                        try
                                        {
                                            // Only _Adapters is filled. The per-platform arrays
                                            // stay null and values that are not stored keep their
                                            // defaults, with missing numbers read as zero and
                                            // flags as false.
                                            if (nAdsLocations > 0)
                                            {
                                                loadedConfig = new AdsLocation[nAdsLocations];
                                                // load locations
                                                for (int i = 0; i < nAdsLocations; i++)
                                                {
                                                    AdsLocation location = new AdsLocation();

                                                    // create id
                                                    string loc_id = "AdsLoc" + i.ToString() + "_";
                                                    
                                                    // save parameters
                                                    location._LocationName = PlayerPrefsWrapper.GetStringSecure(loc_id + "Name", string.Empty);

                                                    int nAdaptersNum = PlayerPrefsWrapper.GetIntSecure(loc_id + "AdaptersNum", 0);
                                                    List<AdsNode> adapters = new List<AdsNode>();
                                                    for (int a = 0; a < nAdaptersNum; a++)
                                                    {
                                                        string node_id = loc_id + "Adapter" + a.ToString();
                                                        // Throws on an empty or unknown name. The catch
                                                        // below then discards the whole stored setup.
                                                        eAdsAdapterType eAdapter = (eAdsAdapterType)Enum.Parse(typeof(eAdsAdapterType), PlayerPrefsWrapper.GetStringSecure(node_id, string.Empty));
                                                        string sAdID = PlayerPrefsWrapper.GetStringSecure(node_id + "Id", string.Empty);
                                                        bool bGoodAdapter = true;
                                                        if (bGoodAdapter)
                                                        {
                                                            AdsNode node = new AdsNode();
                                                            node._Priority = PlayerPrefsWrapper.GetFloatSecure(node_id + "Prio", 0f);
                                                            node._Adapter = eAdapter;
                                                            node._AdID = sAdID;
                                                            adapters.Add(node);
                                                        }
                                                    }
                                                    location._Adapters = adapters.ToArray();

                                                    // Seconds, in the same unit as the inspector value.
                                                    location._RefreshTime = PlayerPrefsWrapper.GetFloatSecure(loc_id + "RefreshTime", 0f);
                                                    location._Banner = PlayerPrefsWrapper.GetIntSecure(loc_id + "Banner", 0) != 0;
                                                    location._ManualInitialization = PlayerPrefsWrapper.GetIntSecure(loc_id + "ManualInit", 0) != 0;
                                                    location._RandomAdapter = PlayerPrefsWrapper.GetIntSecure(loc_id + "RandomAdapter", 0) != 0;
                                                    location._AdsLimit = PlayerPrefsWrapper.GetIntSecure(loc_id + "AdsLimit", 0);
                                                    location._HoursToRestoreAds = PlayerPrefsWrapper.GetIntSecure(loc_id + "HoursToRestoreAds", 0);

                                                    loadedConfig[i] = location;
                                                }
                                            }                                            
                                        }
                                        catch (Exception e)
                                        {
                                            // A failed read also deletes the stored count, so
                                            // later launches fall back to the inspector placements
                                            // until a new download succeeds.
                                            loadedConfig = null;
                                            PlayerPrefsWrapper.DeleteKeySecure("AdsLocations");
                                        }
                                        return loadedConfig;
                                    }

    /// <summary>
    /// Reads an int from a JSON object. Returns false and leaves zero when the key is missing or
    /// its text does not parse.
    /// </summary>
    bool                            JsonGetInt (JsonObject ob, string sKey, out int nValue)
                                    {
                                        bool bSuccessfull = false;
                                        nValue = 0;
                                        if (ob.ContainsKey(sKey) && int.TryParse(ob[sKey].ToString(), out nValue))
                                            bSuccessfull = true;

                                        return bSuccessfull;
                                    }

    bool                            JsonGetFloat (JsonObject ob, string sKey, out float fValue)
                                    {
                                        bool bSuccessfull = false;
                                        fValue = 0f;
                                        if (ob.ContainsKey(sKey) && float.TryParse(ob[sKey].ToString(), out fValue))
                                            bSuccessfull = true;

                                        return bSuccessfull;
                                    }

    /// <summary>
    /// Returns the value's text form, and succeeds whenever the key exists.
    /// </summary>
    bool                            JsonGetString (JsonObject ob, string sKey, out string sValue)
                                    {
                                        bool bSuccessfull = false;
                                        sValue = string.Empty;
                                        if (ob.ContainsKey(sKey))
                                        {
                                            sValue = ob[sKey].ToString();
                                            bSuccessfull = true;
                                        }
                                        return bSuccessfull;
                                    }

    /// <summary>
    /// Accepts only text that bool.TryParse accepts, such as "True" or "false". Anything else
    /// returns false.
    /// </summary>
    bool                            JsonGetBool (JsonObject ob, string sKey, out bool bValue)
                                    {
                                        bool bSuccessfull = false;
                                        bValue = false;
                                        if (ob.ContainsKey(sKey) && bool.TryParse(ob[sKey].ToString(), out bValue))
                                            bSuccessfull = true;
                                        return bSuccessfull;
                                    }
    #endregion

    #region utils
    /// <summary>
    /// Prepares each placement with more than one node for selection. Random placements get weights
    /// that add up to one. Queue placements are sorted by descending priority, so index 0 is tried
    /// first.
    /// </summary>
    void                            NormalizePriorities ()
                                    {
                                        foreach (var location in m_LocationsDict)
                                        {
                                            AdsLocation al = location.Value;

                                            // A placement with a single node needs neither weights
                                            // nor order, because SelectAdapter always uses index 0
                                            // then.
                                            if (al._Adapters.Length > 1)
                                            {
                                                if (al._RandomAdapter)
                                                {
                                                    // normalize priorities for locations
                                                    // check sum
                                                    float fSum = 0f;
                                                    for (int i = 0; i < al._Adapters.Length; i++)
                                                        fSum += al._Adapters[i]._Priority;

                                                    // if sum is 0 treat all existing adapters as equal
                                                    if (fSum <= 0.01f)
                                                    {
                                                        // A total this small counts as no weighting, so each
                                                        // node gets an equal share, which is one third each
                                                        // for three nodes.
                                                        for (int i = 0; i < al._Adapters.Length; i++)
                                                            al._Adapters[i]._NormalizedPriority = 1f / al._Adapters.Length;
                                                    }
                                                    else
                                                    {
                                                        // Example: priorities 0.6 and 0.2 add up to 0.8,
                                                        // giving shares of 0.75 and 0.25.
                                                        for (int i = 0; i < al._Adapters.Length; i++)
                                                            al._Adapters[i]._NormalizedPriority = al._Adapters[i]._Priority / fSum;
                                                    }
                                                }
                                                else
                                                {
                                                    // if adapter is first - it should be included into first request
                                                    // if no first adapter's ad is available - the second one will be decided

                                                    for (int i = 0; i < al._Adapters.Length; i++)
                                                    {
                                                        // Swap-based sort: after pass i, slot i holds the
                                                        // highest remaining priority. Nodes with equal
                                                        // priority can change their relative order.
                                                        for (int j = i + 1; j < al._Adapters.Length; j++)
                                                        {
                                                            if (al._Adapters[i]._Priority < al._Adapters[j]._Priority)
                                                            {
                                                                AdsNode tmpNode = al._Adapters[i];
                                                                al._Adapters[i] = al._Adapters[j];
                                                                al._Adapters[j] = tmpNode;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        } // eo foreach
                                    }
    
    /// <summary>
    /// Asks the adapters to load, without showing, an ad for the placement. With a positive delay
    /// the request runs later on a coroutine. Nothing happens when ads were removed or the name is
    /// unknown.
    /// </summary>
    public static void              RequestAd (string sLocationName, float fDelay = 0f)
                                    {
                                        if (AdsEnabled && (singleton != null))
                                        {
                                            AdsLocation location = null;
                                            if (singleton.m_LocationsDict.ContainsKey(sLocationName))
                                                location = singleton.m_LocationsDict[sLocationName];

                                            // An active banner is only replaced once its refresh
                                            // time has passed. Before that, the request is
                                            // dropped.
                                            if (location != null && location._ActiveBannerAdapter != null)
                                            {
                                                // hide & destroy banner if refresh time expired
                                                if ((Time.realtimeSinceStartup - location._AdShowTime) > location.RefreshTime)
                                                {
                                                    // The banner is destroyed and cleared first, because
                                                    // ShowAd(AdsLocation) refuses placements that still
                                                    // have an active banner.
                                                    location._ActiveBannerAdapter.DestroyBanner();
                                                    location._ActiveBannerAdapter = null;
                                                    location._ActiveBannerAdID = string.Empty;
                                                }
                                                else
                                                    location = null;
                                            }

                                            if (location != null)
                                            {
                                                // Delays no larger than float.Epsilon count as zero
                                                // and request at once.
                                                if (fDelay > float.Epsilon)
                                                    singleton.DelayedRequest(location, fDelay);
                                                else
                                                    singleton.ShowAd(location, true); 
                                            }
                                        }
                                    }

    /// <summary>
    /// Starts the delayed request on this instance.
    /// </summary>
    public void                     DelayedRequest (AdsLocation location, float fDelay)
                                    {
                                        StartCoroutine(DelayedRequestC(location, fDelay));
                                    }
    
    /// <summary>
    /// Waits in scaled game time, then requests. The refresh check in ShowAd is applied when the
    /// wait ends.
    /// </summary>
    IEnumerator                     DelayedRequestC (AdsLocation location, float fDelay)
                                    {
                                        yield return new WaitForSeconds(fDelay);
                                        singleton.ShowAd(location, true);
                                    }

    /// <summary>
    /// Shows an ad for the placement. A banner that is already loaded is shown directly, and
    /// anything else goes through selection in ShowAd(AdsLocation).
    /// </summary>
    public static void              ShowAd (string sLocationName)
                                    {
                                        if (singleton != null && singleton.m_LocationsDict.ContainsKey(sLocationName))
                                        {
                                            AdsLocation location = singleton.m_LocationsDict[sLocationName];
                                            if (AdsEnabled)
                                            {
                                                // The implicit bool check also treats an adapter
                                                // component that was destroyed as missing.
                                                if (location._ActiveBannerAdapter)
                                                    location._ActiveBannerAdapter.ShowBanner(location._ActiveBannerAdID);
                                                else
                                                    singleton.ShowAd(location);
                                            }
                                            // count ad even if ads are disabled
                                            else
                                            {
                                                // With ads removed, the placement still counts a
                                                // display and raises the close event. This lets the
                                                // paired IsAdvertAvailable and a capped placement
                                                // keep working without real ads.
                                                location.AdsDisplayed++;
                                                if (EventInterstitialDidFinish != null)
                                                    EventInterstitialDidFinish();
                                            }
                                        }
                                    }

    /// <summary>
    /// Sets how many of the placement's next real show attempts are silently skipped. The value
    /// replaces any count already pending.
    /// </summary>
    public static void              SkipAds (string sLocationName, int nSkip = 1)
                                    {
                                        if (AdsEnabled && singleton != null && singleton.m_LocationsDict.ContainsKey(sLocationName))
                                        {
                                            AdsLocation location = singleton.m_LocationsDict[sLocationName];
                                            // Consumed only by ShowAd calls that are not
                                            // request-only and have found an adapter.
                                            location._SkipAds = nSkip;
                                        }
                                    }

    /// <summary>
    /// Core show path. It picks an adapter, applies the skip count and the refresh interval, then
    /// requests or shows a banner or shows an interstitial. Whenever no interstitial was shown it
    /// raises EventInterstitialDidFinish, so callers waiting on an ad continue.
    /// </summary>
    void                            ShowAd (AdsLocation location, bool bRequestOnly = false)
                                    {
                                        bool bDidShowAd = false;
                                        // A placement with a live banner or no nodes shows nothing
                                        // here.
                                        if (location != null && location._ActiveBannerAdapter == null && location._Adapters.Length > 0)
                                        {
                                            string sAdID = string.Empty;
                                            IDAdsAdapter adapter = null;
                                            // Random placements draw a fresh node each time. Queue
                                            // placements reuse the adapter and ID that
                                            // SelectAdapterFromQueue picked earlier.
                                            if (location._RandomAdapter)
                                            {
                                                adapter = SelectAdapter(location, ref sAdID);
                                            }
                                            else
                                            {
                                                adapter = location._Banner ? location._ActiveBannerAdapter : location._ActiveInterstitialAdapter;
                                                sAdID = location._Banner ? location._ActiveBannerAdID : location._ActiveInterstitialAdID;
                                            }

                                            if (adapter != null)
                                            {
                                                // Seconds since the last show, compared with
                                                // RefreshTime below.
                                                float fShowAdTime = Time.realtimeSinceStartup - location._AdShowTime;

                                                // skip ad feature
                                                bool bSkipAd = false;
                                                // Request-only calls never use up a skip.
                                                if (!bRequestOnly && location._SkipAds > 0)
                                                {
                                                    bSkipAd = true;
                                                    location._SkipAds--;
                                                }

                                                // Example: with RefreshTime 60 and the last show 45
                                                // seconds ago, nothing happens until 15 more seconds
                                                // pass.
                                                if (fShowAdTime >= location.RefreshTime && !bSkipAd)
                                                {
                                                    // The show time is set before showing, so a second
                                                    // call right after this one is blocked by the
                                                    // refresh interval.
                                                    location._AdShowTime = Time.realtimeSinceStartup;
                                                    // The banner is recorded as active even when only
                                                    // requested, which blocks further ShowAd calls until
                                                    // it is destroyed.
                                                    if (location._Banner)
                                                    {
                                                        location._ActiveBannerAdapter = adapter;
                                                        location._ActiveBannerAdID = sAdID;
                                                        if (bRequestOnly)
                                                            adapter.RequestBanner(sAdID);
                                                        else
                                                            adapter.ShowBanner(sAdID);
                                                    }
                                                    else if (bRequestOnly)
                                                    {
                                                        // Only loaded: it neither counts nor holds
                                                        // back the next show.
                                                        location._AdShowTime = Time.realtimeSinceStartup - location.RefreshTime;
                                                        adapter.RequestInterstitial(sAdID);
                                                    }
                                                    else
                                                    {
                                                        // Only an interstitial that was actually shown
                                                        // counts toward the limit and becomes the current
                                                        // placement for the finish and video events.
                                                        bDidShowAd = adapter.ShowInterstitial(sAdID);
                                                        if (bDidShowAd)
                                                        {
                                                            location.AdsDisplayed++;
                                                            m_CurrentInterstitialLocation = location;
                                                        }
                                                        else
                                                        {
                                                            // On failure the show time is backdated and the
                                                            // adapter choice cleared, so the next attempt
                                                            // selects again and passes the refresh check at
                                                            // once.
                                                            location._AdShowTime = Time.realtimeSinceStartup - location.RefreshTime;
                                                            location._ActiveInterstitialAdapter = null;
                                                            location._ActiveInterstitialAdID = null;
                                                            m_CurrentInterstitialLocation = null;
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        // Raised for banners, request-only calls, skipped or
                                        // throttled calls and failed interstitials. A shown
                                        // interstitial raises it later, through
                                        // EvInterstitialDidFinish.
                                        if (!bDidShowAd && EventInterstitialDidFinish != null)
                                            EventInterstitialDidFinish(); 
                                    }

    /// <summary>
    /// Queue mode: takes the first node, in priority order, whose adapter reports an interstitial
    /// ready. If none is ready, the previous choice stays.
    /// </summary>
    void                            SelectAdapterFromQueue (AdsLocation location)
                                    {
                                        for (int i = 0; i < location._Adapters.Length; i++)
                                        {
                                            AdsNode node = location._Adapters[i];
                                            IDAdsAdapter adapter = location._Adapters[i].Adapter;
                                            // Nodes without an adapter are passed over.
                                            if (adapter != null && adapter.IsInterstitialReady(node.GetAdID()))
                                            {
                                                location._ActiveInterstitialAdapter = adapter;
                                                location._ActiveInterstitialAdID = node.GetAdID();
                                                break;
                                            }
                                         }
                                    }

    /// <summary>
    /// Weighted random choice of a node. For interstitials it falls back to the first ready node,
    /// and it stores the choice as the placement's active interstitial. Returns the adapter, which
    /// may be null, and writes the ad ID through ad_id.
    /// </summary>
    IDAdsAdapter                    SelectAdapter (AdsLocation location, ref string ad_id)
                                    {
                                        int nSelectedAd = 0;
                                        // if more than one - do rouletty
                                        if (location._Adapters.Length > 1)
                                        {
                                            // Example: shares 0.75 and 0.25 with a draw of 0.8.
                                            // The running sum 0.75 is below 0.8, then 1.0 is not,
                                            // so index 1 is chosen. If rounding leaves every sum
                                            // below the draw, index 0 stays.
                                            float fRandom = UnityEngine.Random.Range(0f, 1f);
                                            float fSum = 0f;
                                            for (int i = 0; i < location._Adapters.Length; i++)
                                            {
                                                fSum += location._Adapters[i]._NormalizedPriority;
                                                if (fRandom <= fSum)
                                                {
                                                    nSelectedAd = i;
                                                    break;
                                                }
                                            }
                                        }

                                        // A null adapter leaves ad_id unchanged.
                                        IDAdsAdapter adapter = location._Adapters[nSelectedAd].Adapter;
                                        if (adapter != null)
                                            ad_id = location._Adapters[nSelectedAd].GetAdID();

                                        // if interstitial was not ready - cycle for the next adapter, starting from the first one
                                        if (!location._Banner)
                                        {
                                            // An interstitial that is not ready is requested again
                                            // for later, then the nodes are scanned from the first
                                            // for one already ready.
                                            if (adapter != null && !adapter.IsInterstitialReady(ad_id))
                                            {
                                                // refresh interstitual
                                                adapter.RequestInterstitial(ad_id);

                                                for (int i = 0; i < location._Adapters.Length; i++)
                                                {
                                                    if (location._Adapters[i].Adapter != null && location._Adapters[i].Adapter.IsInterstitialReady(location._Adapters[i].GetAdID()))
                                                    {
                                                        adapter = location._Adapters[i].Adapter;
                                                        ad_id = location._Adapters[i].GetAdID();
                                                        break;
                                                    }
                                                }
                                            }

                                            // The choice is stored even when nothing is ready, so
                                            // IsAdvertAvailable can check it and ShowAd can try
                                            // it.
                                            location._ActiveInterstitialAdapter = adapter;
                                            location._ActiveInterstitialAdID = ad_id;
                                        }

                                        return adapter;
                                    }

    /// <summary>
    /// Reports whether the placement could show an ad now. A placement under its limit that has no
    /// real ads can still report true after ads were removed, which pairs with the counting in the
    /// static ShowAd.
    /// </summary>
    public static bool              IsAdvertAvailable (string sLocationName)
                                    {
                                        bool bAvailable = false;

                                        if (singleton && singleton.m_LocationsDict.ContainsKey(sLocationName))
                                        {
                                            AdsLocation location = singleton.m_LocationsDict[sLocationName];
                                            if (AdsEnabled)
                                            {
                                                // A limit of zero or less means no cap.
                                                if (location.AdsLimit <= 0 || location.AdsDisplayed < location.AdsLimit)
                                                    bAvailable = singleton.IsAdvertAvailable(location);
                                            }
                                            else if (m_bNoAds && location.AdsLimit > 0 && location.AdsDisplayed < location.AdsLimit)
                                            {
                                                // Only capped placements below their cap qualify
                                                // while ads are removed. Uncapped placements report
                                                // false.
                                                bAvailable = true;
                                            }
                                        }
                                        return bAvailable;
                                    }

    /// <summary>
    /// True only for a capped placement whose count has reached its limit. Unknown names and
    /// uncapped placements give false.
    /// </summary>
    public static bool              IsLimitReached (string sLocationName)
                                    {
                                        bool bLimitReached = false;

                                        if (singleton && singleton.m_LocationsDict.ContainsKey(sLocationName))
                                        {
                                            AdsLocation location = singleton.m_LocationsDict[sLocationName];
                                            if (location.AdsLimit > 0 && location.AdsDisplayed >= location.AdsLimit)
                                                bLimitReached = true;
                                        }
                                        return bLimitReached;
                                    }

    /// <summary>
    /// Readiness check that also selects an interstitial adapter when none is held, by weighted
    /// draw or queue order, so a later ShowAd can reuse that choice.
    /// </summary>
    bool                            IsAdvertAvailable (AdsLocation location)
                                    {
                                        bool bAvailable = false;
                                        if (location != null)
                                        {
                                            // A placement with an active banner asks that adapter
                                            // about readiness using the banner's ad ID.
                                            if (location._ActiveBannerAdapter)
                                            {
                                                bAvailable = location._ActiveBannerAdapter.IsInterstitialReady(location._ActiveBannerAdID);
                                            }
                                            else
                                            {
                                                // Selection runs only when nothing is chosen yet. An
                                                // existing choice is kept until a show fails or
                                                // finishes.
                                                if (!location._ActiveInterstitialAdapter)
                                                {
                                                    // find adapter which has advert available
                                                    string sAdID = string.Empty;
                                                    if (location._RandomAdapter)
                                                        SelectAdapter(location, ref sAdID);
                                                    else
                                                        SelectAdapterFromQueue(location);
                                                }
                                                if (location._ActiveInterstitialAdapter)
                                                {
                                                    bAvailable = location._ActiveInterstitialAdapter.IsInterstitialReady(location._ActiveInterstitialAdID);
                                                }
                                            }
                                        }
                                        return bAvailable;
                                    }

    /// <summary>
    /// Hides the banner, waits half a second of scaled time, then requests it again. If its refresh
    /// time has not passed, RequestAd leaves the hidden banner in place.
    /// </summary>
    IEnumerator                     HideAndRefreshC (string sLocationName)
                                    {
                                        HideAd(sLocationName);
                                        yield return new WaitForSeconds(0.5f);
                                        RequestAd(sLocationName);
                                    }

    /// <summary>
    /// Runs the refresh coroutine on the singleton, so calls from objects that are later destroyed
    /// still finish.
    /// </summary>
    public static void              HideAndRefresh (string sLocationName)   
                                    {
                                        if (AdsEnabled && singleton)
                                            singleton.StartCoroutine(singleton.HideAndRefreshC(sLocationName));
                                    }

    /// <summary>
    /// Hides the active banner but keeps it, so the static ShowAd can show it again without a new
    /// request.
    /// </summary>
    public static void              HideAd (string sLocationName)
                                    {
                                        if (AdsEnabled && singleton && singleton.m_LocationsDict.ContainsKey(sLocationName))
                                        {
                                            AdsLocation location = singleton.m_LocationsDict[sLocationName];
                                            singleton.HideAd(location);
                                        }
                                    }

    /// <summary>
    /// Destroys the active banner so the next request loads a new one.
    /// </summary>
    public static void              DestroyAd (string sLocationName)
                                    {
                                        if (AdsEnabled && singleton && singleton.m_LocationsDict.ContainsKey(sLocationName))
                                        {
                                            AdsLocation location = singleton.m_LocationsDict[sLocationName];
                                            singleton.DestroyAd(location);
                                        }
                                    }

    /// <summary>
    /// Placements without an active banner are ignored, which includes every interstitial
    /// placement.
    /// </summary>
    void                            HideAd (AdsLocation location)
                                    {
                                        if (location != null && location._ActiveBannerAdapter != null)
                                        {
                                            location._ActiveBannerAdapter.HideBanner();
                                        }
                                    }

    /// <summary>
    /// Clears the banner so ShowAd(AdsLocation) accepts the placement again.
    /// </summary>
    void                            DestroyAd (AdsLocation location)
                                    {
                                        if (location != null && location._ActiveBannerAdapter != null)
                                        {
                                            // A show time of zero makes the elapsed time equal the
                                            // whole realtime since startup, so the next request
                                            // passes the refresh check once that exceeds
                                            // RefreshTime.
                                            location._AdShowTime = 0;
                                            location._ActiveBannerAdapter.DestroyBanner();
                                            location._ActiveBannerAdapter = null;
                                        }
                                    }

    /// <summary>
    /// Sets the removal flag to the argument, and always disables interstitials and stores the
    /// enabled flag as off, even when bRemove is false.
    /// </summary>
    public static void              RemoveAds (bool bRemove)
                                    {
                                        m_bNoAds = bRemove;
                                        IDAdsAdapter.InterstitialEnabled = false;
                                        PlayerPrefsWrapper.SetIntSecure("AdsEnabled", 0);
                                    }

    /// <summary>
    /// Copies one value from the JSON object into secure prefs, picking the int, string or float
    /// store from the value's runtime type. Booleans are stored as 1 or 0.
    /// </summary>
    void                            SaveObject (JsonObject location, string sKey, string sSaveName)
                                    {
                                        object o = null;
                                        if (location.ContainsKey(sKey))
                                            o = location[sKey];

                                        // A missing key, a null value or an unhandled type such as
                                        // an array writes nothing, so any value already stored
                                        // under that key stays.
                                        if (o != null)
                                        {
                                            // Int64 values go through int.Parse, which throws for
                                            // values outside the int range. That exception reaches
                                            // the catch in UpdateAdsProviders.
                                            if (o.GetType() == typeof(Int32) || 
                                                o.GetType() == typeof(Int64) || 
                                                o.GetType() == typeof(int))
                                                PlayerPrefsWrapper.SetIntSecure(sSaveName, int.Parse(o.ToString()));
                                            else if (o.GetType() == typeof(string))
                                                PlayerPrefsWrapper.SetStringSecure(sSaveName, o.ToString());
                                            else if (o.GetType() == typeof(bool))
                                                PlayerPrefsWrapper.SetIntSecure(sSaveName, bool.Parse(o.ToString()) ? 1 : 0);
                                            else if (o.GetType() == typeof(float) || 
                                                     o.GetType() == typeof(double))
                                                PlayerPrefsWrapper.SetFloatSecure(sSaveName, float.Parse(o.ToString()));
                                        }
                                    }

    /// <summary>
    /// Adds an adapter component of type T to this GameObject and registers it under its
    /// AdapterName. A second adapter with the same name makes Dictionary.Add throw.
    /// </summary>
    void                            CreateAdapter<T>()
                                    {
                                        // The cast throws when T does not derive from
                                        // IDAdsAdapter.
                                        IDAdsAdapter adapter = (IDAdsAdapter)gameObject.AddComponent(typeof(T));
                                        m_AdaptersDict.Add(adapter.AdapterName, adapter);
                                    }
    
    /// <summary>
    /// Sets every placement's display count to zero and, if asked, turns interstitials off. The
    /// stored enabled flag is rewritten either way.
    /// </summary>
    public void                     Reset (bool bDeactivate = false)
                                    {
                                        if (_AdsLocations != null)
                                        {
                                            // Going through the setter saves each change. A count
                                            // that is already zero is not rewritten.
                                            for (int i = 0; i < _AdsLocations.Length; i++)
                                                _AdsLocations[i].AdsDisplayed = 0;
                                        }

                                        if (bDeactivate)
                                        {
                                            m_bAdsEnabled = false;
                                            IDAdsAdapter.InterstitialEnabled = false;
                                        }

                                        PlayerPrefsWrapper.SetIntSecure("AdsEnabled", m_bAdsEnabled ? 1 : 0);
                                    }

    /// <summary>
    /// ConditionalAttribute removes calls to this method unless ENABLE_LOGS is defined, and the
    /// string arguments are then not evaluated.
    /// </summary>
    [Conditional ("ENABLE_LOGS")]
    static void                     Log (string log)
                                    {
                                        Debug.Log ("AdsManager: " + log);
                                    }
    #endregion

    #region UI
    /// <summary>
    /// Initializes the placements first and then starts the setup download. The download only
    /// stores data, so the order does not affect this session.
    /// </summary>
    protected override void         SingletonStart ()
                                    {
                                        base.SingletonStart();
                                        InitAds();
                                        // progressively check for new configuration from backend
                                        StartCoroutine(UpdateAdsProviders ());
                                    }
    #endregion

    #region ads events
    /// <summary>
    /// Handles an interstitial closing. It forwards the close event to the game, restarts the
    /// placement's refresh interval from the close time, clears the choice and preloads the next ad
    /// on the same adapter.
    /// </summary>
    void                            EvInterstitialDidFinish (IDAdsAdapter adapter)
                                    {
                                        if (EventInterstitialDidFinish != null)
                                            EventInterstitialDidFinish();

                                        // Null when the interstitial was not started by ShowAd, so
                                        // only the game event is raised.
                                        if (m_CurrentInterstitialLocation != null)
                                        {
                                            string sAdID = m_CurrentInterstitialLocation._ActiveInterstitialAdID;
                                            // The refresh interval counts from the close, not from
                                            // when the ad started.
                                            m_CurrentInterstitialLocation._AdShowTime = Time.realtimeSinceStartup;
                                            m_CurrentInterstitialLocation._ActiveInterstitialAdapter = null;
                                            m_CurrentInterstitialLocation._ActiveInterstitialAdID = null;
                                            // Uses the ad ID saved above, because the placement's
                                            // ID field was cleared on the line before.
                                            adapter.RequestInterstitial(sAdID);
                                            m_CurrentInterstitialLocation = null;
                                        }
                                    }

    /// <summary>
    /// When an adapter reports a loaded interstitial, each queue-mode placement that lists this
    /// adapter type picks again, which moves it to the highest-priority ready node.
    /// </summary>
    void                            EvInterstitialDidInit (IDAdsAdapter coAdapter)
                                    {
                                        if (EventInterstitialLoaded != null)
                                            EventInterstitialLoaded();

                                        foreach (AdsLocation location in _AdsLocations)
                                        {
                                            if (!location._RandomAdapter)
                                            {
                                                bool bIsActiveForLocation = false;
                                                // Matching is by enum name against AdapterName, the
                                                // same key used in CreateAdapter.
                                                for (int j = 0; j < location._Adapters.Length; j++)
                                                {
                                                    if (coAdapter.AdapterName == location._Adapters[j]._Adapter.ToString())
                                                    {
                                                        bIsActiveForLocation = true;
                                                        break;
                                                    }                                                    
                                                }

                                                if (bIsActiveForLocation)
                                                    SelectAdapterFromQueue(location);
                                            }
                                        }
                                    }

    /// <summary>
    /// Passes the load to the game with the name of the current interstitial placement, or an empty
    /// name when none is current.
    /// </summary>
    void                            EvVideoDidLoad (IDAdsAdapter coAdapter)
                                    {
                                        if (EventVideoDidLoad != null)
                                        {
                                            string sLocationName = string.Empty;
                                            if (m_CurrentInterstitialLocation != null)
                                                sLocationName = m_CurrentInterstitialLocation._LocationName;

                                            EventVideoDidLoad(sLocationName);
                                        }
                                    }

    /// <summary>
    /// Passes the result and the current placement name to the game. The name is empty when no
    /// interstitial placement is current.
    /// </summary>
    void                            EvVideoDidFinish (IDAdsAdapter coAdapter, bool bSuccess)
                                    {
                                        if (EventVideoDidFinish != null)
                                        {
                                            string sLocationName = string.Empty;
                                            if (m_CurrentInterstitialLocation != null)
                                                sLocationName = m_CurrentInterstitialLocation._LocationName;

                                            EventVideoDidFinish(sLocationName, bSuccess);
                                        }
                                    }
    #endregion
}

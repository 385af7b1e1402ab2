/*
 * Works out once at startup which graphics chip the device has, how to render on it and at what
 * quality, then keeps that choice in static state that the rest of the game reads. Awake detects
 * the chip family from the lowercased device name and pulls a generation number out of it. It
 * clears the shader cache when needed, picks a render texture format and a water material, and
 * applies the default quality. SelectQualityAndroid then replaces that default with a level and
 * resolution scale derived from chip, core count and screen size. SelectQuality is the one place
 * that applies a level and raises EventQualityChanged.
 */
using UnityEngine;

using System.Collections.Generic;

/**
 * Custom quality settings
 */
public class QualityManager : TSingleton <QualityManager>
{
	public enum GraphicsDeviceFamily {Unknown = 0, Mali = 1, Tegra = 2, PowerVR = 3, Adreno = 4}
	
	public static bool _ForceReparentObjects = false;
	
	public static bool _TilesActivation = true;
	public static bool _ForceDisableTiles = false;
	public static bool _EnableBullets = true;
	public static bool _EnableExplosions = true;
	public static bool _SpawnBonuses = true;
	public static bool _SpawnWaves = true;
	public static bool _RenderCubeFonts = true;
	
	// Scene objects enable / disable
	public static bool _ShowHumans = true;
	public static bool _ShowCannons = true;
	
	public static bool _BulletCollisions = true;
	public static bool _BulletParticleFX = true;
	public static bool _ScaleBullets = true;
	public static bool _AnimateBullets = true;
	public static bool _EnableColliders = true;
	
	public CustomQualityLevel _DefaultQualityLevel = CustomQualityLevel.High;
	
	public QualityOption[] _QualityOptions;
	
	public PlatformCustomMaterials[] _AndroidCustomShaders;
	public Material _WP8WaterMaterial;
	public Shader[] _PreloadShaders;
	
	/// <summary>
	/// Reassigned on every SelectQuality call, even when the level is unchanged and nothing else is
	/// applied.
	/// </summary>
	public static QualityOption _Selected;
	public static CustomQualityLevel _CurrentQualityLevel;
	public static int _ShaderMaximumLOD;
	
	public static float _ResolutionMult;
	public static int _Width;
	public static int _Height;
	
	public static RenderTextureFormat _RenderTextureDefaultFormat;
	
	private static string m_GraphicsDeviceName;
	private static int m_GraphicsDeviceGeneration;
	private static Material m_CurrentPlatformWaterMaterial;
	
	/// <summary>
	/// Filled once in Awake from _QualityOptions; SelectQuality looks levels up here.
	/// </summary>
	private static Dictionary <CustomQualityLevel, QualityOption> m_QualityOptionsDict = new Dictionary<CustomQualityLevel, QualityOption>();
	/// <summary>
	/// Captured in Awake after the forced default selection and returned by SelectQuality for any
	/// level missing from the dictionary.
	/// </summary>
	private static QualityOption m_DefaultQualityOption = null;
	private static GraphicsDeviceFamily m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
	
	public static event System.Action EventQualityChanged;
	
	private Material[] m_ShaderCacheMaterials;
	
	public static GraphicsDeviceFamily GPUFamily
	{
		get
		{
			return m_GraphicsDeviceFamily;
		}
	}
	
	public static int GPUGeneration
	{
		get
		{
			return m_GraphicsDeviceGeneration;
		}
	}
	
	public static Material WaterMaterial
	{
		get
		{
			return m_CurrentPlatformWaterMaterial;
		}
	}
	
	protected override void Awake()
	{
		base.Awake();
		
		DontDestroyOnLoad(gameObject);

		// Lowercased so every Contains check, including the tokens in _AndroidCustomShaders, must
		// be written in lowercase to match.
		m_GraphicsDeviceName = SystemInfo.graphicsDeviceName.ToLower();
		
		if (m_GraphicsDeviceName.Contains("adreno"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Adreno;
		}
		else if (m_GraphicsDeviceName.Contains("powervr"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.PowerVR;
		}
		else if (m_GraphicsDeviceName.Contains("tegra"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Tegra;
		}
		else if (m_GraphicsDeviceName.Contains("mali"))
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Mali;
		}
		else
		{
			m_GraphicsDeviceFamily = GraphicsDeviceFamily.Unknown;
		}
		
		bool needsShaderClear = false;
		
		// clear shader cache only if operating system version changed (the device was flashed)
		if (SystemInfo.operatingSystem != PlayerPrefsWrapper.GetString("OSVersion", string.Empty))
		{
			needsShaderClear = true;
			
			PlayerPrefsWrapper.SetString("OSVersion", SystemInfo.operatingSystem);
		}
		
		// Must run after the family is set, because GetGeneration reads m_GraphicsDeviceFamily to
		// remap Tegra numbers.
		m_GraphicsDeviceGeneration = GetGeneration(m_GraphicsDeviceName);
		
		// always clear shader cache on Immersion devices and on PowerVR SGX 544
		if (m_GraphicsDeviceName.Contains("immersion") || (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR && m_GraphicsDeviceGeneration == 544))
		{
			needsShaderClear = true;
		}
		
		if (needsShaderClear)
		{
			Handheld.ClearShaderCache();
		}
		
		_RenderTextureDefaultFormat = RenderTextureFormat.Default;
		
		// Prefers ARGB32, then RGB565, and keeps Default only when neither is supported.
		if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32))
		{
			_RenderTextureDefaultFormat = RenderTextureFormat.ARGB32;
		}
		else if (SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565))
		{
			_RenderTextureDefaultFormat = RenderTextureFormat.RGB565;
		}
		
		// Each quality level may appear once; a repeated level makes Dictionary.Add throw.
		foreach (QualityOption option in _QualityOptions)
		{
			m_QualityOptionsDict.Add(option._QualityLevel, option);
		}
		
		// select the water material matching the graphics device
		
		m_CurrentPlatformWaterMaterial = _AndroidCustomShaders[0]._WaterMaterial;
		
		// Entry 0 is the fallback, so the array must not be empty. An entry fits only when every
		// ';'-separated token occurs in the device name; for example, "adreno;330" fits "adreno
		// (tm) 330" but not "adreno (tm) 320". The first fitting entry wins.
		for (int i = 0; i < _AndroidCustomShaders.Length; ++i)
		{
			PlatformCustomMaterials platform_materials = _AndroidCustomShaders[i];
			
			string[] device_names = platform_materials._GraphicsDeviceName.Split(';');
			
			bool fits = true;
			
			for (int g = 0; g < device_names.Length; ++g)
			{
				if (!m_GraphicsDeviceName.Contains(device_names[g]))
				{
					fits = false;
				}
			}
			
			if (fits)
			{
				m_CurrentPlatformWaterMaterial = platform_materials._WaterMaterial;
				break;
			}
		}
		
		// The default level is applied and stored first so unknown levels have a fallback;
		// SelectQualityAndroid then forces its own level, so listeners hear EventQualityChanged
		// twice during startup.
		SelectQuality(_DefaultQualityLevel, true);
		m_DefaultQualityOption = _Selected;
		ScreenManager.ScreenScaleLow = 1f;
		
		SelectQualityAndroid();
	}
	
	public void CacheShaders()
	{
	}
	
	
	protected override void OnDestroy ()
	{
		// The truthiness check skips entries that are null or already destroyed.
		if (m_ShaderCacheMaterials != null)
		{
			for (int i = 0; i < m_ShaderCacheMaterials.Length; ++i)
			{
				if (m_ShaderCacheMaterials[i])
				{
					DestroyImmediate(m_ShaderCacheMaterials[i]);
					m_ShaderCacheMaterials[i] = null;
				}
			}
		}
		
		base.OnDestroy();
	}
	
	public static void SelectQuality(CustomQualityLevel quality_level)
	{
		SelectQuality(quality_level, false);
	}
	
	/// <summary>
	/// The change test compares the requested level with the current one, but stores the level of
	/// the option actually chosen, which differs when the request fell back to the default. Force
	/// reapplies the frame rate and shader LOD even when nothing changed.
	/// </summary>
	public static void SelectQuality(CustomQualityLevel quality_level, bool force)
	{
		if (m_QualityOptionsDict.ContainsKey(quality_level))
		{
			_Selected = m_QualityOptionsDict[quality_level];
		}
		else
		{
			_Selected = m_DefaultQualityOption;
		}
		
		if (_CurrentQualityLevel != quality_level || force)
		{
			_CurrentQualityLevel = _Selected._QualityLevel;
			Application.targetFrameRate = _Selected._TargetFrameRate;
			Shader.globalMaximumLOD = _ShaderMaximumLOD = _Selected._ShaderMaximumLOD;
			
			if (EventQualityChanged != null)
			{
				EventQualityChanged();
			}
		}
	}
	
	private void SelectQualityAndroid()
	{
		int numCores = SystemInfo.processorCount;
		
		CustomQualityLevel quality_level = CustomQualityLevel.Medium;
		
		// The branches are checked in order and the first match wins. After GetGeneration only
		// Tegra 2 and 3 reach the first branch, and any device name without digits has generation
		// 0.
		if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3) 
		{
			quality_level = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Mali && m_GraphicsDeviceName.Contains("400") && numCores < 4) 
		{
			quality_level = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR && (m_GraphicsDeviceGeneration <= 540 || m_GraphicsDeviceGeneration == 545))
		{
			quality_level = CustomQualityLevel.Low;
		}	
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno && m_GraphicsDeviceGeneration >= 200 && m_GraphicsDeviceGeneration < 305)
		{
			quality_level = CustomQualityLevel.Low;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.PowerVR && m_GraphicsDeviceGeneration < 550 && numCores < 4)
		{
			quality_level = CustomQualityLevel.Medium;
		}	
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno && m_GraphicsDeviceGeneration >= 305 && m_GraphicsDeviceGeneration < 320)
		{
			quality_level = CustomQualityLevel.Medium;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Unknown)
		{
			quality_level = CustomQualityLevel.Low;
		}
		else
		{
			quality_level = CustomQualityLevel.High;
		}
		
		// Example: an Adreno 220 with two cores is Low above and becomes VeryLow here.
		if (quality_level == CustomQualityLevel.Low && numCores < 4) 
		{
			quality_level = CustomQualityLevel.VeryLow;
		}
		
		//resolution
		float resolution_multiplier = 1f;
		
		int generation = m_GraphicsDeviceGeneration;
		
		// The shorter side decides the scale, so portrait and landscape give the same result.
		float minScreenDimension = Mathf.Min(Screen.width, Screen.height);
		
		
		if (minScreenDimension >= 1080f)
		{
			//default
			resolution_multiplier = 0.7f;
			
			// custom resolution per device
			if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
			{
				resolution_multiplier = 0.5f;
			}
			else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Mali)
			{
				// A Mali from 400 to 604 renders at half scale; others render at full scale.
				if (m_GraphicsDeviceGeneration > 604 || m_GraphicsDeviceGeneration < 400) 
				{
					resolution_multiplier = 1f;
				}
				else
				{
					resolution_multiplier = 0.5f;
				}
			}
			else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno)
			{
				bool dropThirds = true;
				
				// Adreno keeps full scale from 330 up, except for 400–409 and 500–505. Example:
				// 330 gives 1.0, while 405 and 320 give 0.7.
				if (generation >= 330 && (generation < 400 || generation >= 410) && !(generation >= 500 && generation <= 505))
				{
					dropThirds = false;
				}
				
				if (dropThirds)
				{
					resolution_multiplier = 0.7f;
				}
				else
				{
					resolution_multiplier = 1f;
				}
			}
			
			int newWidth = Mathf.RoundToInt(minScreenDimension * resolution_multiplier);
			
			// Caps the scaled short side at 1080. Example: on a 1440 screen with a 1.0 multiplier,
			// 1440 exceeds 1080, so the multiplier becomes 1080/1440 = 0.75; with 0.7 it is 1008
			// and stays.
			if (newWidth > 1080)
			{
				resolution_multiplier *= 1080.0f / newWidth;
			}
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && m_GraphicsDeviceGeneration <= 3)
		{
			resolution_multiplier = 0.7f;
		}
		else if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Adreno && m_GraphicsDeviceGeneration <= 305)
		{
			resolution_multiplier = 0.7f;
		}
		
		_ResolutionMult = resolution_multiplier;
		
		ScreenManager.ScreenScaleLow = resolution_multiplier;
		
		SelectQuality(quality_level, true);
	}
	
	/// <summary>
	/// Takes the first run of consecutive digits in the name. Example: "powervr sgx 544mp" gives
	/// 544 and "mali-t604" gives 604; a name without digits fails TryParse and returns 0.
	/// </summary>
	private int GetGeneration(string strDeviceName)
	{
		int iDeviceGeneration = 0;
		
		string strGeneration = string.Empty;
		
		bool numberFound = false;
		
		for (int i = 0; i < strDeviceName.Length; ++i)
		{
			char c = strDeviceName[i];
			
			if (c >= '0' && c <= '9')
			{
				strGeneration += c;
				numberFound = true;
			}
			else if (numberFound)
			{
				break;
			}
		}
		
		int resultOut = 0;
		
		if (int.TryParse(strGeneration, out resultOut))
		{
			iDeviceGeneration = resultOut;
		}
		
		// unify tegra generation numbering to 4+1+1
		
		if (m_GraphicsDeviceFamily == GraphicsDeviceFamily.Tegra && iDeviceGeneration != 3)
		{
			if (SystemInfo.processorCount >= 4)
				iDeviceGeneration = 4;
			else if (SystemInfo.systemMemorySize > 1500) // more than 1.5 GB assume Kal-El
				iDeviceGeneration = 5;
			else
				iDeviceGeneration = 2;
		}
		
		return iDeviceGeneration;
	}
}

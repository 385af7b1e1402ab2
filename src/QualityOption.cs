/*
 * Groups the rendering settings chosen for one quality level, and pairs a graphics device name
 * with a water material.
 */
using UnityEngine;

[System.Serializable]
public class QualityOption
{
    /// <summary>
    /// The initializers below only seed freshly created entries; values serialized in scenes or
    /// assets override them.
    /// </summary>
    public CustomQualityLevel _QualityLevel;
    public bool _RenderClouds = true;
    public bool _RenderShadows = true;
    public int	_ShadowsResolution = 256;
	public bool _RenderVignette = true;
    public bool _LowQualityExplosions = false;
    public bool _LowQualityBullets = false;
    public bool _EnableHitFx = true;
    public bool _RenderTrails = true;
    public bool _AnimatedVegetation = true;
    public bool _ParticlePixelScore = true;
    public int  _MasterTextureLimit;
    public float _GlobalMipmapBias;
    public WaterRenderMode _WaterMode = WaterRenderMode.Detailed;
    public int _WaterRefractionResolution = 512;
    public int _ShaderMaximumLOD = 1000;
    public GameObject _ExplosionFxOverride = null;
	public int _TargetFrameRate = 60;

}
[System.Serializable]
public class PlatformCustomMaterials
{
	/// <summary>
	/// Holds the device name to match and the water material to use for that device.
	/// </summary>
	public string _GraphicsDeviceName;
	public Material _WaterMaterial;
}

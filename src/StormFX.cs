/*
 * Camera image effect that flashes the screen for lightning and plays a delayed thunder sound.
 * Thunder schedules DelayedSfx with Invoke and calls Flash, which stores colour, brightness and
 * duration, resets the timer and enables the component. Update then fades the colour's alpha along
 * an AnimationCurve and disables the component once the duration has passed. OnRenderImage blurs a
 * downsampled copy and combines it with the source. _DebugMode keeps the component enabled and
 * triggers thunder again every two seconds.
 */
using UnityEngine;

[AddComponentMenu("Image Effects/Storm")]
[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
public class StormFX : MonoBehaviour
{
	/// <summary>
	/// Created on first use, hidden and not saved; OnDestroy destroys it.
	/// </summary>
	private Material material
	{
		get
		{
			if (!m_StormMaterial)
			{
				m_StormMaterial = new Material(_StormShader);
				m_StormMaterial.hideFlags = HideFlags.HideAndDontSave;
			}
			return m_StormMaterial;
		}
	}

	private void Start()
	{
		// Without a quality selection the frame rate target is set to 60.
		if (QualityManager._Selected == null)
		{
			Application.targetFrameRate = 60;
		}
		// Turns the effect off when the shader is missing or image effects are unsupported.
		if (!_StormShader || !SystemInfo.supportsImageEffects)
		{
			enabled = false;
		}
	}

	private void OnDestroy()
	{
		// Cancels a pending DelayedSfx.
		CancelInvoke();
		if (m_StormMaterial)
		{
			UnityEngine.Object.DestroyImmediate(m_StormMaterial);
		}
	}

	private void OnRenderImage(RenderTexture src, RenderTexture dst)
	{
		int downsample = 2;
		// Example: a 1920x1080 source gives 960x540, or 480x270 on screens above 250 dpi.
		if (Screen.dpi > 250f)
		{
			downsample *= 2;
		}
		RenderTexture blurTexture = RenderTexture.GetTemporary(src.width / downsample, src.height / downsample);
		// Blit sets _MainTex to its source in each pass, while _BlurTex keeps the downsampled
		// image for pass 1.
		material.SetTexture("_MainTex", blurTexture);
		material.SetTexture("_BlurTex", blurTexture);
		Graphics.Blit(src, blurTexture, material, 0);
		Graphics.Blit(src, dst, material, 1);
		RenderTexture.ReleaseTemporary(blurTexture);
	}

	[ContextMenu("Thunder")]
	public void Thunder()
	{
		// Fires only when there is no Stage or once the stage has started.
		if (!Stage.singleton || Stage.singleton.isStarted())
		{
			Invoke("DelayedSfx", Random.Range(_ThunderSfxDelayMinMax.x, _ThunderSfxDelayMinMax.y));
			Flash(_FilterColor, _Brightness, _AnimationTime);
		}
	}

	private void DelayedSfx()
	{
		if (_ThunderSfx.Length > 0)
		{
			// The integer Random.Range excludes its upper bound, so any index can be picked.
			GameObject sfxPrefab = _ThunderSfx[Random.Range(0, _ThunderSfx.Length)];
			float pitch = Random.Range(_ThunderSfxPitchMinMax.x, _ThunderSfxPitchMinMax.y);
			float volume = Random.Range(_ThunderSfxVolumeMinMax.x, _ThunderSfxVolumeMinMax.y);
			TSingleton<SfxManager>.singleton.PlayForced(sfxPrefab, volume, pitch);
		}
	}

	public void Flash(Color color, float brightness, float fAnimationTime)
	{
		m_Color = color;
		m_fBrightness = brightness;
		m_fTimer = 0f;
		m_fAnimationTime = fAnimationTime;
		material.SetFloat("_Brightness", m_fBrightness);
		material.color = m_Color;
		Enable(enable: true);
	}

	private void Update()
	{
		m_fTimer += Time.deltaTime;
		if (m_fTimer >= 0f)
		{
			float t = m_fTimer / m_fAnimationTime;
			// Flashes shorter than 0.9 seconds use _Animation2: at 0.5 seconds with the timer at
			// 0.25 it samples t = 0.5 on that curve.
			if (m_fAnimationTime < 0.9f)
			{
				m_Color.a = _Animation2.Evaluate(t);
			}
			else
			{
				m_Color.a = _Animation.Evaluate(t);
			}
			if (m_fTimer > m_fAnimationTime)
			{
				Enable(enable: false);
			}
		}
		else
		{
			m_Color.a = 0f;
		}
		material.color = m_Color;
		// Gives the shader white scaled by the current alpha.
		material.SetColor("_Color2", Color.white * m_Color.a);
		if (_DebugMode && Application.isPlaying)
		{
			UpdatedDebug();
		}
	}

	private void UpdatedDebug()
	{
		// Once the timer reaches 2, Thunder calls Flash, which resets it to 0 and starts the next
		// flash.
		if (m_fTimer >= 2f)
		{
			Thunder();
		}
	}

	private void Enable(bool enable)
	{
		// Debug mode keeps the component enabled even after a flash ends.
		enabled = _DebugMode || enable;
	}

	[Range(0f, 1f)]
	public float _Brightness = 0.1f;

	public float _AnimationTime = 1f;

	public Shader _StormShader;

	public Color _FilterColor;

	public AnimationCurve _Animation;

	public AnimationCurve _Animation2;

	/// <summary>
	/// x is the minimum and y the maximum of each random range.
	/// </summary>
	public Vector2 _ThunderSfxDelayMinMax = new Vector2(0.4f, 0.8f);

	public Vector2 _ThunderSfxPitchMinMax = new Vector2(0.8f, 1.2f);

	public Vector2 _ThunderSfxVolumeMinMax = new Vector2(0.8f, 1f);

	public GameObject[] _ThunderSfx;

	public bool _DebugMode;

	private Material m_StormMaterial;

	private float m_fTimer;

	private Color m_Color;

	private float m_fBrightness;

	private float m_fAnimationTime;
}

/*
 * Draws a frosted-glass effect over the camera image while the game is paused. Each frame,
 * OnRenderImage blurs the source image into a half-size texture. It then composites that blur with
 * a tint whose alpha grows as Time.timeScale drops. A pause event from DialogGamePanel switches
 * the component on at once. Unpausing only marks a fade-out, and Update turns the component off
 * once time runs at nearly full speed again. Disabling frees every texture and material, and they
 * are rebuilt lazily on the next rendered frame.
 */
using UnityEngine;

public class PauseBlurFx : MonoBehaviour
{
    public Shader _Shader;
    public Shader _BlurShader;
    public float _BumpStrength = 10.0f;
    public Color _GlassTintColor;

    /// <summary>
    /// m_RenderTexture is full source size, and m_rtBlured is half size; both are reused across
    /// frames until the screen size changes.
    /// </summary>
    RenderTexture m_RenderTexture = null;
    RenderTexture m_rtBlured = null;
    Material m_Material;
    Material m_BlurMaterial;

    /// <summary>
    /// The material is created on first use and flagged HideAndDontSave, so Unity neither saves it
    /// nor frees it on its own; OnDisable must destroy it.
    /// </summary>
    Material material
    {
        get 
        {
            if (!m_Material)
            {
                m_Material = new Material(_Shader);
                m_Material.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_Material;
        }
    }
    Material blurMaterial
    {
        get
        {
            if (!m_BlurMaterial)
            {
                m_BlurMaterial = new Material(_BlurShader);
                m_BlurMaterial.hideFlags = HideFlags.HideAndDontSave;
            }
            return m_BlurMaterial;
        }
    }

    /// <summary>
    /// Subscribes in Awake rather than OnEnable so that a disabled component still hears the pause
    /// event and can re-enable itself; OnDestroy removes the handler.
    /// </summary>
    void Awake()
    {
        DialogGamePanel.EventPauseFadeVisible += EvPauseFadeVisible;
    }

    /// <summary>
    /// Frees everything the component created, so the next OnRenderImage after re-enabling
    /// recreates the textures and materials from scratch.
    /// </summary>
    void OnDisable()
    {
        if (m_RenderTexture)
        {
            DestroyImmediate(m_RenderTexture);
        }
        if (m_Material)
        {
            DestroyImmediate(m_Material);
        }
        if (m_rtBlured)
        {
            DestroyImmediate(m_rtBlured);
        }
        if (m_BlurMaterial)
        {
            DestroyImmediate(m_BlurMaterial);
        }
    }

    void OnDestroy()
    {
        DialogGamePanel.EventPauseFadeVisible -= EvPauseFadeVisible;
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // Rebuilds the full-size target when it is missing or the screen has been resized; the
        // initial blit gives it valid content on its first frame.
        if (!m_RenderTexture || m_RenderTexture.width != src.width || m_RenderTexture.height != src.height)
        {
            if (m_RenderTexture)
            {
                DestroyImmediate(m_RenderTexture);
            }
            m_RenderTexture = new RenderTexture(src.width, src.height,0, RenderTextureFormat.Default);
            m_RenderTexture.Create();
            m_RenderTexture.hideFlags = HideFlags.HideAndDontSave;
            Graphics.Blit(src, m_RenderTexture);
        }

        // The blur runs at half resolution with integer division, so a 1920x1080 source gives
        // 960x540 and a 1921-wide one gives 960.
        int width = src.width / 2;
        int height = src.height / 2;

        if (!m_rtBlured || m_rtBlured.width != width || m_rtBlured.height != height)
        {
            if (m_rtBlured)
            {
                DestroyImmediate(m_rtBlured);
            }
            m_rtBlured = new RenderTexture(width, height, 0, RenderTextureFormat.Default);
            m_rtBlured.Create();
            m_rtBlured.hideFlags = HideFlags.HideAndDontSave;
            Graphics.Blit(src, m_rtBlured);
        }

        // Offsets are whole-texel steps in UV space at blur resolution; at width 960, H_OFFSET_1
        // is 1/960 (about 0.00104) and H_OFFSET_3 is three times that.
        blurMaterial.SetFloat("H_OFFSET_1", 1f / width);
        blurMaterial.SetFloat("H_OFFSET_2", 2f / width);
        blurMaterial.SetFloat("H_OFFSET_3", 3f / width); 

        blurMaterial.SetFloat("V_OFFSET_1", 1f / height);
        blurMaterial.SetFloat("V_OFFSET_2", 2f / height);
        blurMaterial.SetFloat("V_OFFSET_3", 3f / height); 

        material.SetTexture("_MainTex", m_RenderTexture);
        material.SetTexture("_BluredTex", m_rtBlured);

        Color color = _GlassTintColor;
        // Tint alpha rises as time slows: at timeScale 1 it is 0, at 0.65 it is 0.5, and at 0.3 or
        // below it is clamped to 1.
        color.a = 1.0f - Mathf.Clamp01((Time.timeScale - 0.3f) / 0.7f);
        material.color = color;
        
        // The blur uses two passes through a temporary half-size texture: shader pass 0 goes from
        // the source into rt, then pass 1 goes from rt into m_rtBlured.
        RenderTexture rt = RenderTexture.GetTemporary(width, height);
        Graphics.Blit(src, rt, blurMaterial, 0);
        Graphics.Blit(rt, m_rtBlured, blurMaterial, 1);



        // Composites through the glass material into the persistent full-size texture, then copies
        // that texture to the destination.
        Graphics.Blit(src, m_RenderTexture, material);
        Graphics.Blit(m_RenderTexture, dst);

        // The temporary texture must be returned every frame, or a new one leaks on each call.
        RenderTexture.ReleaseTemporary(rt);
    }
    /// <summary>
    /// Set while unpausing; the component stays enabled so the tint can fade out as timeScale
    /// climbs back toward 1.
    /// </summary>
    bool m_bFadeOut;
    void Update()
    {
        // The 0.99 threshold ends the effect once alpha is nearly zero; disabling stops
        // OnRenderImage and triggers the cleanup in OnDisable.
        if (m_bFadeOut && Time.timeScale >= 0.99f)
        {
            m_bFadeOut = false;
            enabled = false;
        }
    }

    /// <summary>
    /// Pausing cancels any pending fade-out and enables the effect right away.
    /// </summary>
    void EvPauseFadeVisible(bool pause)
    {
        if (pause)
        {
            m_bFadeOut = false;
            enabled = true;
        }
        else
        {
            // Unpausing leaves the component enabled; Update disables it later.
            m_bFadeOut = true;
        }
    }
}

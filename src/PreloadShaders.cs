/*
 * Warms up shaders once by drawing a frame through each listed shader, then shuts itself off.
 * Start keeps the camera only where render textures and image effects are supported. Otherwise it
 * deactivates the object at once. The first OnRenderImage blits the source through a throwaway
 * material per shader into a small temporary texture, then destroys those materials. Update then
 * disables the camera and deactivates the object.
 */
using UnityEngine;

public class PreloadShaders : MonoBehaviour
{
    public Shader[] _Shaders;

    Material[] m_ShaderCacheMaterials;
    bool m_bCached = false;

    // Use this for initialization
    void Start()
    {
        if (SystemInfo.supportsRenderTextures && SystemInfo.supportsImageEffects)
        {
            camera.enabled = true;
        }
        else
        {
            camera.enabled = false;
            gameObject.SetActive(false);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (m_bCached)
        {
            camera.enabled = false;
            gameObject.SetActive(false);
        }
    }

    void OnRenderImage(RenderTexture src, RenderTexture dst)
    {
        // Runs only once, because the material array stays non-null afterwards; null shader slots
        // are skipped, leaving their material slots null.
        if (m_ShaderCacheMaterials == null && _Shaders != null && _Shaders.Length > 0)
        {
            RenderTexture rtTmp = RenderTexture.GetTemporary(16, 16);
            m_ShaderCacheMaterials = new Material[_Shaders.Length];
            for (int i = 0; i < _Shaders.Length; ++i)
            {
                if (_Shaders[i] != null)
                {
                    m_ShaderCacheMaterials[i] = new Material(_Shaders[i]);
                    Graphics.Blit(src, rtTmp, m_ShaderCacheMaterials[i]);
                }
            }

            // Clears the active render target before releasing the temporary texture, so the
            // released texture is not left bound.
            RenderTexture.active = null;
            RenderTexture.ReleaseTemporary(rtTmp);

            for (int i = 0; i < m_ShaderCacheMaterials.Length; ++i)
            {
                if (m_ShaderCacheMaterials[i] != null)
                {
                    Destroy(m_ShaderCacheMaterials[i]);
                }
            }
       }

        // Set even when there are no shaders to warm up, so the object still shuts down on the
        // next Update.
        m_bCached = true;
    }
}

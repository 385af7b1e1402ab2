/*
 * Applies the mipmap bias of the selected quality setting to the textures in _SceneTextures and
 * _Textures once, when the component starts. If no quality setting is selected, the bias is 0.
 */
using UnityEngine;

public class MipMapBiasControl : MonoBehaviour
{
    /* Variables ****************************************************************** */
    public Texture[] _SceneTextures;
    public Texture[] _SceneTexturesNoMipMap;

    public Texture[] _Textures;
    private System.Collections.Generic.List<Texture> m_TexturesList;
    private System.Collections.Generic.List<Texture> m_TexturesNoMipList;

    /* Methods ******************************************************************** */
    void Start()
    {
        // Stays 0 when QualityManager._Selected is null.
        float fGlobalMipmapBias = 0.0f;

        // Get current mipmap bias from the quality manager
        if (QualityManager._Selected != null)
        {
            fGlobalMipmapBias = QualityManager._Selected._GlobalMipmapBias;
        }


        foreach (Texture coTexture in _SceneTextures)
        {
            // Unity's implicit bool conversion skips empty or destroyed array entries.
            if (coTexture)
            {
                coTexture.mipMapBias = fGlobalMipmapBias;
            }
        }

        foreach (Texture coTexture in _Textures)
        {
            if (coTexture)
            {
                coTexture.mipMapBias = fGlobalMipmapBias;
            }
        }
    }

}

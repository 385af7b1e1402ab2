/*
 * Shares textures loaded from Resources among TextureLoaderOnDemand users, keyed by each loader's
 * TexturePath in a static dictionary. Load registers the loader with that path's entry and loads
 * the texture on first need. Unload removes the loader and frees the texture once no loaders
 * remain. Entries stay in the dictionary after their texture is freed, so a later Load reloads it.
 */
using System.Collections.Generic;
using UnityEngine;

public class ManagerTexturesOnDemand
{
    protected class TextureData
    {
        private Texture2D m_pTexture = null;
        private string m_strPath = string.Empty;
        private List<TextureLoaderOnDemand> m_vLoaders = new List<TextureLoaderOnDemand>();

        public TextureData(string strPath)
        {
            m_strPath = strPath;
        }

        public int NumLoaders { get { return m_vLoaders.Count; } }

        public Texture2D Load(TextureLoaderOnDemand pLoader)
        {
            if (m_pTexture == null)
            {
                // Stays null if the path holds no Texture2D, and then each later Load tries again.
                m_pTexture = Resources.Load(m_strPath) as Texture2D;
            }

            // A loader is counted once however often it calls Load, so a single Unload releases
            // it.
            if (!m_vLoaders.Contains(pLoader))
            {
                m_vLoaders.Add(pLoader);
            }

            return m_pTexture;
        }

        public void Unload(TextureLoaderOnDemand pLoader)
        {
            if (m_vLoaders.Contains(pLoader))
            {
                m_vLoaders.Remove(pLoader);
            }

            // The texture is freed only when the last registered loader has left.
            if (NumLoaders == 0 && m_pTexture != null)
            {
                Resources.UnloadAsset(m_pTexture);
                m_pTexture = null;
            }
        }
    }

    protected static Dictionary<string, TextureData> m_vTextures = new Dictionary<string, TextureData>();

    public static Texture2D Load(TextureLoaderOnDemand pLoader)
    {
        // A null loader or an empty path yields null and registers nothing.
        if (pLoader != null && !string.IsNullOrEmpty(pLoader.TexturePath))
        {
            if (!m_vTextures.ContainsKey(pLoader.TexturePath))
            {
                m_vTextures.Add(pLoader.TexturePath, new TextureData(pLoader.TexturePath));
            }

            return m_vTextures[pLoader.TexturePath].Load(pLoader);
        }

        return null;
    }

    public static void Unload(TextureLoaderOnDemand pLoader)
    {
        if (pLoader != null && !string.IsNullOrEmpty(pLoader.TexturePath) && m_vTextures.ContainsKey(pLoader.TexturePath))
        {
            m_vTextures[pLoader.TexturePath].Unload(pLoader);
        }
    }
}

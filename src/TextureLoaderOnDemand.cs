// TextureLoaderOnDemand: gives its renderer the texture at _TexturePath (Resources) while the object
// is enabled; ManagerTexturesOnDemand shares one copy between loaders and unloads it after the last.
using UnityEngine;

public class TextureLoaderOnDemand : MonoBehaviour
{
	public string _TexturePath;

	private bool m_bAssigned;

	public string TexturePath
	{
		get { return _TexturePath; }
	}

	void OnEnable()
	{
		Texture2D tex = ManagerTexturesOnDemand.Load(this);
		Renderer rend = GetComponent<Renderer>();
		if (tex != null && rend != null)
		{
			rend.material.mainTexture = tex;
			m_bAssigned = true;
		}
	}

	void OnDisable()
	{
		Renderer rend = GetComponent<Renderer>();
		if (m_bAssigned && rend != null && rend.sharedMaterial != null)
		{
			rend.sharedMaterial.mainTexture = null;
		}
		m_bAssigned = false;
		ManagerTexturesOnDemand.Unload(this);
	}
}

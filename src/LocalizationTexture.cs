/*
 * Shows a localized texture on the renderer's material, chosen by _TextID, and swaps it on Start
 * and on every language event.
 */
using UnityEngine;

[RequireComponent(typeof(MeshRenderer))]
public class LocalizationTexture : MonoBehaviour
{
	public string			_TextID;

	private Material		m_COMaterial;
	
	void Awake()
	{
		// Reading renderer.material gives this object its own material copy, which OnDestroy then
		// destroys.
		m_COMaterial = renderer.material;
		LocalizationManager.EventNewLanguageLoaded += EvNewLanguageLoaded;
	}

	void OnDestroy()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
		if (m_COMaterial != null)
			Destroy(m_COMaterial);
	}
	
	void Start()
	{
		UpdateText();
	}
	
	private void EvNewLanguageLoaded(LocalizationManager.ELanguageID eLanguageID)
	{
		UpdateText();
	}

	protected virtual void UpdateText()
	{
		m_COMaterial.SetTexture("_MainTex", LocalizationManager.singleton.GetTextureText(_TextID));
	}
}

/*
 * Does the same language-driven font and size switching as LocalizationTextMesh, but does not fit
 * text into a box or raise an event. Awake caches the defaults and subscribes to the language
 * event. EvNewLanguageLoaded applies the font settings for the language and then reloads the text
 * from _TextID.
 */
using UnityEngine;

[RequireComponent(typeof(TextMesh), typeof(MeshRenderer))]
public class LocalizationTextMeshNoResize : MonoBehaviour
{
	public TextMesh		_TextMesh;
	public string		_TextID;
	private float		m_fBaseCharacterSize;
	public bool			UpdateTextOnLanguageChange = true;

	protected string					m_strTextureBaseName = string.Empty;
	protected string					m_strFontBaseName = string.Empty;

	protected Renderer					m_CORenderer;
	protected Texture					m_CODefaultFontTexture;
	protected Font						m_CODefaultFont;
	protected LocalizationManager.ELanguageID	m_eCurrLanguage;

	public virtual string Text
	{
		get {return _TextMesh.text;}
		set
		{
			// Only the string changes; nothing is resized.
			_TextMesh.text = value;
		}
	}

	void Awake()
	{
		if(_TextMesh == null)
		{
			_TextMesh = gameObject.GetComponent<TextMesh>();
		}
		
		m_CORenderer			= _TextMesh.renderer;
		m_CODefaultFont			= _TextMesh.font;
		m_CODefaultFontTexture	= m_CORenderer.material.GetTexture("_MainTex");

		// Drops the last three characters of each name. A name shorter than three characters makes
		// Substring throw, which stops Awake before the event subscription.
		m_strTextureBaseName = m_CODefaultFontTexture.name.Substring(0, m_CODefaultFontTexture.name.Length - 3);
		m_strFontBaseName		= m_CODefaultFont.name.Substring(0, m_CODefaultFont.name.Length - 3);
		m_fBaseCharacterSize	= _TextMesh.characterSize;

		// Removed again in OnDestroy, so the handler also runs while the object is inactive.
		LocalizationManager.EventNewLanguageLoaded += EvNewLanguageLoaded;
	}

	void Start()
	{
		EvNewLanguageLoaded(LocalizationManager.singleton.SelectedLanguage);
	}

	void OnDestroy()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
	}
	
	protected void EvNewLanguageLoaded(LocalizationManager.ELanguageID eLanguageID)
	{
		// m_eCurrLanguage starts at the enum's zero value, so a selected language equal to it
		// counts as already applied on Start.
		if(m_eCurrLanguage != eLanguageID)
		{
			m_eCurrLanguage = eLanguageID;
			UpdateFontAndMaterial(eLanguageID);
			UpdateText();
		}
	}
	
	public virtual void UpdateFontAndMaterial(LocalizationManager.ELanguageID eLanguageID)
	{
		switch(eLanguageID)
		{
			case LocalizationManager.ELanguageID.CHINESE_SIMPLIFIED:
				InitFont(eLanguageID, "_CN");
				
				_TextMesh.fontSize				= 80;
				_TextMesh.lineSpacing			= 1f;
				// Example: a base size of 1 becomes 0.1 for the fonts drawn at size 80; Russian
				// and the default keep the base size.
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f;

                // Set after InitFont's Point filtering, switching the font texture to Bilinear for
                // Chinese only.
                _TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Bilinear;

				break;
			case LocalizationManager.ELanguageID.JAPANESE:
				InitFont(eLanguageID, "_JP");

                _TextMesh.lineSpacing			= 1f;
				_TextMesh.fontSize				= 80;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f;

				break;
			case LocalizationManager.ELanguageID.KOREAN:
				InitFont(eLanguageID, "_KR");

                _TextMesh.lineSpacing			= 1f;
				_TextMesh.fontSize				= 80;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f;

				break;
			case LocalizationManager.ELanguageID.VIETNAMESE:
				InitFont(eLanguageID, "_VI");

                _TextMesh.lineSpacing			= 1f;
				_TextMesh.fontSize				= 80;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f;

				break;
			case LocalizationManager.ELanguageID.RUSSIAN:
				InitFont(eLanguageID, "_RU");

				_TextMesh.lineSpacing			= 0.65f;
				_TextMesh.fontSize				= 7;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 1f;

				break;
			default:
				// Any language without its own case goes back to the font captured in Awake.
				_TextMesh.font = m_CODefaultFont;
				_TextMesh.renderer.material = m_CODefaultFont.material;
	
				_TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Point;

				_TextMesh.lineSpacing			= 1f;
				_TextMesh.fontSize				= 8;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 1f;

				break;
		}
	}
	
	protected void InitFont(LocalizationManager.ELanguageID eLanguageID, string strPrefix)
	{
		LocalizationManager.LanguageData fontData = null;
		fontData = LocalizationManager.singleton.GetFontData(eLanguageID);

		// When LocalizationManager has no font for the language, the built-in Arial is used
		// instead.
		if(fontData._Font != null)
		{
			_TextMesh.font = fontData._Font;
			_TextMesh.renderer.material = fontData._Font.material;
			_TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Point;
		}
		else
		{
			Font arialFont = Resources.GetBuiltinResource(typeof(Font), "Arial.ttf") as Font;

			_TextMesh.font = arialFont;
			_TextMesh.renderer.material = arialFont.material;
			_TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Point;
		}
	}

	protected virtual void UpdateText()
	{		
		// When false, only the font and size follow the language and the text is left as it is.
		if(!UpdateTextOnLanguageChange)
		{
			return;
		}

		_TextMesh.text = LocalizationManager.singleton.GetText(_TextID);
	}
}

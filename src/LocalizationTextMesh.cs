/*
 * Keeps a TextMesh showing localized text in the font and size suited to the selected language,
 * and scales its character size to fit a _MaxSize box. Awake caches the default font and base
 * sizes and subscribes to LocalizationManager's language event. EvNewLanguageLoaded then swaps
 * font and size settings, reloads the text and refits it. Fitting needs an active object, so for
 * an inactive one it is deferred through m_bUpdateScale until OnEnable. OnDrawGizmos draws the
 * rendered bounds and the limit box in the editor.
 */
using UnityEngine;
using System;

[RequireComponent(typeof(TextMesh), typeof(MeshRenderer))]
public class LocalizationTextMesh : MonoBehaviour
{
	public TextMesh		_TextMesh;
	public string		_TextID;
	public float		_MaxCharacterSize = 1f;
	public Vector3		_MaxSize = new Vector3(2f, 2f, 0f);
	/// <summary>
	/// Captured in Awake; every language switch starts from it, so earlier fitting does not build
	/// up across languages.
	/// </summary>
	private float		m_fBaseCharacterSize;
	private float		m_fSelectedCharacterSize;
	/// <summary>
	/// Inspector value of _MaxCharacterSize, kept so per-language scaling of the cap always starts
	/// from the original.
	/// </summary>
	private float		m_fBase_MaxCharacterSize;

	public float		AsianCharacterSizeDelta = 0;
	public bool			UpdateTextOnLanguageChange = true;
	/// <summary>
	/// Set when text changes while the object is inactive; OnEnable consumes it.
	/// </summary>
	protected bool		m_bUpdateScale = false;

	protected Renderer						m_CORenderer;
	protected Texture						m_CODefaultFontTexture;
	protected Font							m_CODefaultFont;
	/// <summary>
	/// Starts at the enum's zero value, so if the selected language equals it, the first call from
	/// Start changes nothing.
	/// </summary>
	protected LocalizationManager.ELanguageID	m_eCurrLanguage;

	public event Action<LocalizationTextMesh>	EventNewLanguageLoaded;

	public virtual string Text
	{
		get {return _TextMesh.text;}
		set
		{
			_TextMesh.text = value;
			// Fitting needs the object active; otherwise it waits for OnEnable.
			if(gameObject.activeInHierarchy)
			{
				UpdateCharacterSize();
			}
			else
			{
				m_bUpdateScale = true;
			}
		}
	}

	void Awake()
	{
		if(_TextMesh == null)
		{
			_TextMesh = gameObject.GetComponent<TextMesh>();
		}

		// The default font and texture are cached before any language swap replaces them.
		m_CORenderer			= _TextMesh.renderer;
		m_CODefaultFont			= _TextMesh.font;
		m_CODefaultFontTexture	= m_CORenderer.material.GetTexture("_MainTex");

		m_fBaseCharacterSize	= _TextMesh.characterSize;
		m_fBase_MaxCharacterSize = _MaxCharacterSize;

		// Subscribed in Awake and removed in OnDestroy, so the handler also runs while the object
		// is inactive.
		LocalizationManager.EventNewLanguageLoaded += EvNewLanguageLoaded;
	}
	
	void Start()
	{
		// Applies the language that was already selected before this object existed.
		EvNewLanguageLoaded(LocalizationManager.singleton.SelectedLanguage);
	}

	void OnDestroy()
	{
		LocalizationManager.EventNewLanguageLoaded -= EvNewLanguageLoaded;
	}
	
	void OnEnable()
	{
		if(m_bUpdateScale)
		{
			m_bUpdateScale = false;
			UpdateCharacterSize();
		}
	}
	
	protected void EvNewLanguageLoaded(LocalizationManager.ELanguageID eLanguageID)
	{
		// Repeated events for the same language do nothing.
		if(m_eCurrLanguage != eLanguageID)
		{
			m_eCurrLanguage = eLanguageID;
			UpdateFontAndMaterial(eLanguageID);
			UpdateText();
			if(EventNewLanguageLoaded != null)
			{
				// Raised only after both the font and the text are in place.
				EventNewLanguageLoaded(this);
			}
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
				// Example: base size 1 with a delta of 0.01 gives 0.09, and the cap falls to a
				// tenth of its original.
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
				_MaxCharacterSize				= m_fBase_MaxCharacterSize * 0.1f;

                // This must follow InitFont, which sets Point filtering on the same texture.
                // Chinese alone is switched to Bilinear. filterMode belongs to the font texture,
                // so it changes for every mesh using that font.
                _TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Bilinear;
				break;
			case LocalizationManager.ELanguageID.JAPANESE:
				InitFont(eLanguageID, "_JP");

                _TextMesh.fontSize				= 80;
				_TextMesh.lineSpacing			= 1f;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
				_MaxCharacterSize				= m_fBase_MaxCharacterSize * 0.1f;				
				break;
			case LocalizationManager.ELanguageID.KOREAN:
				InitFont(eLanguageID, "_KR");

                _TextMesh.fontSize				= 80;
				_TextMesh.lineSpacing			= 1f;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
				_MaxCharacterSize				= m_fBase_MaxCharacterSize * 0.1f;
				break;
			case LocalizationManager.ELanguageID.VIETNAMESE:
				InitFont(eLanguageID, "_VI");

                _TextMesh.fontSize				= 80;
                _TextMesh.lineSpacing			= 1f;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 0.1f - AsianCharacterSizeDelta;
				_MaxCharacterSize				= m_fBase_MaxCharacterSize * 0.1f;
				break;
			case LocalizationManager.ELanguageID.RUSSIAN:
				InitFont(eLanguageID, "_RU");

				_TextMesh.fontSize				= 7;
				_TextMesh.lineSpacing			= 0.85f;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 1f;
				_MaxCharacterSize				= m_fBase_MaxCharacterSize * 1f;
				break;
			default:
				// Any language without its own case goes back to the font captured in Awake.
				_TextMesh.font = m_CODefaultFont;
				_TextMesh.renderer.material = m_CODefaultFont.material;
	
				_TextMesh.renderer.material.mainTexture.filterMode = FilterMode.Point;

				_TextMesh.fontSize				= 8;
				_TextMesh.lineSpacing			= 1f;
				_TextMesh.characterSize			= m_fBaseCharacterSize * 1f;
				_MaxCharacterSize				= m_fBase_MaxCharacterSize * 1f;
				break;				
		}
	}
	
	/// <summary>
	/// Uses the font LocalizationManager supplies for the language, or Unity's built-in Arial when
	/// that is null.
	/// </summary>
	protected void InitFont(LocalizationManager.ELanguageID eLanguageID, string strPrefix)
	{
		LocalizationManager.LanguageData fontData = null;
		fontData = LocalizationManager.singleton.GetFontData(eLanguageID);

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
		if(!UpdateTextOnLanguageChange)
		{
			return;
		}

		// Overwrites any text set earlier through the Text property.
		_TextMesh.text = LocalizationManager.singleton.GetText(_TextID);

		// Empty text has nothing to fit, so any pending resize is dropped.
		if(_TextMesh.text.Length > 0)
		{
			if(gameObject.activeInHierarchy)
			{
				UpdateCharacterSize();
			}
			else
			{
				m_bUpdateScale = true;
			}
		}
		else
		{
			m_bUpdateScale = false;
		}
	}
	
	/// <summary>
	/// Multiplies the current characterSize by the smaller of the width and height ratios between
	/// _MaxSize and the renderer bounds, then caps it at _MaxCharacterSize. Example: _MaxSize (2,2)
	/// with bounds (4,1) gives ratios 0.5 and 2, so the size halves. Bounds (1,0.5) give ratios 2
	/// and 4, so the size doubles unless the cap is lower. Zero-size bounds leave the size alone.
	/// </summary>
	public void UpdateCharacterSize()
	{
		Vector3 vecSize = m_CORenderer.bounds.size;

		if(vecSize.x > 0 && vecSize.y > 0)
		{
			float fScale = _MaxSize.x / vecSize.x;

			if(fScale > (_MaxSize.y / vecSize.y))
			{
				fScale = _MaxSize.y / vecSize.y;
			}

			_TextMesh.characterSize *= fScale;			

			if(_TextMesh.characterSize > _MaxCharacterSize)
			{
				_TextMesh.characterSize = _MaxCharacterSize;
			}
		}

		m_bUpdateScale = false;
	}
	
	void OnDrawGizmos()
	{
		if(_TextMesh)
		{
			Vector3 vecMeshPosition = _TextMesh.transform.position;
			Vector3 vecMaxPosition = _TextMesh.transform.position;

			// Each case moves the mesh box by half the renderer bounds and the limit box by half
			// _MaxSize along the same axes, so both are drawn from the same anchor. MiddleLeft and
			// unlisted anchors get no shift.
			switch(_TextMesh.anchor)
			{
				case TextAnchor.LowerCenter:
					vecMeshPosition.x += _TextMesh.renderer.bounds.size.x / 2;
					vecMeshPosition.y += _TextMesh.renderer.bounds.size.y / 2;

					vecMaxPosition.x += _MaxSize.x / 2;
					vecMaxPosition.y += _MaxSize.y / 2;
					break;
				case TextAnchor.LowerLeft:
					vecMeshPosition.y += _TextMesh.renderer.bounds.size.y / 2;

					vecMaxPosition.y += _MaxSize.y / 2;
					break;
				case TextAnchor.LowerRight:
					vecMeshPosition.x -= _TextMesh.renderer.bounds.size.x / 2;
					vecMeshPosition.y += _TextMesh.renderer.bounds.size.y / 2;

					vecMaxPosition.x -= _MaxSize.x / 2;
					vecMaxPosition.y += _MaxSize.y / 2;
					break;
				case TextAnchor.MiddleCenter:
					vecMeshPosition.x += _TextMesh.renderer.bounds.size.x / 2;

					vecMaxPosition.x += _MaxSize.x / 2;
					break;
				case TextAnchor.MiddleLeft:
					break;
				case TextAnchor.MiddleRight:
					vecMeshPosition.x -= _TextMesh.renderer.bounds.size.x / 2;

					vecMaxPosition.x -= _MaxSize.x / 2;
					break;
				case TextAnchor.UpperCenter:
					vecMeshPosition.x += _TextMesh.renderer.bounds.size.x / 2;
					vecMeshPosition.y -= _TextMesh.renderer.bounds.size.y / 2;

					vecMaxPosition.x += _MaxSize.x / 2;
					vecMaxPosition.y -= _MaxSize.y / 2;
					break;
				case TextAnchor.UpperLeft:
					vecMeshPosition.y -= _TextMesh.renderer.bounds.size.y / 2;

					vecMaxPosition.y -= _MaxSize.y / 2;
					break;
				case TextAnchor.UpperRight:
					vecMeshPosition.x -= _TextMesh.renderer.bounds.size.x / 2;
					vecMeshPosition.y -= _TextMesh.renderer.bounds.size.y / 2;

					vecMaxPosition.x -= _MaxSize.x / 2;
					vecMaxPosition.y -= _MaxSize.y / 2;
					break;
			}

			// Blue shows the rendered text and red the allowed maximum.
			Gizmos.color = Color.blue;
			Gizmos.DrawWireCube(vecMeshPosition, _TextMesh.renderer.bounds.size);

			Gizmos.color = Color.red;

			Gizmos.DrawWireCube(vecMaxPosition, _MaxSize);
		}
	}
}

/*
 * A language picker in which each LanguageData pairs a button text mesh with a language ID. The
 * chosen entry is tinted with _TextSelected and the others keep _TextNotSelected. Awake resets
 * every button to the unselected colour, Start reads the current language from LocalizationManager
 * and hides the dialog, and ShowDialog highlights that stored choice. A press loads the matching
 * language and moves the highlight, then fades the screen and returns to DialogOptions once the
 * fade has finished.
 */
using UnityEngine;


public class DialogLanguage : TDialog {

	//---------------------------------------------
	[System.Serializable]
	public class LanguageData
	{
		//---------------------------------------------
		public TextMesh							_Button;
		public LocalizationManager.ELanguageID	_Language;
	}

	//---------------------------------------------
	public Color									_TextSelected;
	public Color									_TextNotSelected;
	public LanguageData[]							_Languages;

	//---------------------------------------------
	private LocalizationManager.ELanguageID			m_eSelectedLanguage	= LocalizationManager.ELanguageID.ENGLISH;
	
	//------------------------------------------------------------------------
	// from TDialog
	//------------------------------------------------------------------------
	public override void									ShowDialog				()
	{
		base.ShowDialog		();
		SelectLanguage		( m_eSelectedLanguage );
	}

	//------------------------------------------------------------------------
	public override void									Awake					()
	{
		base.Awake();
		
		for( int nCount = 0; nCount < _Languages.Length; ++nCount )
		{
			_Languages[nCount]._Button.color	= _TextNotSelected;
		}
	}
	
	//------------------------------------------------------------------------
	protected override void								Start					()
	{
		base.Start();

		m_eSelectedLanguage	= TSingleton<LocalizationManager>.singleton.SelectedLanguage;
		
		HideDialog();
	}
	
	//------------------------------------------------------------------------
	protected override void								ButtonPressed			(TDialogComponent coDialogComponent, int nTouchID, Camera coCamera)
	{	  
		// Every button is treated as a language choice, with no filtering by name.
		EvBtnLanguagePressed( coDialogComponent );
	}
	
	//------------------------------------------------------------------------
	// Events
	//------------------------------------------------------------------------
	private void										EvBtnLanguagePressed	( TDialogComponent coDialogComponent )
	{
		// The old highlight is cleared before the search, so a press matching no entry leaves no
		// button highlighted and the stored language unchanged, while the fade still runs.
		UnselectLanguage( m_eSelectedLanguage );

		for( int nCount = 0; nCount < _Languages.Length; ++nCount )
		{
			// The TextMesh GameObject name must equal the pressed component's name, and the first
			// match wins.
			if( _Languages[nCount]._Button.name == coDialogComponent.name )
			{

				TSingleton<LocalizationManager>.singleton.LoadLanguage( _Languages[nCount]._Language );
				m_eSelectedLanguage = _Languages[nCount]._Language;
				SelectLanguage( m_eSelectedLanguage );
				break;
			}
		}

		FadeScreen.EventEndShowing += EvFadeScreenEndShowing;
		TSingleton<FadeScreen>.singleton.Visible = true;
	}

	//------------------------------------------------------------------------
	private void										SelectLanguage			( LocalizationManager.ELanguageID eLanguage )
	{
		// The loop stops at the first entry with this language, so only one button is ever tinted
		// by it.
		for( int nCount = 0; nCount < _Languages.Length; ++nCount )
		{
			if( _Languages[nCount]._Language == eLanguage )
			{
				_Languages[nCount]._Button.color = _TextSelected;	
				break;
			}
		}
	}
	
	//------------------------------------------------------------------------
	private void										UnselectLanguage		( LocalizationManager.ELanguageID eLanguage )
	{
		for( int nCount = 0; nCount < _Languages.Length; ++nCount )
		{
			if( _Languages[nCount]._Language == eLanguage )
			{
				_Languages[nCount]._Button.color = _TextNotSelected;	
				break;
			}
		}
	}

	//------------------------------------------------------------------------
	public void EvFadeScreenEndShowing()
	{
		FadeScreen.EventEndShowing -= EvFadeScreenEndShowing;
		HideDialog();
		TSingleton<FadeScreen>.singleton.Visible = false;
		TSingleton<DialogManager>.singleton.ShowDialog("DialogOptions");
	}
} 
